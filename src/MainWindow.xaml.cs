/*
 * Drives the install flow. A code typed on the keypad is posted for checking, and a good reply
 * stores shop data in the shared instance and swaps the grids. After the target directory passes
 * Check, CheckEvent builds a download list. The list holds the runtime installer only when the
 * required .NET version is missing, plus the main setup program. DownLoad starts the first entry
 * not yet marked complete and passes itself as each entry's Download delegate. Once no entry is
 * incomplete, Install45 runs the installers on a worker thread. InstallQm then reports success and
 * ends the process. _isAuto and _dir, set by the two start handlers, choose the setup arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using QmToolPro.Model;
using QmToolPro.Util;
using QMSystemRepairTool.Model;
using QMSystemRepairTool.Util;
using OSHelper = QmToolPro.Util.OSHelper;
using Path = System.IO.Path;
using Thread = System.Threading.Thread;

namespace QmToolPro
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Wraps UI-thread updates made from the install worker thread.
		/// </summary>
		public delegate void ExecuteDelegate();

		/// <summary>
		/// Install directory, passed to the setup program after "/D=".
		/// </summary>
		private string _dir = string.Empty;

		/// <summary>
		/// True on the automatic path, which switches the setup to silent arguments.
		/// </summary>
		private bool _isAuto;

		/// <summary>
		/// Ordered download queue; the runtime installer, when added, comes before the main setup
		/// and so installs first.
		/// </summary>
		private List<DownLoadModel> FileList = new List<DownLoadModel>();

		/// <summary>
		/// Starts as DateTime.MinValue, so the first login click always passes the throttle.
		/// </summary>
		private DateTime lastClickTime;

		public MainWindow()
		{
			InitializeComponent();
			// IntPtr.Size shows the running process's bitness: 8 bytes gives the 64-bit suffix.
			txtos.Text = MainViewModelShare.Instance.OSDescription + ((IntPtr.Size == 8) ? "64位" : "32位");
			txtDisk.Text = MainViewModelShare.Instance.DiskInfo;
			txtMemory.Text = MainViewModelShare.Instance.MemoryInfo;
		}

		private void WinCloseClick(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("确认退出?", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				// Every process with this name is killed, which can include this one, before the
				// explicit exit.
				Process[] processesByName = Process.GetProcessesByName("QmToolPro");
				if (processesByName != null && processesByName.Length != 0)
				{
					foreach (Process process in processesByName)
					{
						process.Kill();
					}
				}
				Environment.Exit(0);
			}
		}

		private void WinMinClick(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void ClickEvent(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			// The clear key is told apart by its Tag; every other key appends its caption to the
			// code.
			if (button.Tag.ToString() != "clear")
			{
				txtCode.Text += button.Content?.ToString();
			}
			else
			{
				txtCode.Text = "";
			}
		}

		private void BtnLogin_Click(object sender, RoutedEventArgs e)
		{
			// Throttles requests to one per 3 seconds: clicks at 0 s and 2 s send once, and a
			// click at 4 s sends again.
			if ((DateTime.Now - lastClickTime).TotalSeconds > 3.0)
			{
				lastClickTime = DateTime.Now;
				HttpHelperPro.AsynPost(new RequestData<string>(txtCode.Text), CheckCode, Api.checkCode, false);
			}
		}

		private void CheckCode(string obj)
		{
			// Parsing and grid changes run through the dispatcher, so they happen on the UI thread
			// whichever thread calls back.
			Dispatcher.Invoke(delegate
			{
				ModelOjb<ShopMsgResult> modelOjb = TConvert.C<ModelOjb<ShopMsgResult>>(obj);
				if (modelOjb.status)
				{
					MainViewModelShare.Instance.BaseMsg = modelOjb.data;
					// The ids are copied into the step report so that later uploads carry the shop
					// identity.
					MainViewModelShare.Instance.StepMsg.uniqCode = modelOjb.data.uniqCode;
					MainViewModelShare.Instance.StepMsg.sellerId = modelOjb.data.sellerId;
					MainViewModelShare.Instance.StepMsg.storeId = modelOjb.data.storeId;
					grid1.Visibility = Visibility.Collapsed;
					grid2.Visibility = Visibility.Visible;
				}
				else
				{
					MessageBox.Show(modelOjb.message);
				}
			});
		}

		public void CheckEvent()
		{
			// Step type 2 with status 0 marks the start of the download stage.
			MainViewModelShare.Instance.StepMsg.stepType = 2;
			MainViewModelShare.Instance.StepMsg.stepStatus = 0;
			MainViewModelShare.Instance.StepMsg.stepReason = "开始下载";
			FileList.Clear();
			// The runtime installer is queued only when GetDotNetVersion reports that 4.5.2 is not
			// present.
			if (!VersionHelper.GetDotNetVersion("4.5.2"))
			{
				FileList.Add(DownLoadFile45());
			}
			FileList.Add(DownLoadFileExe());
			if (FileList.Count > 0)
			{
				// Both start buttons are disabled so a second click cannot start another download
				// chain.
				btn.IsEnabled = false;
				btnManual.IsEnabled = false;
				DownLoad();
			}
		}

		/// <summary>
		/// Complete starts true when the file already exists in the startup folder, so DownLoad
		/// skips fetching it.
		/// </summary>
		private DownLoadModel DownLoadFile45()
		{
			DownLoadModel downLoadModel = new DownLoadModel();
			downLoadModel.DownloadUrl = "https://files.example/appfile/win/test/NDP452-KB2901907-x86-x64-AllOS-ENU.exe";
			downLoadModel.FileName = System.Windows.Forms.Application.StartupPath + "\\Net4.5.exe";
			downLoadModel.Download = DownLoad;
			downLoadModel.DescribeName = ".Net4.5";
			downLoadModel.Complete = File.Exists(System.Windows.Forms.Application.StartupPath + "\\Net4.5.exe");
			return downLoadModel;
		}

		private DownLoadModel DownLoadFileKB3080149()
		{
			DownLoadModel downLoadModel = new DownLoadModel();
			if (VersionHelper.Is64())
			{
				downLoadModel.DownloadUrl = "https://files.example/appfile/win/Dowload/Windows6.1-KB3080149-x64.msu";
			}
			else
			{
				downLoadModel.DownloadUrl = "https://files.example/appfile/win/Dowload/windows6.1-kb3080149-x86.msu";
			}
			downLoadModel.FileName = System.Windows.Forms.Application.StartupPath + "\\kb3080149.msu";
			downLoadModel.Download = DownLoad;
			downLoadModel.DescribeName = "kb3080149";
			downLoadModel.Complete = File.Exists(System.Windows.Forms.Application.StartupPath + "\\kb3080149.msu");
			return downLoadModel;
		}

		private DownLoadModel DownLoadFileExe()
		{
			DownLoadModel downLoadModel = new DownLoadModel();
			downLoadModel.DownloadUrl = "https://files.example/appfile/win/Dowload/qmsdhd.exe";
			downLoadModel.FileName = System.Windows.Forms.Application.StartupPath + "\\qmsdhd.exe";
			downLoadModel.Download = DownLoad;
			downLoadModel.DescribeName = "企迈数店HD";
			downLoadModel.Complete = File.Exists(System.Windows.Forms.Application.StartupPath + "\\qmsdhd.exe");
			return downLoadModel;
		}

		/// <summary>
		/// An empty error advances the queue and a non-empty one stops the chain with a message.
		/// For example, with the runtime present and the setup missing, the setup is fetched. On
		/// the next call nothing is incomplete, so installation begins.
		/// </summary>
		private void DownLoad(string error = "")
		{
			if (string.IsNullOrEmpty(error))
			{
				if (FileList.Count > 0)
				{
					if (FileList.FindAll(p => !p.Complete).Count > 0)
					{
						DownloadFile.Async(FileList.Find(p => !p.Complete), ShowProgressBar);
					}
					else
					{
						Install45();
					}
				}
				else
				{
					Install45();
				}
			}
			else
			{
				pbarTxt.Text = "下载失败" + error;
			}
		}

		/// <summary>
		/// Values outside 1–100, including 0, leave the bar and text unchanged.
		/// </summary>
		private void ShowProgressBar(int value, DownLoadModel downLoadModel)
		{
			if (value > 0 && value <= 100)
			{
				pBar.Value = value;
				pbarTxt.Text = downLoadModel.DescribeName + "下载中，下载进度" + value + "%";
			}
		}

		/// <summary>
		/// Runs on a background thread so installers do not block the window. Entries not marked
		/// complete are skipped, and text updates go back through the dispatcher.
		/// </summary>
		private void Install45()
		{
			new Thread(() =>
			{
				for (int i = 0; i < FileList.Count; i++)
				{
					if (!FileList[i].Complete)
					{
						continue;
					}
					if (FileList[i].DescribeName == ".Net4.5")
					{
						Dispatcher.Invoke(new ExecuteDelegate(delegate
						{
							pbarTxt.Text = "正在安装4.5";
						}));
						HelpLog.Info("开始安装4.5");
						InstallHelper.InstallNet(FileList[i].FileName);
						HelpLog.Info("结束安装4.5");
					}
					else if (FileList[i].DescribeName == "kb3080149")
					{
						Dispatcher.Invoke(new ExecuteDelegate(delegate
						{
							pbarTxt.Text = "正在安装kb3080149";
						}));
						HelpLog.Info("开始安装kb3080149");
						InstallHelper.Installmsu(FileList[i].FileName);
						HelpLog.Info("结束安装kb3080149");
					}
					else
					{
						HelpLog.Info("安装主程序");
						InstallQm(FileList[i].FileName);
					}
				}
			})
			{
				// A background thread does not keep the process alive on exit.
				IsBackground = true
			}.Start();
		}

		private void StartInstall(string error = "")
		{
			if (string.IsNullOrEmpty(error))
			{
				MainViewModelShare.Instance.StepMsg.stepType = 2;
				MainViewModelShare.Instance.StepMsg.stepStatus = 1;
				MainViewModelShare.Instance.StepMsg.stepReason = "下载完成";
				InstallHelper.Upload(MainViewModelShare.Instance.StepMsg);
				try
				{
					if (FileList.FindAll(p => p.Complete).Count <= 0)
					{
						return;
					}
					DownLoadModel downLoadModel = FileList.Find(p => p.DescribeName == ".Net4.5");
					if (downLoadModel != null)
					{
						pbarTxt.Text = ".net4.5安装中";
						if (InstallHelper.InstallNet(downLoadModel.FileName))
						{
							DownLoadModel exeModel = FileList.Find(p => p.DescribeName == "企迈数店HD");
							if (exeModel != null)
							{
								InstallQm(exeModel.FileName);
							}
						}
						else
						{
							pbarTxt.Text = ".net4.5安装失败，请尝试手动安装";
						}
					}
					else
					{
						DownLoadModel exeModel = FileList.Find(p => p.DescribeName == "企迈数店HD");
						if (exeModel != null)
						{
							InstallQm(exeModel.FileName);
						}
					}
				}
				catch (Exception ex)
				{
					HelpLog.Err(ex.Message, ex);
				}
			}
			else
			{
				pbarTxt.Text = "下载失败" + error;
			}
		}

		/// <summary>
		/// Shows a notice, waits 3 s and runs the setup program. It then uploads step type 4 with
		/// status 1 and starts a thread that kills same-named processes and exits. Called from the
		/// install worker, so the sleep does not freeze the window.
		/// </summary>
		private void InstallQm(string fileName)
		{
			try
			{
				Dispatcher.Invoke(delegate
				{
					pbarTxt.Text = ".net4.5已安装，3s之后会企迈数店HD";
				});
				Thread.Sleep(3000);
				// With _dir "D:\Apps", the automatic path gives "-AutoInstall=1 -AutoOpen=1
				// -fakecmd=1 /S /D=D:\Apps " and the manual path gives " /D=D:\Apps".
				string args = _isAuto ? "-AutoInstall=1 -AutoOpen=1 -fakecmd=1 /S /D=" + _dir + " " : " /D=" + _dir;
				InstallHelper.InstallExe(fileName, args);
				MainViewModelShare.Instance.StepMsg.stepType = 4;
				MainViewModelShare.Instance.StepMsg.stepStatus = 1;
				MainViewModelShare.Instance.StepMsg.stepReason = "安装成功";
				InstallHelper.Upload(MainViewModelShare.Instance.StepMsg);
				new Thread(() =>
				{
					Process[] processesByName = Process.GetProcessesByName("QmToolPro");
					if (processesByName != null && processesByName.Length != 0)
					{
						foreach (Process process in processesByName)
						{
							process.Kill();
						}
					}
					Environment.Exit(0);
				})
				{
					IsBackground = true
				}.Start();
			}
			catch (Exception ex)
			{
				HelpLog.Err(ex.Message, ex);
			}
		}

		private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!string.IsNullOrEmpty(txtCode.Text))
			{
				txtWaterMask.Visibility = Visibility.Collapsed;
			}
			else
			{
				txtWaterMask.Visibility = Visibility.Visible;
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			txtCode.Focus();
			// Each argument, including the program path, is split on '='. "-AutoInstall" matches
			// in any case, but the value must be exactly "1". The automatic path still has to pass
			// Check with the directory text as it stands.
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			for (int i = 0; i < commandLineArgs.Length; i++)
			{
				string[] array = commandLineArgs[i].Split('=');
				if (array[0].ToLower() == "-autoinstall" && array.Length > 1 && array[1] == "1")
				{
					btnCheckEvn(sender, e);
				}
			}
		}

		private void btnChangedDir_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = "D:\\";
			if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				txtDir.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void btnManual_Click(object sender, RoutedEventArgs e)
		{
			if (Check())
			{
				_isAuto = false;
				_dir = txtDir.Text;
				plDir.Visibility = Visibility.Collapsed;
				pBar.Visibility = Visibility.Visible;
				CheckEvent();
			}
		}

		private void btnCheckEvn(object sender, RoutedEventArgs e)
		{
			if (Check())
			{
				_isAuto = true;
				_dir = txtDir.Text;
				plDir.Visibility = Visibility.Collapsed;
				pBar.Visibility = Visibility.Visible;
				CheckEvent();
			}
		}

		/// <summary>
		/// Rejects an empty path, a missing root, or a root that is not a local fixed disk. For
		/// "E:\Soft" the root "E:\" must exist and contain a listed drive name such as "E:".
		/// </summary>
		private bool Check()
		{
			if (string.IsNullOrEmpty(txtDir.Text))
			{
				MessageBox.Show(this, "安装目录不能为空");
				return false;
			}
			string pathRoot = Path.GetPathRoot(txtDir.Text);
			if (!Directory.Exists(pathRoot))
			{
				MessageBox.Show(this, "安装盘符 " + pathRoot + " 不存在！");
				return false;
			}
			if (!GetDevices().Any((string a) => pathRoot.Contains(a)))
			{
				MessageBox.Show(this, pathRoot + "  不是有效盘符！");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lists drive names such as "C:" from WMI Win32_LogicalDisk entries whose DriveType is 3,
		/// meaning a local disk.
		/// </summary>
		private List<string> GetDevices()
		{
			List<string> list = new List<string>();
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(new SelectQuery("select * from win32_logicaldisk")))
			using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
			{
				foreach (ManagementObject item in managementObjectCollection)
				{
					// Each WMI object is disposed, and an entry that fails to read is skipped
					// without losing the others.
					using (item)
					{
						try
						{
							if (item["DriveType"].ToString() == "3")
							{
								list.Add(item["Name"].ToString());
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return list;
		}
	}
}
