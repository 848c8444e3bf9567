// Stand-in base: an Intelbras device as the NetSDKCS stand-in (stubs/NetSDKCS) reaches it: a tab-separated line
// protocol on 127.0.0.1. The first line is "LOGIN\tuser\tpassword"; then each command is answered "OK[\tvalue]" or
// "ERR\tmessage", and the device pushes "EVENT\t..." lines. LISTEN/UNLISTEN turn the pushed alarms on and off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Devices
{
    public abstract class NetSdkDevice : TcpDevice
    {
        protected readonly string User, Password;
        private readonly List<Connection> listeners = new List<Connection>();

        /// <summary>Every command received after a login, as sent, in order.</summary>
        public readonly List<string> Received = new List<string>();

        protected NetSdkDevice(int port, string user, string password) : base(port)
        {
            User = user;
            Password = password;
        }

        protected override void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            var connection = new Connection(client.GetStream());
            var line = reader.ReadLine();
            if (line != null && line.StartsWith("GET "))
            {
                ServeHttp(line, reader, client.GetStream());
                return;
            }
            if (line != "LOGIN\t" + User + "\t" + Password)
            {
                connection.Send("ERR\tlogin refused: wrong user or password");
                return;
            }
            connection.Send("OK");
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    lock (Received) Received.Add(line);
                    var fields = line.Split('\t');
                    if (fields[0] == "LISTEN" || fields[0] == "UNLISTEN")
                    {
                        lock (listeners)
                        {
                            listeners.Remove(connection);
                            if (fields[0] == "LISTEN")
                                listeners.Add(connection);
                            connection.Send("OK");
                        }
                        if (fields[0] == "LISTEN")
                            Listening();
                    }
                    else if (!Command(connection, fields))
                        connection.Send("ERR\tunknown command " + fields[0]);
                }
            }
            finally
            {
                lock (listeners) listeners.Remove(connection);
            }
        }

        /// <summary>Runs a command and answers it; false when the device has no such command.</summary>
        protected abstract bool Command(Connection connection, string[] fields);

        /// <summary>Called when a client starts listening.</summary>
        protected virtual void Listening() { }

        /// <summary>Pushes an event to every listening client; false when none listens.</summary>
        protected bool Push(string line)
        {
            lock (listeners)
            {
                foreach (var listener in listeners)
                    listener.Send(line);
                return listeners.Count > 0;
            }
        }

        /// <summary>An HTTP GET on the same port ("GET /path HTTP/1.1" already read).</summary>
        protected virtual void ServeHttp(string requestLine, StreamReader reader, Stream stream)
        {
            HttpReply(stream, 404, "Not Found");
        }

        protected static void HttpReply(Stream stream, int status, string body, string header = "")
        {
            var writer = new StreamWriter(stream);
            writer.Write("HTTP/1.1 {0} {1}\r\n{2}Content-Type: text/plain\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n{4}",
                status, status == 200 ? "OK" : "Error", header, body.Length, body);
            writer.Flush();
        }

        public class Connection
        {
            private readonly StreamWriter writer;

            public Connection(Stream stream)
            {
                writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            }

            public void Send(string line)
            {
                lock (this) writer.WriteLine(line);
            }
        }
    }
}
