/*
 * Drives the main window and its hotkey manager through reflection, the way the running program
 * would. Clicks, private handlers and WM_HOTKEY messages go in, and results are read back from
 * private fields and from the lines the desktop calls write to stderr. Stderr swaps descriptor 2
 * to capture those lines. WithMainForm builds each window and always releases its desktops and
 * hotkeys afterwards, so the next test can register the same keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using App.Native;
using App.Users;
using DesktopHotkeys;
using Impersonation;
using VirtualDesktopNotice;
using VirtualDesktops;
using Xunit;

/// <summary>
/// The virtual-desktop jobs through MainForm as the program joins it, against the Windows stand-in;
/// the stand-in's stderr lines show the switches, creations and process starts.
/// </summary>
public class DesktopTests
{
    /// <summary>
    /// Includes non-public instance members, because the form's controls and handlers are private.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

    static void Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, Any).Invoke(o, args);

    /// <summary>
    /// Redirecting descriptor 2 itself catches writes to it from any layer, not only those that go
    /// through Console.Error.
    /// </summary>
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int from, int to);
    [DllImport("libc")] static extern int close(int fd);

    /// <summary>Runs action with the process's stderr (the stand-in's lines) sent to a file, until
    /// waitFor shows up (a switch on a worker thread); returns the lines.</summary>
    static string[] Stderr(Action action, string waitFor = null)
    {
        string path = Path.GetTempFileName();
        // Keeps a duplicate of the original descriptor 2 so it can be put back and then closed.
        int saved = dup(2);
        try
        {
            using (var file = new FileStream(path, FileMode.Create))
            {
                // The file handle's value serves as its descriptor. From this point, everything
                // written to descriptor 2 lands in the temp file.
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
                try
                {
                    action();
                    var clock = Stopwatch.StartNew();
                    // Polls the file every 20 ms for up to 5 seconds. Without waitFor, it returns
                    // straight after the action.
                    while (waitFor != null && !File.ReadAllText(path).Contains(waitFor) && clock.ElapsedMilliseconds < 5000)
                        Thread.Sleep(20);
                }
                finally { dup2(saved, 2); }
            }
            // The file is read only after descriptor 2 is restored and the stream is closed, so
            // nothing more is appended.
            return File.ReadAllLines(path);
        }
        finally { close(saved); File.Delete(path); }
    }

    /// <summary>
    /// Shows a fresh MainForm and pumps once so its load work runs, then hands the body the form
    /// and its private hotkey manager. The finally block closes all virtual desktops, unregisters
    /// the hotkeys and disposes the form even when an assert fails. Otherwise the next test could
    /// not create desktops or register the same hotkeys.
    /// </summary>
    static void WithMainForm(Action<MainForm, HotkeyManager> body)
    {
        var form = new MainForm();
        form.Show();
        Application.DoEvents();
        var manager = Field<HotkeyManager>(form, "hotkeyManager");
        try { body(form, manager); }
        finally
        {
            manager.CloseDesktops();
            manager.UnregisterHotkeys();
            form.Dispose();
        }
    }

    /// <summary>
    /// Lists the previews in flpDef in display order. The first is the main desktop, which the
    /// manager's desktops list does not hold.
    /// </summary>
    static List<Desktops.Desktop> Previews(MainForm form) =>
        Field<FlowLayoutPanel>(form, "flpDef").Controls.Cast<DesktopPreview>().Select(p => p.Desktop).ToList();

    /// <summary>
    /// Clicks the add button and returns the text of each message box it raised, after closing
    /// them.
    /// </summary>
    static List<string> Add(MainForm form) => TestSupport.CloseWindows(() => Field<Button>(form, "btnAdd").PerformClick());

    /// <summary>
    /// Sends WM_HOTKEY (0x312), with the hotkey id in wParam, straight to the form's WndProc, as a
    /// registered key press would.
    /// </summary>
    static void Hotkey(MainForm form, int id) =>
        Call(form, "WndProc", Message.Create(form.Handle, 0x312, (IntPtr)id, IntPtr.Zero));

    [Fact]
    public void CloseHidesToTrayAndConfirmedExitClosesDesktopsAndHotkeys()
    {
        WithMainForm((form, manager) =>
        {
            Add(form);
            // Closing from the window only hides it; the form stays alive behind the tray icon.
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
            Call(form, "notifyIcon_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.True(form.Visible);
            form.Visible = false;
            Field<ToolStripMenuItem>(form, "cmsDef_Main").PerformClick();
            Assert.True(form.Visible);
            // The exit menu item asks once. Closing that box without OK leaves the one added
            // desktop in place.
            var asked = TestSupport.CloseWindows(() => Field<ToolStripMenuItem>(form, "cmsDef_Exit").PerformClick());
            Assert.Contains("完全退出本软件后", asked.Single());
            Assert.Single(manager.desktops);
            bool trayGone = false;
            Field<NotifyIcon>(form, "notifyIcon").Disposed += delegate { trayGone = true; };
            // The exit button quits only after OK is pressed in its confirmation. Then every
            // desktop is closed and the tray icon is disposed.
            TestSupport.CloseWindows(() => Field<Button>(form, "btnExit").PerformClick(),
                box => TestSupport.AllControls(box).OfType<Button>().First(b => b.Text == "OK").PerformClick());
            Assert.Empty(manager.desktops);
            Assert.True(trayGone);
            // Registering id 801 with modifiers 3 (Alt plus Ctrl) and the tilde key succeeds only
            // if the program has released it.
            Assert.True(NativeDesktop.RegisterHotKey(IntPtr.Zero, 801, 3, (uint)Keys.Oemtilde));
            NativeDesktop.UnregisterHotKey(IntPtr.Zero, 801);
        });
    }

    [Fact]
    public void SessionEndLetsTheWindowCloseAndReleasesDesktopsAndHotkeys()
    {
        WithMainForm((form, manager) =>
        {
            Add(form);
            // A shutdown close must not be cancelled, unlike a user's close, and it still releases
            // the desktops and hotkeys.
            var closing = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
            Call(form, "MainForm_FormClosing", form, closing);
            Assert.False(closing.Cancel);
            Assert.Empty(manager.desktops);
            Assert.True(NativeDesktop.RegisterHotKey(IntPtr.Zero, 801, 3, (uint)Keys.Oemtilde));
            NativeDesktop.UnregisterHotKey(IntPtr.Zero, 801);
        });
    }

    [Fact]
    public void AddingDesktopsAddsPreviewsWarnsAtFourthAndRefusesTenth()
    {
        WithMainForm((form, manager) =>
        {
            var boxes = new List<List<string>>();
            // Keeps the message boxes of each of the ten clicks, by index.
            string[] lines = Stderr(() => { for (int i = 0; i < 10; i++) boxes.Add(Add(form)); });

            // Preview 0 is the main desktop and ids 1 to 9 are virtual. Only nine desktops are
            // created, so the tenth click is refused with a box, while the fourth click warns but
            // still adds its desktop.
            Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }, Previews(form).Select(d => d.DesktopId));
            Assert.Equal(manager.desktops, Previews(form).Skip(1));
            Assert.Equal(new[] { 3, 9 }, Enumerable.Range(0, 10).Where(i => boxes[i].Count > 0));
            Assert.Contains("第4个", boxes[3].Single());
            Assert.Contains("最多开9个", boxes[9].Single());
            Assert.Contains("[user32] CreateDesktop VirtualDesktop1", lines);
            // Desktop 1 gets explorer.exe, and desktop 9 starts the program itself with -vd, with
            // the executable path quoted.
            Assert.Contains("[kernel32] CreateProcess on VirtualDesktop1: explorer.exe", lines);
            Assert.Contains("[kernel32] CreateProcess on VirtualDesktop9: \"" + Application.ExecutablePath + "\" -vd", lines);
            Assert.Equal(9, lines.Count(l => l.StartsWith("[user32] CreateDesktop")));
        });
    }

    [Fact]
    public void PreviewClickAndHotkeyEnterTheirDesktop()
    {
        WithMainForm((form, manager) =>
        {
            Add(form);
            Add(form);
            var preview = Field<FlowLayoutPanel>(form, "flpDef").Controls.Cast<DesktopPreview>().Last();
            // The preview click must have switched by the time it returns. The hotkey switch
            // happens on a worker thread, so its capture waits for the expected line.
            string[] click = Stderr(() => Call(preview.pbPreview, "OnClick", EventArgs.Empty));
            // Hotkey id 1001 must lead to VirtualDesktop1.
            string[] key = Stderr(() => Hotkey(form, 1001), "SwitchDesktop VirtualDesktop1");

            Assert.Contains("[user32] SwitchDesktop VirtualDesktop2", click);
            Assert.Contains("[user32] SwitchDesktop VirtualDesktop1", key);
        });
    }

    [Fact]
    public void ReturnHotkeysGoToMainDesktopAndCloseHotkeyClosesAll()
    {
        WithMainForm((form, manager) =>
        {
            Add(form);
            Add(form);
            // Ids 801 and 802 both return to Default. Id 810 closes every virtual desktop and
            // leaves only the main preview.
            string[] back = Stderr(() => { Hotkey(form, 801); Hotkey(form, 802); });
            string[] closed = Stderr(() => Hotkey(form, 810));

            Assert.Equal(2, back.Count(l => l == "[user32] SwitchDesktop Default"));
            Assert.Contains("[user32] CloseDesktop VirtualDesktop1", closed);
            Assert.Contains("[user32] CloseDesktop VirtualDesktop2", closed);
            Assert.Empty(manager.desktops);
            Assert.Equal(new[] { "0" }, Previews(form).Select(d => d.DesktopId));
        });
    }

    [Fact]
    public void DesktopListLeavesOutSystemDesktops()
    {
        WithMainForm((form, manager) =>
        {
            Add(form);
            // Clicking twice checks that the list is refilled rather than appended to. System
            // desktops are left out, which leaves Default and the one virtual desktop.
            Call(form, "lbDesks_Click", null, EventArgs.Empty);
            Call(form, "lbDesks_Click", null, EventArgs.Empty);

            Assert.Equal(new[] { "Default", "VirtualDesktop1" }, Field<ListBox>(form, "lbDesks").Items.Cast<string>());
        });
    }

    [Fact]
    public void VirtualDesktopWindowButtonReturnsToDefault()
    {
        using (var form = new VirtualDesktopForm())
        {
            form.Show();
            // The return button of the window shown on a virtual desktop switches back to Default.
            string[] lines = Stderr(() => Field<Button>(form, "btnReturn").PerformClick());
            Assert.Contains("[user32] SwitchDesktop Default", lines);
        }
    }

    [Fact]
    public void ImpersonatesExistingAccountAndRefusesUnknown()
    {
        var scope = new ImpersonationScope();
        // The current account on the local machine (.) with an empty password must log on. An
        // unknown name returns false instead of throwing.
        Assert.True(scope.ImpersonateUser(".", Environment.UserName, ""));
        scope.Undo();
        Assert.False(new ImpersonationScope().ImpersonateUser(".", "no_such_account_x", ""));
    }

    [Fact]
    public void AboutDialogReachesShellAbout()
    {
        string[] lines = Stderr(Bootstrapper.ShowAboutDialog);
        // ShowAboutDialog must reach ShellAbout with text that carries the version label.
        Assert.Contains(lines, l => l.StartsWith("[shell32] ShellAbout ") && l.Contains(" 版本:"));
    }

    [Fact]
    public void ShortPathOfAMissingFileIsEmpty()
    {
        // A path to a file that doesn't exist gives an empty string.
        Assert.Equal("", ShortPathHelper.GetShortPath(Application.ExecutablePath + ".missing"));
    }
}
