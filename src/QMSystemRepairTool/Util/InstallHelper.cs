using System.Diagnostics;
using QMSystemRepairTool.Model;

namespace QMSystemRepairTool.Util
{
	public class InstallHelper
	{
		public static bool InstallNet(string file)
		{
			int exitCode = Run(file, "/q /norestart");
			return exitCode == 0 || exitCode == 3010;
		}

		public static void Installmsu(string file)
		{
			Run("wusa.exe", "\"" + file + "\" /quiet /norestart");
		}

		public static void InstallExe(string file, string args)
		{
			Process.Start(file, args);
		}

		public static void Upload(LogReportReq req)
		{
			HttpHelperPro.Post(req, Api.logReport, true);
		}

		private static int Run(string file, string args)
		{
			using (Process process = Process.Start(file, args))
			{
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
