namespace VersionHistory
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class ChangelogRewriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RebaseChangelog(string s, string ad)
        {
            List<string[]> list = this.ShiftVersions(this.ParseHistory(s), ad);
            return this.FormatHistory(list);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BumpVersion(string s, string ad)
        {
            Version version = new Version(s);
            Version version2 = new Version(ad);
            Version version3;
            // Build is -1 when the heading has only major and minor, so the result keeps two
            // parts: "1.2" plus "1.1" gives "2.3".
            if (GetBuild(version) < 0)
            {
                version3 = new Version(GetMajor(version) + GetMajor(version2), version.Minor + version2.Minor);
            }
            else
            {
                // Three parts are added piecewise, for example "1.2.3" plus "0.1.5" gives "1.3.8";
                // a shift with no build part adds 0 to it. Any revision part is dropped.
                version3 = new Version(GetMajor(version) + version2.Major, GetMinor(version) + GetMinor(version2), version.Build + Math.Max(GetBuild(version2), 0));
            }
            return version3.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string[]> ShiftVersions(List<string[]> hist, string s)
        {
            List<string[]> list = hist;
            for (int i = 0; i < list.Count; i++)
            {
                // Headings are rewritten in place, so the parsed list is changed as well as
                // returned.
                list[i][0] = this.BumpVersion(list[i][0], s);
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatHistory(List<string[]> hist)
        {
            string str = "";
            for (int i = 0; i < hist.Count; i++)
            {
                // Each block is the heading then its notes, each indented four spaces with CRLF
                // endings and a blank line after.
                string[] strArray = hist[i][1].Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string str2 = "    " + hist[i][0] + "\r\n";
                for (int j = 0; j < strArray.Length; j++)
                {
                    str2 = str2 + "    " + strArray[j] + "\r\n";
                }
                str = str + str2 + "\r\n";
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string[]> ParseHistory(string s)
        {
            List<string[]> list = new List<string[]>();
            // Carriage returns are dropped and empty lines skipped, so CRLF and LF input parse
            // alike.
            string[] strArray = s.Replace("\r", "").Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string str = "";
            string str2 = "";
            for (int i = 0; i < strArray.Length; i++)
            {
                string str3 = strArray[i].Trim();
                if (this.IsVersion(str3.Trim()))
                {
                    if (str != "") list.Add(new string[] { str, str2 });
                    str = str3.Trim();
                    str2 = "";
                }
                else
                {
                    str2 = str2 + str3 + "\n";
                }
                // An entry holds every note line up to the next heading, which closes it; the last
                // entry, notes or none, is closed at the last line. Notes before any heading are
                // dropped.
                if ((str != "") && (i == strArray.Length - 1))
                {
                    list.Add(new string[] { str, str2 });
                }
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsVersion(string s)
        {
            bool result = false;
            try
            {
                // The Version constructor accepts two to four numeric parts and throws otherwise,
                // so a single number like "3" counts as a note.
                new Version(s);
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
