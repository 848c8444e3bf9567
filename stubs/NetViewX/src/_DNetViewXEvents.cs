// Stand-in for the NetViewX OCX's COM event interface (NETVIEWXLib interop), for 001: the events its sink receives.
namespace NETVIEWXLib
{
    public interface _DNetViewXEvents
    {
        void UserChange(int usernum);
        void TalkStatus(int status);
        void StringMsg();
        void Alarm(int type, int channel);
        void ClickSel(string url, int channel);
        void SearchRet(string url, string date, string time, int length, string filename);
        void ExOutPutStatus(int status);
        void TempNotify(string temp);
        void HumNotify(string hum);
        void ServerRecordStatus(bool status);
        void JPEGEvent(bool status);
        void LinkStatus(int status);
        void RecordFileNotify(short channel, string filetime, string filename, int filesize);
        void ClientRecordStatus(bool status);
    }
}
