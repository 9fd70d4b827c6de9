namespace QMSystemRepairTool.Model
{
	public class LogReportReq
	{
		public string deviceModel { get; set; }

		public string deviceVersion { get; set; }

		public string uniqCode { get; set; }

		public string sellerId { get; set; }

		public string storeId { get; set; }

		public int stepType { get; set; }

		public int stepStatus { get; set; }

		public string stepReason { get; set; }
	}
}
