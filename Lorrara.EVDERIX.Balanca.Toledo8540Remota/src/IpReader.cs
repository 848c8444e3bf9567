/*
 * Keeps a TCP connection to a remote scale and turns what the scale sends into stored tickets.
 * Open connects and starts a capture task that repeatedly sends a one-byte request, reads any
 * reply with Receive, parses it in WriteTicket, appends new tickets to a per-device XML file and
 * acknowledges them. An optional second task closes the connection after IdleTime seconds. Close
 * cancels capture and drops the client, and Status, derived from the client, ends both task loops.
 * The Config object doubles as the lock guarding the ticket file.
 */
using System;
using Lorrara.EVDERIX.Lib;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    public class IpReader : IHRFDevice
    {
        private Config _config = new Config();
        private TcpClient _tcpClient;
        /// <summary>
        /// Pair of background tasks, each with its own cancellation source: _taskCapture polls the
        /// scale, _taskClose ends the connection after the idle time.
        /// </summary>
        private Task _taskClose;
        private Task _taskCapture;
        private CancellationTokenSource _tokenSourceCapture;
        private CancellationToken _ctCapture;
        private CancellationTokenSource _tokenSourceClose;
        private CancellationToken _ctClose;

        public override void setConfig(byte[] data)
        {
            // The connection is closed even when the data is empty, so an empty request leaves the
            // old settings in place but disconnected.
            this.Close();

            if (data.Length == 0)
            {
                return;
            }

            // These go through the Config getter, so the setter's Close/Open is not triggered; the
            // new settings take effect on the next Open.
            this.Config.Ip = XMLTools.extractStringParam(data, "ip");
            this.Config.Port = XMLTools.extractIntParam(data, "port");
            this.Config.IdleTime = XMLTools.extractIntParam(data, "idletime");

        }

        public override void done()
        {
            this.Close();
        }

        public override byte[] getConfig()
        {
            return XMLTools.createSuccessResponse(

                                new Dictionary<string, string>() {
                                                  {"device_id",  this.DeviceName},
                                                  {"ip",  this.Config.Ip},
                                                  {"port",  this.Config.Port.ToString()},
                                                  {"idletime",  this.Config.IdleTime.ToString()}
                                              }
                            );
        }
        #region Properties
        public string LastRead { get; set; }
        public Boolean Status
        {
            get
            {
                // Connected reflects the last socket operation, so this can stay true for a while
                // after the scale drops the link. Close nulling the client is what makes it false
                // and stops the task loops.
                return ((_tcpClient != null) && _tcpClient.Connected);
            }
        }
        public Config Config
        {
            get
            {
                return _config;
            }
            // Replacing the whole object reconnects at once. It also changes the object that
            // WriteTicket, Persist and GetTickets lock on.
            set
            {
                this.Close();
                _config = value;
                this.Open();
            }
        }
        public string LastBuffer { get; set; }
        #endregion
        #region Metodos da interface IHRFDevice
        public void Open()
        {

            this.Close();

            // This TcpClient constructor connects synchronously and throws a SocketException if
            // the scale cannot be reached, so Open either ends connected or throws.
            _tcpClient = new TcpClient(_config.Ip, _config.Port);

            this.StartThread();
        }
        public void Close()
        {

            // Serialises Close calls from callers and from the idle-close task. Only the capture
            // task is cancelled here; the close task ends on its own once Status turns false.
            lock(this)
            {
                this.DisposeTaskCapture();

                if (_tcpClient == null)
                    return;

                if (_tcpClient.Connected)                
                    _tcpClient.Close();  
              
           
                _tcpClient = null;
            }
          

        }

        public override void init()
        {
            
        }
        #endregion
        #region Metodos IHRFReader
        public void Start()
        {

            // Garantir que uma thread foi cancelada antes de abrir uma nova
            this.DisposeThread();
            // If already connected, only the tasks are restarted. Otherwise the loop below calls
            // Open up to four times and stops as soon as Status is true; a failed connect throws
            // out of Open.
            if (this.Status)
                this.StartThread();
            // Para evitar problema de abertura no startup do EVDERIX
            for (int i = 0; !this.Status && i < 4; i++)
            {
                if (i > 3)
                {
                    throw new Exception("Não foi possível abrir a porta.");
                }
                this.Open();
                
            }
        }

        public string GetInstanceName()
        {
            return this.DeviceName;
        }

        public void SetInstanceName(string name)
        {
            this.DeviceName = name;
        }



        #endregion  

        #region Thread
        /// <summary>
        /// Cancel only signals the token; each task notices it at its next check.
        /// </summary>
        public void DisposeThread()
        {
            // Cancelar as threads
            this.DisposeTaskCapture();

            if (_tokenSourceClose == null)
                return;

            _tokenSourceClose.Cancel();
            _tokenSourceClose = null;
            try
            {
                // Disposing a task that has not finished throws, so the error is swallowed and the
                // reference is dropped anyway.
                _taskClose.Dispose();
            }
            catch
            { 
                
            }
            _taskClose = null;

        }
        private void DisposeTaskCapture()
        {
           
            if (_tokenSourceCapture == null)
                return;

            _tokenSourceCapture.Cancel();
            _tokenSourceCapture = null;
            try
            {
                _taskCapture.Dispose();
            }
            catch (Exception)
            {

            }
            _taskCapture = null;
        }
        public void StartThread()
        {
            // Cancels any earlier tasks first so that at most one capture and one close task run
            // for this reader.
            this.DisposeThread();

            _tokenSourceCapture = new CancellationTokenSource();
            _ctCapture = _tokenSourceCapture.Token;

            _taskCapture = new Task(() => ReceiveBytes(_ctCapture), _ctCapture);
            _taskCapture.Start();

            // With IdleTime 60 the connection is closed 60 s after the tasks start, whether or not
            // data is flowing.
            if (_config.IdleTime > 0)
            {
                _tokenSourceClose = new CancellationTokenSource();
                _ctClose = _tokenSourceClose.Token;
                _taskClose = new Task(() => ThreadedCloseWork(_ctClose), _ctClose);
                _taskClose.Start();
            }

        }
        #endregion
        #region Trabalho slavo do thread
        /// <summary>
        /// Runs until the client is gone or cancellation is seen; the token is checked between each
        /// blocking step, so a cancel takes effect within about 1.5 s. Only
        /// ThreadInterruptedException is caught, so any other exception, such as a SocketException
        /// from Send, ends the task as faulted, which GetTickets detects.
        /// </summary>
        private void ReceiveBytes(CancellationToken ct)
        {
            try
            {
                while (Thread.CurrentThread.IsAlive && this.Status)
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    String msg =
                        string.Format("{0}", (char)5);
                    // Sends the single character with code 5 to prompt the scale, then gives it
                    // 500 ms to answer.
                    _tcpClient.Client.Send(Encoding.UTF8.GetBytes(msg), 0, 1, SocketFlags.None);
                    Thread.Sleep(500);
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    // Nothing to read: wait another second and prompt again.
                    if (_tcpClient.Available == 0)
                    {                      
                        Thread.Sleep(1000);
                        continue;
                    }
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    byte[] data = new byte[_tcpClient.Available];
                    // Sizes the buffer to what is already queued; Receive may return fewer bytes,
                    // or null if nothing arrives within 3000 ms.
                    var buffer = Receive(_tcpClient.Client, data, 0, data.Length, 3000);
                    this.LastBuffer = buffer;

                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    // The ticket is parsed and persisted before it is acknowledged, so one that
                    // was acknowledged is already in the file.
                    var ticket = WriteTicket(buffer);
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    if (ticket != null)
                    {
                        // -> confirmar o recebimento do ticket
                        msg = String.Format("{0}{1}", (char)6, this.LastBuffer.Substring(1, 6));
                        // Replies with code 6 followed by characters 1 to 6 of the received
                        // buffer, which needs a buffer of at least 7 characters.
                        _tcpClient.Client.Send(Encoding.UTF8.GetBytes(msg), 0, msg.Length, SocketFlags.None);
                        Thread.Sleep(500);
                    }
                }

            }
            catch (ThreadInterruptedException exception)
            {
                Logger.Log(this.GetType().ToString(), "ReceiveBytes", exception, EventLogEntryType.Error);

            }
        }
        /// <summary>
        /// Returns as soon as one read decodes to a non-empty string, so with size 20 and a first
        /// read of 12 bytes the 12-character string is returned. Returns null if the loop runs out
        /// of time having received nothing.
        /// </summary>
        public string Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            var startTickCount = Environment.TickCount;
            var received = 0;
            var msg = String.Empty;

            while (Environment.TickCount <= startTickCount + timeout)
            {
                try
                {
                    // Poll's timeout is in microseconds, so 3000 waits up to 3 ms per pass while
                    // the loop as a whole runs for up to 3000 ms by TickCount.
                    if (socket.Poll(timeout, SelectMode.SelectRead)) // or use -1 for infinite, if you prefer.
                    {
                        received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None); // includes blocking...
                        msg = Encoding.UTF8.GetString(buffer, 0, received);
                        if (!String.IsNullOrEmpty(msg))
                            return msg;

                    }
                }
                catch (SocketException se)
                {
                    Logger.Log(this.GetType().ToString(), "Receive", se, EventLogEntryType.Error);
                    // Transient errors are retried after 5 ms; any other socket error is rethrown
                    // to the capture task.
                    if ((se.SocketErrorCode != SocketError.WouldBlock) &&
                        (se.SocketErrorCode != SocketError.IOPending) &&
                        (se.SocketErrorCode != SocketError.NoBufferSpaceAvailable))
                    {
                        // any serious error occurred
                        throw;
                    }
                    else
                        Thread.Sleep(5);  // socket buffer is probably empty, wait and try again
                }

                if (received >= size)
                    return msg;
            }

            return null;
        }

        /// <summary>
        /// Closes the connection after each idle period. Once Close has run, Status is false and
        /// the loop exits, so normally only one close happens. IdleTime is re-read on each pass.
        /// </summary>
        private void ThreadedCloseWork(CancellationToken ct)
        {
            try
            {

                while (this.Status)
                {
                    if (_config.IdleTime > 0)
                        Thread.Sleep(_config.IdleTime * 1000);
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    this.Close();

                }
            }
            catch (ThreadInterruptedException exception)
            {
                Logger.Log(this.GetType().ToString(), "ThreadedCloseWork", exception, EventLogEntryType.Error);

            }
        }
        /// <summary>
        /// Returns the parsed ticket, or null when the buffer does not convert, in which case
        /// nothing is written.
        /// </summary>
        private Ticket WriteTicket(string buffer)
        {
            var ticket = UtilRemota.ConvertStringToTicket(buffer);
            if (ticket != null)
            {
                // Monitor locks are re-entrant, so taking this lock again inside Persist on the
                // same thread does not block.
                lock (this.Config)
                {
                    Persist(ticket, UtilRemota.GetFileName(DeviceName, 0));
                }
            }
            return ticket;
        }
        /// <summary>
        /// Rewrites the whole file: it reads the current list, appends and serialises it back, all
        /// under the Config lock so GetTickets never reads a half-written file.
        /// </summary>
        private void Persist(Ticket ticket, String fileName)
        {
            lock (this.Config)
            {
                List<Ticket> tickets = UtilRemota.DeserializeFromXml(fileName);

                // A ticket resent by the scale has the same Md5 and is stored only once.
                if (tickets.Exists(x => x.Md5 == ticket.Md5))
                    return;

                tickets.Add(ticket);
                UtilRemota.SerializeToXml(tickets, fileName);
            }
        }
        public byte[] GetTickets(byte[] data)
        {
            // Reconnects when the link is down or the capture task has stopped, for example after
            // the idle close or a faulted task.
            if (!this.Status || _taskCapture.Status != TaskStatus.Running)
            {
                this.Open();
                // Gives the new capture task time for several 1.5 s poll cycles before reading the
                // file.
                Thread.Sleep(5000);
            }
            lock (this.Config)
            {
                var retorno = new Dictionary<string, string>();
                retorno["device_id"] = DeviceName;

                var resultados = new List<ParmsAux>();

                // The file is read but never cleared here, so each call returns every ticket
                // stored so far. A null list yields only the device_id.
                var tickets = UtilRemota.DeserializeFromXml(UtilRemota.GetFileName(DeviceName, 0));
                if (tickets != null)
                {
                    foreach (var ticket in tickets)
                    {
                        resultados.Add(new ParmsAux { chave = "ticket", valor = UtilRemota.GetXmlResultado(ticket) });

                    }
                }
                return XMLTools.createSuccessResponse(retorno, resultados);

            }
        }

        #endregion
    }

}
