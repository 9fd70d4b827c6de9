using System.IO;
using System.Text;
using Microsoft.VisualBasic.Devices;

namespace QmToolPro.Util
{
	public class OSHelper
	{
		private const double GB = 1024.0 * 1024.0 * 1024.0;

		public static string GetOSVersion()
		{
			return new ComputerInfo().OSFullName;
		}

		public static string GetDisk()
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
			{
				if (driveInfo.DriveType == DriveType.Fixed && driveInfo.IsReady)
				{
					stringBuilder.AppendLine(string.Format("{0} 可用{1:F1}GB/共{2:F1}GB", driveInfo.Name, driveInfo.TotalFreeSpace / GB, driveInfo.TotalSize / GB));
				}
			}
			return stringBuilder.ToString().TrimEnd();
		}

		public static string GetMemory()
		{
			return string.Format("{0:F1}GB", new ComputerInfo().TotalPhysicalMemory / GB);
		}
	}
}
