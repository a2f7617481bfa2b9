/*
 * Wraps a CookieContainer so cookies can be added, found, copied and expired by URL and name, and
 * records the name/value pairs seen for a URL over time. TakeSnapshot appends a fresh pair list to
 * Snapshots. FormatSnapshots walks those lists in order and diffs each against the one before it
 * through FormatChanges and CompareCookies. The first snapshot is compared with an empty list, so
 * all its pairs show as added. Snapshots keep growing until ClearSnapshots is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
namespace CookieStorage
{
    public class CookieManager
    {
        public CookieContainer Cookies;
        public List<List<String[]>> Snapshots;
        public CookieManager(CookieContainer cookies)
        {
            this.Cookies = cookies;
            Snapshots = new List<List<String[]>>();
        }
        public void AddCookie(Cookie cookie)
        {
            this.Cookies.Add(cookie);
        }
        public void ExpireCookie(String url, String name)
        {
            Cookie cookie;
            // Only cookies that GetCookies matches for the URI are searched. The name indexer
            // yields null when none of them has that name, and an invalid url makes the Uri
            // constructor throw UriFormatException.
            cookie = Cookies.GetCookies(new Uri(url))[name];
            if (cookie != null)
            {
                // An Expires value in the past marks the cookie expired, so later GetCookies calls
                // leave it out.
                cookie.Expires = DateTime.Now.AddDays(-10);
            }
        }
        /// <summary>
        /// The copy gets only CommentUri, Expires, Domain, Name and Value. Other properties keep
        /// the defaults of a new Cookie, and the copy is not added to the container.
        /// </summary>
        public Cookie CloneCookie(String url, String name) { Cookie cookie = FindCookie(url, name); if (cookie != null) { Cookie result = new Cookie(); result.CommentUri = cookie.CommentUri; result.Expires = cookie.Expires; result.Domain = cookie.Domain; result.Name = cookie.Name; result.Value = cookie.Value; return result; } else return null; }
        public Cookie FindCookie(String url, String name) { return Cookies.GetCookies(new Uri(url))[name]; }
        public List<String[]> GetCookiePairs(String url)
        {
            List<String[]> result = new List<string[]>();
            foreach (Cookie item in Cookies.GetCookies(new Uri(url)))
                result.Add(new string[] { item.Name, item.Value });
            return result;
        }
        /// <summary>
        /// Pairs are joined with CRLF rather than semicolons. For example, a=1 and b=2 give
        /// "a=1\r\nb=2", and no cookies give an empty string.
        /// </summary>
        public String GetCookieHeader(String url)
        {
            String result = "";
            List<String[]> pairs = GetCookiePairs(url);
            for (int i = 0; i < pairs.Count; i++)
            {
                if (i == 0)
                    result = result + pairs[i][0] + "=" + pairs[i][1];
                else
                    result = result + "\r\n" + pairs[i][0] + "=" + pairs[i][1];
            }
            return result;
        }
        /// <summary>
        /// GetCookiePairs builds a new list and new arrays on each call, so a stored snapshot does
        /// not follow later cookie changes.
        /// </summary>
        public void TakeSnapshot(String url) { Snapshots.Add(GetCookiePairs(url)); }
        public void ClearSnapshots() { Snapshots.Clear(); }
        /// <summary>
        /// Prefixes mark each pair's fate from older to newer: "A:" where oldLookup gives -1 for the
        /// name, "E:" where the name is found but the value differs, "D:" for an older name that
        /// newLookup gives -1 for. Pairs equal in both add nothing.
        /// </summary>
        public List<String> CompareCookies(List<String[]> older, List<String[]> newer)
        {
            List<String> result = new List<string>();
            HeaderLookup oldLookup = new HeaderLookup();
            oldLookup.AddRange(older);
            HeaderLookup newLookup = new HeaderLookup();
            newLookup.AddRange(newer);
            // Example: older a=1 and newer a=2, b=3 yield E:a=2 then A:b=3. Removed names are
            // found only by the second loop, so D: entries always come after A: and E: entries.
            foreach (String[] pair in newer)
            {
                String name = pair[0];
                String value = pair[1];
                if (oldLookup.IndexOfKey(name) == -1)
                    result.Add("A:" + name + "=" + value);
                else if (oldLookup.GetValue(name) != value)
                    result.Add("E:" + name + "=" + value);
            }
            foreach (String[] pair in older)
            {
                String name = pair[0];
                String value = pair[1];
                if (newLookup.IndexOfKey(name) == -1)
                    result.Add("D:" + name + "=" + value);
            }
            return result;
        }
        public String FormatChanges(List<String[]> older, List<String[]> newer) { String result = ""; List<String> changes = CompareCookies(older, newer); for (int i = 0; i < changes.Count; i++) if (i == 0) result += changes[i]; else result = result + "," + changes[i]; return result; }
        public String FormatSnapshots()
        {
            String result = "";
            List<String[]> previous = new List<string[]>();
            for (int i = 0; i < Snapshots.Count; i++)
            {
                List<String[]> current = Snapshots[i];
                // Example: snapshots {a=1} then {a=2, b=3} give "{A:a=1}\r\n{E:a=2,A:b=3}\r\n". A
                // snapshot with no changes still adds a "{}" line.
                result = result + "{" + FormatChanges(previous, current) + "}\r\n";
                previous = current;
            }
            return result;
        }
    }
}
