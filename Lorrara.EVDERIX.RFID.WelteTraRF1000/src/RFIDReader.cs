using weltetra.reader.api;
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    /// <summary>
    /// Wraps the reader API connection and keeps the latest tag per antenna in LastRead.
    /// </summary>
    public class RFIDReader
    {
        private Reader reader = null;
        private object lockOfPackets;
        private List<PACKET> packets;
        private MonitorState monitorState;
        private object lockReaderState = new object();
        private ReaderState readerState;
        private int state;
        private int nMonitorCycle = 500;
        private Timer cycler = null;
        /// <summary>
        /// Fixed TCP port used by Connect; only the IP can be configured.
        /// </summary>
        private int port = 5578;

        public StringBuilder builder;
        public String IP
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by antenna text, holding the newest tag seen; readTag writes it under a lock on
        /// the dictionary itself.
        /// </summary>
        public Dictionary<string, string> LastRead = new Dictionary<string, string>();

        public RFIDReader(ConnectType connectionType, ModelType modelType)
        {
            reader = new Reader(connectionType);
            reader.ReaderEvent += new ReaderEventHandler(reader_ReaderEvent);
            reader.ModelType = modelType;
        }

        public void Connect()
        {
            // Packet and tag type are set after the socket opens, so they apply to this
            // connection.
            reader.ConnectSocket(IP, port);
            reader.PacketType = PacketType.ASCII;
            reader.TagType = TagType.ISO_15693;   
        }

        /// <summary>
        /// Can run more than once, since GetTag calls it after Connect already did; the timer is
        /// created only once, and each call resets its interval.
        /// </summary>
        public void Start()
        {
            reader.Monitor();

            Monitor();

            // Inventory time starts at 0; each timer tick later sets it to 500.
            reader.SetInventoryTime(0);

            System.Threading.Thread.Sleep(66);

            // Timer ticks every 500 ms on a pool thread.
            StartCycler(nMonitorCycle);
        }

        private void reader_ReaderEvent(object sender, ReaderEventArgs e)
        {
            try
            {
                // Console tracing of every event; a failure here is swallowed so the dispatch
                // below still runs.
                Console.WriteLine("Tipo: " + e.Kind);
                Console.WriteLine("Msg: " + System.Text.Encoding.ASCII.GetString(e.Payload));
            }
            catch (Exception ex) { }
                
            switch (e.Kind)
            {
                // Restarts monitoring and issues a new single read whenever the reader stops
                // monitoring.
                case ReaderEventKind.MonitorStopped:
                    Monitor();
                    break;
                case ReaderEventKind.Closed:
                    {
                        // Only a network close calls Close, which releases the reader's socket.
                        if (e.CloseType == CloseType.NetworkClosed)
                        {
                            Close();
                        }
                        break;
                    }                
                case ReaderEventKind.InvokeRequired:
                        break;
                case ReaderEventKind.MonitorStarted:
                        break;
                case ReaderEventKind.InventoryAndTagIdResultReceived:
                {
                    // The result of IsCycling is discarded; the call has no side effect.
                    IsCycling();
                    readTag(e); 
                    break;
                }
                case ReaderEventKind.ResetDone:
                        
                        break;
                case ReaderEventKind.SetParameterSucceeded:
                        
                        break;
                case ReaderEventKind.PacketReceived:
                {
                    IsCycling();
                    readTag(e);
                    break;
                }
            }           
        }
        
        /// <summary>
        /// Parses payloads shaped like one leading character, the antenna text, "T", then the tag.
        /// </summary>
        private void readTag(ReaderEventArgs e)
        {
            try
            {
                var str = Encoding.ASCII.GetString(e.Payload);

                // If "T" is missing or sits at index 0, Substring throws and the payload is
                // ignored.
                var separado = str.IndexOf("T");

                // With "A1T123", separado is 2, antena becomes "1" and tag becomes "123".
                var antena = str.Substring(1, separado-1);
                var tag = str.Substring(separado+1).Trim();

                lock (LastRead)
                {
                    // A repeated antenna overwrites its tag, so only the newest read survives.
                    if(LastRead.ContainsKey(antena))
                    {
                        LastRead[antena] = tag;
                    }
                    else
                    {
                        LastRead.Add(antena, tag);
                    }
                }

            }
            catch(Exception ex)
            {

            }

        }

        private void AddPacket(byte[] payload, int length, bool bResponseRequired)
        {
            lock (lockOfPackets)
            {
                PACKET packet = new PACKET(payload, length, bResponseRequired);
                this.packets.Add(packet);
            }
        }

        public void Monitor()
        {
            // Starts monitoring only when it is off, then requests one single tag read.
            if (!reader.IsMonitoring)
                reader.Monitor();

            reader.ReadTagId(reader.TagType, ReadType.SINGLE);
        }

        /// <summary>
        /// Connected here means monitoring is active, not that the socket is open.
        /// </summary>
        public bool IsConnected()
        {
            return reader.IsMonitoring;
        }

        private void StartCycler(int nInterval)
        {
            if (cycler == null)
            {
                cycler = new Timer();
                cycler.Elapsed += OnCycled;
            }

            // A zero or negative interval keeps the previous interval and disables the timer.
            if (0 < nInterval)
                cycler.Interval = nInterval;

            cycler.Enabled = (0 < nInterval);
        }

        private void OnCycled(Object sender, EventArgs e)
        {
            // Handles only its own timer's ticks; each tick blocks the timer thread for 66 ms.
            if (sender == this.cycler)
            {
                Monitor();
                reader.SetInventoryTime(500);
                System.Threading.Thread.Sleep(66);
            }
        }

        public void SetReaderState(ReaderState state)
        {
            lock (lockReaderState) 
            {
                // Flags are OR-ed in and never cleared here.
                this.readerState |= state;
            }
        }

        public void Close()
        {
            if (GetState(0x00040000))
            {
                throw new InvalidOperationException("ClosingWhileCreatingHandle");
            }

            reader.Close(CloseType.Close);
        }

        internal bool GetState(int flag)
        {
            return ((this.state & flag) != 0);
        }

        private bool IsCycling()
        {
            return ((null != cycler) && (true == cycler.Enabled));
        }
    }
}
