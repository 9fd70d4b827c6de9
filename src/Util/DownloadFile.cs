using System;
using System.Net;
using QmToolPro.Model;

namespace QmToolPro.Util
{
	public class DownloadFile
	{
		public static void Async(DownLoadModel model, Action<int, DownLoadModel> progress)
		{
			WebClient webClient = new WebClient();
			webClient.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs e)
			{
				progress(e.ProgressPercentage, model);
			};
			webClient.DownloadFileCompleted += delegate (object sender, System.ComponentModel.AsyncCompletedEventArgs e)
			{
				webClient.Dispose();
				if (e.Error != null)
				{
					model.Download(e.Error.Message);
					return;
				}
				model.Complete = true;
				model.Download(string.Empty);
			};
			webClient.DownloadFileAsync(new Uri(model.DownloadUrl), model.FileName);
		}
	}
}
