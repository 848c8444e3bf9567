// Stand-in for the Intelbras NetSDK's native library (the calls 056's tag-manager part makes): each goes to the
// device stand-in, which knows no tag manager and answers with an error.
using System;

namespace NetSDKCS
{
    internal static class OriginalSDK
    {
        /// <summary>The error of the last failed call, read by NETClient.NetGetLastError.</summary>
        internal static string LastError;

        internal static IntPtr CLIENT_TagManagerStartFind(IntPtr lLoginID, ref NET_IN_TAGMANAGER_STARTFIND_INFO pInParam, ref NET_OUT_TAGMANAGER_STARTFIND_INFO pOutParam, int nWaitTime)
        {
            return TagManager(lLoginID, "STARTFIND", nWaitTime) ? lLoginID : IntPtr.Zero;
        }

        internal static bool CLIENT_TagManagerDoFind(IntPtr lLoginID, ref NET_IN_TAGMANAGER_DOFIND_INFO pInParam, ref NET_OUT_TAGMANAGER_DOFIND_INFO pOutParam, int nWaitTime)
        {
            return TagManager(lLoginID, "DOFIND", nWaitTime);
        }

        internal static bool CLIENT_TagManagerGetCaps(IntPtr lLoginID, ref NET_IN_TAGMANAGER_GETCAPS_INFO pInParam, ref NET_OUT_TAGMANAGER_GETCAPS_INFO pOutParam, int nWaitTime)
        {
            return TagManager(lLoginID, "GETCAPS", nWaitTime);
        }

        internal static bool CLIENT_TagManagerStopFind(IntPtr lLoginID)
        {
            return TagManager(lLoginID, "STOPFIND", 5000);
        }

        private static bool TagManager(IntPtr lLoginID, string call, int waittime)
        {
            string answer;
            return NETClient.Command(lLoginID, "TAGMANAGER\t" + call, waittime, out answer);
        }
    }
}
