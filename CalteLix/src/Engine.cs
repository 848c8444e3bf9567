/*
 * Wraps the native engine in managed calls. Initialize stores a handle that every later read
 * passes to the DLL. Each read copies the caller's pixels into unmanaged memory, prepares a native
 * license record with its own plate-image buffer, calls the engine, and moves the outcome into
 * License objects through SetLicense before freeing its buffers. Multi-plate reads pack several
 * native records into one byte array, let the engine fill it and report a count, then unpack that
 * many records. Results are the native codes cast to EngineError.
 */
using System;
using System.Runtime.InteropServices;
using CalteLix;

namespace CalteLix
{
    public class Engine
    {
        // engine handle
        static int m_Handle = new Int32();


        /// <summary>
        /// The handle field is static, so every Engine instance shares one engine session.
        /// Initialize on any instance replaces the handle all of them use, and Terminate on any
        /// instance ends it for all.
        /// </summary>
        public EngineError Initialize()
        {
            return (EngineError)DllFunctions.CalteLixInitialize(ref m_Handle);
        }

        /// <summary>
        /// The stored handle is not cleared afterwards, so reads made after this call still pass
        /// the old value.
        /// </summary>
        public EngineError Terminate()
        {
            return (EngineError)DllFunctions.CalteLixTerminate(m_Handle);
        }

        public EngineError RunMixer()
        {
            return (EngineError)DllFunctions.CalteLixRunMixer();
        }


        /// <summary>
        /// Copies lineWidth*height bytes from data, so data must hold at least that many. For
        /// example, lineWidth 1920 and height 480 copy 921,600 bytes. The plate buffer in the
        /// native record is sized from license.PlateImage.Len, so the caller's License decides how
        /// many plate bytes the engine gets room for.
        /// </summary>
        public EngineError ReadLicense(Int32 height, Int32 width, Int32 lineWidth, byte[] data, ref License license)
        {
            EngineError ret;
            CalteLixLicense lic;
            IntPtr pData;
            Int32 imageSize = lineWidth * height;

            lic = new CalteLix.CalteLixLicense();
            // The native record carries its own marshalled size, and this is set before the call.
            lic.Size = Marshal.SizeOf(lic);

            lic.PlateImage.Len = license.PlateImage.Len;
            lic.PlateImage.Data = Marshal.AllocHGlobal(license.PlateImage.Len);
            
            // copy buffer from managed to unmanaged data
            pData = Marshal.AllocHGlobal(imageSize);
            Marshal.Copy(data, 0, pData, imageSize);

			// SetLicense runs whatever code comes back, so on an error the License is still reset
			// and then refilled from whatever the engine left in lic.
			ret = (EngineError)DllFunctions.CalteLixReadLicense(m_Handle, height, width, lineWidth, pData, ref lic);
            license.SetLicense(ref lic);

            // Both buffers can be freed here because SetLicense has already copied the plate bytes
            // into the License's own unmanaged buffer.
            Marshal.FreeHGlobal(pData);
            Marshal.FreeHGlobal(lic.PlateImage.Data);
            return ret;
        }

        /// <summary>
        /// Reads one plate from several pictures. Each of the numberOfPictures source pointers must
        /// point to at least height*lineWidth readable bytes. The caller's buffers are only read;
        /// the engine receives copies this method owns.
        /// </summary>
        public EngineError ReadLicenseMultiImage(Int32 height, Int32 width, Int32 lineWidth, Int32 numberOfPictures, IntPtr[] dataPtrs, ref License license)
        {
            IntPtr dataPtr;
            Int32 i;
            CalteLixLicense lic;

            // Returns before anything is allocated when any dimension is zero or negative.
            if (height <= 0 || width <= 0 || lineWidth <= 0)
                return EngineError.SLPR_BAD_PARAMETERS;

            // The whole 5000-slot array is passed to the engine, so numberOfPictures must not
            // exceed 5000. Slots past numberOfPictures stay IntPtr.Zero.
            IntPtr[] dataUnmanaged = new IntPtr[5000];
            Int32 imageSize = height * lineWidth;
            byte[] tempBuffer = new byte[imageSize];
            for (i = 0; i < numberOfPictures; i++)
            {
                dataPtr = Marshal.AllocHGlobal(imageSize);
                // Marshal.Copy has no pointer-to-pointer overload, so each picture goes from the
                // source into the managed scratch array and then out to the new unmanaged buffer.
                Marshal.Copy(dataPtrs[i], tempBuffer, 0, imageSize);
                Marshal.Copy(tempBuffer, 0, dataPtr, imageSize);
                dataUnmanaged[i] = dataPtr;
            }

            lic = new CalteLixLicense();
            lic.Size = Marshal.SizeOf(lic);
			lic.PlateImage.Data = Marshal.AllocHGlobal(license.PlateImage.Len);
            lic.PlateImage.Len = license.PlateImage.Len;

			EngineError ret = (EngineError)DllFunctions.CalteLixReadLicenseMultiImage(m_Handle, height, width, lineWidth, numberOfPictures, dataUnmanaged, ref lic);

            // The copied input buffers are released as soon as the engine returns. The caller's
            // dataPtrs are never freed here.
            for (i = 0; i < numberOfPictures; i++)
            {
                dataPtr = dataUnmanaged[i];
                Marshal.FreeHGlobal( dataPtr );
            }
            license.SetLicense(ref lic);

            Marshal.FreeHGlobal(lic.PlateImage.Data );
            return ret;
        }

