// Stand-in for the Intelbras NetSDK wrapper (NetSDKCS): the callbacks, enums and structs that 036, 024 and 056 use.
using System;
using System.Runtime.InteropServices;

namespace NetSDKCS
{
    public delegate void fDisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
    public delegate void fHaveReConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser);
    public delegate int fAnalyzerDataCallBack(IntPtr lAnalyzerHandle, uint dwEventType, IntPtr pEventInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved);
    public delegate bool fMessCallBackEx(int lCommand, IntPtr lLoginID, IntPtr pBuf, uint dwBufLen, IntPtr pchDVRIP, int nDVRPort, bool bAlarmAckFlag, int nEventID, IntPtr dwUser);

    public enum EM_LOGIN_SPAC_CAP_TYPE { TCP }
    public enum EM_CtrlType { MANUAL_SNAP, ACCESS_OPEN, ACCESS_CLOSE }
    public enum EM_DEVICE_STATE { DOOR }
    public enum EM_NET_DOOR_STATUS_TYPE { OPEN = 1, CLOSE = 2 }
    public enum EM_ACCESS_CTL_EVENT_TYPE { UNKNOWN, ENTRY, EXIT }
    public enum EM_ACCESSCTLCARD_TYPE { }
    public enum EM_ACCESS_DOOROPEN_METHOD { }

    public enum EM_ALARM_TYPE
    {
        ALARM_ALARM_EX = 0x2101, ALARM_MOTION, ALARM_VIDEOLOST, ALARM_BLIND, ALARM_DISKFULL = 0x2106, ALARM_DISKERROR,
        TRAFFIC_FLOW_STAT, TRAFFICJUNCTION, TRAFFIC_OVERLINE, ALARM_ACCESS_CTL_EVENT
    }

    public enum EM_EVENT_IVS_TYPE : uint
    {
        ALL = 1, TRAFFIC_RUNREDLIGHT, TRAFFICJUNCTION, TRAFFIC_OVERSPEED, TRAFFIC_UNDERSPEED, TRAFFIC_MANUALSNAP,
        TRAFFIC_PARKINGSPACEPARKING, TRAFFIC_PARKINGSPACENOPARKING, TRAFFIC_OVERLINE, TRAFFIC_RETROGRADE,
        TRAFFIC_WRONGROUTE, TRAFFIC_CROSSLANE, TRAFFIC_OVERYELLOWLINE, TRAFFIC_YELLOWPLATEINLANE,
        TRAFFIC_PEDESTRAINPRIORITY, TRAFFIC_VEHICLEINROUTE, TRAFFIC_VEHICLEINBUSROUTE, TRAFFIC_BACKING,
        TRAFFIC_WITHOUT_SAFEBELT
    }

    /// <summary>
    /// Empty in this stub, whereas the real NET_DEVICEINFO_Ex carries device data such as the
    /// serial number and channel counts. Login never fills it in.
    /// </summary>
    public struct NET_DEVICEINFO_Ex { }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_MANUAL_SNAP_PARAMETER
    {
        public int nChannel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string bySequence;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] public byte[] byReserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CTRL_ACCESS_OPEN
    {
        public uint dwSize;
        public int nChannelID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szUserID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_CTRL_ACCESS_CLOSE
    {
        public uint dwSize;
        public int nChannelID;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_DOOR_STATUS_INFO
    {
        public uint dwSize;
        public int nChannel;
        public EM_NET_DOOR_STATUS_TYPE emStateType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_ALARM_ACCESS_CTL_EVENT_INFO
    {
        public int nDoor;
        public EM_ACCESS_CTL_EVENT_TYPE emEventType;
        public bool bStatus;
        public EM_ACCESSCTLCARD_TYPE emCardType;
        public EM_ACCESS_DOOROPEN_METHOD emOpenMethod;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szCardNo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] szPwd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] szUserID;
        public int nErrorCode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_TIME_EX
    {
        public uint dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond;

        public override string ToString()
        {
            return string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_EVENT_FILE_INFO
    {
        public uint nGroupId;
        public byte bIndex, bCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_TRAFFIC_CAR_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPlateNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPlateColor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szPlateType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szVehicleColor;
        public int nLane;
        public IntPtr szDeviceAddress;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_PIC_INFO
    {
        public uint dwOffSet, dwFileLenth;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NET_MSG_OBJECT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] szObjectSubType;
        public NET_PIC_INFO stPicInfo;
    }

    /// <summary>The traffic events: one layout, the vehicle block named stTrafficCar (or stuTrafficCar below).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class NET_DEV_EVENT_TRAFFIC_INFO
    {
        /// <summary>
        /// Much shorter than the real SDK's traffic event structs, which begin with channel and
        /// name fields before the time. This layout matches only what Snap in this stub writes, not
        /// the memory that the real library hands to callbacks.
        /// </summary>
        public NET_TIME_EX UTC;
        public NET_EVENT_FILE_INFO stuFileInfo;
        public NET_TRAFFIC_CAR_INFO stTrafficCar;
        public NET_MSG_OBJECT stuVehicle, stuObject;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class NET_DEV_EVENT_TRAFFIC_STU_INFO
    {
        public NET_TIME_EX UTC;
        public NET_EVENT_FILE_INFO stuFileInfo;
        public NET_TRAFFIC_CAR_INFO stuTrafficCar;
        public NET_MSG_OBJECT stuVehicle, stuObject;
    }

    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_RUNREDLIGHT_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFICJUNCTION_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_OVERSPEED_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_UNDERSPEED_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_MANUALSNAP_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_PARKINGSPACEPARKING_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_PARKINGSPACENOPARKING_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_OVERLINE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_RETROGRADE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_WRONGROUTE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_CROSSLANE_INFO : NET_DEV_EVENT_TRAFFIC_STU_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_OVERYELLOWLINE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_YELLOWPLATEINLANE_INFO : NET_DEV_EVENT_TRAFFIC_STU_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_PEDESTRAINPRIORITY_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_VEHICLEINROUTE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_VEHICLEINBUSROUTE_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_IVS_TRAFFIC_BACKING_INFO : NET_DEV_EVENT_TRAFFIC_INFO { }
    [StructLayout(LayoutKind.Sequential)] public class NET_DEV_EVENT_TRAFFIC_WITHOUT_SAFEBELT : NET_DEV_EVENT_TRAFFIC_STU_INFO { }

    /// <summary>
    /// These in/out parameter structs are empty here, unlike the real ones, which carry a dwSize
    /// field and the query data. OriginalSDK in this stub never reads or fills them.
    /// </summary>
    public struct NET_IN_TAGMANAGER_STARTFIND_INFO { }
    public struct NET_OUT_TAGMANAGER_STARTFIND_INFO { }
    public struct NET_IN_TAGMANAGER_DOFIND_INFO { }
    public struct NET_OUT_TAGMANAGER_DOFIND_INFO { }
    public struct NET_IN_TAGMANAGER_GETCAPS_INFO { }
    public struct NET_OUT_TAGMANAGER_GETCAPS_INFO { }
}
