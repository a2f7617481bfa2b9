/*
 * Checks a server for a newer release of the running application and, once the user confirms,
 * hands the server's update description to an external updater program. StartCheck stores the URL
 * and runs CheckServer on a new thread. CheckServer fetches the reply, loads it into the shared
 * UpdateDocument, compares versions, appends local path details and shows UpdateDialog. RunUpdater
 * later saves that same document to a file, launches the updater with it and exits. Progress and
 * failures are reported through StatusChanged with a numeric state.
 */
namespace SoftwareUpdate2
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;
	using App.Models;
	using AppUpdater;
	using VersionHistory;
	using WebFetch;
	using Responses;

	public class UpdateChecker2
	{

		/// <summary>
		/// Only the state 0 status is raised on the thread that called StartCheck; all others come
		/// from the worker thread, so handlers that touch controls must marshal to the UI thread.
		/// </summary>
		public event StatusHandler StatusChanged;

		public delegate void StatusHandler(int state, string message);

		private string updateUrl;

		public XmlDocument UpdateDocument;

		public Dictionary<int, string> MessageCache;

		private void RaiseStatus(int state, string message)
		{
			if (this.StatusChanged != null)
			{
				this.StatusChanged(state, message);
			}
		}

		public void StartCheck(string url)
		{
			this.updateUrl = url;
			this.RaiseStatus(0, "正在连接服务器,检查是否有新版本...");
			// The thread is STA because it shows a modal WinForms dialog, and as a foreground
			// thread it keeps the process alive while that dialog is open.
			Thread thread = new Thread(this.CheckServer);
			thread.Priority = ThreadPriority.Normal;
			thread.IsBackground = false;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public void RunUpdater()
		{
			string updaterPath = AppInfo.UpdateChecker2.SoftRunPath + "Soft_Update.exe";
			if (File.Exists(updaterPath))
			{
				// Putting the current tick count in the name gives each saved update file its own
				// name.
				string xmlPath = AppInfo.UpdateChecker2.DirectoryPath + "Soft_Update_" + DateTime.Now.Ticks + ".xml";
				this.UpdateDocument.Save(xmlPath);
				this.RunProcess(updaterPath, "-run \"" + xmlPath + "\"");
				// The process ends right after the updater starts, without waiting for it.
				Environment.Exit(0);
			}
			else
			{
				MessageBox.Show("没有找到更新程序模块,更新终止...");
			}
		}

		private void CheckServer()
		{
			ModelBase response = new TextHttpClient(Encoding.UTF8).Get(this.updateUrl);
			// A Position of 0 is treated as a failed connection.
			if (response.Position == 0)
			{
				this.RaiseStatus(-1, "网络问题,暂时无法连接到更新服务器...");
				return;
			}
			if (response.Label.ToLower() == "no pname.")
			{
				this.RaiseStatus(-1, "没有此软件的更新信息...");
				return;
			}
			ResponseReader reader = new ResponseReader(response.Label);
			if (reader.IsValid())
			{
				reader.Close();
				this.RaiseStatus(-1, "更新失败,AS错误");
				return;
			}
			try
			{
				XmlDocument document = this.UpdateDocument;
				document.LoadXml(response.Label);
				// The reply must have an xr element holding a child named after
				// Application.ProductName, which in turn holds ver, news and info; a missing node
				// throws and is caught below.
				XmlNode root = document.GetElementsByTagName("xr")[0];
				XmlNode product = root.SelectSingleNode(Application.ProductName);
				string version = product.SelectSingleNode("ver").InnerText;
				string news = product.SelectSingleNode("news").InnerText;
				string info = product.SelectSingleNode("info").InnerText;
				// For example, server 1.2.0 against local 1.1.5 continues, while equal versions
				// stop here with state 2. A malformed version string throws into the catch.
				if (!(new Version(version) > new Version(Application.ProductVersion)))
				{
					this.RaiseStatus(2, "已是最新版,没有找到更新的版本...");
					return;
				}
				ChangelogRewriter rewriter = new ChangelogRewriter();
				product.SelectSingleNode("name").InnerText = AppInfo.UpdateChecker2.SoftName;
				if (AppInfo.UpdateChecker2.OemVersion != "")
				{
					product.SelectSingleNode("ver").InnerText = rewriter.BumpVersion(version, AppInfo.UpdateChecker2.OemVersion);
					product.SelectSingleNode("hist").InnerText = rewriter.RebaseChangelog(product.SelectSingleNode("hist").InnerText, AppInfo.UpdateChecker2.OemVersion);
				}
				// The path and exec elements carry the install folder and executable path into the
				// file that RunUpdater saves.
				XmlElement pathNode = document.CreateElement("path");
				pathNode.InnerText = AppInfo.UpdateChecker2.SoftRunPath;
				root.AppendChild(pathNode);
				XmlElement execNode = document.CreateElement("exec");
				execNode.InnerText = Application.ExecutablePath;
				root.AppendChild(execNode);
				this.RaiseStatus(1, "发现服务器上有新版,即将确认是否更新...");
				UpdateDialog dialog = new UpdateDialog { Updater = this };
				dialog.ShowUpdateOptions();
				dialog.ShowDialog();
			}
			catch
			{
				this.RaiseStatus(-1, "更新信息出错,更新终止...");
			}
		}

		private void RunProcess(string fileName, string arguments)
		{
			// On Windows major version 5 or lower the updater starts directly; on newer versions
			// it starts through the shell with the RunAs verb, which asks for elevation.
			if (Environment.OSVersion.Version.Major <= 5)
			{
				Process.Start(fileName, arguments);
			}
			else
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.FileName = fileName;
				startInfo.Arguments = arguments;
				startInfo.UseShellExecute = true;
				startInfo.Verb = "RunAs";
				Process process = new Process();
				process.StartInfo = startInfo;
				process.Start();
			}
		}

		public UpdateChecker2()
		{
			this.updateUrl = "";
			this.UpdateDocument = new XmlDocument();
			this.MessageCache = new Dictionary<int, string>();
		}
	}
}
