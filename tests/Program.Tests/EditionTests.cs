/*
 * Builds a licensed program's starting state inside the test process and drives its windows and
 * licence checks from xUnit. Edition snapshots the writable statics of three types, swaps in fresh
 * settings and loads an encoded OEM description whose server host is a local HttpListener that
 * answers every request with a refusal. Each test builds an Edition in a using block, starts the
 * program through Start or opens its forms directly, and then reads back the settings file, the
 * recorded requests or the window texts. Dispose stops the listener, deletes the settings file and
 * writes every snapshot value back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using App.Config;
using App.Data;
using App.Interop;
using App.Users;
using CipherWrappers;
using LicenseCore;
using SoftwareActivation;
using XmlSettings;
using Xunit;

/// <summary>
/// An edition set up as the program does it: fresh settings, the OEM file's syssn and syssv
/// (hosts pointing at a licence server on 127.0.0.1 that refuses everything, as the site-service
/// stand-in does); every static touched is restored on Dispose.
/// </summary>
sealed class Edition : IDisposable
{
    /// <summary>
    /// Both visibilities, so the snapshot and the serverUrl reset reach private statics as well as
    /// public ones.
    /// </summary>
    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    // Application.ProductName as the program's own code reads it (the calling assembly here).
    const string Product = "Free_Desktop";
    /// <summary>
    /// The listener sends this text as the message field of every reply, and the tests look for it
    /// after the "|" in a window's text.
    /// </summary>
    public const string Refusal = "该序列号未绑定本机";
    /// <summary>
    /// Filled on the Serve thread and read on the test thread, hence a concurrent queue; each entry
    /// is the raw URL, a space, then the request body.
    /// </summary>
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
    /// <summary>
    /// Each writable static field paired with its value at construction, written back in Dispose.
    /// </summary>
    readonly List<KeyValuePair<FieldInfo, object>> saved = new List<KeyValuePair<FieldInfo, object>>();
    /// <summary>
    /// Read by a field initializer, so before the constructor's NewSettings call, which leaves it
    /// holding the store to put back.
    /// </summary>
    readonly XmlSettingsStore oldStore = Bootstrapper.SharedState;
    readonly HttpListener listener = new HttpListener();

    public Edition(int mode)
    {
        // Constants and readonly fields are left out because only fields that can be assigned
        // again can be restored.
        foreach (Type t in new[] { typeof(AppInfo.UpdateChecker2), typeof(FeatureFlags), typeof(MainProgram) })
            foreach (FieldInfo f in t.GetFields(Statics).Where(f => !f.IsLiteral && !f.IsInitOnly))
                saved.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
        TestSupport.NewSettings();
        // Binding to port 0 makes the system pick a free port; the probe is stopped so the
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // A background thread does not keep the test process alive once the tests finish.
        new Thread(Serve) { IsBackground = true }.Start();
        // syssn carries the edition mode and syssv the listener's address; the text is encoded
        // with the same codec and salt that LoadConfig reads.
        string xml = "<xr><name>虚拟桌面</name><oem_pn></oem_pn><syssn>" + mode + "</syssn><syssv>127.0.0.1:" + port + "</syssv></xr>";
        AppInfo.UpdateChecker2.LoadConfig(CipherFacade.CodecWithSalt(xml, "oemcode", "DES"));
        typeof(AppInfo.UpdateChecker2).GetField("serverUrl", Statics).SetValue(null, "");
        // Mode is read back from what LoadConfig parsed, so new Edition(2) gives Mode 2 only if
        // syssn made the round trip.
        FeatureFlags.Mode = Convert.ToInt32(AppInfo.UpdateChecker2.SystemSerial);
        FeatureFlags.Level = 0;
    }

    /// <summary>
    /// Answers requests one at a time until Dispose closes the listener; GetContext then throws,
    /// and the catch ends the thread.
    /// </summary>
    void Serve()
    {
        try
        {
            while (true)
            {
                HttpListenerContext c = listener.GetContext();
                string request = c.Request.RawUrl + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                Requests.Enqueue(request);
                // The binding check reads a fourth field (the client id), as the site-service stand-in sends it.
                byte[] reply = Encoding.UTF8.GetBytes("0|" + Refusal + "|" + (request.Contains("cz=snbindcheck") ? "|" : ""));
                c.Response.OutputStream.Write(reply, 0, reply.Length);
                c.Response.Close();
            }
        }
        catch (Exception) { } // stopped
    }

    /// <summary>A value as written to the settings file.</summary>
    public string Get(string key) => new XmlSettingsStore(Bootstrapper.SharedState.FilePath()).GetString(Product, key);

    /// <summary>
    /// Set changes the shared store in memory, while Get opens the file again, so Get only sees
    /// what the program has saved to disk.
    /// </summary>
    public void Set(string key, string value) => Bootstrapper.SharedState.SetString(Product, key, value);

    /// <summary>
    /// MainProgram's start of an edition, then its message loop until the trial notice has shown
    /// (at most 5 s); returns the windows shown.
    /// </summary>
    public List<string> Start(Action<Form> onShown = null)
    {
        // Set by the window callback of CloseWindows, which also passes each shown form on to
        // onShown.
        bool shown = false;
        return TestSupport.CloseWindows(() =>
        {
            MainProgram.UpdateService = new LicenseManager();
            // 200 rounds of 25 ms give the 5 s limit; DoEvents pumps the messages so the notice
            // can open on this thread.
            for (int i = 0; i < 200 && !shown; i++) { Application.DoEvents(); Thread.Sleep(25); }
        }, f => { shown = true; onShown?.Invoke(f); });
    }

    public void Dispose()
    {
        // Closing the listener first makes GetContext throw, so the Serve thread ends.
        listener.Close();
        // The file path is taken from the test's store before the old store is put back.
        File.Delete(Bootstrapper.SharedState.FilePath());
        Bootstrapper.SharedState = oldStore;
        foreach (var s in saved) s.Key.SetValue(null, s.Value);
    }
}

public class EditionTests
{
    /// <summary>
    /// Reads a private instance field declared on the object's runtime type; a missing name makes
    /// GetField return null, and GetValue then throws.
    /// </summary>
    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    /// <summary>
    /// Single makes the test fail unless the click opened exactly one window.
    /// </summary>
    static string Click(Control button) => TestSupport.CloseWindows(() => ((IButtonControl)button).PerformClick()).Single();

    [Fact]
    public void UnactivatedStartRecordsTrialAndShowsNoticeAndLabel()
    {
        using (var e = new Edition(1))
        {
            bool ready = false;
            // The callback records whether the licence manager was already assigned when the
            // notice window appeared.
            Assert.StartsWith("试用版提示 - 虚拟桌面|", e.Start(f => ready = MainProgram.UpdateService != null).Single());
            // The notice comes once the licence manager is set, so its "激活为正版" works.
            Assert.True(ready);
            // The trial notice is opened again on its own to check that its button leads to the
            // serial activation window.
            using (var notice = new TrialPreview.PreviewForm())
            {
                notice.Show();
                Assert.StartsWith("正版激活 - 虚拟桌面|", Click(Get<Button>(notice, "btnSn")));
            }
            // _SnPvd holds the trial start and _SnPvc its digest, so changing the start text alone
            // is detected.
            string start = e.Get("_SnPvd");
            Assert.Equal(CipherFacade.CipherDefault(start), e.Get("_SnPvc"));
            Assert.InRange((DateTime.Now - Convert.ToDateTime(start)).TotalMinutes, 0, 2);
            using (var main = new Form())
            {
                // The panel is placed in a shown form so its label is filled before the text is
                // checked.
                var panel = new UpdateNotifier.UpdateCheckPanel();
                main.Controls.Add(panel);
                main.Show();
                Assert.Contains(TestSupport.AllControls(panel), c => c.Text.StartsWith("(试用版.)  当前版本:"));
            }
        }
    }

    // A forged start (hash not matching its text) and a start in the future are rewritten as
    // Level days and three minutes before now; a start that checks out is kept.
    [Theory]
    [InlineData(-1, false, false)]
    [InlineData(5, true, false)]
    [InlineData(-1, true, true)]
    public void StoredTrialStartIsCheckedAndRewritten(int days, bool hashed, bool kept)
    {
        using (var e = new Edition(1))
        {
            // Minute precision, the same format the program stores.
            string start = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm");
            e.Set("_SnPvd", start);
            e.Set("_SnPvc", hashed ? CipherFacade.CipherDefault(start) : "forged");
            DateTime before = DateTime.Now;   // the rewrite's clock reads no earlier
            Assert.Single(e.Start());
            string now = e.Get("_SnPvd");
            Assert.Equal(CipherFacade.CipherDefault(now), e.Get("_SnPvc"));
            // A rewritten start is 3 minutes before a clock read after "before", then cut to whole
            // minutes: before 10:00:30, rewrite 09:57:31 stored as 09:57, a gap of 3.5 minutes,
            // inside 2 to 4.
            if (kept) Assert.Equal(start, now);
            else Assert.InRange((before - Convert.ToDateTime(now)).TotalMinutes, 2, 4);
        }
    }

    [Fact]
    public void TrialPastItsDaysIsMarkedExpiredAndEndsAfterTheNotice()
    {
        using (var e = new Edition(1))   // restores FeatureFlags.Level
        {
            // Set after the constructor, which resets Level to 0, so this test's value survives
            // until Dispose restores the old one.
            FeatureFlags.Level = 30;   // nothing in the program sets it
            string start = DateTime.Now.AddDays(-31).ToString("yyyy-MM-dd HH:mm");
            e.Set("_SnPvd", start);
            e.Set("_SnPvc", CipherFacade.CipherDefault(start));
            // Not in a using block because the program's exit is expected to dispose it.
            var main = new Form();
            main.Show();
            Assert.StartsWith("试用版提示", e.Start().Single());
            // With Level 30, a start 31 days back is past the trial, so the label names the days
            // and the expiry.
            Assert.Equal("30天试用版.已过期", MainProgram.UpdateService.GetLicenseInfo().Label);
            Assert.True(main.IsDisposed);   // Application.Exit closes every window
        }
    }

    [Fact]
    public void SerialActivationShowsMachineCodeAndRefuses()
    {
        using (var e = new Edition(1))
        {
            e.Start();
            using (var form = new App.Dialogs.ActivationForm())
            {
                form.Show();
                var v = new LicenseValidator();
                // The code the form should show, built the same way from this machine's code.
                string code = v.BuildActivationCode(v.GetMachineCode());
                Assert.Equal(code, Get<TextBox>(form, "txtUss").Text);
                TextBox serial = Get<TextBox>(form, "txtSn");
                Button activate = Get<Button>(form, "btnActSn");
                // Any eight-character code that differs from this machine's code, so the third
                // case always names another computer.
                string other = code == "00000000" ? "11111111" : "00000000";
                // Each pair is a serial to type and the message the resulting window must show;
                // only the last serial passes every local check.
                var cases = new[]
                {
                    new[] { " ", "没填写序列号,必须填写序列号才能激活" },
                    new[] { "V3-FREE_DESKTOP-1-KEY--********-AB-CD-EF", "当前输入的序列号是经过加密显示的" },
                    new[] { "V3-FREE_DESKTOP-1-KEY--" + other + "--1-2-3", "当前输入的序列号不是您这台电脑的" },
                    new[] { "V3-FREE_DESKTOP-" + code, "当前输入的序列号不是您这台电脑的" },
                    // Forged: carries this computer's code, so the licence server decides.
                    new[] { "V3-FREE_DESKTOP-1-KEY--" + code.ToLower() + "--1-2-3", Edition.Refusal },
                };
                foreach (string[] c in cases)
                {
                    serial.Text = c[0];
                    // Each click opens one window whose text, after the title and "|", begins with
                    // the expected message.
                    Assert.Contains("|" + c[1], Click(activate));
                }
                // Exactly one binding request, so the four serials before it were refused locally
                // without reaching the server.
                Assert.Single(e.Requests, r => r.Contains("cz=snbind&ec="));
                // A refused serial is never stored.
                Assert.Equal("", e.Get("_Sn"));
            }
        }
    }

    [Fact]
    public void ClipboardFillTakesOnlyV3Key()
    {
        using (var e = new Edition(1))
        {
            e.Start();
            using (var form = new App.Dialogs.ActivationForm())
            {
                form.Show();
                TextBox serial = Get<TextBox>(form, "txtSn");
                // OnMouseDown is protected, so reflection raises the text box's mouse-down
                // handling directly.
                MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (string clip in new[] { "V3-A-B-C-D-E-F-G-H-I", "V2-A-B-C-D-E-F-G-H-I" })
                {
                    // The spaces around the key check that it is trimmed before use.
                    Clipboard.SetText(" " + clip + " ");
                    mouseDown.Invoke(serial, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                }
                // The V3 key was taken and the V2 key that followed left the text unchanged.
                Assert.Equal("V3-A-B-C-D-E-F-G-H-I", serial.Text);
            }
        }
    }

    [Fact]
    public void PassActivationRefusesEmptyNameAndShowsServerRefusal()
    {
        // Mode 2 starts the edition that activates with a user name and password.
        using (var e = new Edition(2))
        {
            e.Start();
            using (var form = new ActivationUi.ActivationForm())
            {
                form.Show();
                Button activate = Get<Button>(form, "activateButton");
                // A name of spaces only counts as empty.
                Get<TextBox>(form, "userTextBox").Text = "  ";
                Assert.Contains("|没填写通行证用户名,必须填写通行证的用户名", Click(activate));
                // The empty name is refused before any binding request is sent.
                Assert.DoesNotContain(e.Requests, r => r.Contains("snbind"));
                Get<TextBox>(form, "userTextBox").Text = "buyer";
                Get<TextBox>(form, "passwordTextBox").Text = "secret";
                Assert.Contains("|" + Edition.Refusal, Click(activate));
                // The encoded payload is the text after "&ec=", which is URL-decoded and decrypted
                // so its XML can be checked.
                string sent = e.Requests.Single(r => r.Contains("cz=snbind&ec=")).Split(new[] { "&ec=" }, 0)[1];
                string xml = CipherFacade.CodecWithIv(Uri.UnescapeDataString(sent), "BIND_KEY_PLACEHOLDER", "des");
                Assert.Contains("<us>buyer</us><ps>secret</ps>", xml);
                Assert.Equal("", e.Get("_Sn"));
            }
        }
    }

    [Theory]
    [InlineData("btnSn", "ifrmActSn")]
    [InlineData("btnTxz", "ifrmActTxz")]
    public void ChooserOpensFormAndClosesAfter(string button, string opened)
    {
        // Mode 3 starts the edition whose chooser offers both serial and user-name activation.
        using (var e = new Edition(3))
        {
            e.Start();
            var chooser = new Activation.ActivationChoiceForm();
            chooser.Show();
            var names = new List<string>();
            // The callback collects the Name of each window opened by the click.
            TestSupport.CloseWindows(() => Get<Button>(chooser, button).PerformClick(), f => names.Add(f.Name));
            Assert.Equal(new[] { opened }, names);
            // The chooser disposes itself once the chosen form has closed.
            Assert.True(chooser.IsDisposed);
        }
    }

    // Each way a stored key is refused before its signature, and the forged signature itself.
    [Theory]
    [InlineData("V3-FREE_DESKTOP-1", "没有通过激活,激活码格式不正确.(1)")]
    [InlineData("V2-FREE_DESKTOP-1-KEY--30--1-2-3", "无法激活,不允许此系列的激活码版本")]
    [InlineData("V3-FREE_DESKTOP--KEY--30--1-2-3", "无法激活,信息不完整.")]
    [InlineData("V3-OTHER-1-KEY--30--1-2-3", "无法激活,不是本软件的")]
    [InlineData("V3-FREE_DESKTOP-1-KEY--30-P9-1-2-3", "同类软件,渠道不符,无法激活")]
    [InlineData("V3-FREE_DESKTOP-1-KEY--30--1-2-3", "没有通过验证,此为非法激活码")]
    public void ForgedKeyIsRefused(string key, string title)
    {
        using (new Edition(1))
        {
            // Only the key is checked; no window opens, so the result's Title carries the refusal.
            var result = new LicenseActivator(key).Activate();
            Assert.Equal(title, result.Title);
            // A refused key never comes back with Position 1.
            Assert.NotEqual(1, result.Position);
        }
    }

    [Fact]
    public void StoredKeyFailingActivationIsErasedAndKeyPartsRead()
    {
        using (var e = new Edition(1))
        {
            // A key that gets past the format checks but fails at the forged signature, stored
            // before the program starts.
            e.Set("_Sn", "V3-FREE_DESKTOP-1-KEY--30--1-2-3");
            Assert.StartsWith("试用版提示", e.Start().Single());
            LicenseManager manager = MainProgram.UpdateService;
            // Starting with that key erases it from the settings file and falls back to the trial.
            Assert.Equal("", e.Get("_Sn"));
            Assert.Equal("试用版.", manager.GetLicenseInfo().Label);
            // The fallback also records a trial start.
            Assert.NotEqual("", e.Get("_SnPvc"));
            // With no key in memory the segment is empty; the next lines show it becomes "KEY"
            // once the field holds a key.
            Assert.Equal("", manager.ReadKeySegment());
            manager.licenseKey = "V3-FREE_DESKTOP-1-KEY--30--1-2-3";
            Assert.Equal("KEY", manager.ReadKeySegment());
        }
    }

    [Fact]
    public void BindingRefusalErasesKeyAndShowsPiracyNotice()
    {
        using (var e = new Edition(1))
        {
            e.Start();
            string key = "V3-FREE_DESKTOP-1-KEY--30--1-2-3";
            // SaveKey writes the key to the settings and licenseKey sets it in memory, so the
            // refusal has a stored key to erase.
            MainProgram.UpdateService.SaveKey(key);
            MainProgram.UpdateService.licenseKey = key;
            var checker = new SoftwareUpdate.UpdateChecker2(key);
            // Disposing the checker's own timer leaves the single CheckSerialBinding call below as
            // the only check that runs.
            Get<System.Windows.Forms.Timer>(checker, "checkTimer").Dispose();
            bool counting = false;
            string info = "";
            var seen = TestSupport.CloseWindows(
                () => checker.GetType().GetMethod("CheckSerialBinding", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(checker, null),
                f =>
                {
                    var countdown = Get<System.Windows.Forms.Timer>(f, "closeTimer");
                    // The notice must be counting down, its timer running with the Tag "60".
                    counting = countdown.Enabled && (string)countdown.Tag == "60";
                    info = Get<Label>(f, "lblInfo").Text;
                    // Closing it ends the process (the test below): here it is only taken away.
                    f.FormClosing -= (FormClosingEventHandler)Delegate.CreateDelegate(typeof(FormClosingEventHandler), f, "AboutForm_FormClosing");
                });
            Assert.StartsWith("提示 - 虚拟桌面|", seen.Single());
            Assert.True(counting);
            // The info label's text must have changed from "...".
            Assert.NotEqual("...", info);
            // Exactly one binding-check request was sent to the listener.
            Assert.Single(e.Requests, r => r.Contains("cz=snbindcheck&ec="));
            Assert.Equal("", e.Get("_Sn"));
            // The refused key is erased and _SnCheck is written.
            Assert.NotEqual("", e.Get("_SnCheck"));
        }
    }

    /// <summary>
    /// The notice's "关 闭" ends the program when the check runs on a thread of its own, as its timer starts it,
    /// beside a main window: in a program of its own, as the ending is Environment.Exit.
    /// </summary>
    [Fact]
    public void PiracyNoticeOnTheCheckThreadEndsTheProgram()
    {
        using (var e = new Edition(1))
        {
            // The driver gets the settings file path and the listener's host as two arguments, so
            // its binding check is recorded in this test's Requests; its timer clicks the notice's
            // close button through BeginInvoke once the notice is visible.
            int? exit = TestSupport.RunDriver(@"using System; using System.Linq; using System.Reflection; using System.Threading; using System.Windows.Forms;
static class Refused
{
    [STAThread] static void Main(string[] a)
    {
        const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        App.Users.Bootstrapper.SharedState = new XmlSettings.XmlSettingsStore(a[0]);
        AppInfo.UpdateChecker2.ServerHosts = new[] { a[1] };
        App.Data.MainProgram.UpdateService = (App.Interop.LicenseManager)Activator.CreateInstance(typeof(App.Interop.LicenseManager), true);
        object checker = Activator.CreateInstance(typeof(App.Interop.LicenseManager).Assembly.GetType(""SoftwareUpdate.UpdateChecker2""), Hidden, null, new object[] { ""KEY"" }, null);
        var main = new Form();
        var closer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
        closer.Tick += delegate
        {
            Form notice = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == ""ifrmPirate"" && f.Visible);
            if (notice == null) return;
            closer.Stop();
            notice.BeginInvoke(new MethodInvoker(((Button)notice.Controls[""btnClose""]).PerformClick));
        };
        main.Shown += delegate { new Thread(() => checker.GetType().GetMethod(""CheckSerialBinding"", Hidden).Invoke(checker, null)).Start(); };
        Application.Run(main);
    }
}", Bootstrapper.SharedState.FilePath() + " " + AppInfo.UpdateChecker2.ServerHosts[0]);

            // Exit code 0 means the close button ended the driver process.
            Assert.Equal(0, exit);
            Assert.Single(e.Requests, r => r.Contains("cz=snbindcheck&ec="));
        }
    }
}
