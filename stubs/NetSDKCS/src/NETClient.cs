// Stand-in for the Intelbras NetSDK wrapper (NetSDKCS) and its native library: the NETClient calls that 036 and 024
// make. It reaches the device stand-ins (stubs/Devices, NetSdkDevice) over TCP with a tab-separated line protocol:
// LOGIN user password, then commands answered "OK[\tvalue]" or "ERR\tmessage"; the device pushes "EVENT\t..." lines
// (SNAP channel utc plate base64-jpeg; ACCESS door ENTRY|EXIT card) that come back through the callbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace NetSDKCS
{
    public static partial class NETClient
    {
        private static readonly ConcurrentDictionary<IntPtr, Session> sessions = new ConcurrentDictionary<IntPtr, Session>();
        private static readonly ConcurrentDictionary<IntPtr, Picture> pictures = new ConcurrentDictionary<IntPtr, Picture>();
        private static int lastHandle;
        private static string lastError;
        private static fDisConnectCallBack disconnected;
        private static fHaveReConnectCallBack reconnected;
        private static fMessCallBackEx message;

        /// <summary>
        /// Init ignores dwUser and stuInitParam and loads no native library. The disconnect
        /// callback later gets IntPtr.Zero as its user value, whereas the real SDK hands back the
        /// dwUser given when the callback was registered.
        /// </summary>
        public static bool Init(fDisConnectCallBack cbDisConnect, IntPtr dwUser, object stuInitParam)
        {
            disconnected = cbDisConnect;
            return true;
        }

        /// <summary>
        /// As in Init, dwUser is dropped here. The reconnect callback is called with IntPtr.Zero,
        /// not with the value registered here as the real SDK does.
        /// </summary>
        public static void SetAutoReconnect(fHaveReConnectCallBack cbAutoConnect, IntPtr dwUser)
        {
            reconnected = cbAutoConnect;
        }

        /// <summary>
        /// dwUser is dropped here too. The message callback always receives IntPtr.Zero as its user
        /// value, unlike the real SDK.
        /// </summary>
        public static void SetDVRMessCallBack(fMessCallBackEx cbMessage, IntPtr dwUser)
        {
            message = cbMessage;
        }

        /// <summary>
        /// emSpecCap and pCapParam are ignored, and deviceInfo is never filled in, whereas the real
        /// SDK fills it on a successful login. Handles are counters from 1 upward that share one
        /// sequence with picture handles, not native pointers.
        /// </summary>
        public static IntPtr Login(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            var session = new Session(pchDVRIP, wDVRPort, pchUserName, pchPassword);
            var id = IntPtr.Zero;
            if (session.Connect())
                sessions[id = session.Id = NewHandle()] = session;
            NetGetLastError(id);
            return id;
        }

        public static IntPtr LoginWithHighLevelSecurity(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, EM_LOGIN_SPAC_CAP_TYPE emSpecCap, IntPtr pCapParam, ref NET_DEVICEINFO_Ex deviceInfo)
        {
            // This simply forwards to Login, so it behaves exactly like a plain login.
            return Login(pchDVRIP, wDVRPort, pchUserName, pchPassword, emSpecCap, pCapParam, ref deviceInfo);
        }

        public static bool Logout(IntPtr lLoginID)
        {
            Session session;
            var done = Find(lLoginID, out session) && sessions.TryRemove(lLoginID, out session);
            if (done)
                session.Close();
            NetGetLastError(done);
            return done;
        }

        public static IntPtr RealLoadPicture(IntPtr lLoginID, int nChannelID, uint dwAlarmType, bool bNeedPicFile, fAnalyzerDataCallBack cbAnalyzerData, IntPtr dwUser, IntPtr reserved)
        {
            Session session;
            var id = IntPtr.Zero;
            if (Find(lLoginID, out session))
                pictures[id = NewHandle()] = new Picture { Session = session, Channel = nChannelID, Callback = cbAnalyzerData, User = dwUser };
            NetGetLastError(id);
            return id;
        }

        public static bool StopLoadPic(IntPtr lAnalyzerHandle)
        {
            Picture picture;
            var done = pictures.TryRemove(lAnalyzerHandle, out picture);
            if (!done)
                OriginalSDK.LastError = "NET_INVALID_HANDLE: no picture subscription " + lAnalyzerHandle;
            NetGetLastError(done);
            return done;
        }

        /// <summary>Sends the control (MANUAL_SNAP, ACCESS_OPEN, ACCESS_CLOSE) with its channel to the device.</summary>
        public static bool ControlDevice(IntPtr lLoginID, EM_CtrlType emType, IntPtr param, int waittime)
        {
            string channel;
            // Only the three control types of this stub are read. Any type other than MANUAL_SNAP
            // or ACCESS_OPEN is read as NET_CTRL_ACCESS_CLOSE, whereas the real SDK handles many
            // control types, each with its own parameter struct.
            if (emType == EM_CtrlType.MANUAL_SNAP)
                channel = Marshal.PtrToStructure<NET_MANUAL_SNAP_PARAMETER>(param).nChannel.ToString();
            else if (emType == EM_CtrlType.ACCESS_OPEN)
            {
                var open = Marshal.PtrToStructure<NET_CTRL_ACCESS_OPEN>(param);
                channel = open.nChannelID + "\t" + open.szUserID;
            }
            else
                channel = Marshal.PtrToStructure<NET_CTRL_ACCESS_CLOSE>(param).nChannelID.ToString();
            string answer;
            return Command(lLoginID, emType + "\t" + channel, waittime, out answer);
        }

        /// <summary>Asks the device for the state of the door in nChannel (EM_DEVICE_STATE.DOOR).</summary>
        public static bool QueryDevState(IntPtr lLoginID, EM_DEVICE_STATE emType, ref object obj, Type typeName, int waittime)
        {
            // Only the door state is modelled here: obj must be a boxed NET_DOOR_STATUS_INFO,
            // typeName is ignored, and the device's answer must be an enum name. The real call
            // supports many state types.
            var info = (NET_DOOR_STATUS_INFO)obj;
            string answer;
            if (!Command(lLoginID, emType + "\t" + info.nChannel, waittime, out answer))
                return false;
            info.emStateType = (EM_NET_DOOR_STATUS_TYPE)Enum.Parse(typeof(EM_NET_DOOR_STATUS_TYPE), answer);
            obj = info;
            return true;
        }

        public static bool StartListen(IntPtr lLoginID)
        {
            string answer;
            return Command(lLoginID, "LISTEN", 5000, out answer);
        }

        public static bool StopListen(IntPtr lLoginID)
        {
            string answer;
            return Command(lLoginID, "UNLISTEN", 5000, out answer);
        }

        public static string GetLastError()
        {
            return lastError;
        }

        private static void NetGetLastError(IntPtr result)
        {
            NetGetLastError(result != IntPtr.Zero);
        }

        private static void NetGetLastError(bool result)
        {
            if (!result)
                lastError = OriginalSDK.LastError;
        }

        internal static bool Command(IntPtr lLoginID, string line, int waittime, out string answer)
        {
            Session session;
            answer = null;
            var done = Find(lLoginID, out session) && session.Request(line, waittime, out answer);
            NetGetLastError(done);
            return done;
        }

        private static bool Find(IntPtr lLoginID, out Session session)
        {
            if (sessions.TryGetValue(lLoginID, out session))
                return true;
            OriginalSDK.LastError = "NET_INVALID_HANDLE: not logged in (" + lLoginID + ")";
            return false;
        }

        private static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        private class Picture
        {
            public Session Session;
            public int Channel;
            public fAnalyzerDataCallBack Callback;
            public IntPtr User;
        }

        /// <summary>One login: the TCP connection to the device, its answers and the events it pushes.</summary>
        private class Session
        {
            private readonly string ip, user, password;
            private readonly int port;
            private readonly BlockingCollection<string> answers = new BlockingCollection<string>();
            private TcpClient client;
            private StreamWriter writer;
            private bool closed, listening;
            public IntPtr Id;

            public Session(string ip, int port, string user, string password)
            {
                this.ip = ip;
                this.port = port;
                this.user = user;
                this.password = password;
            }

            /// <summary>Connects and logs in; false (with the last error set) when nothing answers or the login is refused.</summary>
            public bool Connect()
            {
                try
                {
                    client = new TcpClient();
                    if (!client.ConnectAsync(ip, port).Wait(3000))
                        throw new TimeoutException("no answer");
                }
                catch (Exception ex)
                {
                    client.Close();
                    OriginalSDK.LastError = string.Format("NET_NETWORK_ERROR: {0}:{1}: {2}", ip, port, (ex.GetBaseException()).Message);
                    return false;
                }
                var stream = client.GetStream();
                writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                var reader = new StreamReader(stream);
                new Thread(() => Read(reader)) { IsBackground = true }.Start();
                string answer;
                if (Request("LOGIN\t" + user + "\t" + password, 5000, out answer))
                    return true;
                Close();
                return false;
            }

            public bool Request(string line, int waittime, out string answer)
            {
                answer = null;
                lock (this)
                {
                    // Before LISTEN goes out: the device may push its first events right behind its answer.
                    if (line == "LISTEN" || line == "UNLISTEN")
                        listening = line == "LISTEN";
                    try { writer.WriteLine(line); }
                    catch (Exception ex) { OriginalSDK.LastError = "NET_NETWORK_ERROR: " + ex.Message; return false; }
                    string reply;
                    if (!answers.TryTake(out reply, waittime))
                    {
                        OriginalSDK.LastError = "NET_NETWORK_ERROR: no answer from " + ip + ":" + port;
                        return false;
                    }
                    var fields = reply.Split(new[] { '\t' }, 2);
                    if (fields[0] != "OK")
                    {
                        OriginalSDK.LastError = "NET_ERROR: " + (fields.Length > 1 ? fields[1] : reply);
                        return false;
                    }
                    answer = fields.Length > 1 ? fields[1] : "";
                    return true;
                }
            }

            public void Close()
            {
                closed = true;
                client.Close();
            }

            private void Read(StreamReader reader)
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var fields = line.Split('\t');
                        if (fields[0] != "EVENT")
                            answers.Add(line);
                        else if (fields[1] == "SNAP")
                            Snap(int.Parse(fields[2]), fields[3], fields[4], Convert.FromBase64String(fields[5]));
                        else if (fields[1] == "ACCESS" && listening && message != null)
                            Access(int.Parse(fields[2]), fields[3], fields[4]);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                if (closed || Id == IntPtr.Zero)
                    return;
                if (disconnected != null)
                    WithAddress(address => disconnected(Id, address, port, IntPtr.Zero));
                // Auto reconnect: log in again (and listen again) once the device answers.
                string answer;
                while (!closed && reconnected != null)
                {
                    Thread.Sleep(1000);
                    if (!closed && Connect() && (!listening || Request("LISTEN", 5000, out answer)))
                    {
                        WithAddress(address => reconnected(Id, address, port, IntPtr.Zero));
                        return;
                    }
                }
            }

            /// <summary>Hands a snapshot to every picture subscription of this login on the channel.</summary>
            private void Snap(int channel, string utc, string plate, byte[] image)
            {
                var time = DateTime.ParseExact(utc, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                var info = new NET_DEV_EVENT_TRAFFIC_MANUALSNAP_INFO
                {
                    UTC = new NET_TIME_EX { dwYear = (uint)time.Year, dwMonth = (uint)time.Month, dwDay = (uint)time.Day, dwHour = (uint)time.Hour, dwMinute = (uint)time.Minute, dwSecond = (uint)time.Second },
                    stuFileInfo = new NET_EVENT_FILE_INFO { nGroupId = (uint)Interlocked.Increment(ref lastHandle), bCount = 1 },
                    stTrafficCar = new NET_TRAFFIC_CAR_INFO { szPlateNumber = plate, nLane = channel },
                    stuVehicle = new NET_MSG_OBJECT { szObjectSubType = new byte[64] },
                    stuObject = new NET_MSG_OBJECT { szObjectSubType = new byte[64], stPicInfo = new NET_PIC_INFO { dwFileLenth = (uint)image.Length } }
                };
                foreach (var picture in pictures)
                    if (picture.Value.Session == this && picture.Value.Channel == channel)
                        WithMemory(info, buffer =>
                        {
                            var pictureBuffer = Marshal.AllocHGlobal(image.Length);
                            Marshal.Copy(image, 0, pictureBuffer, image.Length);
                            try { picture.Value.Callback(picture.Key, (uint)EM_EVENT_IVS_TYPE.TRAFFIC_MANUALSNAP, buffer, pictureBuffer, (uint)image.Length, picture.Value.User, 0, IntPtr.Zero); }
                            finally { Marshal.FreeHGlobal(pictureBuffer); }
                        });
            }

            /// <summary>Hands a card read to the message callback as an access-control alarm.</summary>
            private void Access(int door, string direction, string card)
            {
                var info = new NET_ALARM_ACCESS_CTL_EVENT_INFO
                {
                    nDoor = door, bStatus = true, szCardNo = card, szPwd = new byte[64], szUserID = new byte[32],
                    emEventType = (EM_ACCESS_CTL_EVENT_TYPE)Enum.Parse(typeof(EM_ACCESS_CTL_EVENT_TYPE), direction)
                };
                WithMemory(info, buffer => WithAddress(address =>
                    message((int)EM_ALARM_TYPE.ALARM_ACCESS_CTL_EVENT, Id, buffer, (uint)Marshal.SizeOf(info), address, port, true, 0, IntPtr.Zero)));
            }

            private void WithAddress(Action<IntPtr> use)
            {
                var address = Marshal.StringToHGlobalAnsi(ip);
                try { use(address); }
                finally { Marshal.FreeHGlobal(address); }
            }

            private static void WithMemory(object structure, Action<IntPtr> use)
            {
                var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
                try
                {
                    Marshal.StructureToPtr(structure, buffer, false);
                    use(buffer);
                }
                finally { Marshal.FreeHGlobal(buffer); }
            }
        }
    }
}
