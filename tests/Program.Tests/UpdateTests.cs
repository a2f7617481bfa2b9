/*
 * Exercises the update check end to end with local HttpListener servers on free ports. The OEM
 * configuration is built as XML, encrypted and loaded through Info.LoadConfig, so the checker,
 * banner, panel and dialogs talk only to these servers. Tests pump the Windows message loop until
 * a condition holds, so timers and dialogs on this thread can run. The constructor gives each test
 * a fresh temporary folder and settings store. Dispose puts back every static field of Info, the
 * shared settings, checker, service, mode and working directory, closes the listeners and deletes
 * the folder. Programs the code launches are shell scripts that record their arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using App.Config;
using App.Data;
using App.Users;
using Xunit;
using Info = AppInfo.UpdateChecker2;

/// <summary>Update check against an HttpListener of the test's own (127.0.0.1, free port), OEM values from LoadConfig.</summary>
public class UpdateTests : IDisposable
{
    /// <summary>
    /// The static fields are read once, and each test instance snapshots their values on
    /// construction so that Dispose can restore them.
    /// </summary>
    static readonly FieldInfo[] InfoStatics = typeof(Info).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
    readonly object[] saved = InfoStatics.Select(f => f.GetValue(null)).ToArray();
    readonly object[] savedMain = { Bootstrapper.SharedState, MainProgram.UpdateCheck, MainProgram.UpdateService, FeatureFlags.Mode };
    readonly string savedDir = Environment.CurrentDirectory;
    readonly List<HttpListener> listeners = new List<HttpListener>();
    /// <summary>
    /// The trailing "/" lets later code form paths by plain concatenation.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N")) + "/";
    static readonly string Product = (string)UpdateChecker.UpdateChecker2.GetProductName(); // the program's name, not the test host's

    public UpdateTests()
    {
        Directory.CreateDirectory(dir);
        TestSupport.NewSettings();
    }

    public void Dispose()
    {
        for (int i = 0; i < InfoStatics.Length; i++) InfoStatics[i].SetValue(null, saved[i]);
        Bootstrapper.SharedState = (XmlSettings.XmlSettingsStore)savedMain[0];
        MainProgram.UpdateCheck = (UpdateChecker.UpdateChecker2)savedMain[1];
        MainProgram.UpdateService = (App.Interop.LicenseManager)savedMain[2];
        FeatureFlags.Mode = (int)savedMain[3];
        Environment.CurrentDirectory = savedDir;
        listeners.ForEach(l => l.Close());
        Directory.Delete(dir, true);
    }

    /// <summary>Serves answer(request) as UTF-8 text on a free port; returns "127.0.0.1:port".</summary>
    string Serve(Func<HttpListenerRequest, string> answer)
    {
        int port = LocalServer.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        listeners.Add(listener);
        // A background thread answers requests until Dispose closes the listener. GetContext then
        // throws, the catch ends the loop, and the thread does not keep the process alive.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var c = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(answer(c.Request));
                    c.Response.ContentType = "text/plain; charset=utf-8";
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }
            catch { }
        }) { IsBackground = true }.Start();
        return "127.0.0.1:" + port;
    }

    /// <summary>The catalogue reply for the product asked for, as the site service gives it.</summary>
    string Catalogue(string version) => Serve(r => r.Url.AbsolutePath == "/site_service/soft_update.aspx" && r.QueryString["cz"] == "ver"
        ? "<xr><" + r.QueryString["pname"] + "><ver>" + version + "</ver><name>x</name><news>n</news><info>i</info><hist>" + version + "\nnew</hist></"
          + r.QueryString["pname"] + "></xr>" : "");

    static void Oem(string hosts, string oemVer = "")
    {
        // The first host becomes the site, and the whole comma list goes into syssv for the server
        // check.
        string xml = "<xr><name>虚拟桌面</name><comp>测试</comp><site>" + hosts.Split(',')[0] + "</site><oem_pn/><oem_ver>" + oemVer
            + "</oem_ver><syssn>0</syssn><syssv>" + hosts + "</syssv></xr>";
        Info.LoadConfig(new Crypto.SymmetricCipher().Encrypt(xml, "oemcode", "DES"));
    }

    static void Pump(Func<bool> done, int seconds = 20)
    {
        var sw = Stopwatch.StartNew();
        // Gives up silently after the limit. The assertion that follows reports the failure.
        while (!done() && sw.Elapsed.TotalSeconds < seconds) { Application.DoEvents(); Thread.Sleep(20); }
    }

    static string Texts(Form f) => string.Join("|", TestSupport.AllControls(f).Where(c => c.Visible && c.Text != "").Select(c => c.Text));

    /// <summary>An executable script standing in for a program the code starts; it writes its arguments to name.args, one a line.</summary>
    string Recorder(string name)
    {
        string path = dir + name;
        // Writes each argument on its own line to path.args, so the .args file only appears once
        // the script has run.
        File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + path + ".args\"\n");
        Process.Start("chmod", "+x " + path).WaitForExit();
        return path + ".args";
    }

    [Fact]
    public void ServerCheck_PicksFirstHostWhoseReplyCarriesTheToken()
    {
        // Nothing listens on this port, so the check against it fails. "wrong" answers without the
        // request's rnd token.
        string closed = "127.0.0.1:" + LocalServer.FreePort();
        string wrong = Serve(r => "0ok");
        Func<HttpListenerRequest, string> check = r => r.Url.AbsolutePath == "/site_service/soft_service.aspx" && r.QueryString["cz"] == "check" ? r.QueryString["rnd"] + "ok" : "";
        string first = Serve(check), second = Serve(check);
        Oem(string.Join(",", closed, wrong, first, second));

        // Until probing finishes, the first listed host is returned.
        Assert.Equal("http://" + closed + "/site_service/", Info.GetServerUrl());
        Pump(() => Info.GetServerUrl() != "http://" + closed + "/site_service/", 10);
        // The first host that echoes rnd+"ok" wins, even though the second also would.
        Assert.Equal("http://" + first + "/site_service/", Info.GetServerUrl());
    }

    [Fact]
    public void AutoCheck_TenSecondsAfterStart_OpensUpdateDialog_AndStoresCheckTime()
    {
        Info.SoftRunPath = dir;
        // The settings file sits in the run path, where LoadSettings reads it.
        File.WriteAllText(dir + "Soft_Sets.ini", "<?xml version=\"1.0\" encoding=\"utf-8\"?><options />");
        MainProgram.LoadSettings();
        Oem(Catalogue("99.0"));
        var sw = Stopwatch.StartNew();
        // Constructing the checker arms the automatic check. The dialog is expected 9.5–20 s
        // later.
        new UpdateChecker.UpdateChecker2();
        string dialog = null;
        double at = 0;

        TestSupport.CloseWindows(() => Pump(() => dialog != null, 25), f => { dialog = Texts(f); at = sw.Elapsed.TotalSeconds; });

        Assert.Equal("暂不升级|软件发现有新版本，是否现在开始升级？|开始升级", dialog);
        Assert.InRange(at, 9.5, 20);
        Assert.NotEqual("", Bootstrapper.SharedState.GetString(Product, "_UpdateCheck"));
    }

    [Theory]
    [InlineData(true, "<xr><P><ver>0.0.1</ver><news/><info/></P></xr>", "已是最新版,没有找到更新的版本...")]
    [InlineData(false, "no pname.", "没有此软件的更新信息...")]
    [InlineData(false, null, "网络问题,暂时无法连接到更新服务器...")]
    [InlineData(false, "AS|1|", "更新失败,AS错误")]
    [InlineData(false, "<xr><P><ver>", "更新信息出错,更新终止...")]
    [InlineData(true, "<xr><P><ver>99.0</ver><name/><news/><info/><hist/></P></xr>", "软件发现有新版本，是否现在开始升级？")]
    public void ManualCheck_FromBannerOrPanelLink_ShowsStatus_AgainAndAgain(bool panel, string reply, string status)
    {
        // A null reply means a port with no server, which gives the network error. Replacing "P>"
        // renames both tags of the product element.
        Oem(reply == null ? "127.0.0.1:" + LocalServer.FreePort() : Serve(r => reply.Replace("P>", Product + ">")));
        MainProgram.UpdateCheck = new UpdateChecker.UpdateChecker2();
        Control link = panel ? (Control)new UpdateNotifier.UpdateCheckPanel() : new VersionNotice.UpdateBanner();

        for (int i = 0; i < 2; i++)   // each check writes to its own dialog only
        {
            string text = null;
            TestSupport.CloseWindows(
                () => { link.GetType().GetMethod("btnUpdate_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { null, null }); Pump(() => text != null, 10); },
                f =>
                {
                    // Waits until the connecting text has been replaced by a result.
                    Pump(() => !f.Controls["lblInfo"].Text.StartsWith("正在连接"), 10);
                    // A newer version closes the status dialog itself and opens the options dialog.
                    if (f.Controls["lblInfo"].Text.StartsWith("发现服务器")) Pump(() => !f.Visible, 10);
                    else text = f.Controls["lblInfo"].Text;
                });
            Assert.Equal(status, text);
        }
        Assert.NotEqual("", Bootstrapper.SharedState.GetString(Product, "_UpdateCheck"));
    }

    [Fact]
    public void StartUpgrade_WithoutUpdater_Tells_UpdateFileCarriesOemVersionPathAndExe()
    {
        Info.SoftRunPath = Info.DirectoryPath = dir;
        // The OEM version 0.1.0 shifts the catalogue version 99.1.0 to 99.2.0 in the stored
        // document.
        Oem(Catalogue("99.1.0"), "0.1.0");
        MainProgram.UpdateCheck = new UpdateChecker.UpdateChecker2();
        List<string> box = null;
        // The inner CloseWindows records the message box raised by the click.
        Action<Form> start = f => box = TestSupport.CloseWindows(() => TestSupport.AllControls(f).OfType<Button>().Single(b => b.Text == "开始升级").PerformClick());

        TestSupport.CloseWindows(() => { MainProgram.UpdateCheck.CheckForUpdate(false); Pump(() => box != null); }, start);
        // No updater executable is in the folder, so the upgrade stops with this message.
        Assert.StartsWith("|没有找到更新程序模块,更新终止...|", box.Single());

        var doc = ((SoftwareUpdate2.UpdateChecker2)typeof(UpdateChecker.UpdateChecker2).GetField("updateChecker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainProgram.UpdateCheck)).UpdateDocument;
        Assert.Equal("99.2.0", doc.SelectSingleNode("xr/" + Product + "/ver").InnerText);
        Assert.Equal("虚拟桌面", doc.SelectSingleNode("xr/" + Product + "/name").InnerText);
        Assert.Equal(dir, doc.SelectSingleNode("xr/path").InnerText);
        Assert.Equal(Application.ExecutablePath, doc.SelectSingleNode("xr/exec").InnerText);
    }

    /// <summary>
    /// The hand-over ends the process, so it runs in a program of its own: a main window, and the update dialog
    /// on a thread of its own, as the check shows it, whose "开始升级" is clicked.
    /// </summary>
    [Fact]
    public void StartUpgrade_WithUpdater_SavesFileHandsItOverAndEndsTheProgram()
    {
        string args = Recorder("Soft_Update.exe"), data = dir + "app data/";   // the data folder's path holds a space
        Directory.CreateDirectory(data);
        // The program receives the run path and the quoted data path, whose space must survive as
        // one argument.
        int? exit = TestSupport.RunDriver(@"using System.Linq; using System.Threading; using System.Windows.Forms;
static class Upgrade
{
    [System.STAThread] static void Main(string[] a)
    {
        AppInfo.UpdateChecker2.SoftRunPath = a[0];
        AppInfo.UpdateChecker2.DirectoryPath = a[1];
        var updater = new SoftwareUpdate2.UpdateChecker2();
        updater.UpdateDocument.LoadXml(""<xr><ver>99.1</ver></xr>"");
        var main = new Form();
        main.Shown += delegate
        {
            var t = new Thread(() =>
            {
                var dialog = new AppUpdater.UpdateDialog { Updater = updater };
                dialog.ShowUpdateOptions();
                dialog.Shown += delegate { dialog.Controls.OfType<Button>().Single(b => b.Text == ""开始升级"").PerformClick(); };
                dialog.ShowDialog();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        };
        Application.Run(main);
    }
}", dir + " \"" + data + "\"");

        // Exit code 0 shows the hand-over ended the program normally.
        Assert.Equal(0, exit);
        // The script may still be writing after the program has ended.
        Pump(() => File.Exists(args), 10);
        string xmlPath = Directory.GetFiles(data, "Soft_Update_*.xml").Single();
        // The updater gets "-run" and the path of the XML saved in the data folder.
        Assert.Equal("-run\n" + xmlPath, File.ReadAllText(args).Trim());
        Assert.Equal("99.1", new XmlDocument { InnerXml = File.ReadAllText(xmlPath) }.SelectSingleNode("xr/ver").InnerText);
    }

    [Fact]
    public void BannerAndPanel_ShowVersionAndLicence_SiteLinkOpensSite()
    {
        Info.LaunchUpdater("虚拟桌面", "x53078a");
        string site = "127.0.0.1:" + LocalServer.FreePort();
        Oem(site);
        Environment.CurrentDirectory = dir;   // the program's browser is looked for here first
        string opened = Recorder("IEXPLORE.EXE");
        FeatureFlags.Mode = 2;
        bool notice = false;
        // Creating the service opens a window. Its appearance sets notice, and it is closed.
        TestSupport.CloseWindows(() => { MainProgram.UpdateService = new App.Interop.LicenseManager(); Pump(() => notice, 5); }, f => notice = true);
        var banner = new VersionNotice.UpdateBanner();
        var panel = new UpdateNotifier.UpdateCheckPanel();
        var form = new Form();
        form.Controls.Add(banner);
        form.Controls.Add(panel);

        // Showing the form creates the controls before the link handler is invoked.
        form.Show();
        Application.DoEvents();
        banner.GetType().GetMethod("llUrl_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(banner, new object[] { null, null });
        Pump(() => File.Exists(opened), 10);

        Assert.Equal("当前版本:" + Info.AppVersion + "|" + site, banner.Controls["lblCopy"].Text + "|" + banner.Controls["llUrl"].Text);
        Assert.Equal("(" + MainProgram.UpdateService.GetLicenseInfo().Label + ")  当前版本:" + Info.AppVersion, panel.Controls["lblCopy"].Text);
        form.Close();
        Assert.Equal("http://" + site, File.ReadAllText(opened).Trim());
    }
}
