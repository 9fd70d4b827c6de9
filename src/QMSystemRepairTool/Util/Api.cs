using QmToolPro.Properties;

namespace QMSystemRepairTool.Util
{
	public class Api
	{
		public static string checkCode => Settings.Default.ApiHost + "/install/checkCode";

		public static string logReport => Settings.Default.ApiHost + "/install/logReport";
	}
}
