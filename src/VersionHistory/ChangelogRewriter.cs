/*
 * Rewrites a plain-text changelog by adding a version offset to every heading. RebaseChangelog
 * chains the steps: ParseHistory groups lines into heading and notes pairs, ShiftVersions replaces
 * each heading in place through BumpVersion, and FormatHistory renders the pairs as indented text.
 * A heading is any trimmed line that System.Version can parse, which needs two to four
 * dot-separated numbers; every other line is a note.
 */
namespace VersionHistory
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class ChangelogRewriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RebaseChangelog(string changelog, string shift)
        {
            // If no line parses as a version, no entry is built and the result is an empty string.
            return this.FormatHistory(this.ShiftVersions(this.ParseHistory(changelog), shift));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BumpVersion(string version, string shift)
        {
            Version current = new Version(version);
            Version offset = new Version(shift);
            Version result;
            // Build is -1 when the current version has two parts; the result then keeps two parts
            // and ignores any build of the shift, so "1.2" plus "0.3.4" gives "1.5".
            if (GetBuild(current) < 0)
            {
                result = new Version(GetMajor(current) + GetMajor(offset), current.Minor + offset.Minor);
            }
            else
            {
                // Three parts are added piecewise, for example "1.2.3" plus "0.1.5" gives "1.3.8";
                // a shift with no build part adds 0 to it. Any revision part is dropped.
                result = new Version(GetMajor(current) + offset.Major, GetMinor(current) + GetMinor(offset), current.Build + Math.Max(GetBuild(offset), 0));
            }
            return result.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string[]> ShiftVersions(List<string[]> hist, string shift)
        {
            for (int i = 0; i < hist.Count; i++)
            {
                // Headings passed IsVersion, so this parse succeeds; the list is changed in place
                // and returned.
                hist[i][0] = this.BumpVersion(hist[i][0], shift);
            }
            return hist;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatHistory(List<string[]> hist)
        {
            // Each entry becomes its heading and note lines, each indented four spaces and ended
            // by CRLF, then one blank CRLF line: heading "1.3" with notes "a\n" gives "    1.3\r\n
            // a\r\n\r\n".
            string result = "";
            for (int i = 0; i < hist.Count; i++)
            {
                // Notes end with a newline, so empty pieces are dropped here and an entry with no
                // notes yields only its heading.
                string[] notes = hist[i][1].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string block = "    " + hist[i][0] + "\r\n";
                for (int j = 0; j < notes.Length; j++)
                {
                    block = block + "    " + notes[j] + "\r\n";
                }
                result = result + block + "\r\n";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string[]> ParseHistory(string changelog)
        {
            List<string[]> list = new List<string[]>();
            // Carriage returns are removed first so CRLF and LF input split alike.
            string[] lines = changelog.Replace("\r", "").Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string heading = "";
            string notes = "";
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (this.IsVersion(line.Trim()))
                {
                    // The heading stays empty until the first version line, so nothing is stored
                    // before it.
                    if (heading != "") list.Add(new string[] { heading, notes });
                    heading = line.Trim();
                    notes = "";
                }
                else
                {
                    notes = notes + line + "\n";
                }
                // An entry holds every note line up to the next heading, which closes it; the last
                // entry, notes or none, is closed at the last line. Notes before any heading are
                // dropped.
                if ((heading != "") && (i == lines.Length - 1))
                {
                    list.Add(new string[] { heading, notes });
                }
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVersion(string text)
        {
            bool result = false;
            // Any exception from the Version constructor, as for one-part text like "2" or
            // non-numeric text, means the line is not a version.
            try
            {
                new Version(text);
                result = true;
            }
            catch
            {
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMinor(object s)
        {
            return ((Version)s).Minor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMajor(object s)
        {
            return ((Version)s).Major;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBuild(object s)
        {
            return ((Version)s).Build;
        }
    }
}
