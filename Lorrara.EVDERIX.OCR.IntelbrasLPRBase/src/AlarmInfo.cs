using NetSDKCS;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPRBase
{
    /// <summary>A START or STOP of an alarm on one channel.</summary>
    public class AlarmInfo
    {
        public EM_ALARM_TYPE AlarmType;
        public long ID;
        public string Time;
        public int Channel;
        public int Status;
        public string Message;
    }
}
