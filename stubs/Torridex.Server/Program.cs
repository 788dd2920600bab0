// Stand-in for the Torridex server (the real one is not in this repository): a plain console host the client's Net can
// talk to. It listens on 127.0.0.1 (loopback only), port 57200 or the port given as the first argument, one session per
// connection, and keeps everything in memory: `dotnet run --project stubs/Torridex.Server [port]`.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Torridex.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 57200;
            var server = new Server();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Server.Log("Torridex server stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                var socket = listener.AcceptSocket();
                var session = new Session(server, socket);
                new Thread(session.Run) { IsBackground = true, Name = "session " + socket.RemoteEndPoint }.Start();
            }
        }
    }
}
