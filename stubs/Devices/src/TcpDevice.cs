// Stand-in base: a TCP device listening on 127.0.0.1 only, one thread per connection.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Serves each loopback client on its own thread, printing exceptions to stderr; port 0 picks a
    /// free port, shown by Port.
    /// </summary>
    public abstract class TcpDevice : IDisposable
    {
        private readonly TcpListener listener;

        public int Port { get; private set; }

        protected TcpDevice(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() =>
                {
                    using (client)
                    {
                        try { Serve(client); }
                        catch (Exception ex) { Console.Error.WriteLine(ex.Message); }
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>Talks to one connected client until it closes.</summary>
        protected abstract void Serve(TcpClient client);

        public virtual void Dispose()
        {
            try { listener.Stop(); } catch { }
        }
    }
}
