using System;

namespace QmToolPro.Model
{
	public class DownLoadModel
	{
		public string DownloadUrl { get; set; }

		public string FileName { get; set; }

		public string DescribeName { get; set; }

		public bool Complete { get; set; }

		public Action<string> Download { get; set; }
	}
}
