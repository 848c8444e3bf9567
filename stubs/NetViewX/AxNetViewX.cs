// Stand-in for the NetViewX OCX's ActiveX host AxNetViewX (aximp's AxHost class), for 001: a plain control (Mono's
// AxHost hosts no ActiveX) whose .NET events the event multicaster raises through the RaiseOn... methods.
using System;
using System.Windows.Forms;

namespace AxNETVIEWXLib
{
    /// <summary>
    /// Unlike the aximp wrapper, which derives from AxHost and creates the multicaster and connects
    /// it to the ActiveX control in its CreateSink override, this class connects nothing itself. It
    /// also exposes none of the control's properties or methods, only the events and their Raise
    /// methods.
    /// </summary>
    public class AxNetViewX : Control
    {
        public event _DNetViewXEvents_UserChangeEventHandler OnUserChange;
        public event _DNetViewXEvents_TalkStatusEventHandler OnTalkStatus;
        public event EventHandler OnStringMsg;
        public event _DNetViewXEvents_AlarmEventHandler OnAlarm;
        public event _DNetViewXEvents_ClickSelEventHandler OnClickSel;
        public event _DNetViewXEvents_SearchRetEventHandler OnSearchRet;
        public event _DNetViewXEvents_ExOutPutStatusEventHandler OnExOutPutStatus;
        public event _DNetViewXEvents_TempNotifyEventHandler OnTempNotify;
        public event _DNetViewXEvents_HumNotifyEventHandler OnHumNotify;
        public event _DNetViewXEvents_ServerRecordStatusEventHandler OnServerRecordStatus;
        public event _DNetViewXEvents_JPEGEventEventHandler OnJPEGEvent;
        public event _DNetViewXEvents_LinkStatusEventHandler OnLinkStatus;
        public event _DNetViewXEvents_RecordFileNotifyEventHandler OnRecordFileNotify;
        public event _DNetViewXEvents_ClientRecordStatusEventHandler OnClientRecordStatus;

        internal void RaiseOnUserChange(object sender, _DNetViewXEvents_UserChangeEvent e) { OnUserChange?.Invoke(sender, e); }
        internal void RaiseOnTalkStatus(object sender, _DNetViewXEvents_TalkStatusEvent e) { OnTalkStatus?.Invoke(sender, e); }
        internal void RaiseOnStringMsg(object sender, EventArgs e) { OnStringMsg?.Invoke(sender, e); }
        internal void RaiseOnAlarm(object sender, _DNetViewXEvents_AlarmEvent e) { OnAlarm?.Invoke(sender, e); }
        internal void RaiseOnClickSel(object sender, _DNetViewXEvents_ClickSelEvent e) { OnClickSel?.Invoke(sender, e); }
        internal void RaiseOnSearchRet(object sender, _DNetViewXEvents_SearchRetEvent e) { OnSearchRet?.Invoke(sender, e); }
        internal void RaiseOnExOutPutStatus(object sender, _DNetViewXEvents_ExOutPutStatusEvent e) { OnExOutPutStatus?.Invoke(sender, e); }
        internal void RaiseOnTempNotify(object sender, _DNetViewXEvents_TempNotifyEvent e) { OnTempNotify?.Invoke(sender, e); }
        internal void RaiseOnHumNotify(object sender, _DNetViewXEvents_HumNotifyEvent e) { OnHumNotify?.Invoke(sender, e); }
        internal void RaiseOnServerRecordStatus(object sender, _DNetViewXEvents_ServerRecordStatusEvent e) { OnServerRecordStatus?.Invoke(sender, e); }
        internal void RaiseOnJPEGEvent(object sender, _DNetViewXEvents_JPEGEventEvent e) { OnJPEGEvent?.Invoke(sender, e); }
        internal void RaiseOnLinkStatus(object sender, _DNetViewXEvents_LinkStatusEvent e) { OnLinkStatus?.Invoke(sender, e); }
        internal void RaiseOnRecordFileNotify(object sender, _DNetViewXEvents_RecordFileNotifyEvent e) { OnRecordFileNotify?.Invoke(sender, e); }
        internal void RaiseOnClientRecordStatus(object sender, _DNetViewXEvents_ClientRecordStatusEvent e) { OnClientRecordStatus?.Invoke(sender, e); }
    }
}