        /// <summary>
        /// Same record setup as ReadLicense, but the engine gets a file path and loads the pixels
        /// itself, so no pixel buffer is allocated.
        /// </summary>
        public EngineError ReadLicenseFromBmp(string file, ref License license)
        {
            EngineError ret;
            CalteLixLicense lic;

            lic = new CalteLixLicense();
            lic.Size = Marshal.SizeOf(lic);
            lic.PlateImage.Len = license.PlateImage.Len;
            lic.PlateImage.Data = Marshal.AllocHGlobal(license.PlateImage.Len);

			ret = (EngineError)DllFunctions.CalteLixReadLicenseFromBmp(m_Handle, file, ref lic);
            license.SetLicense(ref lic);

            Marshal.FreeHGlobal(lic.PlateImage.Data);
            return ret;
        }

        /// <summary>
        /// The region is given in image pixel coordinates and is converted to the native corner
        /// form. The pixel copy follows the same size rule as ReadLicense.
        /// </summary>
        public EngineError ReadLicenseFromRoi(Int32 height, Int32 width, Int32 lineWidth, byte[] data, System.Drawing.Rectangle roi, ref License license)
        {
            EngineError ret;
            CalteLixLicense lic;
            CalteLixRectangle roiNative;
            Int32 imageSize;
            IntPtr pData;

            imageSize = lineWidth * height;
            lic = new CalteLixLicense();
            lic.PlateImage.Data = Marshal.AllocHGlobal(license.PlateImage.Len);
            lic.PlateImage.Len = license.PlateImage.Len;

            // copy buffer from managed to unmanaged data
            pData = Marshal.AllocHGlobal(imageSize);
            Marshal.Copy(data, 0, pData, imageSize);
            lic.Size = Marshal.SizeOf(lic);

            // Rectangle.Right and Bottom are Left+Width and Top+Height. A rectangle at (10,20)
            // sized 100x50 therefore becomes TopLeft (10,20) and BottomRight (110,70).
            roiNative = new CalteLixRectangle();
            roiNative.TopLeft.Y = roi.Top;
            roiNative.TopLeft.X = roi.Left;
            roiNative.BottomRight.Y = roi.Bottom;
            roiNative.BottomRight.X = roi.Right;

			ret = (EngineError)DllFunctions.CalteLixReadLicenseFromRoi(m_Handle, height, width, lineWidth, pData, ref roiNative, ref lic);
            license.SetLicense(ref lic);

            Marshal.FreeHGlobal(pData);
            Marshal.FreeHGlobal(lic.PlateImage.Data);
            return ret;
        }

