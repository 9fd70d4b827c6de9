using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using QmToolPro.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QmToolPro.Tests
{
	// Starts the stub back-end in-process on a free port, serving a temporary files folder, and points ApiHost at it.
	public class StubServer : IDisposable
	{
		public readonly string FilesDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public readonly QmServer.QmServer Server;

		public StubServer()
		{
			Directory.CreateDirectory(FilesDir);
			Server = new QmServer.QmServer(FreePort(), FilesDir);
			Server.Start();
			Settings.Default["ApiHost"] = Server.Url.TrimEnd('/');
		}

		public static int FreePort()
		{
			TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
			tcpListener.Start();
			int port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
			tcpListener.Stop();
			return port;
		}

		public void Dispose()
		{
			Server.Stop();
			Directory.Delete(FilesDir, true);
		}
	}
}
