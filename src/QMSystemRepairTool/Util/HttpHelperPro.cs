using System;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using QmToolPro.Util;
using QMSystemRepairTool.Model;

namespace QMSystemRepairTool.Util
{
	public class HttpHelperPro
	{
		public static void AsynPost(object data, Action<string> callback, string url, bool isLog)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				callback(Post(data, url, isLog));
			});
		}

		public static string Post(object data, string url, bool isLog)
		{
			string json = JsonConvert.SerializeObject(data);
			string result = string.Empty;
			try
			{
				using (WebClient webClient = new WebClient())
				{
					webClient.Encoding = Encoding.UTF8;
					webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
					result = webClient.UploadString(url, json);
				}
			}
			catch (Exception ex)
			{
				result = JsonConvert.SerializeObject(new ModelOjb<string> { status = false, message = ex.Message });
			}
			if (isLog)
			{
				HelpLog.Info(url + " 请求：" + json + " 返回：" + result);
			}
			return result;
		}
	}
}
