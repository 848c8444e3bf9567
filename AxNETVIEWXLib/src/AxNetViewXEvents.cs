namespace AxNETVIEWXLib {
	using System;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// The handler delegates take (object sender, event object), matching the Windows Forms
	/// pattern. Their argument classes do not derive from EventArgs, though, so they cannot be used
	/// where EventArgs is expected.
	/// </summary>
	public delegate void _DNetViewXEvents_UserChangeEventHandler(object sender, _DNetViewXEvents_UserChangeEvent e);
	
	public delegate void _DNetViewXEvents_TalkStatusEventHandler(object sender, _DNetViewXEvents_TalkStatusEvent e);
	
	public delegate void _DNetViewXEvents_AlarmEventHandler(object sender, _DNetViewXEvents_AlarmEvent e);
	
	public delegate void _DNetViewXEvents_ClickSelEventHandler(object sender, _DNetViewXEvents_ClickSelEvent e);
	
	public delegate void _DNetViewXEvents_SearchRetEventHandler(object sender, _DNetViewXEvents_SearchRetEvent e);
	
	public delegate void _DNetViewXEvents_ExOutPutStatusEventHandler(object sender, _DNetViewXEvents_ExOutPutStatusEvent e);
	
	public delegate void _DNetViewXEvents_TempNotifyEventHandler(object sender, _DNetViewXEvents_TempNotifyEvent e);
	
	public delegate void _DNetViewXEvents_HumNotifyEventHandler(object sender, _DNetViewXEvents_HumNotifyEvent e);
	
	public delegate void _DNetViewXEvents_ServerRecordStatusEventHandler(object sender, _DNetViewXEvents_ServerRecordStatusEvent e);
	
	public delegate void _DNetViewXEvents_JPEGEventEventHandler(object sender, _DNetViewXEvents_JPEGEventEvent e);
	
	public delegate void _DNetViewXEvents_LinkStatusEventHandler(object sender, _DNetViewXEvents_LinkStatusEvent e);
	
	public delegate void _DNetViewXEvents_RecordFileNotifyEventHandler(object sender, _DNetViewXEvents_RecordFileNotifyEvent e);
	
	public delegate void _DNetViewXEvents_ClientRecordStatusEventHandler(object sender, _DNetViewXEvents_ClientRecordStatusEvent e);
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_UserChange
	/// </summary>
	public class _DNetViewXEvents_UserChangeEvent {
		/// <summary>
		/// Fields are public and mutable. A subscriber can change a value that later subscribers of
		/// the same event will then see, because one instance is shared across the invocation list.
		/// </summary>
		public int usernum;
		public _DNetViewXEvents_UserChangeEvent(int usernum) {
			this.usernum=usernum;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_TalkStatus
	/// </summary>
	public class _DNetViewXEvents_TalkStatusEvent {
		public int status;
		public _DNetViewXEvents_TalkStatusEvent(int status) {
			this.status=status;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_Alarm
	/// </summary>
	public class _DNetViewXEvents_AlarmEvent {
		public int type;
		public int channel;
		public _DNetViewXEvents_AlarmEvent(int type, int channel) {
			this.type=type;
			this.channel=channel;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_ClickSel
	/// </summary>
	public class _DNetViewXEvents_ClickSelEvent {
		public string url;
		public int channel;
		public _DNetViewXEvents_ClickSelEvent(string url, int channel) {
			this.url=url;
			this.channel=channel;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_SearchRet
	/// </summary>
	public class _DNetViewXEvents_SearchRetEvent {
		public string url;
		public string date;
		public string time;
		public int length;
		public string filename;
		public _DNetViewXEvents_SearchRetEvent(string url, string date, string time, int length, string filename) {
			this.url=url;
			this.date=date;
			this.time=time;
			this.length=length;
			this.filename=filename;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_ExOutPutStatus
	/// </summary>
	public class _DNetViewXEvents_ExOutPutStatusEvent {
		public int status;
		public _DNetViewXEvents_ExOutPutStatusEvent(int status) {
			this.status=status;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_TempNotify
	/// </summary>
	public class _DNetViewXEvents_TempNotifyEvent {
		public string temp;
		public _DNetViewXEvents_TempNotifyEvent(string temp) {
			this.temp=temp;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_HumNotify
	/// </summary>
	public class _DNetViewXEvents_HumNotifyEvent {
		public string hum;
		public _DNetViewXEvents_HumNotifyEvent(string hum) {
			this.hum=hum;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_ServerRecordStatus
	/// </summary>
	public class _DNetViewXEvents_ServerRecordStatusEvent {
		/// <summary>
		/// A single flag is forwarded as received. Its meaning comes from the control, and no state
		/// is kept between calls.
		/// </summary>
		public bool status;
		public _DNetViewXEvents_ServerRecordStatusEvent(bool status) {
			this.status=status;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_JPEGEvent
	/// </summary>
	public class _DNetViewXEvents_JPEGEventEvent {
		public bool status;
		public _DNetViewXEvents_JPEGEventEvent(bool status) {
			this.status=status;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_LinkStatus
	/// </summary>
	public class _DNetViewXEvents_LinkStatusEvent {
		public int status;
		public _DNetViewXEvents_LinkStatusEvent(int status) {
			this.status=status;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_RecordFileNotify
	/// </summary>
	public class _DNetViewXEvents_RecordFileNotifyEvent {
		/// <summary>
		/// The channel is stored as the short the control supplies, so its range is limited to
		/// Int16.
		/// </summary>
		public short channel;
		public string filetime;
		public string filename;
		/// <summary>
		/// The file size is an int, so sizes above Int32.MaxValue (2147483647) cannot be
		/// represented by this event.
		/// </summary>
		public int filesize;
		public _DNetViewXEvents_RecordFileNotifyEvent(short channel, string filetime, string filename, int filesize) {
			this.channel=channel;
			this.filetime=filetime;
			this.filename=filename;
			this.filesize=filesize;
		}
	}
	/// <summary>
	///This class contains the event arguments constructor for the event: _DNetViewXEvents_ClientRecordStatus
	/// </summary>
	public class _DNetViewXEvents_ClientRecordStatusEvent {
		public bool status;
		public _DNetViewXEvents_ClientRecordStatusEvent(bool status) {
			this.status=status;
		}
	}
	/// <summary>
	///Handles NetViewX's events and translates and forwards them to the attached AxNetViewX object
	/// </summary>
	[System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class AxNetViewXEventMulticaster: NETVIEWXLib._DNetViewXEvents {
		
		//the AxNetViewX object parent we'll raise events for
		private AxNetViewX parent;
		
		/// <summary>
		/// The parent is stored as given and never checked. A null parent only fails when the first
		/// event arrives, as a NullReferenceException inside the COM callback rather than here.
		/// </summary>
		public AxNetViewXEventMulticaster(AxNetViewX parent) { 
			this.parent = parent;
		}

        /// <summary>
        /// Every handler follows one pattern: copy the COM arguments into a new event object, then
        /// raise it on the parent with the parent as sender. Handlers therefore see the AxNetViewX
        /// wrapper as sender, not this multicaster or the raw control.
        /// </summary>
        public virtual void UserChange(int usernum)
        {
					_DNetViewXEvents_UserChangeEvent UserChangeEvent = new _DNetViewXEvents_UserChangeEvent(usernum);
					parent.RaiseOnUserChange(parent, UserChangeEvent);
        }
        public virtual void TalkStatus(int status)
        {
					_DNetViewXEvents_TalkStatusEvent TalkStatusEvent = new _DNetViewXEvents_TalkStatusEvent(status);
					parent.RaiseOnTalkStatus(parent, TalkStatusEvent);
        }
        /// <summary>
        /// StringMsg carries no arguments from the control, so a plain EventArgs is raised and no
        /// custom event class or delegate exists for it.
        /// </summary>
        public virtual void StringMsg()
        {
					System.EventArgs StringMsgEvent = new System.EventArgs();
					parent.RaiseOnStringMsg(parent, StringMsgEvent);
        }
        public virtual void Alarm(int type, int channel)
        {
					_DNetViewXEvents_AlarmEvent AlarmEvent = new _DNetViewXEvents_AlarmEvent(type, channel);
					parent.RaiseOnAlarm(parent, AlarmEvent);
        }
        public virtual void ClickSel(string url, int channel)
        {
					_DNetViewXEvents_ClickSelEvent ClickSelEvent = new _DNetViewXEvents_ClickSelEvent(url, channel);
					parent.RaiseOnClickSel(parent, ClickSelEvent);
        }
        /// <summary>
        /// Date, time and filename arrive as strings and are passed on unparsed. Their format is
        /// whatever the control sends, and a null string stays null.
        /// </summary>
        public virtual void SearchRet(string url, string date, string time, int length, string filename)
        {
					_DNetViewXEvents_SearchRetEvent SearchRetEvent = new _DNetViewXEvents_SearchRetEvent(url, date, time, length, filename);
					parent.RaiseOnSearchRet(parent, SearchRetEvent);
        }
        public virtual void ExOutPutStatus(int status)
        {
					_DNetViewXEvents_ExOutPutStatusEvent ExOutPutStatusEvent = new _DNetViewXEvents_ExOutPutStatusEvent(status);
					parent.RaiseOnExOutPutStatus(parent, ExOutPutStatusEvent);
        }
        /// <summary>
        /// The temperature reading comes as a string, not a number. Any conversion and its failure
        /// handling belong to the subscriber.
        /// </summary>
        public virtual void TempNotify(string temp)
        {
					_DNetViewXEvents_TempNotifyEvent TempNotifyEvent = new _DNetViewXEvents_TempNotifyEvent(temp);
					parent.RaiseOnTempNotify(parent, TempNotifyEvent);
        }
        /// <summary>
        /// Like the temperature reading, humidity arrives as text and is forwarded unchanged.
        /// </summary>
        public virtual void HumNotify(string hum)
        {
					_DNetViewXEvents_HumNotifyEvent HumNotifyEvent = new _DNetViewXEvents_HumNotifyEvent(hum);
					parent.RaiseOnHumNotify(parent, HumNotifyEvent);
        }
        public virtual void ServerRecordStatus(bool status)
        {
					_DNetViewXEvents_ServerRecordStatusEvent ServerRecordStatusEvent = new _DNetViewXEvents_ServerRecordStatusEvent(status);
					parent.RaiseOnServerRecordStatus(parent, ServerRecordStatusEvent);
        }
        public virtual void JPEGEvent(bool status)
        {
					_DNetViewXEvents_JPEGEventEvent JPEGEventEvent = new _DNetViewXEvents_JPEGEventEvent(status);
					parent.RaiseOnJPEGEvent(parent, JPEGEventEvent);
        }
        public virtual void LinkStatus(int status)
        {
					_DNetViewXEvents_LinkStatusEvent LinkStatusEvent = new _DNetViewXEvents_LinkStatusEvent(status);
					parent.RaiseOnLinkStatus(parent, LinkStatusEvent);
        }
        /// <summary>
        /// Channel is a short here, while the other channel-bearing events use int. The signature
        /// must match the COM interface exactly, so the parameter type cannot be widened.
        /// </summary>
        public virtual void RecordFileNotify(short channel, string filetime, string filename, int filesize)
        {
					_DNetViewXEvents_RecordFileNotifyEvent RecordFileNotifyEvent = new _DNetViewXEvents_RecordFileNotifyEvent(channel, filetime, filename, filesize);
					parent.RaiseOnRecordFileNotify(parent, RecordFileNotifyEvent);
        }
        public virtual void ClientRecordStatus(bool status)
        {
					_DNetViewXEvents_ClientRecordStatusEvent ClientRecordStatusEvent = new _DNetViewXEvents_ClientRecordStatusEvent(status);
					parent.RaiseOnClientRecordStatus(parent, ClientRecordStatusEvent);
        }

	}
}
