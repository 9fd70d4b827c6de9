/*
 * Sets up process-wide behaviour before any window opens. The constructor hooks crash logging for
 * UI and non-UI threads, gives the UI thread a yyyy/MM/dd short date pattern, and lets missing
 * assemblies load from embedded resources. The startup handler claims a named mutex: a second
 * instance shows a message and exits, while the first runs the main window modally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using QmToolPro.Properties;
using QmToolPro.Util;

namespace QmToolPro
{
	public partial class App : Application
	{
		/// <summary>
		/// Kept in a field so the mutex stays reachable, and its name stays claimed, while the app
		/// runs.
		/// </summary>
		private Mutex mutex;

		public App()
		{
			Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			// The current culture object can be read-only, so it is cloned before its date pattern
			// is changed.
			Thread.CurrentThread.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
			Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
			AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
		}

		/// <summary>
		/// Maps a requested assembly to an embedded resource name: "Foo, Culture=neutral" gives
		/// "Foo.dll" and a zh-CN satellite gives "zh-CN\Foo.dll". Returning null lets the normal
		/// load failure go on.
		/// </summary>
		private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			AssemblyName assemblyName = new AssemblyName(args.Name);
			string text = assemblyName.Name + ".dll";
			if (!assemblyName.CultureInfo.Equals(CultureInfo.InvariantCulture))
			{
				text = $"{assemblyName.CultureInfo}\\{text}";
			}
			using (Stream stream = executingAssembly.GetManifestResourceStream(text))
			{
				if (stream == null)
				{
					return null;
				}
				byte[] array = new byte[stream.Length];
				stream.Read(array, 0, array.Length);
				return Assembly.Load(array);
			}
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			bool createdNew;
			// createdNew is false when another process already holds a mutex with this name.
			mutex = new Mutex(initiallyOwned: true, "QMSystemRepairTool", out createdNew);
			if (!createdNew)
			{
				MessageBox.Show("已有一个程序实例运行");
				Environment.Exit(0);
			}
			else
			{
				new MainWindow().ShowDialog();
			}
		}

		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			try
			{
				HelpLog.Info("崩溃错误信息：" + e.Exception.ToString());
				// Marking the exception handled keeps the UI thread running instead of ending the
				// app.
				e.Handled = true;
			}
			catch (Exception ex)
			{
				HelpLog.Err("崩溃错误异常信息：", ex);
			}
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				// Exceptions on other threads cannot be marked handled here; they are only logged.
				HelpLog.Info("非UI线程抛出的未处理消息" + e.ExceptionObject.ToString());
			}
			catch (Exception ex)
			{
				HelpLog.Err("非UI线程抛出的未处理异常消息", ex);
			}
		}
	}
}
