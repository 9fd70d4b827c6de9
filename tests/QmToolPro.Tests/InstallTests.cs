using System;
using System.IO;
using System.Linq;
using System.Threading;
using QMSystemRepairTool.Model;
using QMSystemRepairTool.Util;
using QmToolPro.Model;
using QmToolPro.Util;
using Xunit;

namespace QmToolPro.Tests
{
	public class InstallTests : IClassFixture<StubServer>
	{
		private readonly StubServer stub;

		public InstallTests(StubServer stub)
		{
			this.stub = stub;
		}

		private DownLoadModel Download(string path, out string[] answers, out int progressCalls)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			string[] seen = new string[0];
			int progress = 0;
			DownLoadModel model = new DownLoadModel();
			model.DownloadUrl = stub.Server.Url + path;
			model.FileName = Path.Combine(stub.FilesDir, "got-" + Path.GetFileName(path));
			model.Download = delegate (string text)
			{
				seen = seen.Concat(new[] { text }).ToArray();
				done.Set();
			};
			DownloadFile.Async(model, (int value, DownLoadModel m) => Interlocked.Increment(ref progress));
			Assert.True(done.WaitOne(10000));
			Thread.Sleep(200);
			answers = seen;
			progressCalls = progress;
			return model;
		}

		[Fact]
		public void DownloadOfServedFileArrivesWhole()
		{
			byte[] bytes = new byte[300000];
			new Random(7).NextBytes(bytes);
			File.WriteAllBytes(Path.Combine(stub.FilesDir, "qmsdhd.exe"), bytes);
			DownLoadModel model = Download("qmsdhd.exe", out string[] answers, out int progressCalls);
			Assert.True(model.Complete);
			Assert.Equal(new[] { string.Empty }, answers);
			Assert.True(progressCalls > 0);
			Assert.Equal(bytes, File.ReadAllBytes(model.FileName));
		}

		[Fact]
		public void DownloadOfMissingFileReportsTheError()
		{
			DownLoadModel model = Download("missing.exe", out string[] answers, out int progressCalls);
			Assert.False(model.Complete);
			Assert.Single(answers);
			Assert.Contains("404", answers[0]);
		}

		[Fact]
		public void UploadReachesTheReportsLog()
		{
			string reason = "测试 " + Guid.NewGuid();
			LogReportReq req = new LogReportReq { deviceModel = "m", deviceVersion = "v", uniqCode = "QM100001", sellerId = "5001", storeId = "80001", stepType = 4, stepStatus = 1, stepReason = reason };
			InstallHelper.Upload(req);
			string line = File.ReadAllLines(QmServer.QmServer.ReportsLog).Single(l => l.Contains(reason));
			Assert.Contains("\"stepType\":4", line);
			Assert.Contains("\"stepStatus\":1", line);
			Assert.Contains("\"uniqCode\":\"QM100001\"", line);
		}

		[Fact]
		public void DotNetVersionIsFalseWithoutTheRegistryKey()
		{
			Assert.False(VersionHelper.GetDotNetVersion("4.5.2"));
		}

		[Theory]
		[InlineData(0, true)]
		[InlineData(1, false)]
		public void InstallNetFollowsTheInstallersExitCode(int exitCode, bool installed)
		{
			string script = Path.Combine(stub.FilesDir, "setup" + exitCode + ".sh");
			File.WriteAllText(script, "#!/bin/sh\nexit " + exitCode + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
			Assert.Equal(installed, InstallHelper.InstallNet(script));
		}
	}
}
