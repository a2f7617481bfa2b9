/*
 * Parses comma-separated script lines into records and every ten seconds compares them with the
 * local clock, raising ScriptTriggered with a record's first field and logging each match.
 * ScriptLines, PollTimer and Logger must be set before Start; the poll handler then reads the
 * parsed list and rewrites the last-run field of "jg" records in place.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Runtime.CompilerServices;

namespace ScriptScheduling
{
    public class ScriptScheduler
    {
        public delegate void ScriptHandler(string name);
        public event ScriptHandler ScriptTriggered;
        public Timer PollTimer;
        public TextLog Logger;
        /// <summary>
        /// Each record holds a name, a lowercased kind and then kind-specific fields; blank fields
        /// are dropped by the split, so later positions shift left.
        /// </summary>
        List<string[]> scripts = new List<string[]>();
        /// <summary>
        /// Minute keys already handled, oldest first, so each minute is processed once even though
        /// the timer fires about six times within it.
        /// </summary>
        List<long> firedMinutes = new List<long>();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            scripts.Clear();
            foreach (string str in ScriptLines)
            {
                string[] split = str.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (split.Length < 2) continue;
                split[1] = split[1].ToLower();
                scripts.Add(split);
            }
            Logger.AppendLine("Started, ScriptCount:" + ScriptLines.Count);
            this.PollTimer.Interval = 10000;
            this.PollTimer.Elapsed += PollTimer_Elapsed;
            this.PollTimer.Start();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With no subscriber the poll returns before recording the minute, so that minute can
            // still fire once a handler is attached.
            if (this.ScriptTriggered == null)
                return;
            // Keys are only ever appended, so removing the first 50 drops the oldest once more
            // than 150 have built up.
            if (firedMinutes.Count > 150)
            {
                firedMinutes.RemoveRange(0, 50);
            }
            DateTime now = DateTime.Now;
            long minuteKey = Convert.ToInt64(now.ToString("yyyyMMddHHmm"));
            if (firedMinutes.Contains(minuteKey))
                return;
            firedMinutes.Add(minuteKey);
            // Hour and minute are compared as unpadded strings, so a field must read "9", not
            // "09", to match.
            string hour = now.Hour.ToString();
            string minute = now.Minute.ToString();
            string[] script;
            for (int i = 0; i < scripts.Count; i++)
            {
                script = scripts[i];
                if (script[1] == "zs" && hour == script[2] && minute == script[3])
                {
                    this.ScriptTriggered(script[0]);
                    Logger.AppendLine(script[1] + ":" + script[0]);
                }
                if (script[1] == "zf" && minute == script[2])
                {
                    this.ScriptTriggered(script[0]);
                    Logger.AppendLine(script[1] + ":" + script[0]);
                }
                if (script[1] == "jg")
                {
                    if (script.Length == 3)
                    {
                        // A "jg" record without a last-run field gets a fixed early time, so it
                        // fires on the first poll after that time plus the interval.
                        script = new string[] { script[0], script[1], script[2], "2001-01-01 01:01:01" };
                        scripts[i] = script;
                    }
                    DateTime lastRun = Convert.ToDateTime(script[3]);
                    DateTime due = lastRun.AddMinutes(Convert.ToInt32(script[2]));
                    // Seconds are cut from both times so the check works in whole minutes; for
                    // example, a last run at 10:00 with interval 15 is due from 10:15.
                    due = new DateTime(due.Year, due.Month, due.Day, due.Hour, due.Minute, 0);
                    DateTime current = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    if (current >= due)
                    {
                        // The current minute becomes the new last run, so the next firing comes
                        // one interval later.
                        script[3] = current.ToString("yyyy-MM-dd HH:mm:ss");
                        this.ScriptTriggered(script[0]);
                        Logger.AppendLine(script[1] + ":" + script[0]);
                    }
                }
            }
        }
        
        public List<string> ScriptLines = new List<string>();
    }
}
