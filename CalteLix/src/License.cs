/*
 * Holds one recognised plate in two forms. Public managed fields serve callers, and a private
 * native record, m_License, mirrors them so the plate can be handed back to the engine. SetLicense
 * fills both from a record produced by Engine, starting from cleared values set by ResetValues.
 * CopyLicense writes the private record into a native record prepared by IsLicenseBetter. The
 * private record owns an unmanaged plate-image buffer that SetLicense reallocates and the
 * finalizer frees.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;


namespace CalteLix
{
    /// <summary>
    /// Laid out sequentially with ANSI strings, although the native calls are made with
    /// CalteLixLicense and never with this class.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class License
    {
        internal const short MAX_NUMBER_OF_CHARS = 16;
        /// <summary>
        /// Caps how many records Engine's multi-plate reads prepare in a single call.
        /// </summary>
        internal const short MAX_NUMBER_OF_LICENSES = 50;

        // actual license and chars and country
        private CalteLixLicense m_License;

        // quality of every char
        public double[] Qualities = null;

        // bounding box license
        public Rectangle[] CharBoxes = null;

        // position of rectangle
        public Point[] BoundingBox = null;

        // image of license plate
        public Image PlateImage;

        // license as chars array
        public string[] Chars = null;

        // license as read (with - . chars)
        public string DecoratedLicense;

        // position of license inside image (rectangle)
        public Rectangle Roi;

        // number of chars
        public int NumberOfChars;

        // number of unknown chars
        public int NumberOfUnknownChars;

        // is grammer ok - if not all character are known
        public bool IsGrammarOk;

        // license avarage quality (0-1000)
        public double AvgQuality;

        // country license belong to
        public string Country;

        // license code page
        public string CodePage;

        // best image
        public int BestImage;

        /// <summary>
        /// Arrays are created once here and overwritten in place by each SetLicense. The native
        /// strings start as empty strings rather than null, so CopyLicense's string.Copy calls work
        /// even before any read.
        /// </summary>
        public License()
        {

            Chars = new string[MAX_NUMBER_OF_CHARS];
            Qualities = new double[MAX_NUMBER_OF_CHARS];
            CharBoxes = new Rectangle[MAX_NUMBER_OF_CHARS];
            BoundingBox = new Point[MAX_NUMBER_OF_CHARS];
            DecoratedLicense = "";
            m_License = new CalteLixLicense();
            m_License.License = "";
            m_License.Chars = "";
            m_License.Country = "";
            m_License.CodePage = "";
            m_License.Qualities = new double[MAX_NUMBER_OF_CHARS];
            m_License.Roi = new int[4];
            m_License.BoundingBox = new CalteLixPoint[4];
            m_License.CharBoxes = new CalteLixRectangle[MAX_NUMBER_OF_CHARS];
            // FreeHGlobal on IntPtr.Zero does nothing, so the finalizer and SetLicense can free
            // this pointer before any plate has been stored.
            m_License.PlateImage.Data = System.IntPtr.Zero; 
            NumberOfChars = 0;
            BestImage = 0;
            IsGrammarOk = false;
            AvgQuality = 0;
            NumberOfUnknownChars = 0;
            Country = "";
            CodePage = "";
            PlateImage = new Image(0,0);
        }

        /// <summary>
        /// Releases only the private record's plate buffer. Nothing is done here with PlateImage.
        /// </summary>
        ~License()
        {
            Marshal.FreeHGlobal( m_License.PlateImage.Data );
        }

        /// <summary>
        /// The incoming record is only read. Every value and the plate bytes are copied out, so the
        /// caller may free the record's buffers as soon as this returns.
        /// </summary>
        internal void SetLicense(ref CalteLixLicense license)
        {
            int i;
            byte[] tempData;

            const int numberOfPoints = 4;
            int maxNumberOfChars = MAX_NUMBER_OF_CHARS;

            ResetValues();

            // A record with neither known nor unknown characters leaves the values ResetValues
            // set, so an empty read shows as zero characters and empty strings.
            if (license.NumberOfChars == 0 && license.NumberOfUnknownChars == 0)
                return;

            // All 16 slots are visited. Character data is copied only below NumberOfChars, and ROI
            // and bounding-box values only for the first four slots.
            for (i = 0; i < maxNumberOfChars; i++)
            {
                m_License.License = string.Copy(license.License);
                m_License.Chars = string.Copy(license.Chars);
                m_License.Country = string.Copy(license.Country);
                m_License.CodePage = string.Copy(license.CodePage);

                if (i < license.NumberOfChars)
                {
                    // Takes the i-th character of the native Chars string, so that string must be
                    // at least NumberOfChars long.
                    Chars[i] = license.Chars[i].ToString();
                    Qualities[i] = license.Qualities[i];
                    m_License.Qualities[i] = license.Qualities[i];

                    // FromLTRB turns corners into position and size. TopLeft (5,8) with
                    // BottomRight (25,40) gives X 5, Y 8, width 20 and height 32.
                    CharBoxes[i] = Rectangle.FromLTRB(license.CharBoxes[i].TopLeft.X, license.CharBoxes[i].TopLeft.Y, license.CharBoxes[i].BottomRight.X, license.CharBoxes[i].BottomRight.Y);
                    m_License.CharBoxes[i].TopLeft.X = license.CharBoxes[i].TopLeft.X;
                    m_License.CharBoxes[i].TopLeft.Y = license.CharBoxes[i].TopLeft.Y;
                    m_License.CharBoxes[i].BottomRight.X = license.CharBoxes[i].BottomRight.X;
                    m_License.CharBoxes[i].BottomRight.Y = license.CharBoxes[i].BottomRight.Y;
                }

                if (i < numberOfPoints)
                {
                    // Roi holds left, top, right and bottom in that order, which is the order
                    // FromLTRB reads them in below.
                    m_License.Roi[i] = license.Roi[i];

                    BoundingBox[i].X = license.BoundingBox[i].X;
                    BoundingBox[i].Y = license.BoundingBox[i].Y;
                    m_License.BoundingBox[i].X = license.BoundingBox[i].X;
                    m_License.BoundingBox[i].Y = license.BoundingBox[i].Y;
                }
            }

            m_License.Size = license.Size;
            m_License.NumberOfChars = license.NumberOfChars;
            m_License.BestImage = license.BestImage;
            m_License.AvgQuality = license.AvgQuality;
            m_License.IsGrammarOk = license.IsGrammarOk;
            m_License.NumberOfUnknownChars = license.NumberOfUnknownChars;
            m_License.PlateImage.Height = license.PlateImage.Height;
            m_License.PlateImage.Len = license.PlateImage.Len;
            m_License.PlateImage.LineWidth = license.PlateImage.LineWidth;
            m_License.PlateImage.Width = license.PlateImage.Width;

            // For example, Roi {10,20,110,70} becomes a rectangle at (10,20) sized 100x50.
            Roi = Rectangle.FromLTRB(m_License.Roi[0], m_License.Roi[1], m_License.Roi[2], m_License.Roi[3]);
            Country = m_License.Country;
            CodePage = m_License.CodePage;
            NumberOfChars = m_License.NumberOfChars;
            BestImage = m_License.BestImage;
            // Only the value 1 means true. The character '0' that ResetValues stores, numeric 48,
            // reads as false.
            IsGrammarOk = m_License.IsGrammarOk == 1?true:false;
            NumberOfUnknownChars = m_License.NumberOfUnknownChars;
            DecoratedLicense = m_License.License;
            AvgQuality = m_License.AvgQuality;

            // Plate bytes are copied only when the engine reported a length and Height*LineWidth
            // is positive. The number of bytes copied is Height*LineWidth, not Len.
            if (license.PlateImage.Len > 0 && license.PlateImage.Height * license.PlateImage.LineWidth > 0)
            {

                Marshal.FreeHGlobal(m_License.PlateImage.Data);

                // The bytes pass through a managed array because Marshal.Copy has no
                // pointer-to-pointer overload. The new buffer belongs to this object and stays
                // valid after Engine frees its own.
                m_License.PlateImage.Data = Marshal.AllocHGlobal(license.PlateImage.Height * license.PlateImage.LineWidth);
                tempData = new byte[license.PlateImage.Height * license.PlateImage.LineWidth];
                Marshal.Copy(license.PlateImage.Data, tempData, 0, license.PlateImage.Height * license.PlateImage.LineWidth);
                Marshal.Copy(tempData, 0, m_License.PlateImage.Data, license.PlateImage.Height * license.PlateImage.LineWidth);
                // PlateImage is refreshed from the private record, which now points at this
                // object's buffer.
                PlateImage.Update(m_License.PlateImage);
            }
            else
            {
                m_License.PlateImage.Data = System.IntPtr.Zero; 
            }
        }

        /// <summary>
        /// The target's arrays must already hold 16 char entries and 4 points, as IsLicenseBetter
        /// prepares them. Only the first NumberOfChars character entries are written.
        /// </summary>
        internal void CopyLicense(ref CalteLixLicense license)
        {
            int i;
            byte[] temp;

            const int numberOfPoints = 4;
            int maxIndex = MAX_NUMBER_OF_CHARS;

            license.License = string.Copy(m_License.License);
            license.Chars = string.Copy(m_License.Chars);
            license.Country = string.Copy(m_License.Country);

            for( i = 0; i < maxIndex; i++ )
            {
                if( i < m_License.NumberOfChars )
                {
                    license.Qualities[i] = m_License.Qualities[i];
                    license.CharBoxes[i].TopLeft.X = m_License.CharBoxes[i].TopLeft.X;
                    license.CharBoxes[i].TopLeft.Y = m_License.CharBoxes[i].TopLeft.Y;
                    license.CharBoxes[i].BottomRight.X = m_License.CharBoxes[i].BottomRight.X;
                    license.CharBoxes[i].BottomRight.Y = m_License.CharBoxes[i].BottomRight.Y;
                }

                if( i < numberOfPoints )
                {
                    license.Roi[i] = m_License.Roi[i];
                    license.BoundingBox[i].X = m_License.BoundingBox[i].X;
                    license.BoundingBox[i].Y = m_License.BoundingBox[i].Y;
                }
            }

            license.Size = m_License.Size;
            license.NumberOfChars = m_License.NumberOfChars;
            license.BestImage = m_License.BestImage;
            license.AvgQuality = m_License.AvgQuality;
            license.IsGrammarOk = m_License.IsGrammarOk;
            license.NumberOfUnknownChars = m_License.NumberOfUnknownChars;
            license.PlateImage.Height = m_License.PlateImage.Height;
            license.PlateImage.Len = m_License.PlateImage.Len;
            license.PlateImage.LineWidth = m_License.PlateImage.LineWidth;
            license.PlateImage.Width = m_License.PlateImage.Width;

            // A plate copy happens only when Width*Height is positive. The byte count is
            // LineWidth*Height, and the target's previous Data is freed before the new buffer is
            // allocated.
            if( m_License.PlateImage.Width * m_License.PlateImage.Height > 0 )
            {
                temp = new byte[m_License.PlateImage.LineWidth*m_License.PlateImage.Height];

                Marshal.FreeHGlobal( license.PlateImage.Data );
                license.PlateImage.Data = Marshal.AllocHGlobal(m_License.PlateImage.LineWidth * m_License.PlateImage.Height);
                Marshal.Copy(m_License.PlateImage.Data, temp, 0, m_License.PlateImage.Height * m_License.PlateImage.LineWidth);
                Marshal.Copy(temp, 0, license.PlateImage.Data, m_License.PlateImage.Height * m_License.PlateImage.LineWidth);
            }
            else
            {
                license.PlateImage.Data = System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// Zeroes the per-character slots and the scalar fields so SetLicense can return early on
        /// an empty read and leave a blank result.
        /// </summary>
        private void ResetValues()
        {
            int i;
            const int numberOfPoints = 4;

            for( i = 0; i < MAX_NUMBER_OF_CHARS; i++ )
            {

				Qualities[i] = 0.0;
                BoundingBox[i] = new Point(0, 0);
                Chars[i] = "";
				m_License.Qualities[i] = 0;
                m_License.CharBoxes[i].BottomRight.X = m_License.CharBoxes[i].BottomRight.Y = m_License.CharBoxes[i].TopLeft.X = m_License.CharBoxes[i].TopLeft.Y = 0;

                if( i < numberOfPoints )
                {
					m_License.Roi[i] = 0; 
                }
			}

            DecoratedLicense = "";
            m_License.License = "";
            m_License.Chars = "";
            m_License.Country = "";
            m_License.CodePage = "";
			m_License.NumberOfChars = 0;
			m_License.BestImage = 0;
			m_License.AvgQuality = 0;
			// The character '0' is stored here, which the comparison with 1 in SetLicense reads as
			// false.
			m_License.IsGrammarOk = (char)('0');
			m_License.NumberOfUnknownChars = 0;
			m_License.PlateImage.Height = 0;
			m_License.PlateImage.Len = 0;
			m_License.PlateImage.LineWidth = 0;
			m_License.PlateImage.Width = 0;

            // Set public members
			NumberOfChars = 0;
			BestImage = 0;
			IsGrammarOk = false;
			AvgQuality = 0;
			NumberOfUnknownChars = 0;
			Country = "";
			CodePage = "";
        }
    }
}
