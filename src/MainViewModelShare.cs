/*
 * Holds a single shared instance, built by the static constructor, that caches OS, disk and memory
 * text. It also keeps the step report that the main window fills with shop ids and step status
 * before each upload.
 */
using System;
using QmToolPro.Model;
using QmToolPro.Util;
using QMSystemRepairTool.Model;

namespace QmToolPro
{
	public class MainViewModelShare
	{
		public static readonly MainViewModelShare Instance;

		public LogReportReq StepMsg = new LogReportReq();

		public string OSDescription { get; set; }

		public string DiskInfo { get; set; }

		public string MemoryInfo { get; set; }

		public ShopMsgResult BaseMsg;

		static MainViewModelShare()
		{
			if (Instance == null)
			{
				Instance = new MainViewModelShare();
			}
		}

		private MainViewModelShare()
		{
			OSDescription = OSHelper.GetOSVersion();
			DiskInfo = OSHelper.GetDisk();
			MemoryInfo = OSHelper.GetMemory();
			StepMsg.deviceModel = OSDescription;
			// Device version is sent as "machine name:user name".
			StepMsg.deviceVersion = Environment.GetEnvironmentVariable("ComputerName") + ":" + Environment.UserName;
		}
	}
}
