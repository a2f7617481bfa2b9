using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Users;
using XmlSettings;

/// <summary>Shared by the program's tests: a fresh settings store and a closer for modal windows.</summary>
static class TestSupport
{
    /// <summary>Points Bootstrapper.SharedState at a new, empty settings file.</summary>
    public static XmlSettingsStore NewSettings()
    {
        string path = Path.Combine(Path.GetTempPath(), "sets_" + Guid.NewGuid().ToString("N") + ".ini");
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><options />");
        return Bootstrapper.SharedState = new XmlSettingsStore(path);
    }

    /// <summary>
    /// Runs action; every window opened meanwhile (a message box, a dialog) is handed to onShown, then
    /// closed. Returns the titles and texts seen, in order.
    /// </summary>
    public static List<string> CloseWindows(Action action, Action<Form> onShown = null)
    {
        var seen = new List<string>();
        var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var timer = new Timer { Interval = 50 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (before.Contains(form) || !form.Visible) continue;
                before.Add(form);
                var boxText = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                seen.Add(form.Text + "|" + boxText?.GetValue(form) + "|" + string.Join("|", AllControls(form).Select(c => c.Text)));
                onShown?.Invoke(form);
                form.Close();
            }
        };
        timer.Start();
        try { action(); Application.DoEvents(); }
        finally { timer.Stop(); timer.Dispose(); }
        return seen;
    }

    /// <summary>
    /// An ending through Environment.Exit can't be reached in the test host: compiles source against the program,
    /// beside it (where its stand-in libraries are), and runs it under mono with args. Returns its exit code, or
    /// null when it has not ended within 20 s.
    /// </summary>
    public static int? RunDriver(string source, string args)
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory, name = Path.Combine(bin, "driver_" + Guid.NewGuid().ToString("N"));
        File.WriteAllText(name + ".cs", source);
        try
        {
            Process.Start("mcs", "-out:" + name + ".exe -r:" + Path.Combine(bin, "Free_Desktop.exe") + " -r:System.Windows.Forms -r:System.Xml " + name + ".cs").WaitForExit();
            var run = Process.Start("mono", name + ".exe " + args);
            if (run.WaitForExit(20000)) return run.ExitCode;
            run.Kill();
            return null;
        }
        finally { File.Delete(name + ".exe"); File.Delete(name + ".cs"); }
    }

    public static IEnumerable<Control> AllControls(Control root)
    {
        foreach (Control c in root.Controls)
        {
            yield return c;
            foreach (Control d in AllControls(c)) yield return d;
        }
    }
}
