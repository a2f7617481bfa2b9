using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using App.Config;
using App.Data;
using App.Users;
using Microsoft.Win32;
using Xunit;
using Updater = AppInfo.UpdateChecker2;

/// <summary>The program's dialogs, opened as the program opens them (mostly from its top bar), and its reusable controls.</summary>
public class DialogTests
{
    /// <summary>
    /// Static is included because WithOem reads and writes the static fields of several classes
    /// through these flags.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
    /// <summary>
    /// A help document in which n elements are topics (their text is the body and an icon attribute
    /// picks the image) and f elements are folders, here with expand="0", holding further topics.
    /// </summary>
    const string HelpXml = "<h><n title=\"首页\" icon=\"home\">欢迎</n><f title=\"功能\" expand=\"0\"><n title=\"桌面\">切换桌面</n></f></h>";

    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
    static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Any).Invoke(o, args);
    /// <summary>
    /// Builds a new top bar and finds its control by visible text among all descendants. OnClick is
    /// protected, so it is invoked through reflection, which also works for labels that have no
    /// PerformClick.
    /// </summary>
    static void TopBar(string text) =>
        typeof(Control).GetMethod("OnClick", Any).Invoke(TestSupport.AllControls(new TopBarUi.TopBarControl()).First(c => c.Text == text), new object[] { EventArgs.Empty });
    /// <summary>
    /// Returns the most recently opened form of the type, or null when none is open.
    /// </summary>
    static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().LastOrDefault();
    /// <summary>
    /// Assumes the stream is a MemoryStream; the skin test uses this to read the skin bytes back as
    /// text.
    /// </summary>
    static string Ascii(Stream s) => Encoding.ASCII.GetString(((MemoryStream)s).ToArray());

    /// <summary>
    /// Runs the message loop in 10 ms steps until done holds or ms milliseconds pass, then returns
    /// done's final value so callers can assert on it.
    /// </summary>
    static bool Pump(Func<bool> done, int ms)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(10); }
        return done();
    }

    // CloseWindows; a fault inside onShown is rethrown once the window is closed.
    static List<string> Seen(Action action, Action<Form> onShown = null)
    {
        Exception fault = null;
        // Only the first fault is kept; a later fault raised during the same action is dropped.
        var seen = TestSupport.CloseWindows(action, f => { try { onShown?.Invoke(f); } catch (Exception e) { fault = fault ?? e; } });
        // The original fault travels as the inner exception.
        if (fault != null) throw new Exception("in dialog", fault);
        return seen;
    }

    // Runs test with the host of a site-service stand-in on 127.0.0.1; answer(path and query, body) replies.
    static void Serve(Func<string, string, string> answer, Action<string> test)
    {
        int port = LocalServer.FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            try
            {
                // Requests are answered one at a time, and disposing the writer closes the
                // response stream, which sends the reply. Once the listener is closed, GetContext
                // throws and the empty catch ends the thread. The thread is a background thread,
                // so it never keeps the process alive.
                for (var c = listener.GetContext(); ; c = listener.GetContext())
                    using (var reply = new StreamWriter(c.Response.OutputStream))
                        reply.Write(answer(c.Request.Url.PathAndQuery, new StreamReader(c.Request.InputStream).ReadToEnd()));
            }
            catch { }
        }) { IsBackground = true }.Start();
        // The test receives host:port, the same form the configuration's server host takes.
        try { test("127.0.0.1:" + port); }
        finally { listener.Close(); }
    }

    // Loads an OEM file (edition serial, server host; version 1.2.3) on fresh settings; restores every static after.
    static void WithOem(Action test, string serial = "0", string host = null)
    {
        // Lists every static that loading a configuration or starting the app can change, so each
        // value can be put back.
        var fields = "SoftName CompanyName SiteName OemPartNumber OemVersion SystemSerial ServerHosts AppVersion serverUrl".Split(' ')
            .Select(n => typeof(Updater).GetField(n, Any))
            .Concat(new[] { typeof(FeatureFlags).GetField("Mode"), typeof(Bootstrapper).GetField("SharedState") })
            .Concat(new[] { "SkinNotifier", "UpdateCheck", "UpdateService" }.Select(n => typeof(MainProgram).GetField(n, Any))).ToArray();
        var saved = fields.Select(f => f.GetValue(null)).ToArray();
        // Gives this test a settings file of its own, deleted afterwards.
        string settings = TestSupport.NewSettings().FilePath();
        try
        {
            // Without a host argument, the server points to a port from LocalServer.FreePort on
            // which no listener is started here, so requests to it fail.
            string xml = "<xr><name>测试软件</name><comp>测试公司</comp><site>test.site</site><syssn>" + serial + "</syssn><syssv>" + (host ?? "127.0.0.1:" + LocalServer.FreePort()) + "</syssv></xr>";
            // The configuration goes in DES-encrypted, in the form LoadConfig takes.
            Updater.LoadConfig(new Crypto.SymmetricCipher().Encrypt(xml, "oemcode", "DES"));
            // Fixed after loading, so that version texts read 1.2.3 in every test.
            Updater.AppVersion = "1.2.3";
            typeof(Updater).GetField("serverUrl", Any).SetValue(null, "");
            test();
        }
        finally
        {
            // Restores each field from the value read at the start, whether or not the test
            // failed.
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, saved[i]);
            File.Delete(settings);
        }
    }

    [Fact]
    public void HelpLoadsTopicsFromSiteService()
    {
        string asked = null;
        string[] shown = null;
        // Any request that isn't for help gets "no". The help request's path is recorded and
        // answered with HelpXml.
        Serve((path, body) => { if (!path.Contains("pv=help")) return "no"; asked = path; return HelpXml; }, host => WithOem(() =>
            Seen(() => TopBar("帮助"), f =>
            {
                var tree = Get<TreeView>(f, "treDef");
                // Loading runs while the dialog is open, so the loop is pumped for up to 10
                // seconds until the tree fills.
                Pump(() => tree.Nodes.Count > 0, 10000);
                // Records each top node as text:child count, where the topic has none and the
                // folder has one.
                shown = tree.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + n.Nodes.Count).ToArray();
                tree.SelectedNode = tree.Nodes[1].Nodes[0];   // a topic's text goes to the text pane
            }), "0", host));
        Assert.StartsWith("/site_service/soft_data.aspx?pv=help&pn=", asked);
        Assert.Equal(new[] { "首页:0", "功能:1" }, shown);
    }

    [Fact]
    public void HelpFromXmlSetsIconsAndFolders()
    {
        var help = new HelpViewer.HelpForm();
        // The first argument becomes the title, and a requested height of 900 comes out as 500.
        help.LoadFromXml("帮助", HelpXml, 900);
        var nodes = Get<TreeView>(help, "treDef").Nodes;
        Assert.Equal("帮助|500", help.Text + "|" + help.Height);
        // An icon attribute sets the image key, and a topic's text goes to its Tag. A folder gets
        // key f and stays collapsed under expand="0". A topic without an icon gets n, and n2 when
        // selected.
        Assert.Equal("home|欢迎", nodes[0].ImageKey + "|" + nodes[0].Tag);
        Assert.Equal("f|False", nodes[1].ImageKey + "|" + nodes[1].IsExpanded);
        Assert.Equal("n|n2|切换桌面", nodes[1].Nodes[0].ImageKey + "|" + nodes[1].Nodes[0].SelectedImageKey + "|" + nodes[1].Nodes[0].Tag);
        help.Dispose();
    }

    [Fact]
    public void HelpDownloadFailureShowsNotice()
    {
        string notice = null;
        Seen(() =>
        {
            var help = new HelpViewer.HelpForm();
            // Nothing listens on this port, so the download fails and the loading text must be
            // replaced by the no-help notice.
            help.LoadFromUrl("帮助", "http://127.0.0.1:" + LocalServer.FreePort() + "/help", 400);
            help.ShowDialog();
        }, f =>
        {
            var label = Get<Label>(f, "lblLoading");
            Pump(() => label.Text != "正在下载帮助信息,请稍等...", 10000);
            notice = label.Text;
        });
        Assert.Equal("暂时没有可用的帮助信息.", notice);
    }

    [Theory]
    [InlineData("0")]
    [InlineData("1")]
    public void AboutShowsOemTextsAndOpensLinks(string serial)
    {
        var texts = new Dictionary<string, string>();
        WithOem(() =>
        {
            bool trial = false;   // an edition's start shows its trial window, once the message loop runs
            // With serial 0 there is no trial window to wait for. Otherwise the loop is pumped
            // until the trial window shows or 5 seconds pass.
            Seen(() => { MainProgram.InitializeApp(); Pump(() => trial || serial == "0", 5000); }, f => trial = true);
            Seen(() => TopBar("关于"), f =>
            {
                // Each value is the control's text followed by its visibility, so a trailing True
                // or False tells whether the control is shown.
                foreach (var name in new[] { "lInfo", "llUrl", "lblVer", "llSn" }) texts[name] = Get<Control>(f, name).Text + Get<Control>(f, name).Visible;
                Call(f, "llSysInfo_LinkClicked", null, null);
                Call(f, "llFeedback_LinkClicked", null, null);
                // The two links open non-modal windows, which are read and then closed here.
                foreach (Form open in new Form[] { Open<App.Forms.SystemInfoForm>(), Open<SoftwareFeedback.FeedbackForm>() })
                {
                    texts[open.GetType().Name] = open.Text;
                    open.Close();
                }
                // Only in edition mode is the activation link clicked; its box text is joined by
                // |, caption first.
                if (FeatureFlags.Mode != 0) texts["activation"] = Seen(() => Call(f, "llSn_LinkClicked", null, null)).Single();
            });
        }, serial);
        Assert.Equal("感谢您使用本软件,本软件是由测试公司软件提供True", texts["lInfo"]);
        Assert.Equal("http://test.siteTrue", texts["llUrl"]);
        Assert.Equal("  本软件版本:1.2.3  微构架版本:Net4.5 CVTrue", texts["lblVer"]);
        // The activation link is shown only when the serial isn't 0.
        Assert.Equal("正版激活" + (serial != "0"), texts["llSn"]);
        Assert.Equal("系统信息", texts["SystemInfoForm"]);
        Assert.Equal("本软件建议反馈", texts["FeedbackForm"]);
        if (serial != "0") Assert.StartsWith("正版激活 - 测试软件|", texts["activation"]);
    }

    [Fact]
    public void SystemInfoShowsTextsAndReportsFailedConnection()
    {
        string soft = null, system = null;
        // The global proxy is kept here so it can be restored.
        var proxy = WebRequest.DefaultWebProxy;
        List<string> boxes = null;
        WithOem(() => Seen(() => new App.Forms.SystemInfoForm().ShowDialog(), f =>
        {
            soft = Get<Label>(f, "lSoftInfo").Text;
            system = Get<TextBox>(f, "txtInfo").Text;
            // The button asks two fixed outside hosts: here through a proxy on a closed local port, so no
            // request leaves the machine and the failure comes at once.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + LocalServer.FreePort());
            try { boxes = Seen(() => Call(f, "btnConn_Click", null, EventArgs.Empty)); }
            finally { WebRequest.DefaultWebProxy = proxy; }
        }));
        Assert.Contains("本软件名称:测试软件\r\n", soft);
        Assert.Contains("本软件版本:1.2.3\r\n", soft);
        Assert.Contains("----[系统基本]", system);
        Assert.Contains("----[系统其他]", system);
        Assert.Contains("处理器数:" + Environment.ProcessorCount, system);
        // The single box has an empty caption and starts with the connection-failure message.
        Assert.StartsWith("|连接失败!经过测试Internet网络连接有问题!|", boxes.Single());
    }

    [Fact]
    public void FeedbackIsPostedToSiteService()
    {
        string posted = null, result = null;
        // Only the feedback post (cz=ret) is recorded, as path#body, and every reply is "no".
        Serve((path, body) => { if (path.Contains("cz=ret")) posted = path + "#" + body; return "no"; }, host => WithOem(() =>
        {
            var form = new SoftwareFeedback.FeedbackForm();
            form.Show();
            form.BeginFeedback(2, "需要 一个 & 截图工具 ");
            var label = Get<Label>(form, "lRet");
            Call(form, "BtnRet_Click", null, EventArgs.Empty);
            result = label.Text;
        }, "0", host));
        Assert.Equal("已经成功提交给了服务器.", result);
        Assert.StartsWith("/site_service/soft_update.aspx?cz=ret&type=2&pname=", posted);
        // Decoding the body shows that the & survived form encoding and that the trailing space
        // was trimmed.
        Assert.Equal("需要 一个 & 截图工具", HttpUtility.ParseQueryString(posted.Split('#')[1])["text"]);
    }

    [Fact]
    public void FeedbackRefusesEmptyTextAndSaysWhenNoServer()
    {
        var form = new SoftwareFeedback.FeedbackForm();
        form.Show();
        // Text made only of blanks and line breaks counts as empty and is refused with a box.
        form.BeginFeedback(1, " \r\n ");
        Assert.StartsWith("|没有填写要提交的内容,请先填写内容.|", Seen(() => Call(form, "BtnRet_Click", null, EventArgs.Empty)).Single());
        Get<TextBox>(form, "txtRet").Text = "建议";
        var label = Get<Label>(form, "lRet");
        // An empty host list leaves nowhere to post.
        WithOem(() => Call(form, "BtnRet_Click", null, EventArgs.Empty), "0", "");   // no server hosts
        Assert.Equal("无法连接到服务器.", label.Text);
        Assert.True(label.Visible);   // the failure stays shown, with the text kept for another try
        Assert.Equal("建议", Get<TextBox>(form, "txtRet").Text);
        form.Close();
    }

    [Fact]
    public void CrashHandlerOpensErrorFeedback()
    {
        // The program's start runs Bootstrapper's static setup, which installs the handler.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Bootstrapper).TypeHandle);
        // Application.OnThreadException raises the thread-exception event, just as an unhandled
        // exception on the UI thread would.
        try { throw new InvalidOperationException("坏了"); }
        catch (Exception e) { Application.OnThreadException(e); }
        // The handler leaves the report open without blocking, so it can be found and read here.
        var form = Open<SoftwareFeedback.FeedbackForm>();
        string title = form.Text, report = Get<TextBox>(form, "txtRet").Text;
        form.Close();
        Assert.Equal("错误反馈机制.", title);
        Assert.StartsWith("线程级错误:本软件识标:", report);
        // The report embeds the exception's ToString text, which starts with the type name and the
        // message.
        Assert.Contains("System.InvalidOperationException: 坏了", report);
    }

    [Fact]
    public void CrashOnAWorkerThreadShowsAReportThatAnswers()
    {
        // The process ends when the process-level handler returns: the report must run its own loop first.
        // The driver's main window reaches the report through Invoke, which answers only on a running loop.
        int? exit = TestSupport.RunDriver(@"using System; using System.Linq; using System.Threading; using System.Windows.Forms;
static class Crash
{
    [STAThread] static void Main()
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(App.Users.Bootstrapper).TypeHandle);
        var main = new Form();
        var finder = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        finder.Tick += delegate
        {
            Form report = Application.OpenForms.OfType<SoftwareFeedback.FeedbackForm>().FirstOrDefault(f => f.Visible);
            if (report == null) return;
            finder.Stop();
            new Thread(() => report.Invoke(new MethodInvoker(() =>
                Environment.Exit(report.Controls[""txtRet""].Text.StartsWith(""进程级错误:"") ? 0 : 3)))).Start();
        };
        main.Shown += delegate { new Thread(() => { throw new InvalidOperationException(""坏了""); }).Start(); };
        Application.Run(main);
    }
}", "");
        // Exit code 0 shows that the report both answered Invoke and was labelled as a
        // process-level error.
        Assert.Equal(0, exit);
    }

    [Fact]
    public void SkinPickIsStoredAndAppliedAtNextStart()
    {
        int previews = 0;
        string label = null;
        WithOem(() =>
        {
            MainProgram.InitializeApp();
            Seen(() => TopBar("换肤"), f =>
            {
                var strip = Get<ToolStrip>(f, "skinToolStrip");
                previews = strip.Items.Count;
                label = Get<Label>(f, "defaultLabel").Text;
                // Item 5 is the sixth skin, so its stream reads SKIN6 and the stored setting is 6.
                Call(f, "OnSkinItemClicked", strip, new ToolStripItemClickedEventArgs(strip.Items[5]));
            });
            Assert.Equal("SKIN6", Ascii(MainProgram.SkinNotifier.Engine.SkinStream));
            // A new store opened on the settings file shows the pick was written to disk, not only
            // kept in memory.
            Assert.Equal(6, new XmlSettings.XmlSettingsStore(Bootstrapper.SharedState.FilePath()).GetInt("Soft_Public", "Skin"));
            MainProgram.InitializeApp();   // the next start
            Assert.Equal("SKIN6", Ascii(MainProgram.SkinNotifier.Engine.SkinStream));
            // The menu command opens the same dialog, where clicking the default label removes the
            // skin and stores 0.
            Seen(() => MainProgram.HandleMenuCommand("skin"), f => Call(f, "OnDefaultLabelClick", null, EventArgs.Empty));
            Assert.Null(MainProgram.SkinNotifier.Engine.SkinStream);
            Assert.Equal(0, Bootstrapper.SharedState.GetInt("Soft_Public", "Skin"));
        });
        // Nine skin previews are offered.
        Assert.Equal(9, previews);
        Assert.Equal("操作系统\r\n\r\n默认外观", label);
    }

    [Fact]
    public void AutoStartWritesReadsAndClearsRunValue()
    {
        Registry.CurrentUser.CreateSubKey(RunKey).Close();   // Windows always has it: the stand-in for the host
        var before = Registry.CurrentUser.OpenSubKey(RunKey).GetValueNames();
        // open goes through the top bar. save ticks or clears the box, clicks save, closes the
        // form and returns the one box shown.
        Func<App.Forms.AutoStartForm> open = () => { TopBar("自启动"); return Open<App.Forms.AutoStartForm>(); };
        Func<App.Forms.AutoStartForm, bool, string> save = (f, on) =>
        {
            Get<CheckBox>(f, "checkBox1").Checked = on;
            var boxes = Seen(() => Call(f, "btnSave_Click", null, EventArgs.Empty));
            f.Close();
            return boxes.Single();
        };
        try
        {
            var form = open();
            string command = Get<string>(form, "autoRunCommand");
            Assert.EndsWith(" -autorunmin", command);
            Assert.False(Get<CheckBox>(form, "checkBox1").Checked);
            // A value the registry refuses (null) is reported, and no success is claimed.
            form.GetType().GetField("autoRunCommand", Any).SetValue(form, null);
            Assert.StartsWith("提示|写入注册表失败,请检查系统是否有某种安全软件拦截写注册表操作.|", save(form, true));
            Assert.StartsWith("|提示:这些设置已经成功保存", save(open(), true));
            // Exactly one new value appears under Run, and it holds the command.
            string name = Registry.CurrentUser.OpenSubKey(RunKey).GetValueNames().Except(before).Single();
            Assert.Equal(command, Registry.CurrentUser.OpenSubKey(RunKey).GetValue(name));
            form = open();
            Assert.True(Get<CheckBox>(form, "checkBox1").Checked);
            // Turning the option off writes an empty string to that value instead of deleting it,
            // and reopening reads this as off.
            save(form, false);
            Assert.Equal("", Registry.CurrentUser.OpenSubKey(RunKey).GetValue(name));
            form = open();
            Assert.False(Get<CheckBox>(form, "checkBox1").Checked);
            form.Close();
        }
        finally
        {
            // Removes every value this test added and leaves the values that were there before.
            using (var run = Registry.CurrentUser.OpenSubKey(RunKey, true))
                foreach (string added in run.GetValueNames().Except(before)) run.DeleteValue(added);
        }
    }

    [Fact]
    public void SettingsOpenWithIconAndPresets()
    {
        TopBar("设置");
        var form = Open<SettingsUi.SettingsForm>();
        Func<Icon, byte[]> bytes = i => { var m = new MemoryStream(); i.Save(m); return m.ToArray(); };
        // Icons are compared by their saved bytes, since Icon has no value equality.
        Assert.Equal(bytes(telraRen.Free_Desktop.Properties.Resources.icon), bytes(form.Icon));
        Assert.Equal("热键使用:Alt+Ctrl+数字", Get<ComboBox>(form, "cbHotKey").SelectedItem);
        Assert.Equal("软件打开时不自动增加虚拟桌面", Get<ComboBox>(form, "cbRunCount").SelectedItem);
        form.Close();
    }

    [Fact]
    public void MessagePopupSlidesInAndClosesItself()
    {
        var popup = new MessagePopup.MessageForm();
        popup.ShowMessage("标题", "内容");
        int start = popup.Top, highest = start;
        // The popup starts just below the bottom edge of the screen, right-aligned.
        Assert.Equal(Screen.PrimaryScreen.Bounds.Height, start);
        Assert.Equal(Screen.PrimaryScreen.Bounds.Width - popup.Width, popup.Left);
        // Tracks the lowest Top reached while the popup still exists; the popup must dispose
        // itself within 15 seconds.
        Assert.True(Pump(() => { if (!popup.IsDisposed) highest = Math.Min(highest, popup.Top); return popup.IsDisposed; }, 15000));
        // At its highest, it sits between 20 and 29 pixels more than its own height above its
        // start.
        Assert.InRange(highest, start - popup.Height - 29, start - popup.Height - 20);
    }

    [Fact]
    public void UsageHistoryKeepsLastSix()
    {
        var history = new App.History.UsageHistory();
        // Seven entries are recorded with true and one with false. The history keeps only the last
        // six recorded (2 to 7), yet eight popups end up open.
        for (int i = 1; i <= 7; i++) history.RecordEntry("标题", "消息" + i, true);
        history.RecordEntry("标题", "不记录", false);
        history.ShowHistory();
        var list = TestSupport.AllControls(Open<MessageHistory.MessageHistoryForm>()).OfType<ListView>().Single();
        Assert.Equal(new[] { "消息2", "消息3", "消息4", "消息5", "消息6", "消息7" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        Assert.Equal(8, Application.OpenForms.OfType<MessagePopup.MessageForm>().Count());
        // Closes every open form, popups included.
        foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
    }

    [Fact]
    public void CountdownClosesAfterItsSeconds()
    {
        var form = new AutoCloseDialog.CountdownForm();
        form.ShowMessage("提示", "即将关闭", 1);
        // The label shows the number of seconds given.
        Assert.Equal("将在 1 秒后关闭", Get<Label>(form, "waitLabel").Text);
        var clock = Stopwatch.StartNew();
        form.Show();
        Assert.True(Pump(() => form.IsDisposed, 5000));   // two ticks of 500 ms, closed on the third
        // The form must not close before one second has passed.
        Assert.InRange(clock.ElapsedMilliseconds, 1000, 5000);
        Assert.Equal(2, Get<ProgressBar>(form, "progressBar").Value);
        Pump(() => false, 200);   // closing it ends the application: let the quit message pass
    }

    // Xvfb runs no window manager: the test sets the window's state as one would (hidden when minimised,
    // dropped when the hidden window is withdrawn).
    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
    [DllImport("libX11.so.6")] static extern int XChangeProperty(IntPtr d, IntPtr w, IntPtr prop, IntPtr type, int format, int mode, IntPtr[] data, int n);
    [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr d, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr kids, out int n);
    [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr d);

    static void WindowManagerSetsHidden(Form form, bool hidden)
    {
        IntPtr d = XOpenDisplay(IntPtr.Zero);
        // The state goes on the parent window returned by XQueryTree, not on the handle's own
        // window.
        XQueryTree(d, form.Handle, out IntPtr root, out IntPtr frame, out IntPtr kids, out int n);
        // An empty array clears the state, as when the window is shown again.
        var state = hidden ? new[] { XInternAtom(d, "_NET_WM_STATE_HIDDEN", false) } : new IntPtr[0];
        XChangeProperty(d, frame, XInternAtom(d, "_NET_WM_STATE", false), (IntPtr)4, 32, 0, state, state.Length);   // type ATOM, replace
        XCloseDisplay(d);
        // Pumps so the form handles the property change before the test checks it.
        Pump(() => false, 300);
    }

    [Fact]
    public void TrayIconHidesMinimisedFormAndRestoresIt()
    {
        var form = new Form { Text = "主窗口" };
        try
        {
            var tray = new TrayIconApp.TrayIconControl();
            form.Controls.Add(tray);
            form.Show();
            // The icon's text follows the form's title.
            tray.ApplyIcon(SystemIcons.Application);
            var icon = Get<NotifyIcon>(tray, "notifyIcon");
            Assert.Equal("主窗口", icon.Text);
            Call(tray, "OnTrayClick", icon, EventArgs.Empty);   // the form is showing: nothing happens
            Assert.True(form.Visible);
            form.WindowState = FormWindowState.Minimized;
            // Minimised with the hidden state set, the form hides and the icon's Tag reads mined.
            WindowManagerSetsHidden(form, true);
            Assert.False(form.Visible);
            Assert.Equal("mined", icon.Tag);
            WindowManagerSetsHidden(form, false);
            // A click on the icon of the hidden form shows it again in the Normal state.
            Call(tray, "OnTrayClick", icon, EventArgs.Empty);
            Assert.True(form.Visible);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
        }
        finally { form.Dispose(); }   // the tray icon goes with it, while the display is still there
    }

    [Fact]
    public void LogViewerAddsTrimsExportsAndClears()
    {
        // With MaxItems 3 and TrimCount 2, five entries end as the last three: going over the
        // limit drops the two oldest, 日志1 and 日志2, in one trim.
        var log = new App.Logging.LogViewerControl { MaxItems = 3, TrimCount = 2 };
        for (int i = 1; i <= 5; i++) log.AddLog("日志" + i);
        string[] lines = log.GetLogText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        // Exported lines end in CRLF and are tab-separated, with the message in the second field.
        Assert.Equal(new[] { "日志3", "日志4", "日志5" }, lines.Select(l => l.Split('\t')[1]));
        log.ClearLogList();
        Assert.Equal("", log.GetLogText());
    }
}
