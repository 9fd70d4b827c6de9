using System;
using System.IO;
using System.Linq;
using QmToolPro.Util;
using Xunit;

namespace QmToolPro.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainViewModelShareShowsThisMachine()
		{
			MainViewModelShare share = MainViewModelShare.Instance;
			Assert.False(string.IsNullOrEmpty(share.OSDescription));
			Assert.Matches(@"^\d+\.\dGB$", share.MemoryInfo);
			Assert.NotEqual("0.0GB", share.MemoryInfo);
			DriveInfo[] fixedDrives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToArray();
			Assert.NotEmpty(fixedDrives);
			Assert.All(fixedDrives, d => Assert.Contains(d.Name + " ", share.DiskInfo));
			Assert.Equal(share.OSDescription, share.StepMsg.deviceModel);
			Assert.Equal(Environment.GetEnvironmentVariable("ComputerName") + ":" + Environment.UserName, share.StepMsg.deviceVersion);
		}

		[Fact]
		public void HelpLogWritesInfoAndErrorFiles()
		{
			string mark = Guid.NewGuid().ToString();
			HelpLog.Info("info " + mark);
			HelpLog.Err("err " + mark + " ", new InvalidOperationException("boom"));
			string dir = AppDomain.CurrentDomain.BaseDirectory + "Log";
			string day = DateTime.Now.ToString("yyyyMMdd");
			Assert.Contains("info " + mark, File.ReadAllText(Path.Combine(dir, day + "Log.txt")));
			Assert.Contains("err " + mark + " boom", File.ReadAllText(Path.Combine(dir, day + "ErrorLog.txt")));
		}
	}
}
