using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using WebFetch;
using App.Models;
using CipherWrappers;
using App.Users;

namespace AppInfo
{
	public class UpdateChecker2
	{
		public static bool Initialized = false;
		public static string CompanyName = "";
		public static string SiteName = "";
		public static Icon AppIcon = SystemIcons.Application;
		public static string SoftName = "";
		public static string OemVersion = "";
		public static string OemPartNumber = "";
		public static string DirectoryPath = "";
		public static string SoftRunPath = "";
		public static string AppProductName = "";
		public static string AppVersion = "";
		public static string[] ServerHosts = new string[0];
		public static string SystemSerial = "";
		private static string serverUrl = "";
		public static string GetServerUrl()
		{
			// With no hosts this stays empty and the check repeats on every call.
			if ((serverUrl == ""))
			{
				EnsureServer();
			}
			return serverUrl;
		}
		public static void LaunchUpdater(string softName, string key)
		{
			// The serial is the single fourth character of key, so key must have at least four
			// characters or Substring throws.
			var text = key.Substring(3, 1);
			Initialize(softName, text, Bootstrapper.Settings.Decode("6Zi/5bCU5rOV"), Bootstrapper.Settings.Decode("d3d3LmFzb2Z0LmNu"), new string[]
			{
				Bootstrapper.Settings.Decode("d3d3LmFzb2Z0LmNu"),
				Bootstrapper.Settings.Decode("d3d3LjI5M2UuY29t")
			});
		}
		private static void Initialize(string softName, string serial, string company, string site, string[] hosts)
		{
			LoadPaths();
			if ((softName != null))
			{
				SoftName = softName;
			}
			if ((company != null))
			{
				CompanyName = company;
			}
			if ((site != null))
			{
				SiteName = site;
			}
			if ((serial != null))
			{
				SystemSerial = serial;
			}
			if ((hosts != null))
			{
				ServerHosts = hosts;
			}
			// Values read from the config file overwrite those passed in, and Initialized is set
			// only when the file exists.
			if (File.Exists(SoftRunPath + "Soft_Scob.ix"))
			{
				Initialized = true;
				LoadConfig(File.ReadAllText(SoftRunPath + "Soft_Scob.ix", Encoding.UTF8));
			}
			// Must run after LoadConfig, since it reads OemPartNumber and OemVersion.
			LoadVersionInfo();
		}
		public static void LoadConfig(string s)
		{
			var xml = CipherFacade.CodecWithIv(s, "oemcode", "DES");
			var document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(xml);
			var nameNode = document.SelectSingleNode("xr/name");
			if ((nameNode != null))
			{
				SoftName = nameNode.InnerText;
			}
			var compNode = document.SelectSingleNode("xr/comp");
			if ((compNode != null))
			{
				CompanyName = compNode.InnerText;
			}
			var siteNode = document.SelectSingleNode("xr/site");
			if ((siteNode != null))
			{
				SiteName = siteNode.InnerText;
			}
			var oemPnNode = document.SelectSingleNode("xr/oem_pn");
			if ((oemPnNode != null))
			{
				OemPartNumber = oemPnNode.InnerText;
			}
			var oemVerNode = document.SelectSingleNode("xr/oem_ver");
			if ((oemVerNode != null))
			{
				OemVersion = oemVerNode.InnerText;
			}
			var syssnNode = document.SelectSingleNode("xr/syssn");
			if ((syssnNode != null))
			{
				SystemSerial = syssnNode.InnerText;
			}
			var syssvNode = document.SelectSingleNode("xr/syssv");
			if ((syssvNode != null))
			{
				// Empty entries are dropped, so "a,,b" yields two hosts and empty text yields
				// none.
				ServerHosts = syssvNode.InnerText.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			}
		}
		private static void EnsureServer()
		{
			if (ServerHosts.Length != 0)
			{
				// The first host is used at once so GetServerUrl returns a URL while the
				// background probe runs; the probe may replace it later, and if no host passes,
				// the first one stays.
				serverUrl = "http://" + ServerHosts[0] + "/site_service/";
				var thread = new Thread(CheckServers);
				thread.Priority = ThreadPriority.Normal;
				thread.IsBackground = true;
				thread.Start();
			}
		}
		private static void CheckServers()
		{
			var request = new TextHttpClient();
			var model = new ModelBase();
			var timeTicks = DateTime.Now.Ticks.ToString();
			for (var i = 0; i < ServerHosts.Length; i++)
			{
				var url = "http://" + ServerHosts[i] + "/site_service/";
				model = request.Get(url + "soft_service.aspx?cz=check&rnd=" + timeTicks);
				if (model.Position != 1)
				{
					continue;
				}
				// A host counts only if its reply contains the same tick string followed by "ok",
				// so a page that merely answers is skipped; the rnd value also keeps each probe
				// URL unique.
				if (model.Label.IndexOf(timeTicks + "ok") <= -1)
				{
					continue;
				}
				serverUrl = url;
				return;
			}
		}
		private static void LoadPaths()
		{
			AppProductName = Application.ProductName;
			AppVersion = Application.ProductVersion;
			SoftRunPath = Application.StartupPath;
			if (SoftRunPath.IndexOf("S:\\telraRen.") > -1)
			{
				SoftRunPath = "S:\\telraRen.SoftRun\\";
			}
			DirectoryPath = PathProvider.GetUserDataFolder();
			// An empty path would make Substring throw.
			if (SoftRunPath.Substring(SoftRunPath.Length - 1, 1) != "\\")
			{
				SoftRunPath = SoftRunPath + "\\";
			}
			if (DirectoryPath.Substring(DirectoryPath.Length - 1, 1) != "\\")
			{
				DirectoryPath = DirectoryPath + "\\";
			}
			if (File.Exists(SoftRunPath + "Soft_Scob.ic"))
			{
				AppIcon = new Icon(SoftRunPath + "Soft_Scob.ic");
			}
		}
		private static void LoadVersionInfo()
		{
			if ((OemPartNumber != ""))
			{
				AppProductName = OemPartNumber;
			}
			if (!(OemVersion != ""))
			{
				return;
			}
			var appVersion = new Version(AppVersion);
			var oemVersion = new Version(OemVersion);
			var version = new Version();
			if (appVersion.Minor >= 0)
			{
				version = new Version(appVersion.Major + oemVersion.Major, appVersion.Minor + oemVersion.Minor);
			}
			if (appVersion.Build >= 0)
			{
				// The parts are added, with a missing OEM build counted as 0: 2.1.5 plus 1.2 gives
				// 3.3.5.
				version = new Version(appVersion.Major + oemVersion.Major, appVersion.Minor + oemVersion.Minor, appVersion.Build + Math.Max(oemVersion.Build, 0));
			}
			AppVersion = version.ToString();
		}
		public UpdateChecker2()
		{
		}
	}
}
