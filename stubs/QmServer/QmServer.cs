// Stand-in for the tool's back-end server and file host, which can't be had here: a small HttpListener
// server on 127.0.0.1 that checks store codes against shops.json, keeps step reports in reports.log
// beside this program and serves the downloads from a files folder. Not the real service.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace QmServer
{
	public class QmServer
	{
		private readonly HttpListener listener = new HttpListener();

		private readonly string filesDir;

		private static readonly string dataDir = AppDomain.CurrentDomain.BaseDirectory;

		public static string ReportsLog => Path.Combine(dataDir, "reports.log");

		public string Url { get; }

		public QmServer(int port, string filesDir)
		{
			this.filesDir = filesDir;
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
		}

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
			string files = args.Length > 1 ? args[1] : Path.Combine(dataDir, "files");
			new QmServer(port, files).Start();
			Console.WriteLine("QmServer listening on http://127.0.0.1:" + port + "/, files from " + files);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			new Thread(delegate ()
			{
				while (listener.IsListening)
				{
					try
					{
						HttpListenerContext context = listener.GetContext();
						ThreadPool.QueueUserWorkItem(delegate { Handle(context); });
					}
					catch (Exception)
					{
						return;
					}
				}
			})
			{
				IsBackground = true
			}.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Handle(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			byte[] answer;
			if (context.Request.HttpMethod == "POST" && path == "/install/checkCode")
			{
				answer = Json(CheckCode((string)JObject.Parse(body)["data"]));
			}
			else if (context.Request.HttpMethod == "POST" && path == "/install/logReport")
			{
				string line = body.Replace("\r", string.Empty).Replace("\n", " ");
				lock (listener)
				{
					File.AppendAllText(ReportsLog, line + Environment.NewLine);
				}
				Console.WriteLine("report: " + line);
				answer = Json(new JObject { ["status"] = true });
			}
			else
			{
				string file = Path.Combine(filesDir, path.TrimStart('/'));
				if (!File.Exists(file))
				{
					context.Response.StatusCode = 404;
					context.Response.Close();
					return;
				}
				answer = File.ReadAllBytes(file);
			}
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}

		private static JObject CheckCode(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return new JObject { ["status"] = false, ["message"] = "门店码不能为空" };
			}
			JToken shop = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "shops.json")))[code];
			if (shop == null)
			{
				return new JObject { ["status"] = false, ["message"] = "门店码不存在" };
			}
			return new JObject { ["status"] = true, ["message"] = string.Empty, ["data"] = shop };
		}

		private static byte[] Json(JObject answer)
		{
			return Encoding.UTF8.GetBytes(answer.ToString());
		}
	}
}
