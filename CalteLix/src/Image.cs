using System;
using System.Drawing;

namespace CalteLix {

    /// <summary>
    /// A public structure for the image.
    /// An image consists of a pointer to the Buffer, its length in bytes, the buffer itself, height, width and linewidth.
    /// </summary>
    public class Image {
        /// <summary>
        /// Create a new empty image.
        /// </summary>
        public Image()
        {
            BufferPtr = IntPtr.Zero;
            Len = Width = LineWidth = Height = 0;
        }

        /// <summary>
        /// Create a new image for storage purposes with specified width and height.
        /// </summary>
        /// <param name="width">Width of the new image.</param>
        /// <param name="height">Height of the new image.</param>
        public Image(int width, int height)
        {
            BufferPtr = IntPtr.Zero;
            InitializeSLPRImage(width, height);
        }
        ~Image()
        {
            // The destructor frees the managed copy's unmanaged block first and then asks the
            // engine to release the image it allocated, so each allocation is owned by exactly one
            // side.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(BufferPtr);
            DllFunctions.CalteLixDestroyImage(ref m_LibImage);
        }

        /// <summary>
        /// Replaces this image with a copy of an engine image; the engine image stays owned by the
        /// caller, who must destroy it afterwards.
        /// </summary>
        internal void Update(CalteLixImage pImage) {
            // The new engine image is sized by line width rather than width, so the full padded
            // rows fit when copied in.
            InitializeSLPRImage(pImage.LineWidth, pImage.Height);
            Height = pImage.Height;
            Width = pImage.Width;
            LineWidth = pImage.LineWidth;
            Len = pImage.Len;

            // Staging through a managed array copies unmanaged to unmanaged; for a 100-byte line
            // width and 50 rows this moves 5000 bytes.
            byte[] pData = new byte[pImage.LineWidth * pImage.Height];
            System.Runtime.InteropServices.Marshal.Copy(pImage.Data, pData, 0, pImage.LineWidth * pImage.Height);
            System.Runtime.InteropServices.Marshal.Copy(pData, 0, m_LibImage.Data, pImage.LineWidth * pImage.Height);

            m_LibImage.Width     = pImage.Width;
            m_LibImage.Height    = pImage.Height;
            m_LibImage.LineWidth = pImage.LineWidth;
            // Len is recomputed from stride times height, so any padding at the end of each row
            // counts in the length.
            m_LibImage.Len       = pImage.LineWidth * pImage.Height;

            // The old unmanaged block is freed before BufferPtr is replaced, since
            // InitializeBuffer resets it to zero and the old pointer would otherwise be lost.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(BufferPtr);
            InitializeBuffer(LineWidth, Height);
            // BufferPtr holds a separate copy of the pixels; changing Buffer afterwards does not
            // change BufferPtr or the engine image.
            BufferPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(m_LibImage.Len);
            System.Runtime.InteropServices.Marshal.Copy(m_LibImage.Data, Buffer, 0, m_LibImage.Len);
            System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, BufferPtr, m_LibImage.Len);
        }

        /// <summary>
        /// cropping a specified rectangle of the image and update the dstImg.
        /// </summary>
        /// <param name="dstImg">The destination image - the updated ROI</param>
        /// <param name="roi">The rectangle to crop</param>
        public void CropRectangle(ref Image dstImg, Rectangle roi) {
            CalteLixRectangle rect;
            rect           = new CalteLixRectangle();
            // System.Drawing's Bottom and Right are exclusive edges (Y plus Height, X plus Width),
            // and they are passed through as they are.
            rect.BottomRight.Y = roi.Bottom;
            rect.BottomRight.X = roi.Right;
            rect.TopLeft.Y = roi.Top;
            rect.TopLeft.X= roi.Left;

            CalteLixImage pCropped;
            pCropped = new CalteLixImage();

            // The crop target is created at the full source size so any rectangle inside the
            // source fits.
            DllFunctions.CalteLixCreateImage(ref pCropped, m_LibImage.LineWidth, m_LibImage.Height);
            DllFunctions.CalteLixCropRectangle(ref pCropped, ref m_LibImage, ref rect);
            dstImg.Update(pCropped);
            // dstImg has already copied the pixels, so the temporary engine image can be released
            // here.
            DllFunctions.CalteLixDestroyImage(ref pCropped);
        }
       
        /// <summary>
        /// Save an image as a bitmap file to the specified path.
        /// </summary>
        /// <param name="file">The path for saving.</param>
        /// <returns> 0 if succeeded, otherwise failed. For further information, the returned value correlates with enum EngineError</returns>
        public EngineError SaveToBmp(string file) {
            return (EngineError) DllFunctions.CalteLixSaveToBmp(ref m_LibImage, file);
        }

        /// <summary>
        /// Load an image from a bitmap file.
        /// </summary>
        /// <param name="file">The path of the image to load.</param>
        /// <returns>0 if succeeded, otherwise failed. For further information, the returned value correlates with enum EngineError</returns>
        public EngineError LoadImage(string file) {
            // Any previous engine image is released and replaced with an empty one before loading
            // into it.
            InitializeSLPRImage(0, 0);
            EngineError ret = (EngineError) DllFunctions.CalteLixLoadImage(file, ref m_LibImage);
            if (ret != EngineError.SLPR_OK) return ret;
            // When the loader leaves Len at zero but reports a size, the length is derived from
            // stride times height, for example 640 by 480 gives 307200.
            if (m_LibImage.Height > 0 && m_LibImage.LineWidth > 0 && m_LibImage.Len == 0) m_LibImage.Len = m_LibImage.Height*m_LibImage.LineWidth;
            Height =     m_LibImage.Height;
            Width =      m_LibImage.Width;
            LineWidth = m_LibImage.LineWidth;
            Len =      m_LibImage.Len;
            System.Runtime.InteropServices.Marshal.FreeHGlobal(BufferPtr);
            InitializeBuffer(LineWidth, Height);
            // Buffer is filled before BufferPtr is allocated; both hold Len bytes, which match
            // Buffer's size only while Len equals LineWidth times Height.
            System.Runtime.InteropServices.Marshal.Copy(m_LibImage.Data, Buffer, 0, m_LibImage.Len);
            BufferPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(m_LibImage.Len);
            System.Runtime.InteropServices.Marshal.Copy(Buffer, 0, BufferPtr, m_LibImage.Len);
            return ret;
        }

        /// <summary>
        /// The stride is taken to equal the width here, while Len comes from whatever the engine
        /// reports on creation.
        /// </summary>
        private void InitializeSLPRImage(int width, int height) {
            DllFunctions.CalteLixDestroyImage(ref m_LibImage);
            m_LibImage = new CalteLixImage();
            DllFunctions.CalteLixCreateImage(ref m_LibImage, width, height);
            Height = height;
            Width = width;
            LineWidth = width;
            Len = m_LibImage.Len;
        }

        private void InitializeBuffer(int width, int height) {
            Buffer = new byte[width * height];
            BufferPtr = IntPtr.Zero;
        }

        /// <summary>
        /// Pointer to a buffer of image.
        /// </summary>
        public IntPtr BufferPtr;

        /// <summary>
        /// Length of the image.
        /// </summary>
        public int Len;

        /// <summary>
        /// Buffer data of the image.
        /// </summary>
        public byte[] Buffer;

        /// <summary>
        /// Height of the image.
        /// </summary>
        public int Height;

        /// <summary>
        /// Width of the image.
        /// </summary>
        public int Width;

        /// <summary>
        /// Bytes in each line of the image.
        /// </summary>
        public int LineWidth;

        internal CalteLixImage m_LibImage;
    }
}
