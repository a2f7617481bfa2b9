/*
 * Tests TextLog, a capped list of string-array lines, and ScriptScheduler. Start reads the
 * comma-separated script lines, logs a start line and starts PollTimer. On the timer's ticks,
 * ScriptTriggered is raised for due scripts and each firing is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ScriptScheduling;
using Xunit;

public class SchedulingTests
{
    [Fact]
    public void TextLog_lists_entries_newest_first_or_oldest_first()
    {
        var log = new TextLog();
        log.AddEntry(new[] { "t1", "one" });
        // A null entry is ignored, so only two lines remain.
        log.AddEntry(null);
        log.AddEntry(new[] { "t2", "two" });
        // Each field is followed by two spaces and each line by \r\n. ToText lists the newest line
        // first unless it is passed true.
        Assert.Equal("t2  two  \r\nt1  one  \r\n", log.ToText());
        Assert.Equal("t1  one  \r\nt2  two  \r\n", log.ToText(true));
        log.Clear();
        DateTime before = DateTime.Now.AddSeconds(-1);
        log.AppendLine("msg");
        // AppendLine stamps field 0 with the current time, in a form DateTime.Parse reads back.
        Assert.InRange(DateTime.Parse(log.Lines[0][0]), before, DateTime.Now);
        Assert.Equal("msg", log.Lines[0][1]);
    }

    [Fact]
    public void TextLog_drops_the_oldest_lines_past_MaxLines()
    {
        var log = new TextLog();
        for (int i = 1; i <= 151; i++) log.AddEntry(new[] { "", i.ToString() });
        // After 151 entries, 101 lines remain and the oldest is "51", so the first 50 were
        // dropped.
        Assert.Equal(101, log.Lines.Count);
        Assert.Equal("51", log.Lines[0][1]);
        var bad = new TextLog { KeepLines = 5, MaxLines = 2 };
        bad.AddEntry(new[] { "a" });
        bad.AddEntry(new[] { "b" });
        // With KeepLines above MaxLines, the add that passes the limit throws.
        Assert.ThrowsAny<ArgumentException>(() => bad.AddEntry(new[] { "c" }));
    }

    [Fact]
    public void Due_interval_script_fires_once_and_is_logged()
    {
        var timer = new System.Timers.Timer();
        var scheduler = new ScriptScheduler { PollTimer = timer, Logger = new TextLog() };
        scheduler.ScriptLines.Add("backup,JG,5");
        scheduler.ScriptLines.Add("never,zs,99,99");
        scheduler.ScriptLines.Add("never2,zf,99");
        var fired = new List<string>();
        var first = new ManualResetEventSlim();
        // Timer events run on pool threads, so fired is locked, and first wakes the test thread.
        scheduler.ScriptTriggered += name => { lock (fired) fired.Add(name); first.Set(); };
        try
        {
            scheduler.Start();
            Assert.Equal(10000, timer.Interval);
            Assert.True(timer.Enabled);
            // Start sets a 10-second interval. Cutting it to 50 ms makes ticks come quickly, and
            // the 400 ms sleep allows several more ticks to show that backup fires only once.
            timer.Interval = 50;
            Assert.True(first.Wait(5000));
            Thread.Sleep(400);
        }
        finally { timer.Stop(); }
        lock (fired) Assert.Equal(new[] { "backup" }, fired);
        // Only the start line and "jg:backup" are logged, so the zs and zf lines did not fire, and
        // the kind appears lower-cased in the log.
        Assert.Equal(new[] { "Started, ScriptCount:3", "jg:backup" }, scheduler.Logger.Lines.Select(l => l[1]));
    }

    [Fact]
    public void Entry_without_a_kind_is_skipped_by_Start()
    {
        var timer = new System.Timers.Timer();
        var scheduler = new ScriptScheduler { PollTimer = timer, Logger = new TextLog() };
        scheduler.ScriptLines.Add("lonely");
        try { scheduler.Start(); Assert.True(timer.Enabled); }
        finally { timer.Stop(); }
        // The line without a kind still counts toward ScriptCount but is otherwise skipped, and
        // the timer still starts.
        Assert.Equal(new[] { "Started, ScriptCount:1" }, scheduler.Logger.Lines.Select(l => l[1]));
    }
}