        /// <summary>
        /// numberOfLicenses is both in and out. On entry it sets how many records are prepared; on
        /// return it holds the count the engine reported. licenseList must already contain that
        /// many non-null License objects, because entries are filled through SetLicense and never
        /// created here.
        /// </summary>
        public EngineError ReadMultiLicense(Int32 height, Int32 width, Int32 lineWidth, byte[] data, ref Int32 numberOfLicenses, ref License[] licenseList)
        {
            EngineError ret;
            CalteLixLicense[] licenses = null;
            CalteLixLicense lic;
            IntPtr pData, lics;
            Int32 imageSize = lineWidth * height;
            Int32 maxLicenses, numberOfLics;
            byte[] licBuffer;
            int i;

            // The request is clamped to MAX_NUMBER_OF_LICENSES. Asking for 80 prepares 50 records,
            // and asking for 3 prepares 3.
            if (numberOfLicenses > License.MAX_NUMBER_OF_LICENSES)
                maxLicenses = License.MAX_NUMBER_OF_LICENSES;
            else
                maxLicenses = numberOfLicenses;

            licenses = new CalteLixLicense[maxLicenses];
            lic = new CalteLix.CalteLixLicense();
            // The engine takes the records as one byte array, packed back to back at
            // Marshal.SizeOf(lic) bytes each. Record i starts at i times that size.
            licBuffer = new byte[Marshal.SizeOf(lic) * maxLicenses];

            // init all licenses
            for (i = 0; i < maxLicenses; i++)
            {
                // create license 
                lics = Marshal.AllocHGlobal(Marshal.SizeOf(lic));

                // Each record gets a plate buffer as large as the whole input image, and its Len
                // and Size are set before the record is serialised into licBuffer.
                licenses[i] = new CalteLix.CalteLixLicense();
                licenses[i].PlateImage.Data = Marshal.AllocHGlobal(imageSize);
                licenses[i].PlateImage.Len = imageSize;
                licenses[i].Size = Marshal.SizeOf(lic);

                // copy license to unmanaged buffer
                Marshal.StructureToPtr(licenses[i], lics, false);
                // copy unmanaged internal structure to managed array
                Marshal.Copy(lics, licBuffer, i * Marshal.SizeOf(lic), Marshal.SizeOf(lic));
                // free internal unmanaged data
                Marshal.FreeHGlobal(lics);
            }

            // copy buffer from managed to unmanaged data
            pData = Marshal.AllocHGlobal(imageSize);
            Marshal.Copy(data, 0, pData, imageSize);

            // numberOfLics goes in as the capacity and comes back as the number of filled records.
            // The unpack loop uses that returned value as its bound.
            numberOfLics = maxLicenses;

			ret = (EngineError)DllFunctions.CalteLixReadMultiLicense(m_Handle, height, width, lineWidth, pData, ref numberOfLics, licBuffer);
            Marshal.FreeHGlobal(pData);
            
            for (i = 0; i < numberOfLics; i++)
            {
                // create license unmanaged object
                lics = Marshal.AllocHGlobal(Marshal.SizeOf(lic));
                // Reverses the packing step: the record's bytes go to a temporary unmanaged block
                // and are marshalled back with PtrToStructure.
                Marshal.Copy(licBuffer, i * Marshal.SizeOf(lic), lics, Marshal.SizeOf(lic));
                lic = (CalteLixLicense)Marshal.PtrToStructure(lics, typeof(CalteLixLicense));
                // SetLicense copies the plate bytes into the License's own buffer, which is why
                // the per-record plate buffers can be freed below.
                licenseList[i].SetLicense(ref lic);

                Marshal.FreeHGlobal(lics);
            }

            for (i = 0; i < maxLicenses; i++)
            {
                // Frees through the managed licenses array, which still holds the same pointers
                // that were serialised into licBuffer.
                Marshal.FreeHGlobal(licenses[i].PlateImage.Data);
            }
            // The count passes through a short cast before widening back to Int32. Counts up to 50
            // are unchanged by it.
            numberOfLicenses = (short)numberOfLics;

            return ret;
        }

