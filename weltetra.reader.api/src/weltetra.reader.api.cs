/*
 * Drives an RFID reader over TCP or a serial port. Command methods turn requests into short
 * payloads and queue them; one background thread per link polls for bytes, decides when a response
 * is complete, raises it through ReaderEvent and then sends the next queued packet. ConnectSocket,
 * Accept or ConnectSerial must run first, because they reset state, allocate the shared buffers
 * and start that thread. PacketType and the monitor state choose the framing, and currentEvent
 * labels default-framed replies. A shared stopwatch raises timeout when an awaited reply is late,
 * and a small file-transfer exchange runs over length-prefixed packets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace weltetra.reader.api {
    public class Reader : IDisposable {
        public const int delay = 66;

        /// <summary>
        /// Category byte of a length-prefixed packet. Analyze compares byte 0 of a Variable-framed
        /// packet with it and passes ftp packets to the transfer handler.
        /// </summary>
        private enum CommandType {
            ftp = 0x01,
        }

        /// <summary>
        /// Command byte, packet byte 1, of the file-transfer exchange. The sender announces a file
        /// with transfer, the receiver answers ready, data travels in block packets, and eof or
        /// error ends the exchange.
        /// </summary>
        private enum FtpCommandType {
            transfer = 0x01,
            ready = 0x02,
            error = 0x03,
            block = 0x04,
            eof = 0x05,
        }

        //----------------
        // Response字典
        //----------------
        private static Dictionary<string, string> responses;

        /// <summary>
        /// Fills the lookup tables once, before any Reader member is used. Response codes are
        /// two-character upper-case hex strings and the lookups are case-sensitive, so "0a" would
        /// not match "0A".
        /// </summary>
        static Reader() {
            // Response値
            responses = new Dictionary<string, string>();
            responses["01"] = "Success";
            responses["00"] = "Other error";
            responses["03"] = "Memory overrun";
            responses["04"] = "Memory locked";
            responses["05"] = "Tag response error";
            responses["0A"] = "Tag response error";
            responses["0B"] = "Insufficient power";
            responses["0F"] = "Non-specific error";
            responses["22"] = "Timeout";

            // Status値
            states = new Dictionary<string, string>();
            states["1"] = "INIT";
            states["2"] = "READY";
            states["3"] = "QUERY";
            states["4"] = "SELECT";
            states["5"] = "PSOTSELECT";
            states["6"] = "WRITE";
            states["7"] = "BANKREAD";
            states["8"] = "LOCK";
            states["9"] = "KILL";
            states["10"] = "TEST";
            states["50"] = "TAGMOE";
            states["13"] = "XXXX";

            // The position in this array lines up with the numeric ModelType value, which
            // GetModelType relies on when it walks the array with a ModelType loop variable.
            ModelNames = new string[4];
            ModelNames[0] = "NL-NONE";
            ModelNames[1] = "NL-RF100";
            ModelNames[2] = "NL-RF1000";
            ModelNames[3] = "NL-RF2000";
        }

        /// <summary>
        /// Returns the text for a reader response code, or "unknown" when the code is null, empty
        /// or not in the table; for example "22" gives "Timeout" and "99" gives "unknown".
        /// </summary>
        public static string Responses(string code) {
            string response = null;
            if (!string.IsNullOrEmpty(code)) {
                Reader.responses.TryGetValue(code, out response);
            }
            return string.IsNullOrEmpty(response) ? "unknown" : response;
        }

        //----------------
        // Status字典
        //----------------
        private static Dictionary<string, string> states;

        /// <summary>
        /// Same lookup as Responses, but for reader state numbers written in decimal, so "10" gives
        /// "TEST" and "0A" gives "unknown".
        /// </summary>
        public static string States(string code) {
            string state = null;
            if (!string.IsNullOrEmpty(code)) {
                Reader.states.TryGetValue(code, out state);
            }
            return string.IsNullOrEmpty(state) ? "unknown" : state;
        }

        //----------------
        // メンバ
        //----------------
        public const string Unknown = "Unknown";
        private ModelType modelType;
        public static string[] ModelNames;
        private ConnectType connectType;
        private PacketType packetType = PacketType.Default;
        private Socket socket = null;
        private string ipAddr = string.Empty;
        private int antennaState = 0;
        private TagType tagType;
        /// <summary>
        /// Kind reported with the next default-framed response. Each command method overwrites it
        /// when it queues its packet, so a reply is labelled with whatever kind was set last when
        /// that reply arrives.
        /// </summary>
        private ReaderEventKind currentEvent = ReaderEventKind.None;
        private CloseType closeType = CloseType.None;
        private object lockReaderState = new object();
        /// <summary>
        /// Bit flags combined with |= and &amp;= ~. They are read and written under
        /// lockReaderState, except in Initialize, which assigns the field directly.
        /// </summary>
        private ReaderState readerState = ReaderState.None;
        /// <summary>
        /// Chooses framing in Monitor packet mode. Monitor() sets it to Monitor, and Analyze then
        /// steps it to Start and then to Report.
        /// </summary>
        private MonitorState monitorState = MonitorState.None;
        private ReaderEventHandler readerEvent;
        private System.Windows.Forms.Timer timer = null;
        private string timerMessage = string.Empty;
        /// <summary>
        /// Clock for an awaited response. It starts after a packet that needs a reply is sent, or
        /// when a partial response is buffered, and resets when a response completes. The handler
        /// threads raise timeout once it passes M_TIMEOUT.
        /// </summary>
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Receive buffer size. Receive only asks for the space left after nTotalReceive, so a
        /// response longer than this cannot be held whole.
        /// </summary>
        private static readonly int M_RCVBUF = 1024 * 5;
        private static readonly int M_SNDBUF = 1024 * 5;
        /// <summary>
        /// Twelve seconds, used both as the response timeout and as the time limit for a send.
        /// </summary>
        private static readonly int M_TIMEOUT = 1000 * 12;

        private int nTotalSend;
        /// <summary>
        /// Bytes of the current, still incomplete response held at the start of rcvBuf. It is reset
        /// to zero after each analysed response or timeout.
        /// </summary>
        private int nTotalReceive;
        /// <summary>
        /// Allocated once in Initialize and reused across reconnects. The handler thread fills
        /// rcvBuf, and sndBuf is shared by the queued-packet path and the file-transfer Send.
        /// </summary>
        private byte[] rcvBuf;
        private byte[] sndBuf;
        /// <summary>
        /// FIFO of payloads waiting to go out. Callers on any thread append under lockOfPackets,
        /// and only the handler thread removes entries.
        /// </summary>
        private List<PACKET> packets = new List<PACKET>();
        private object lockOfPackets = new object();

        /// <summary>
        /// File currently being sent or received; it holds one transfer at a time.
        /// </summary>
        private FileStream ftpFile = null;
        private SerialPort port = null;
        /// <summary>
        /// Largest data block carried by one file-transfer packet.
        /// </summary>
        private static readonly int M_BLOCK = 1024;
        /// <summary>
        /// Set when this side has finished sending a file and the eof packet went out. Nothing here
        /// clears it again.
        /// </summary>
        public bool FtpCompleted = false;

        [DllImport("User32.dll", EntryPoint = "MessageBeep")]
        private static extern bool MessageBeep(uint beepType);

        //----------------
        // メソッド
        //----------------
        public Reader(ConnectType connectType) {
            // Only records the connection kind and a default tag type. No buffers exist until a
            // Connect or Accept call runs Initialize.
            this.connectType = connectType;

            tagType = TagType.ISO18000_6C_GEN2;
        }

        /// <summary>
        /// Runs only the non-disposing path, which closes nothing.
        /// </summary>
        ~Reader() {
            // ファイナライザはリソース解放が保証されません。
            // 念のためメソッドを用意しますが……。
            Dispose(false);
        }

        /// <summary>
        /// Suppresses finalization first, then closes the socket, file and serial port. Close and
        /// the handler threads also call this.
        /// </summary>
        public void Dispose() {
            // 呼び出し元は生きてるのでオブジェクト寿命は延長
            GC.SuppressFinalize(this);

            Dispose(true);
        }

        /// <summary>
        /// Records why the link is closing, so the handler thread can report it in its Disconnected
        /// event. The socket is shut down only while a handler thread runs; Dispose then closes it,
        /// which makes that thread's next Receive throw ObjectDisposedException and leave its loop.
        /// </summary>
        public void Close(CloseType closeType) {
            this.closeType = closeType;
            if (IsHandling) {
                if (socket != null) socket.Shutdown(SocketShutdown.Both);
            }
            Dispose();
        }

        /// <summary>
        /// Locks on the instance, so a caller and the handler thread don't close resources at the
        /// same moment. With disposing false nothing is touched.
        /// </summary>
        private void Dispose(bool disposing) {
            lock (this) {
                if (disposing) {
                    if (socket != null) socket.Close();
                    if (ftpFile != null) ftpFile.Close();
                    if (port != null) port.Close();
                }
            }
        }

        public ModelType ModelType {
            get { return modelType; }
            set { modelType = value; }
        }

        public bool IsRf1000Series {
            get { return Rf1000Series(modelType); }
        }

        /// <summary>
        /// True only for NL_RF1000 and NL_RF2000. These models get zero-padded port numbers and
        /// different channel and carrier-wave commands.
        /// </summary>
        public static bool Rf1000Series(ModelType modelType) {
            return modelType == ModelType.NL_RF1000 || modelType == ModelType.NL_RF2000;
        }

        /// <summary>
        /// Ordinal, case-sensitive search of ModelNames starting at NL_NONE. For "NL-RF1000" the
        /// loop stops at index 2. A name that matches nothing leaves t at ModelNames.Length, one
        /// past the last listed model.
        /// </summary>
        public static ModelType GetModelType(string szModelName) {
            ModelType t = ModelType.NL_NONE;
            for (; (int)t < ModelNames.Length; t++)
                if (string.Compare(ModelNames[(int)t], szModelName, StringComparison.Ordinal) == 0) break;
            return t;
        }

        public ConnectType ConnectType {
            get { return connectType; }
            set { connectType = value; }
        }

        public PacketType PacketType {
            get { return packetType; }
            set { packetType = value; }
        }

        public string IpAddr {
            get { return ipAddr; }
            set { ipAddr = value; }
        }

        public int AntennaState {
            get { return antennaState; }
            set { antennaState = value; }
        }

        public TagType TagType {
            get { return tagType; }
            set { tagType = value; }
        }

        /// <summary>
        /// The Synchronized accessors lock the instance while the delegate list changes. The code
        /// that raises the event reads readerEvent without that lock.
        /// </summary>
        public event ReaderEventHandler ReaderEvent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { readerEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { readerEvent -= value; }
        }


        /// <summary>
        /// Adds flags without touching the others; for example, Handling and Monitoring stay set
        /// when Inventorying is added.
        /// </summary>
        public void SetReaderState(ReaderState state) {
            lock (lockReaderState) {
                readerState |= state;
            }
        }

        /// <summary>
        /// Clears only the given flags; passing All clears every flag.
        /// </summary>
        public void UnSetReaderState(ReaderState state) {
            lock (lockReaderState) {
                readerState &= ~state;
            }
        }

        public ReaderState GetReaderState() {
            lock (lockReaderState) {
                return (readerState);
            }
        }

        /// <summary>
        /// Each Is property is true when its flag is set in the snapshot returned by
        /// GetReaderState.
        /// </summary>
        public bool IsHandling {
            get { return ((GetReaderState() & ReaderState.Handling) > 0); }
        }

        public bool IsConnecting {
            get {
                return (GetReaderState() & ReaderState.Connecting) > 0;
            }
        }

        public bool IsMonitoring {
            get { return (GetReaderState() & ReaderState.Monitoring) > 0; }
        }

        public bool IsInventorying {
            get { return (GetReaderState() & ReaderState.Inventorying) > 0; }
        }

        /// <summary>
        ///  Set timer.
        /// </summary>
        public void SetTimer(int interval, string message) {
            // Creates the Windows Forms timer once and reuses it; each call replaces the message
            // and interval and restarts it. A Windows Forms timer ticks through the message loop
            // of the thread that created it, so it needs one to fire.
            if (timer == null) {
                timer = new System.Windows.Forms.Timer();
                timer.Tick += new EventHandler(TimerHandler);
            }
            timerMessage = message;
            timer.Interval = interval;
            timer.Enabled = true;
        }

        /// <summary>
        ///  Stop timer.
        /// </summary>
        public void StopTimer() {
            if (timer != null) timer.Enabled = false;
        }

        /// <summary>
        /// Disables the timer before raising the event. This makes every SetTimer call a single
        /// shot that reports timerMessage with the Timer event kind.
        /// </summary>
        private void TimerHandler(object sender, EventArgs e) {
            timer.Enabled = false;
            if (readerEvent != null)
                readerEvent(this, new ReaderEventArgs(ReaderEventKind.Timer, timerMessage, null));
        }

        public bool IsTiming {
            get { return ((timer != null) && timer.Enabled); }
        }

        /// <summary>
        /// Resets per-connection state before a new link: framing goes back to Default, state flags
        /// are cleared, the queue is emptied and the counters are zeroed. Buffers are allocated
        /// only the first time.
        /// </summary>
        private void Initialize() {
            packetType = PacketType.Default;
            currentEvent = ReaderEventKind.None;
            closeType = CloseType.None;
            readerState = ReaderState.None;
            watch.Reset();
            nTotalSend = 0;
            nTotalReceive = 0;
            packets.Clear();
            if (rcvBuf == null) {
                rcvBuf = new byte[M_RCVBUF];
                sndBuf = new byte[M_SNDBUF];
            }
        }

        //-------
        // Raw
        //-------
        public void ConnectSocket(string ipAddr, int port) {
            // Connects asynchronously over IPv4 TCP. The call returns at once with the Connecting
            // flag set, and OnConnected finishes the work. If the address fails to parse or the
            // connect cannot start, ek stays Disconnected, and that event is raised through
            // BeginInvoke with the socket error text or Unknown.
            Initialize();
            this.ipAddr = ipAddr;
            ReaderEventKind ek = ReaderEventKind.Disconnected;
            string szMsg = Unknown;
            try {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.BeginConnect(new IPEndPoint(IPAddress.Parse(ipAddr), port), new AsyncCallback(OnConnected), socket);
                ek = ReaderEventKind.None;
                SetReaderState(ReaderState.Connecting);
            }
            catch (SocketException se) { szMsg = se.Message; }
            catch { }
            if (ek != ReaderEventKind.None && readerEvent != null)
                readerEvent.BeginInvoke(this, new ReaderEventArgs(ek, szMsg, null), null, null);
        }

        /// <summary>
        /// Runs as the connect callback: it completes the connection, starts the handler thread,
        /// raises Connected or Disconnected through BeginInvoke, and clears Connecting in both
        /// cases.
        /// </summary>
        private void OnConnected(IAsyncResult ar) {
            ReaderEventKind ek = ReaderEventKind.Disconnected;
            string szMsg = Unknown;
            try {
                Socket socket = (Socket)ar.AsyncState;
                socket.EndConnect(ar);
                Thread th = new Thread(SocketHandler);
                th.Start(this);
                ek = ReaderEventKind.Connected;
                szMsg = ek.ToString();
            }
            catch (SocketException se) { szMsg = se.Message; }
            catch { }
            if (readerEvent != null) readerEvent.BeginInvoke(this, new ReaderEventArgs(ek, szMsg, null), null, null);
            UnSetReaderState(ReaderState.Connecting);
        }

        /// <summary>
        /// Takes a socket that has already been accepted instead of connecting. The peer address
        /// becomes ipAddr and the handler thread starts at once, with no Connecting flag and no
        /// Connected event.
        /// </summary>
        public void Accept(Socket socket) {
            Initialize();
            ipAddr = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
            this.socket = socket;
            Thread th = new Thread(SocketHandler);
            th.Start(this);
        }

        /// <summary>
        /// Connection loop for TCP. Each pass checks the response timeout, tries a non-blocking
        /// receive, analyses a complete response, then sends at most one queued packet. The loop
        /// ends only through an exception, which clears all state flags and raises Disconnected.
        /// </summary>
        private void SocketHandler(object state) {
            int nReceive;
            int nLength;
            // Idle delay: 3 ms while nothing arrives, and 0 ms after data comes so the rest of a
            // response is read without a pause.
            int nSleepTime = 3;
            bool bResponseRequired;
            // Read once when the thread starts, so switching PacketType to or from Monitor later
            // does not change how many bytes each Receive asks for.
            bool bMonitor = packetType == PacketType.Monitor;
            // Non-blocking mode makes Receive return at once with a would-block error, so the same
            // loop can also send queued packets.
            socket.Blocking = false;
            SetReaderState(ReaderState.Handling);
            while (true) {
                Thread.Sleep(nSleepTime);
                if (watch.IsRunning) {
                    // A response that has not completed within twelve seconds is dropped, the
                    // Monitoring flag is cleared and a timeout event is raised on this thread.
                    if (watch.ElapsedMilliseconds > M_TIMEOUT) {
                        watch.Reset();
                        nTotalReceive = 0;
                        UnSetReaderState(ReaderState.Monitoring);
                        if (readerEvent != null)
                            readerEvent(this, new ReaderEventArgs(ReaderEventKind.timeout, ReaderEventKind.timeout.ToString(), null));
                    }
                }
                try {
                    // Appends after the bytes already held. In Monitor mode it reads one byte at a
                    // time so framing is checked after every byte; otherwise it reads up to the
                    // free space left in rcvBuf.
                    nReceive = socket.Receive(rcvBuf, nTotalReceive, ((bMonitor) ? 1 : (M_RCVBUF - nTotalReceive)), SocketFlags.None);
                    if (nReceive > 0) {
                        nSleepTime = 0;
                        if (!Analyzable(nReceive)) {
                            // Calling Start on a running stopwatch keeps the elapsed time, so the
                            // twelve seconds count from the first partial byte or from the send,
                            // not from the latest byte.
                            watch.Start();
                        }
                        else {
                            watch.Reset();
                            Analyze(rcvBuf);
                            nTotalReceive = 0;
                        }
                    }
                    else {
                        // Zero bytes means the peer closed the link. Close disposes the socket,
                        // and the next Receive ends the loop through ObjectDisposedException.
                        Close(CloseType.Close);
                    }
                }
                catch (ObjectDisposedException) {
                    UnSetReaderState(ReaderState.All);
                    if (readerEvent != null)
                        readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected,
                            ReaderEventKind.Disconnected.ToString(), closeType));
                    break;
                }
                catch (SocketException se) {
                    nSleepTime = 3;
                    // 10035 and 10036 are the Winsock would-block and in-progress codes, which a
                    // non-blocking socket raises when there is nothing to read. Any other socket
                    // error ends the connection.
                    if ((se.ErrorCode != 10035) && (se.ErrorCode != 10036)) {
                        if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected, se.Message, closeType));
                        Dispose();
                        break;
                    }
                }
                catch {
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected, Unknown, closeType));
                    Dispose();
                    break;
                }
                // Sending happens after every receive attempt, including one that found no data,
                // so queued commands go out even while the reader is silent.
                nLength = GetPacket(sndBuf, out bResponseRequired);
                if (nLength > 0) {
                    if (Send(socket, sndBuf, nLength, M_TIMEOUT)) {
                        if (bResponseRequired) watch.Start();
                    }
                }
            }
            UnSetReaderState(ReaderState.All);
        }

        /// <summary>
        /// Adds the new bytes to nTotalReceive and decides whether rcvBuf now holds one complete
        /// response. Default: more than 3 bytes ending in a line feed. Variable: the 16-bit
        /// little-endian length in bytes 2 and 3 equals the bytes held, so 0x0E,0x00 completes at
        /// 14 bytes. Monitor: a line feed ends the first two replies, and a report is complete when
        /// it starts with '&gt;' and ends with a line feed, or at exactly 54 bytes.
        /// </summary>
        private bool Analyzable(int nReceive) {
            bool bAnalyzable = false;

            nTotalReceive += nReceive;
            if (packetType == PacketType.Default) {
                if (nTotalReceive > 3) {
                    if (rcvBuf[nTotalReceive - 1] == 0x0a) {
                        bAnalyzable = true;
                    }
                }
            }
            else if (packetType == PacketType.Variable) {
                if (nTotalReceive >= 4) {
                    int nLength = rcvBuf[3];
                    nLength <<= 8;
                    nLength |= rcvBuf[2];
                    if (nLength == nTotalReceive) {
                        bAnalyzable = true;
                    }
                }
            }
            else if (packetType == PacketType.Monitor) {
                if ((monitorState == MonitorState.Monitor) || (monitorState == MonitorState.Start)) {
                    if (rcvBuf[nTotalReceive - 1] == 0x0a) bAnalyzable = true;
                }
                else if (monitorState == MonitorState.Report) {
                    if (nTotalReceive > 3) {
                        if (rcvBuf[0] == '>' && rcvBuf[nTotalReceive - 1] == 0x0a) bAnalyzable = true;
                        if (nTotalReceive == 54) bAnalyzable = true;
                    }
                }
            }
            else {
            }
            return bAnalyzable;
        }

        /// <summary>
        /// Hands a complete response to its consumer. Default framing raises currentEvent with the
        /// buffer and length; on serial links it starts at the first '&gt;' and fires only when the
        /// character two after it is neither a space nor a carriage return. Variable framing passes
        /// ftp packets to ftp. Monitor framing steps through Monitor, then Start, then Report.
        /// </summary>
        private void Analyze(byte[] packet) {
            if (packetType == PacketType.Default) {
                if (readerEvent != null) {
                    if (connectType == ConnectType.Tcp)
                        readerEvent(this, new ReaderEventArgs(currentEvent, string.Empty, rcvBuf, nTotalReceive));
                    else {
                        int i = 0;
                        for (; i < nTotalReceive; i++) if (rcvBuf[i] == '>') break;
                        if (i < nTotalReceive) if (rcvBuf[i + 2] != ' ') if (rcvBuf[i + 2] != '\r')
                                        readerEvent(this, new ReaderEventArgs(currentEvent, string.Empty, rcvBuf, i, nTotalReceive));
                    }
                }
            }
            else {
                if (packetType == PacketType.Variable) {
                    CommandType commandType = (CommandType)rcvBuf[0];
                    switch (commandType) {
                        case CommandType.ftp:
                            ftp();
                            break;
                    }
                }
                else if (packetType == PacketType.Monitor) {
                    if (monitorState == MonitorState.Monitor) {
                        // First monitor reply: report the tag counts, then wait for the next reply
                        // with the timeout clock running.
                        readerEvent(this, new ReaderEventArgs(ReaderEventKind.TagCounts, string.Empty, rcvBuf, nTotalReceive));
                        monitorState = MonitorState.Start;
                        watch.Start();
                    }
                    else if (monitorState == MonitorState.Start) {
                        monitorState = MonitorState.Report;
                    }
                    else if (monitorState == MonitorState.Report) {
                        // A report of exactly 54 bytes stops monitoring with MonitoringStop. Any
                        // other length clears the Monitoring flag and reports MonitoringResume.
                        bool resume = (nTotalReceive != 54);
                        if (resume) UnSetReaderState(ReaderState.Monitoring);
                        ReaderEventKind ek = (resume) ? ReaderEventKind.MonitoringResume : ReaderEventKind.MonitoringStop;
                        readerEvent(this, new ReaderEventArgs(ek, rcvBuf, nTotalReceive));
                    }
                }
                else {
                }
            }
        }

        /// <summary>
        /// Writes nLength bytes from packet, continuing from nTotalSend after a partial send.
        /// Would-block errors are retried every 9 ms until nTimeOut milliseconds have passed. A
        /// disposed socket, any other socket error or the time limit gives false.
        /// </summary>
        private bool Send(Socket socket, byte[] packet, int nLength, long nTimeOut) {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            nTotalSend = 0;
            int nTargetLength = nLength;
            while (true) {
                try {
                    int nSend = socket.Send(packet, nTotalSend, nTargetLength, SocketFlags.None);
                    if (nSend > 0) {
                        nTotalSend += nSend;
                        nTargetLength -= nSend;
                        if (nTargetLength == 0) return (true);
                    }
                }
                catch (ObjectDisposedException) {
                    break;
                }
                catch (SocketException se) {
                    if ((se.ErrorCode != 10035) && (se.ErrorCode != 10036)) {
                        break;
                    }
                }
                if (sw.ElapsedMilliseconds >= nTimeOut) {
                    break;
                }
                Thread.Sleep(9);
            }
            return (false);
        }

        /// <summary>
        /// Stores the payload together with whether the reader should answer; the PACKET
        /// constructor decides what is kept.
        /// </summary>
        private void AddPacket(byte[] payload, int length, bool bResponseRequired) {
            lock (lockOfPackets) {
                PACKET packet = new PACKET(payload, length, bResponseRequired);
                packets.Add(packet);
            }
        }

        /// <summary>
        /// Removes the oldest queued packet, copies it into the given buffer and returns its byte
        /// count. When the queue is empty it returns 0 and sets bResponseRequired to false.
        /// </summary>
        private int GetPacket(byte[] packet, out bool bResponseRequired) {
            lock (lockOfPackets) {
                bResponseRequired = false;
                int nLength = 0;
                if (packets.Count > 0) {
                    PACKET p = packets[0];
                    bResponseRequired = p.bResponseRequired;
                    nLength = p.packet.Length;
                    Array.Copy(p.packet, packet, nLength);
                    packets.RemoveAt(0);
                }
                return (nLength);
            }
        }

        /// <summary>
        /// Queues a raw payload and labels its response Command.
        /// </summary>
        public void Send(byte[] payload, int length, bool bResponseRequired) {
            currentEvent = ReaderEventKind.Command;
            AddPacket(payload, length, bResponseRequired);
        }

        /// <summary>
        /// Sends a command string as ASCII bytes; no line terminator is added here.
        /// </summary>
        public void Command(string cmd, bool bResponseRequired) {
            byte[] cmdPayload = Encoding.ASCII.GetBytes(cmd);
            Send(cmdPayload, cmdPayload.Length, bResponseRequired);
        }

        /// <summary>
        /// Sets Inventorying and queues a one-byte start command for Gen2 tags: 102 for Multi, 101
        /// for One and 103 for any other read type. ISO18000_6B queues nothing, although the flag
        /// and event kind are still set.
        /// </summary>
        public void ReadTagId(TagType tagType, ReadType readType) {
            SetReaderState(ReaderState.Inventorying);
            currentEvent = ReaderEventKind.TagId;
            switch (tagType) {
                // ISO18000_6B
                case TagType.ISO18000_6B:
                    break;
                // ISO18000_6C_GEN2
                case TagType.ISO18000_6C_GEN2:
                    byte b = (byte)((readType == ReadType.Multi) ? 102 : ((readType == ReadType.One) ? 101 : 103));
                    byte[] payload = { b };
                    AddPacket(payload, 1, false);
                    break;
            }
        }

        /// <summary>
        /// Clears Inventorying and the event kind before queuing the stop byte, so any reply comes
        /// back labelled None.
        /// </summary>
        public void StopOperation() {
            UnSetReaderState(ReaderState.Inventorying);
            currentEvent = ReaderEventKind.None;
            byte[] payload = { 0x33 };
            AddPacket(payload, 1, false);
        }

        /// <summary>
        /// The Get methods below share one pattern: they set currentEvent so the reply is labelled,
        /// queue a short ASCII query starting with 'y', and require a response so the timeout clock
        /// runs.
        /// </summary>
        public void GetBuzzer() {
            currentEvent = ReaderEventKind.Buzzer;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'b' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetContinueMode() {
            currentEvent = ReaderEventKind.ContinueMode;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'c' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetQValue() {
            currentEvent = ReaderEventKind.QValue;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'q' };
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// algorithm and index are concatenated without a separator, so algorithm 1 and index 2
        /// give "y Q 12".
        /// </summary>
        public void GetAlgorithmParameter(int algorithm, int index) {
            currentEvent = ReaderEventKind.AlgorithmParameter;
            string command = "y Q " + algorithm + index;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        public void GetAntennaState() {
            currentEvent = ReaderEventKind.AntennaState;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'e' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetPower() {
            currentEvent = ReaderEventKind.Power;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'p' };
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// On RF1000-series models a single-digit port is zero-padded, so port 3 gives "y % 03",
        /// while other models get "y % 3". Port 12 is unchanged on every model.
        /// </summary>
        public void GetPower(int port) {
            currentEvent = ReaderEventKind.Power;
            string p = port.ToString();
            if (IsRf1000Series) {
                if (p.Length == 1) {
                    p = "0" + p;
                }
            }
            string command = "y % " + p;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// Sends the same query as GetPower(port), and the reply is labelled Power; the next two
        /// methods do the same.
        /// </summary>
        public void GetAntennaRegister(int port) {
            GetPower(port);
        }

        public void GetInventoryCycleTime(int port) {
            GetPower(port);
        }

        public void GetAntennaDurationTime(int port) {
            GetPower(port);
        }

        public void GetSession() {
            currentEvent = ReaderEventKind.Session;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'s' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetIpAddress() {
            currentEvent = ReaderEventKind.IpAddress;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'r' };
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// Labelled IpAddress, like GetIpAddress. nType is appended in decimal, so 2 gives "y r 2".
        /// </summary>
        public void GetIpConfig(int nType) {
            currentEvent = ReaderEventKind.IpAddress;
            string command = "y r " + nType;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        public void GetWritePort() {
            currentEvent = ReaderEventKind.WritePort;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'2' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetSelectMask() {
            currentEvent = ReaderEventKind.SelectMask;
            byte[] payload = { 0x79, 0x20, 0x6d };
            AddPacket(payload, payload.Length, true);
        }

        public void GetSelectAction() {
            currentEvent = ReaderEventKind.SelectAction;
            byte[] payload = { 0x79, 0x20, 0x67 };
            AddPacket(payload, payload.Length, true);
        }

        public void GetTagInformations() {
            currentEvent = ReaderEventKind.TagInformations;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'y' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetVersion(int type) {
            currentEvent = ReaderEventKind.Version;
            string command = "y v " + type;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        public void GetInventoryTime() {
            currentEvent = ReaderEventKind.InventoryTime;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'t' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetOperationMode() {
            currentEvent = ReaderEventKind.OperationMode;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'x' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetFrequencyBand() {
            currentEvent = ReaderEventKind.FrequencyBand;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'F' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetFhss() {
            currentEvent = ReaderEventKind.FHSS;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'o' };
            AddPacket(payload, payload.Length, true);
        }

        public void GetChannelNumber() {
            currentEvent = ReaderEventKind.ChannelNumber;
            byte[] payload = { (byte)'y', (byte)' ', (byte)'n' };
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// The Set methods below queue 'x' commands without requiring a response and leave
        /// currentEvent unchanged, so any reply carries the previous kind. Here the fifth byte is
        /// the character '1' or '0'.
        /// </summary>
        public void SetBuzzer(bool state) {
            byte[] payload = { (byte)'x', (byte)' ', (byte)'b', (byte)' ', 0 };
            payload[4] = (byte)((state) ? '1' : '0');
            AddPacket(payload, payload.Length, false);
        }

        public void SetContinueMode(bool state) {
            byte[] payload = { (byte)'x', (byte)' ', (byte)'c', (byte)' ', 0 };
            payload[4] = (byte)((state) ? '1' : '0');
            AddPacket(payload, payload.Length, false);
        }

        public void SetQValue(int value) {
            string command = "x q " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Uses the same concatenated algorithm and index as GetAlgorithmParameter; the value is
        /// appended after a space only when it is present.
        /// </summary>
        public void SetAlgorithmParameter(int algorithm, int index, string value) {
            string command = "x Q " + algorithm + index;
            if (!string.IsNullOrEmpty(value)) command += " " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Only values below 50 are remembered in antennaState, but every value is sent.
        /// </summary>
        public void SetAntennaState(int value) {
            if (value < 50) antennaState = value;
            string command = "x e " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetPower(int value) {
            string command = "x p " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Formats the port as GetPower(port) does: SetPower(5, "20") on an RF1000-series model
        /// sends "x % 05 20".
        /// </summary>
        public void SetPower(int port, string value) {
            string p = port.ToString();
            if (IsRf1000Series) {
                if (p.Length == 1) {
                    p = "0" + p;
                }
            }
            string command = "x % " + p + " " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Sends the port-setting command with port 99 and value 1; ResumeAntennaPortSettings sends
        /// the same command with value 0.
        /// </summary>
        public void SuspendAntennaPortSettings() {    
            string command = "x % 99 1";
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void ResumeAntennaPortSettings() {
            string command = "x % 99 0";
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetSession(int value) {
            string command = "x s " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetSession(int select, int session, int target) {
            string command = "x s " + select + " " + session + " " + target;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetIpAddress(string ipAddr) {
            string command = "x r " + ipAddr;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetIpConfig(int nType, string value) {
            string command = "x r " + nType + " " + value;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetWritePort(int port) {
            string command = "x 2 " + port;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Resets the cached antennaState to 1 as well as queuing the default command.
        /// </summary>
        public void SetDefault() {
            antennaState = 1;
            byte[] payload = { (byte)'x', (byte)' ', (byte)'d' };
            AddPacket(payload, payload.Length, false);
        }

        public void SetSelectMask(int bank, int offset, int count, string mask) {
            string command = "x m " + bank + " " + offset + " " + count + " " + mask;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetSelectAction(int target, int action, int truncate) {
            string command = "x g " + target + " " + action + " " + truncate;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Sends the enum's numeric value in decimal.
        /// </summary>
        public void SetTagInformations(TagInformations info) {
            string command = "x y " + ((int)info);
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void Reboot() {
            string command = "0 reboot -f";
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Converts milliseconds to tens of milliseconds by integer division, so 250 and 259 both
        /// send "x t 25", and anything under 10 sends 0.
        /// </summary>
        public void SetInventoryTime(int msec) {
            msec = (msec / 10);
            string command = "x t " + msec;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetOperationMode() {
            byte[] payload = { (byte)'x', (byte)' ', (byte)'X' };
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Starts the monitor exchange. The Monitor state makes Analyzable and Analyze use monitor
        /// framing, but only while PacketType is Monitor. The response is required so the timeout
        /// clock runs.
        /// </summary>
        public void Monitor() {
            monitorState = MonitorState.Monitor;
            SetReaderState(ReaderState.Monitoring);
            byte[] payload = { (byte)'y', (byte)' ', (byte)'Q', (byte)' ', (byte)'9' };
            AddPacket(payload, payload.Length, true);
        }

        public void SetFrequencyBand(int band) {
            string command = "x F " + band;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        public void SetFhss(bool state) {
            byte[] payload = { (byte)'x', (byte)' ', (byte)'o', (byte)' ', 0 };
            payload[4] = (byte)((state) ? '1' : '0');
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// RF1000-series models take "t " plus the number and other models "x n ", so 7 gives "t 7"
        /// or "x n 7".
        /// </summary>
        public void SetChannelNumber(int number) {
            string command = ((IsRf1000Series) ? "t " : "x n ") + number;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Other models get a single byte, 's' to turn the carrier on and '3' to turn it off;
        /// RF1000-series models get "s 1" or "s 0".
        /// </summary>
        public void SetCarrierWave(bool state) {
            byte[] payload;
            if (!IsRf1000Series) {
                payload = new byte[] { (byte)((state) ? 's' : '3') };
            }
            else {
                payload = new byte[] { (byte)'s', (byte)' ', (byte)((state) ? '1' : '0') };
            }
            AddPacket(payload, payload.Length, false);
        }

        // Attention : Absence of response
        public void SetModulationType(int type) {
            string command = "v " + type;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, false);
        }

        /// <summary>
        /// Builds "r bank location length" with an optional password; bank 3, location 0 and length
        /// 4 give "r 3 0 4". ISO18000_6B queues nothing but still sets the event kind.
        /// </summary>
        public void ReadTagMemory(TagType type, uint bank, uint location, uint length, string password) {
            currentEvent = ReaderEventKind.GetTagMemory;
            switch (type) {
                // ISO18000_6B
                case TagType.ISO18000_6B:
                    break;
                // ISO18000_6C_GEN2
                case TagType.ISO18000_6C_GEN2:
                    string command = "r " + bank + " " + location + " " + length;
                    if (!string.IsNullOrEmpty(password)) {
                        command += " " + password;
                    }
                    byte[] payload = Encoding.ASCII.GetBytes(command);
                    AddPacket(payload, payload.Length, true);
                    break;
            }
        }

        /// <summary>
        /// Same layout as ReadTagMemory, with the data string in place of the length.
        /// </summary>
        public void WriteTagMemory(TagType type, uint bank, uint location, string data, string password) {
            currentEvent = ReaderEventKind.SetTagMemory;
            switch (type) {
                // ISO18000_6B
                case TagType.ISO18000_6B:
                    break;
                // ISO18000_6C_GEN2
                case TagType.ISO18000_6C_GEN2:
                    string command = "w " + bank + " " + location + " " + data;
                    if (!string.IsNullOrEmpty(password)) {
                        command += " " + password;
                    }
                    byte[] payload = Encoding.ASCII.GetBytes(command);
                    AddPacket(payload, payload.Length, true);
                    break;
            }
        }

        /// <summary>
        /// Writes the text tag ID to bank 1 at location 1 as a header plus hex from
        /// MakeEpcHexFromText, so "AB" becomes "w 1 1 08004142".
        /// </summary>
        public void WriteTagMemory(string tagId, string password) {
            currentEvent = ReaderEventKind.SetTagMemory;
            uint bank = 1;
            uint location = 1;
            string command = "w " + bank + " " + location + " " + MakeEpcHexFromText(tagId);
            if (!string.IsNullOrEmpty(password)) {
                command += " " + password;
            }
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// The mask and action strings are passed on as given; the password is appended only when
        /// it is non-empty.
        /// </summary>
        public void LockTag(string mask, string action, string password) {
            currentEvent = ReaderEventKind.LockTag;
            string command = "l " + mask + " " + action;
            if (!string.IsNullOrEmpty(password)) {
                command += " " + password;
            }
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// Unlike LockTag, the password is always appended after "k ".
        /// </summary>
        public void KillTag(string password) {
            currentEvent = ReaderEventKind.KillTag;
            string command = "k " + password;
            byte[] payload = Encoding.ASCII.GetBytes(command);
            AddPacket(payload, payload.Length, true);
        }

        /// <summary>
        /// Hex-encodes the UTF-8 bytes of tagId, pads them to whole 16-bit words with the byte
        /// 0x20, and adds a prefix equal to the word count shifted left 11 bits, in hex. "ABC"
        /// gives 414243, padded to 41424320 (2 words); pc is 3, l is 1 and r is 1, so the header is
        /// "1000". "AB" gives 4142 (1 word); pc is 2, so the header is "0800". The header stays
        /// four digits only below 32 words.
        /// </summary>
        public string MakeEpcHexFromText(string tagId) {
            byte[] bytes = Encoding.UTF8.GetBytes(tagId);
            string hex = BitConverter.ToString(bytes).Replace("-", "");
            if ((hex.Length >> 1) % 2 > 0) hex = hex + "20";
            int pc = (hex.Length >> 2) + 1;
            int l = pc >> 1;
            int r = pc % 2;
            string header = (r == 0) ? string.Format("{0:X}800", l - 1) : string.Format("{0:X}000", l);
            hex = header + hex;
            return (hex);
        }

        /// <summary>
        /// Turns pairs of hex digits into bytes and decodes those as UTF-8, so "4142" gives "AB".
        /// An odd-length string gives an empty result. Only digits and upper-case A–F map to the
        /// right values.
        /// </summary>
        public string MakeTextFromHex(string hex) {
            if (hex.Length % 2 > 0) return (string.Empty);
            int i;
            char a, b;
            byte x, y;
            byte[] buffer = new byte[hex.Length >> 1];
            for (i = 0; i < hex.Length; i += 2) {
                a = hex[i];
                b = hex[i + 1];
                x = (byte)((a >= 'A') ? (a - 'A' + 10) : (a - '0'));
                y = (byte)((b >= 'A') ? (b - 'A' + 10) : (b - '0'));
                buffer[i >> 1] = (byte)((x << 4) + y);
            }
            Decoder decoder = Encoding.UTF8.GetDecoder();
            i = decoder.GetCharCount(buffer, 0, buffer.Length);
            char[] chars = new char[i];
            i = decoder.GetChars(buffer, 0, buffer.Length, chars, 0);
            return new string(chars);
        }

        /// <summary>
        /// Builds a length-prefixed packet in sndBuf and writes it at once from the calling thread,
        /// bypassing the queue. Byte 0 is the category, byte 1 the command, and bytes 2–3 the total
        /// length including this 4-byte header, low byte first; a 10-byte payload gives 14, sent as
        /// 0x0E 0x00. A null payload copies nothing, so bytes already placed at offset 4 go out as
        /// they are.
        /// </summary>
        private bool Send(byte category, byte command, byte[] payload, int length, bool bResponseRequired) {
            int len = 4 + length;
            sndBuf[0] = category;
            sndBuf[1] = command;
            sndBuf[2] = (byte)len;
            sndBuf[3] = (byte)(len >> 8);
            if (payload != null) {
                if (length > 0) {
                    Array.Copy(payload, 0, sndBuf, 4, length);
                }
            }
            bool sent = Send(socket, sndBuf, len, M_TIMEOUT);
            if (sent) {
                if (bResponseRequired) watch.Start();
            }
            return (sent);
        }

        /// <summary>
        /// Starts sending a file. It opens the file for reading and sends a transfer packet with
        /// the name after the last backslash, the file length and the optional item, joined by '|',
        /// for example "log.txt|2500|x". The peer's ready or error reply is handled by ftp. A file
        /// that cannot be opened, or a failed send, raises FtpFileError.
        /// </summary>
        public void transfer(string fileName, string item) {
            bool opened = false;
            ReaderEventKind ek = ReaderEventKind.None;
            try {
                ftpFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                opened = true;
            }
            catch (Exception) {
                ek = ReaderEventKind.FtpFileError;
            }
            if (opened) {
                int pos = fileName.LastIndexOf('\\') + 1;
                string fn = fileName.Substring(pos, fileName.Length - pos);
                string msg = fn + "|" + ftpFile.Length.ToString();
                if (!string.IsNullOrEmpty(item)) msg += "|" + item;
                byte[] payload = Encoding.Default.GetBytes(msg);
                // Category 0x01 equals CommandType.ftp, so the peer's Analyze routes this packet
                // to ftp.
                bool sent = Send(0x01, (byte)FtpCommandType.transfer, payload, payload.Length, true);
                ek = (sent) ? ReaderEventKind.None : ReaderEventKind.FtpFileError;
                if (!sent) ftpFile.Close();
            }
            if (ek != ReaderEventKind.None)
                if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ek, string.Empty, null));
        }

        /// <summary>
        /// Handles one received file-transfer packet, on either side of the exchange. The receiver
        /// gets transfer, creates the file in the current directory and answers ready or error; for
        /// each block it appends the data and answers ready again. The sender sends the next block,
        /// or eof, on each ready. This is reached only through Analyze while PacketType is
        /// Variable.
        /// </summary>
        private void ftp() {
            char[] separator = new char[] { '|' };
            string[] items;
            bool sent;
            ReaderEventKind ek = ReaderEventKind.None;
            string szMsg = string.Empty;
            FtpCommandType ftpCommand = (FtpCommandType)rcvBuf[1];
            switch (ftpCommand) {
                case FtpCommandType.transfer:
                    string msg = Encoding.Default.GetString(rcvBuf, 4, nTotalReceive - 4);
                    items = msg.Split(separator);
                    bool opened = false;
                    try {
                        // Only the last part of the sent path is used, so "dir\x.bin" is created
                        // as "x.bin".
                        string receivedName = Path.GetFileName(items[0]);
                        ftpFile = new FileStream(receivedName, FileMode.Create, FileAccess.Write, FileShare.None);
                        opened = true;
                    }
                    catch (Exception) {
                        ek = ReaderEventKind.FtpFileError;
                    }
                    ftpCommand = (opened) ? FtpCommandType.ready : FtpCommandType.error;
                    // The timeout clock starts only when the file opened, because only then does
                    // ready ask the sender for a block.
                    sent = Send(0x01, (byte)ftpCommand, null, 0, opened);
                    if (opened) {
                        ek = (sent) ? ReaderEventKind.None : ReaderEventKind.FtpFileError;
                        if (!sent) ftpFile.Close();
                    }
                    if (ek != ReaderEventKind.None)
                        if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ek, string.Empty, null));
                    break;

                case FtpCommandType.ready:
                    bool read = false;
                    int nRead = 0;
                    try {
                        // Reads straight into sndBuf after the 4-byte header. Send then gets a
                        // null payload with length nRead, so the block goes out without another
                        // copy. A 2500-byte file goes as blocks of 1024, 1024 and 452 bytes, and
                        // the following read of 0 bytes sends eof.
                        nRead = ftpFile.Read(sndBuf, 4, M_BLOCK);
                        read = true;
                    }
                    catch (IOException) {
                        ek = ReaderEventKind.FtpFileError;
                    }
                    ftpCommand = (read) ? ((nRead > 0) ? FtpCommandType.block : FtpCommandType.eof) : FtpCommandType.error;
                    sent = Send(0x01, (byte)ftpCommand, null, nRead, (ftpCommand == FtpCommandType.block));
                    if (read) {
                        ek = (sent) ? ((ftpCommand == FtpCommandType.block) ? ReaderEventKind.FtpBlock : ReaderEventKind.FtpEof) : ReaderEventKind.FtpFileError;
                        // Progress is the position over the length, for example "2048/2500" after
                        // the second block.
                        if (ek == ReaderEventKind.FtpBlock)
                            szMsg = ftpFile.Position.ToString() + "/" + ftpFile.Length.ToString();
                        else {
                            ftpFile.Close();
                            // FtpCompleted marks only a finished send; a failed send closes the
                            // file without setting it.
                            if (ek == ReaderEventKind.FtpEof) FtpCompleted = true;
                        }
                    }
                    else {
                        ftpFile.Close();
                    }
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ek, szMsg, null));
                    break;

                case FtpCommandType.block:
                    bool write = false;
                    try {
                        // The data starts after the 4-byte header, and its length is the packet
                        // length minus 4.
                        ftpFile.Write(rcvBuf, 4, nTotalReceive - 4);
                        write = true;
                    }
                    catch (IOException) {
                        ek = ReaderEventKind.FtpFileError;
                    }
                    ftpCommand = (write) ? FtpCommandType.ready : FtpCommandType.error;
                    sent = Send(0x01, (byte)ftpCommand, null, 0, write);
                    if (write) {
                        ek = (sent) ? ReaderEventKind.FtpBlock : ReaderEventKind.FtpFileError;
                        if (!sent) ftpFile.Close();
                    }
                    else {
                        ftpFile.Close();
                    }
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ek, string.Empty, null));
                    break;

                case FtpCommandType.error:
                    ftpFile.Close();
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.FtpFileError, string.Empty, null));
                    break;

                // On eof from the sender, the receiver closes its file and reports FtpEof without
                // sending a reply.
                case FtpCommandType.eof:
                    ftpFile.Close();
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.FtpEof, string.Empty, null));
                    break;
            }
        }

        /// <summary>
        /// Opens the port with 8 data bits, no parity and one stop bit, then starts SerialHandler.
        /// Unlike ConnectSocket, it returns the result and raises Connected or Disconnected
        /// synchronously on the calling thread, with the exception text on failure.
        /// </summary>
        public bool ConnectSerial(string portName, int baudRate) {
            Initialize();
            bool connected = false;
            ReaderEventKind ek = ReaderEventKind.Disconnected;
            string szMsg;
            try {
                port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
                port.Open();
                // The short read timeout makes each idle Read return within 33 ms, so the loop can
                // check the response timeout and send queued packets. Writes may block for up to
                // twelve seconds.
                port.ReadTimeout = 33;
                port.WriteTimeout = M_TIMEOUT;
                Thread th = new Thread(SerialHandler);
                th.Start(this);
                connected = true;
                ek = ReaderEventKind.Connected;
                szMsg = ek.ToString();
            }
            catch (InvalidOperationException ioe) { szMsg = ioe.Message; }
            catch (IOException ioe) { szMsg = ioe.Message; }
            catch (UnauthorizedAccessException uae) { szMsg = uae.Message; }
            if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ek, szMsg, null));
            return (connected);
        }

        /// <summary>
        /// Serial counterpart of SocketHandler: it reads one byte per Read, frames and analyses as
        /// for TCP, then sends one queued packet per pass. A response timeout here drops the
        /// buffered bytes and raises timeout but leaves Monitoring set. IO, disposal and
        /// invalid-operation errors end the loop with Disconnected.
        /// </summary>
        private void SerialHandler(object state) {
            SetReaderState(ReaderState.Handling);
            while (true) {
                if (watch.IsRunning) {
                    if (watch.ElapsedMilliseconds > M_TIMEOUT) {
                        watch.Reset();
                        nTotalReceive = 0;
                        if (readerEvent != null)
                            readerEvent(this, new ReaderEventArgs(ReaderEventKind.timeout, ReaderEventKind.timeout.ToString(), null));
                    }
                }
                try {
                    // When a read times out, TimeoutException is ignored and the loop goes on to
                    // the send step.
                    int nReceive = port.Read(rcvBuf, nTotalReceive, 1);
                    if (nReceive > 0) {
                        if (Analyzable(nReceive)) {
                            watch.Reset();
                            Analyze(rcvBuf);
                            nTotalReceive = 0;
                        }
                        else {
                        }
                    }
                }
                catch (TimeoutException) {
                }
                catch (IOException ioe) {
                    UnSetReaderState(ReaderState.All);
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected, ioe.Message, closeType));
                    break;
                }
                catch (ObjectDisposedException ode) {
                    UnSetReaderState(ReaderState.All);
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected, ode.Message, closeType));
                    break;
                }
                catch (InvalidOperationException ioe) {
                    UnSetReaderState(ReaderState.All);
                    if (readerEvent != null) readerEvent(this, new ReaderEventArgs(ReaderEventKind.Disconnected, ioe.Message, closeType));
                    break;
                }
                bool bResponseRequired;
                int nLength = GetPacket(sndBuf, out bResponseRequired);
                if (nLength > 0) {
                    if (Send(port, sndBuf, nLength)) {
                        if (bResponseRequired) watch.Start();
                    }
                }
            }
            UnSetReaderState(ReaderState.All);
        }

        /// <summary>
        /// A single blocking write limited by the port's write timeout. It returns true only when
        /// all nLength bytes were written, and false on a closed port or a write timeout.
        /// </summary>
        private bool Send(SerialPort port, byte[] packet, int nLength) {
            bool bResult = false;
            nTotalSend = 0;
            try {
                port.Write(packet, 0, nLength);
                nTotalSend = nLength;
                bResult = true;
            }
            catch (InvalidOperationException) {
            }
            catch (TimeoutException) {
            }
            return (bResult);
        }
    }
}
