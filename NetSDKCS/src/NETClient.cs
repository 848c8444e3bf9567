using NetSDKCS;

namespace NetSDKCS
{
    /// <summary>
    /// Tag management
    /// 
    /// </summary>
    public static partial class NETClient
    {
        /// <summary>
        /// Open a named devices entry query. 
        /// </summary>
        /// <param name="lLoginID">Login ID return by CLIENT_LoginEx2</param>
        /// <param name="pInParam">Pointer to input structure, details please ref <see cref="NetSDKCS.NET_IN_TAGMANAGER_STARTFIND_INFO"/></param>
        /// <param name="pOutParam">Pointer to output structure, details please ref <see cref="NetSDKCS.NET_OUT_TAGMANAGER_STARTFIND_INFO"/></param>
        /// <param name="nWaitTime">Timeout period for keepaliving.</param>
        /// <returns>The query handle，return 0 whlie error,details please call <see cref="NetSDKCS.NETClient.GetLastError()"/></returns>
        public static System.IntPtr TagManagerStartFind(System.IntPtr lLoginID, ref NET_IN_TAGMANAGER_STARTFIND_INFO pInParam,
            ref NET_OUT_TAGMANAGER_STARTFIND_INFO pOutParam, int nWaitTime)
        {
            System.IntPtr lRet = System.IntPtr.Zero;

            // Both structures are passed by reference, so pOutParam holds whatever the native
            // library wrote into it once this returns.
            lRet = OriginalSDK.CLIENT_TagManagerStartFind(lLoginID, ref pInParam, ref pOutParam, nWaitTime);
            // The error is recorded straight after the native call and before returning, so the
            // caller's next GetLastError call reports this request. A zero handle means the query
            // failed to open.
            NetGetLastError(lRet);
            return lRet;
        }

        /// <summary>
        /// Named devices entries query
        ///
        /// </summary>
        /// <param name="lLoginID">Login ID return by CLIENT_LoginEx2</param>
        /// <param name="pInParam">Pointer to input structure, details please ref <see cref="NetSDKCS.NET_IN_TAGMANAGER_DOFIND_INFO"/></param>
        /// <param name="pOutParam">Pointer to output structure, details please ref <see cref="NetSDKCS.NET_OUT_TAGMANAGER_DOFIND_INFO"/></param>
        /// <param name="nWaitTime">Timeout period for keepaliving.</param>

        public static bool TagManagerDoFind(System.IntPtr lLoginID, ref NET_IN_TAGMANAGER_DOFIND_INFO pInParam, ref NET_OUT_TAGMANAGER_DOFIND_INFO pOutParam, int nWaitTime)
        {
            bool bRet = false;

            bRet = OriginalSDK.CLIENT_TagManagerDoFind(lLoginID, ref pInParam, ref pOutParam, nWaitTime);
            // Only a false result means failure; the error is recorded before returning, as in the
            // start call.
            NetGetLastError(bRet);
            return bRet;
        }

        /// <summary>
        /// Get capability value
        /// 
        /// </summary>
        /// <param name="lLoginID">Login ID return by CLIENT_LoginEx2</param>
        /// <param name="pInParam">Pointer to input structure, details please ref <see cref="NetSDKCS.NET_IN_TAGMANAGER_GETCAPS_INFO"/></param>
        /// <param name="pOutParam">Pointer to output structure, details please ref <see cref="NetSDKCS.NET_OUT_TAGMANAGER_GETCAPS_INFO"/></param>
        /// <param name="nWaitTime">Timeout period for keepaliving.</param>

        public static bool TagManagerGetCaps(System.IntPtr lLoginID, ref NET_IN_TAGMANAGER_GETCAPS_INFO pInParam, ref NET_OUT_TAGMANAGER_GETCAPS_INFO pOutParam, int nWaitTime)
        {
            bool bRet = false;

            bRet = OriginalSDK.CLIENT_TagManagerGetCaps(lLoginID, ref pInParam, ref pOutParam, nWaitTime);
            // Capabilities in pOutParam are only meaningful when this result is true.
            NetGetLastError(bRet);
            return bRet;
        }

        /// <summary>
        /// Close a named devices entry query
        /// </summary>
        /// <param name="lLoginID">Login ID return by CLIENT_LoginEx2</param>
        /// <returns>Task return true ,while error return false,details please call <see cref="NetSDKCS.NETClient.GetLastError()"/></returns>

        public static bool TagManagerStopFind(System.IntPtr lLoginID)
        {
            bool bRet = false;

            bRet = OriginalSDK.CLIENT_TagManagerStopFind(lLoginID);
            // The error is recorded here in the same way, so a failed close can also be checked
            // with GetLastError.
            NetGetLastError(bRet);
            return bRet;
        }

    }
}