        /// <summary>
        /// Combines the record packing of ReadMultiLicense with the per-picture input copies of
        /// ReadLicenseMultiImage. The same in/out count rule and pre-filled licenseList requirement
        /// apply.
        /// </summary>
        public EngineError ReadMultiLicenseMultiImage(Int32 height, Int32 width, Int32 lineWidth, Int32 numberOfPictures, IntPtr[] dataPtrs, ref Int32 numberOfLicenses, ref License[] licenseList)
        {
            EngineError ret;
            CalteLixLicense[] licenses = null;
            CalteLixLicense lic;
            IntPtr lics, dataPtr;
            Int32 imageSize = lineWidth * height;
            Int32 maxLicenses, licNumber, i;
            byte[] licBuffer, tempBuffer;
            // The whole array goes to the engine, so numberOfPictures must not exceed its 5000
            // slots.
            IntPtr[] dataUnmanaged = new IntPtr[5000];
            if (numberOfLicenses > License.MAX_NUMBER_OF_LICENSES)
                maxLicenses = License.MAX_NUMBER_OF_LICENSES;
            else
                maxLicenses = numberOfLicenses;

            licenses = new CalteLixLicense[maxLicenses];
            lic = new CalteLix.CalteLixLicense();
            licBuffer = new byte[Marshal.SizeOf(lic) * maxLicenses];

            // This equals imageSize and serves both as the size of each plate buffer and as the
            // size of the scratch array for the picture copies.
            int tempBufferSize = height * lineWidth;

            // init all licenses
            for (i = 0; i < maxLicenses; i++)
            {
                // create license 
                lics = Marshal.AllocHGlobal(Marshal.SizeOf(lic));

                licenses[i] = new CalteLix.CalteLixLicense();
                licenses[i].PlateImage.Data = Marshal.AllocHGlobal(tempBufferSize);
                licenses[i].PlateImage.Len = tempBufferSize;
                licenses[i].Size = Marshal.SizeOf(lic);

                // copy license to unmanaged buffer
                Marshal.StructureToPtr(licenses[i], lics, false);
                // copy unmanaged internal structure to managed array
                Marshal.Copy(lics, licBuffer, i * Marshal.SizeOf(lic), Marshal.SizeOf(lic));
                // free internal unmanaged data
                Marshal.FreeHGlobal(lics);
            }

            tempBuffer = new byte[tempBufferSize];
            for (i = 0; i < numberOfPictures; i++)
            {
                dataPtr = Marshal.AllocHGlobal(imageSize);
                Marshal.Copy(dataPtrs[i], tempBuffer, 0, imageSize);
                Marshal.Copy(tempBuffer, 0, dataPtr, imageSize);
                dataUnmanaged[i] = dataPtr;
            }
            licNumber = maxLicenses;

			ret = (EngineError)DllFunctions.CalteLixReadMultiLicenseMultiImage(m_Handle, height, width, lineWidth, numberOfPictures, dataUnmanaged, ref licNumber, licBuffer);

            for (i = 0; i < licNumber; i++)
            {
                // create license unmanaged object
                lics = Marshal.AllocHGlobal(Marshal.SizeOf(lic));
                Marshal.Copy(licBuffer, i * Marshal.SizeOf(lic), lics, Marshal.SizeOf(lic));
                lic = (CalteLixLicense)Marshal.PtrToStructure(lics, typeof(CalteLixLicense));
                licenseList[i].SetLicense(ref lic);

                Marshal.FreeHGlobal(lics);
            }

            // Cleanup happens only after unpacking, because the engine's records refer to these
            // plate buffers until SetLicense has copied them.
            for (i = 0; i < maxLicenses; i++)
            {
                Marshal.FreeHGlobal(licenses[i].PlateImage.Data);
            }
            for (i = 0; i < numberOfPictures; i++)
            {
                dataPtr = dataUnmanaged[i];
                Marshal.FreeHGlobal(dataPtr);
            }
            numberOfLicenses = (short)licNumber;

            return ret;
        }

        /// <summary>
        /// Both native records need their arrays created before CopyLicense runs, because
        /// CopyLicense writes into them by index: 16 qualities and char boxes, 4 ROI values and 4
        /// bounding-box points.
        /// </summary>
        public Boolean IsLicenseBetter(License left, License right)
        {
            Boolean ret;
            CalteLixLicense leftNative; 
            CalteLixLicense rightNative;
            
            leftNative = new CalteLixLicense();
            leftNative.Qualities = new double[16];
            leftNative.Roi = new int[4];
            leftNative.Size = Marshal.SizeOf(leftNative);
            leftNative.BoundingBox = new CalteLixPoint[4];
            leftNative.CharBoxes = new CalteLixRectangle[16];
            
            rightNative = new CalteLixLicense();
            rightNative.Qualities = new double[16];
            rightNative.Roi = new int[4];
            rightNative.Size = Marshal.SizeOf(rightNative);
            rightNative.BoundingBox = new CalteLixPoint[4];
            rightNative.CharBoxes = new CalteLixRectangle[16];

            // Each License writes its private native copy into the prepared record, including a
            // fresh plate buffer when the stored plate has a positive area.
            left.CopyLicense(ref leftNative);
            right.CopyLicense(ref rightNative);

            if (DllFunctions.CalteLixIsLicenseBetter(ref leftNative, ref rightNative) == 1)
                ret = true;
            else ret = false;

            return ret;
        }

        /// <summary>
        /// Only constructs a managed Image; no engine handle is involved.
        /// </summary>
        public Image CreateImage(Int32 width, Int32 height)
        {
            return new Image(width, height);
        }

        /// <summary>
        /// Delegates to the Image itself, so pImg must already be non-null.
        /// </summary>
        public EngineError LoadImage(ref Image pImg, string file)
        {
            return pImg.LoadImage(file);
        }
    }
}
