/*
 * Appends timestamped lines to daily text files in a Log folder under the app base directory, one
 * file per date and log type. One static lock serializes every write. Error entries add the
 * exception message and stack trace, and their write failures are swallowed. Info write failures
 * are rethrown to the caller. Err and Info pass no format arguments.
 */
using System;
using System.IO;

namespace QmToolPro.Util
{
	public class HelpLog
	{
		private static readonly object lockobj = new object();

		/// <summary>
		/// Returns the path for today's file, creating the folder and an empty file when missing.
		/// ErrorLog gives "&lt;yyyyMMdd&gt;ErrorLog.txt".
		/// </summary>
		private static string CreateDir(LogType type)
		{
			string logDir = AppDomain.CurrentDomain.BaseDirectory + "Log";
			if (!Directory.Exists(logDir))
			{
				Directory.CreateDirectory(logDir);
			}
			string logFile = Path.Combine(logDir, DateTime.Now.ToString("yyyyMMdd") + type.ToString() + ".txt");
			if (!File.Exists(logFile))
			{
				File.Create(logFile).Dispose();
			}
			return logFile;
		}

		public static void ErrFormat(string msg, Exception ex, params object[] arr)
		{
			if (string.IsNullOrEmpty(msg))
			{
				return;
			}
			// Serializes appends from the UI thread and worker threads so lines do not interleave.
			lock (lockobj)
			{
				try
				{
					using (StreamWriter streamWriter = File.AppendText(CreateDir(LogType.ErrorLog)))
					{
						string text = string.Empty;
						// string.Format runs only when arguments are given, so braces in a plain
						// message, such as a stack trace, are not parsed.
						if (arr != null && arr.Length != 0)
						{
							// The exception message follows the text directly, with no separator
							// between them.
							text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + string.Format(msg, arr) + ex.Message + "  " + ex.StackTrace + "\r\n";
						}
						else
						{
							text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + msg + ex.Message + "  " + ex.StackTrace + "\r\n";
						}
						streamWriter.WriteLine(text);
						streamWriter.Close();
						streamWriter.Dispose();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public static void Err(string msg, Exception ex)
		{
			ErrFormat(msg, ex);
		}

		public static void InfoFormat(string msg, params object[] arr)
		{
			InfoTypeFormat(LogType.Log, msg, arr);
		}

		public static void Info(string msg)
		{
			InfoFormat(msg);
		}

		public static void InfoTypeFormat(LogType type, string msg, params object[] arr)
		{
			if (string.IsNullOrEmpty(msg))
			{
				return;
			}
			lock (lockobj)
			{
				try
				{
					using (StreamWriter streamWriter = File.AppendText(CreateDir(type)))
					{
						string text = string.Empty;
						if (arr != null && arr.Length != 0)
						{
							text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + string.Format(msg, arr) + "\r\n";
						}
						else
						{
							text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + msg + "\r\n";
						}
						// WriteLine adds a line break after the text's own "\r\n", so entries are
						// separated by blank lines.
						streamWriter.WriteLine(text);
						streamWriter.Close();
						streamWriter.Dispose();
					}
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
		}
	}
}
