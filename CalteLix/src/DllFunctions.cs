/*
 * Declares the native entry points of CalteLix.dll that Engine wraps: engine start and stop,
 * single-plate and multi-plate reads from pixel buffers, a BMP file or a region of interest, a
 * comparison of two plates, and image create, destroy, load, save and crop. Raw pixels go to the
 * engine as IntPtr buffers the caller allocates and frees. Structures are passed by ref so the
 * native side can read and fill them in place. The multi-plate reads take the result records
 * packed into one byte array, with the record count passed by ref so the engine can report how
 * many it filled.
 */
using CalteLix;
using System.Drawing;
using System;
using System.Runtime.InteropServices;

namespace CalteLix
{
    /// <summary>
    /// P/Invoke declarations for CalteLix.dll. Every entry uses the Cdecl calling convention and,
    /// apart from CalteLixCropRectangle, returns a code that callers cast to EngineError.
    /// </summary>
    internal class DllFunctions
    {
        /// <summary>
        /// The handle goes by ref so the native side can write it. Engine keeps it in a static
        /// field and passes that value to every read call that takes a handle.
        /// </summary>
        [DllImport("CalteLix.dll",
                 EntryPoint = "CalteLixInitialize",
                 CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixInitialize(ref Int32 handle);

        /// <summary>
        /// Takes the handle by value, the same value Initialize wrote, and hands nothing back but
        /// the result code.
        /// </summary>
        [DllImport("CalteLix.dll",
                 EntryPoint = "CalteLixTerminate",
                 CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixTerminate(Int32 handle);

        /// <summary>
        /// This is the only engine-level call besides the image helpers that takes no handle, so it
        /// does not depend on Initialize having stored one.
        /// </summary>
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixRunMixer",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixRunMixer();


        // Read license fro pixel data
		[DllImport("CalteLix.dll",
				 EntryPoint = "CalteLixReadLicense",
				 CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadLicense(Int32 handle, Int32 height, Int32 width, Int32 lineWidth, IntPtr dataPtr, ref CalteLixLicense license);

        // Read license fro pixel data
		[DllImport("CalteLix.dll",
				EntryPoint = "CalteLixReadLicenseMultiImage",
				CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadLicenseMultiImage(Int32 handle, Int32 height, Int32 width, Int32 lineWidth, Int32 numberOfPictures, IntPtr[] dataPtrs, ref CalteLixLicense license);


        // Read license from file
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixReadLicenseFromBmp",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadLicenseFromBmp(Int32 handle, string file, ref CalteLixLicense license);

        // Read license from rectangle and pixel data
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixReadLicenseFromRoi",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadLicenseFromRoi(Int32 handle, Int32 height, Int32 width, Int32 lineWidth, IntPtr dataPtr, ref CalteLixRectangle roi, ref CalteLixLicense license);


        // Read multiLicense with pixel data
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixReadMultiLicense",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadMultiLicense(Int32 handle, Int32 height, Int32 width, Int32 lineWidth, IntPtr dataPtr, ref Int32 numberOfLicenses, byte[] licenseArray);


        // Read multiLicense with pixel data
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixReadMultiLicenseMultiImage",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixReadMultiLicenseMultiImage(Int32 handle, Int32 height, Int32 width, Int32 lineWidth, Int32 numberOfPictures, IntPtr[] dataPtrs, ref Int32 numberOfLicenses, byte[] licenseArray);


        /// <summary>
        /// The engine's answer is an integer. Engine.IsLicenseBetter counts only a return of 1 as
        /// true, and treats every other value, error codes included, as false.
        /// </summary>
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixIsLicenseBetter",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixIsLicenseBetter(ref CalteLixLicense left, ref CalteLixLicense right);


        // Image support

        // Create image
        [DllImport("CalteLix.dll",
				EntryPoint = "CalteLixCreateImage",
				CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixCreateImage(ref CalteLixImage image, Int32 width, Int32 height);

        // Destroy image
        [DllImport("CalteLix.dll",
				EntryPoint = "CalteLixDestroyImage",
				CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixDestroyImage(ref CalteLixImage image);

        // Load image from file
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixLoadImage",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixLoadImage(string file, ref CalteLixImage image);

        // Save image to file
        [DllImport("CalteLix.dll",
				EntryPoint = "CalteLixSaveToBmp",
				CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CalteLixSaveToBmp(ref CalteLixImage image, string file);

        /// <summary>
        /// Returns void, so a crop gives the caller no result code. The destination image is passed
        /// by ref, first, and the source and rectangle follow.
        /// </summary>
        [DllImport("CalteLix.dll",
                EntryPoint = "CalteLixCropRectangle",
                CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CalteLixCropRectangle(ref CalteLixImage imageDst, ref CalteLixImage imageSrc, ref CalteLixRectangle roi);
    }

}
