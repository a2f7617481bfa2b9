/*
 * Starts the whole program in this process by invoking its assembly entry point, and watches every
 * window it opens through TestSupport.CloseWindows. The first test copies a settings file into the
 * user data folder, then checks the main window's title, preview list and embedded controls, and
 * the values written at start. Before asserting, it stops the update timer and the hotkeys through
 * reflection, so they do not reach later tests. The second test deletes the settings file and
 * expects a single message window instead of the main window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsMainWindowWithSettingsStamped()
    {
        // The test host is not the program's folder: the settings file is found in the data folder (tests/run makes it a temporary one).
        string dataFolder = App.Users.PathProvider.GetUserDataFolder();
        // Overwrite is on, so a file left by an earlier run does not make the copy throw.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Soft_Sets.ini"), Path.Combine(dataFolder, "Soft_Sets.ini"), true);
        Form main = null;
        string title = "";
        int previews = 0;
        // The entry point runs a message loop and returns only after Application.Exit inside the
        // callback ends it.
        var seen = TestSupport.CloseWindows(
            () => typeof(VirtualDesktops.MainForm).Assembly.EntryPoint.Invoke(null, null),
            form =>
            {
                // Other windows get no inspection here but are still recorded in seen and closed.
                if (!(form is VirtualDesktops.MainForm)) return;
                main = form;
                title = form.Text;
                // Single throws unless exactly one control is named flpDef.
                previews = TestSupport.AllControls(form).Single(c => c.Name == "flpDef").Controls.Count;
                Assert.Contains(TestSupport.AllControls(form), c => c is TopBarUi.TopBarControl);
                Assert.Contains(TestSupport.AllControls(form), c => c is UpdateNotifier.UpdateCheckPanel);
                Assert.Contains(TestSupport.AllControls(form), c => c is VersionNotice.UpdateBanner);
                Application.Exit();
            });
        // Each recorded entry starts with the window's text, so any window other than the main one
        // ends up in the joined string and shows its texts in the failure.
        Assert.Equal("", string.Join("\n", seen.Where(s => !s.StartsWith(title))));
        Assert.NotNull(main);
        // The start armed the automatic update check: disarm it, so it does not fire in a later test.
        ((Timer)typeof(UpdateChecker.UpdateChecker2).GetField("checkTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App.Data.MainProgram.UpdateCheck)).Stop();
        ((DesktopHotkeys.HotkeyManager)typeof(VirtualDesktops.MainForm).GetField("hotkeyManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main)).UnregisterHotkeys();
        Assert.Equal(AppInfo.UpdateChecker2.SoftName + " - " + AppInfo.UpdateChecker2.CompanyName + "软件出品", title);
        Assert.Equal(1, previews);
        var settings = App.Users.Bootstrapper.SharedState;
        string product = (string)App.Data.MainProgram.GetProductName();
        Assert.Equal("True", settings.GetString(product, "_UpdateAuto"));
        // The stamp must be under a minute old, so it was written by this start.
        Assert.True(DateTime.Now - DateTime.Parse(settings.GetString(product, "_RunTime")) < TimeSpan.FromMinutes(1));
        Assert.Equal(0, App.Config.FeatureFlags.Mode);
        Assert.NotNull(App.Data.MainProgram.SkinNotifier.Engine);
    }

    [Fact]
    public void StartWithoutSettingsTellsOpensSiteAndEnds()
    {
        File.Delete(Path.Combine(App.Users.PathProvider.GetUserDataFolder(), "Soft_Sets.ini"));
        var seen = TestSupport.CloseWindows(() => typeof(VirtualDesktops.MainForm).Assembly.EntryPoint.Invoke(null, null));
        // Single requires that exactly one window appeared before the program ended.
        Assert.Contains("缺少设置文件或是从太老的版本升级", seen.Single());
    }
}
