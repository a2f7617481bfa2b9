using System;
using System.Collections.Generic;
using System.Net;
namespace CookieStorage
{
    public class CookieManager
    {
        public CookieContainer Cookies;
        public List<List<String[]>> Snapshots;
        public CookieManager(CookieContainer s)
        {
            this.Cookies = s;
            Snapshots = new List<List<String[]>>();
        }
        public void AddCookie(Cookie s)
        {
            this.Cookies.Add(s);
        }
        /// <summary>
        /// Only the Expires date is set, ten days in the past. A cookie with that name missing for
        /// the URL is ignored without error.
        /// </summary>
        public void ExpireCookie(String s, String ad)
        {
            Cookie ae;
            ae = Cookies.GetCookies(new Uri(s))[ad];
            if (ae != null)
            {
                ae.Expires = DateTime.Now.AddDays(-10);
            }
        }
        /// <summary>
        /// Only comment URI, expiry, domain, name and value are copied. Path, secure and other
        /// flags keep the defaults of a new Cookie.
        /// </summary>
        public Cookie CloneCookie(String s, String ad) { Cookie cookie = FindCookie(s, ad); if (cookie != null) { Cookie result = new Cookie(); result.CommentUri = cookie.CommentUri; result.Expires = cookie.Expires; result.Domain = cookie.Domain; result.Name = cookie.Name; result.Value = cookie.Value; return result; } else return null; }
        public Cookie FindCookie(String s, String ad) { return Cookies.GetCookies(new Uri(s))[ad]; }
        public List<String[]> GetCookiePairs(String s)
        {
            List<String[]> result = new List<string[]>();
            foreach (Cookie item in Cookies.GetCookies(new Uri(s)))
                result.Add(new string[] { item.Name, item.Value });
            return result;
        }
        /// <summary>
        /// Pairs are joined with CRLF, not "; ", so the result is one name=value per line. A URL
        /// with no cookies yields an empty string.
        /// </summary>
        public String GetCookieHeader(String s)
        {
            String result = "";
            List<String[]> pairs = GetCookiePairs(s);
            for (int i = 0; i < pairs.Count; i++)
            {
                if (i == 0)
                    result = result + pairs[i][0] + "=" + pairs[i][1];
                else
                    result = result + "\r\n" + pairs[i][0] + "=" + pairs[i][1];
            }
            return result;
        }
        public void TakeSnapshot(String s) { Snapshots.Add(GetCookiePairs(s)); }
        public void ClearSnapshots() { Snapshots.Clear(); }
        /// <summary>
        /// Prefixes mark each pair's fate from cx1 to cx2: "A:" where ac1's lookup gives -1 for the
        /// name, "E:" where the name is found but the value differs, "D:" for a cx1 name that ac2's
        /// lookup gives -1 for. Pairs equal in both add nothing.
        /// </summary>
        public List<String> CompareCookies(List<String[]> cx1, List<String[]> cx2)
        {
            List<String> result = new List<string>();
            HeaderLookup ac1 = new HeaderLookup();
            ac1.AddRange(cx1);
            HeaderLookup ac2 = new HeaderLookup();
            ac2.AddRange(cx2);
            foreach (String[] s1 in cx2)
            {
                String s1_0 = s1[0];
                String s1_1 = s1[1];
                if (ac1.IndexOfKey(s1_0) == -1)
                    result.Add("A:" + s1_0 + "=" + s1_1);
                else if (ac1.GetValue(s1_0) != s1_1)
                    result.Add("E:" + s1_0 + "=" + s1_1);
            }
            // Second pass runs over the older list so names that disappeared are still reported,
            // with their old value.
            foreach (String[] s2 in cx1)
            {
                String s2_0 = s2[0];
                String s2_1 = s2[1];
                if (ac2.IndexOfKey(s2_0) == -1)
                    result.Add("D:" + s2_0 + "=" + s2_1);
            }
            return result;
        }
        /// <summary>
        /// With no differences the result is an empty string, so "{}" appears in FormatSnapshots.
        /// </summary>
        public String FormatChanges(List<String[]> cx1, List<String[]> cx2) { String result = ""; List<String> vD = CompareCookies(cx1, cx2); for (int i = 0; i < vD.Count; i++) if (i == 0) result += vD[i]; else result = result + "," + vD[i]; return result; }
        /// <summary>
        /// The first snapshot is compared against an empty list, so all of its cookies show as
        /// "A:". Each later block holds only the changes since the previous snapshot. No snapshots
        /// give an empty string.
        /// </summary>
        public String FormatSnapshots()
        {
            String result = "";
            List<String[]> list1 = new List<string[]>();
            for (int i = 0; i < Snapshots.Count; i++)
            {
                List<String[]> list2 = Snapshots[i];
                result = result + "{" + FormatChanges(list1, list2) + "}\r\n";
                list1 = list2;
            }
            return result;
        }
    }
}
