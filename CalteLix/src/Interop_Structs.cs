using System;
using System.Runtime.InteropServices;

namespace CalteLix {

    /// <summary>
    /// These sizes must match the fixed array lengths in the native structures, since they set the
    /// marshalled layout of CalteLixLicense.
    /// </summary>
    internal static class Constants {
        /// <summary>
        /// The limits for several plates and several images are set here together with the
        /// per-plate sizes.
        /// </summary>
        internal const int MAX_MULTI_LICENSES = 50;
        internal const int MAX_MULTI_IMAGES = 5000;
        internal const int LICENSE_SIZE = 16;
        internal const int COUNTRY_SIZE = 16;
        internal const int BOX_POINTS = 4;
    }

    /**
     * \brief  Engine error codes.
     */
    public enum EngineError {

        /**
         * Operation is successful.
         */
        SLPR_OK = 0, 

        /**
         * Unexpected error
         */
        SLPR_UNEXPECTED_ERROR = 0x1001, 

        /**
         * API is already initialized
         */
        SLPR_INITIALIZED = 0x1002,

        /**
         * API is not initialized
         */
        SLPR_NOT_INITIALIZED = 0x1003,

        /**
         * Failure in image inspection 
         */
        SLPR_BAD_IMAGE = 0x1004,

        /**
         * Bad input parameters to function
         */
        SLPR_BAD_PARAMETERS = 0x1005,

        /**
         * The mixer file for plate processing is missing
         */
        SLPR_MIXER_FILE_NOT_FOUND = 0x1006,

        /**
         * Licensing error
         */
        SLPR_LICENSING_ERROR = 0x1007,

        /**
         * Corrupted or missing - Global speculative feature file.
         */
        SLPR_BAD_GLOBAL_SPEC = 0x0101,

        /**
         * Corrupted or missing - Grammar feature file.
         */
        SLPR_CORRUPTED_GRAMMAR_FILE = 0x0201,

        /**
         * Corrupted or missing - Production feature files in grammar file. Check version compatibility.
         */
        SLPR_BAD_PRODUCTION_SPEC = 0x0202,

        /**
         * Corrupted or missing - Calligraphy (Right to left language) feature file.
         */
        SLPR_CORRUPTED_CALLIGRAPHY_FILE = 0x0301,

        /**
         * Corrupted or missing - Calligraphy (Right to left language) production feature files. Check version compatibility.
         */
        SLPR_BAD_CALLIGRAPHY_SPEC = 0x0302,

        /**
         * Happens when loading both calligraphy & grammar features from the same file (incompatible with grammar).
         */
        SLPR_BAD_GRAMMAR_SPEC = 0x0303,

        /**
         * Corrupted Region (country) specific feature file
         */
        SLPR_BAD_REGION_GLOBAL_SPEC = 0x0401,

        /** 
         * Corrupted calligraphy Region (country) specific feature file
         */
        SLPR_BAD_REGION_CALLIGRAPHY_SPEC = 0x0402
    }

    /**
     *  \ Important: packing is very important in defining the structures. Some compilers add padding before char/string in the structures. Consider this before data is shifted.
     */

    /**
     * \ struct is used to position the data in memory. Added using the pack attribute is by multiple of byte.
     *  \note This is done in order to prevent bad memory access. Some compilers add padding before char/string in the structures.
     * Consider this before data is shifted.
     */
    [StructLayout(LayoutKind.Sequential, Pack= 1), Serializable]
    internal struct CalteLixImage {
        /// <summary>
        /// Length of image
        /// </summary>
        internal int Len;

        /// <summary>
        /// Image data in grayscale
        /// </summary>
        internal IntPtr Data; 

        /// <summary>
        /// Image height in pixels
        /// </summary>
        internal int Height; 

        /// <summary>
        /// Image width in pixels
        /// </summary>
        internal int Width;

        /// <summary>
        /// Image linewidth in bytes
        /// </summary>
        internal int LineWidth; 
    }

    /**
     * \ struct is used to position the data in memory. Added using the pack attribute is by multiple of byte.
     *  \note This is done in order to prevent bad memory access. Some compilers add padding before char/string in the structures.
     * Consider this before data is shifted.
     */
    [StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
    internal struct CalteLixLicense 
    {

        /// <summary>
        /// Size of this structure
        /// </summary>
        internal int Size; 

        /// <summary>
        /// License plate number in UTF-8
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.LICENSE_SIZE)]
        internal string License; 

        /// <summary>
        /// Number of recognized characters in license plate
        /// </summary>
        internal int NumberOfChars; 
    
        /// <summary>
        /// Recognized characters in UTF-8
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst= Constants.LICENSE_SIZE)]
        internal string Chars; 

        /// <summary>
        /// Quality of characters recognition, length of NumberOfChars
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.LICENSE_SIZE)]
        internal double[] Qualities;

        /// <summary>
        /// True if grammar check succeeded
        /// False - otherwise
        /// </summary>
        internal char IsGrammarOk; 

        /// <summary>
        /// Average quality of characters recognition
        /// </summary>
        internal double AvgQuality;

        /// <summary>
        /// Number of unknown chars in license plate
        /// </summary>
        internal int NumberOfUnknownChars;

        /// <summary>
        /// Country of license plate
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.COUNTRY_SIZE)]
        internal string Country; 

        /// <summary>
        /// Region of interest of license plate
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        internal int[] Roi;

        /// <summary>
        /// Plate image
        /// </summary>
        internal CalteLixImage PlateImage;

        /// <summary>
        /// bounding box of detected plate [4]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.BOX_POINTS)]
        internal CalteLixPoint[] BoundingBox; 

        /// <summary>
        ///  boundary rectangles of characters
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.LICENSE_SIZE)]
        internal CalteLixRectangle[] CharBoxes;

        /// <summary>
        /// Code page of license plate
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr,SizeConst = Constants.LICENSE_SIZE)]
        internal string CodePage;

        /// <summary>
        /// Last field of the native layout; removing it would shift the structure's size seen by
        /// the engine.
        /// </summary>
        internal int BestImage;
    }

    /**
     * \ struct is used to position the data in memory. Added using the pack attribute is by multiple of byte.
     *  \note This is done in order to prevent bad memory access. Some compilers add padding before char/string in the structures.
     * Consider this before data is shifted.
     */
    [StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
    internal struct CalteLixPoint {

        /// <summary>
        /// x coordinate
        /// </summary>
        internal int X;

        /// <summary>
        /// Y coordinate
        /// </summary>
        internal int Y;
    }

    /**
     * \ struct is used to position the data in memory. Added using the pack attribute is by multiple of byte.
     *  \note This is done in order to prevent bad memory access. Some compilers add padding before char/string in the structures.
     * Consider this before data is shifted.
     */
    [StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
    internal struct CalteLixRectangle {

        /// <summary>
        /// The top left corner of the box
        /// </summary>
        internal CalteLixPoint TopLeft;

        /// <summary>
        /// The bottom right corner of the box
        /// </summary>
        internal CalteLixPoint BottomRight;
    }

}
