/*
 * Checks three helpers by asserting exact outputs. HeaderLookup splits text into key-value pairs
 * that are then queried, edited, sorted and pruned. CookieManager wraps a CookieContainer built by
 * Jar and reports what changed between snapshots. CookieFileStore turns a container into a file or
 * a base64 string and back, and rejects payloads of other types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using CookieSerialization;
using CookieStorage;
using Xunit;

public class HeaderLookupTests
{
    [Fact]
    public void Parsed_pairs_are_found_changed_sorted_and_removed()
    {
        var h = new HeaderLookup();
        // Splitting on & gives b=2, a=x=y, an empty piece and c. Only the first = divides a pair,
        // so a gets x=y; the empty piece and the bare c are dropped, which leaves two pairs.
        h.Parse("b=2&a=x=y&&c");
        Assert.Equal(2, h.Items.Count);
        Assert.Equal("x=y", h["a"]);
        // An integer index reads by position: entry 0 is b, so the result is its value 2.
        Assert.Equal("2", h[0]);
        // An absent key reads as an empty string rather than throwing.
        Assert.Equal("", h["c"]);
        h["c"] = "3";
        // Assigning through the indexer to an absent key adds nothing. SetValue with true then
        // appends c at position 2.
        Assert.Equal(-1, h.IndexOfKey("c"));
        h.SetValue("c", "3", true);
        h["b"] = "20";
        Assert.Equal(2, h.IndexOfValue("3"));
        Assert.Equal(1, h.IndexOf("a"));
        h.Sort();
        Assert.Equal(new[] { "a", "b", "c" }, h.Items.ConvertAll(p => p[0]));
        Assert.Equal("20", h[1]);
        h.Remove("b");
        // Removing a key that isn't there is a no-op.
        h.Remove("zz");
        Assert.Equal(new[] { "a", "c" }, h.Items.ConvertAll(p => p[0]));
        var d = new HeaderLookup();
        d.Parse("b=1&a=2&b=3");
        // Sorting is by key, and the two b entries keep their parsed order, 1 then 3.
        d.Sort();
        Assert.Equal(new[] { "a=2", "b=1", "b=3" }, d.Items.ConvertAll(p => p[0] + "=" + p[1]));
    }

    [Fact]
    public void Parse_takes_any_separator_character_and_the_first_assignment()
    {
        var h = new HeaderLookup();
        // Each character of the separator string splits on its own. Pieces are not trimmed, so the
        // second key keeps its leading space, and k3 is dropped because it has no colon.
        h.Parse("k1:v1; k2:v:2,k3", ";,", ":");
        Assert.Equal(new[] { "k1", " k2" }, h.Items.ConvertAll(p => p[0]));
        Assert.Equal("v:2", h.GetValue(" k2"));
        h.Add("k1", "again");
        // After a second k1 is added, the lookup still gives v1.
        Assert.Equal("v1", h["k1"]);
        h.Clear();
        Assert.Empty(h.Items);
    }
}

public class CookieTests
{
    const string Site = "http://desk.example/";

    /// <summary>
    /// Each name=value string becomes a cookie on path / of desk.example, so the Site URL matches
    /// all of them.
    /// </summary>
    static CookieContainer Jar(params string[] pairs)
    {
        var jar = new CookieContainer();
        foreach (var p in pairs)
        {
            var nv = p.Split('=');
            jar.Add(new Cookie(nv[0], nv[1], "/", "desk.example"));
        }
        return jar;
    }

    [Fact]
    public void Snapshots_list_added_edited_and_deleted_cookies()
    {
        var m = new CookieManager(Jar("a=1", "b=2"));
        // The first snapshot marks every cookie A. The next one lists edits (E, with the new
        // value) and additions in container order, then deletions (D, with the old value). A
        // snapshot with no change prints as {}. Expiring an unknown name changes nothing.
        m.TakeSnapshot(Site);
        m.AddCookie(new Cookie("a", "9", "/", "desk.example"));
        m.AddCookie(new Cookie("c", "3", "/", "desk.example"));
        m.ExpireCookie(Site, "b");
        m.ExpireCookie(Site, "none");
        m.TakeSnapshot(Site);
        m.TakeSnapshot(Site);
        // Each snapshot is printed in braces and ends with CRLF.
        Assert.Equal("{A:a=1,A:b=2}\r\n{E:a=9,A:c=3,D:b=2}\r\n{}\r\n", m.FormatSnapshots());
        m.ClearSnapshots();
        Assert.Equal("", m.FormatSnapshots());
    }

    [Fact]
    public void CompareCookies_marks_each_change()
    {
        var m = new CookieManager(new CookieContainer());
        var old = new List<string[]> { new[] { "a", "1" }, new[] { "b", "2" }, new[] { "d", "4" } };
        var now = new List<string[]> { new[] { "a", "1" }, new[] { "b", "5" }, new[] { "c", "3" } };
        // The unchanged a is left out. Edits and additions follow the new list's order, and
        // removals from the old list come last.
        Assert.Equal(new[] { "E:b=5", "A:c=3", "D:d=4" }, m.CompareCookies(old, now));
        Assert.Equal("", m.FormatChanges(now, now));
    }

    [Fact]
    public void Cookies_are_read_by_url_and_cloned()
    {
        var m = new CookieManager(Jar("a=1", "b=2"));
        // Pairs are joined with CRLF, and the URL of another host gets an empty string.
        Assert.Equal("a=1\r\nb=2", m.GetCookieHeader(Site));
        Assert.Equal("", m.GetCookieHeader("http://other.example/"));
        var clone = m.CloneCookie(Site, "b");
        // The clone is a separate object with the same value and domain. An unknown name yields
        // null.
        Assert.NotSame(m.FindCookie(Site, "b"), clone);
        Assert.Equal("2", clone.Value);
        Assert.Equal("desk.example", clone.Domain);
        Assert.Null(m.CloneCookie(Site, "none"));
    }

    [Fact]
    public void CookieFileStore_round_trips_through_file_and_string()
    {
        using (var dir = new TempDir())
        {
            var store = new CookieFileStore();
            string path = dir.File("cookies.dat");
            store.SaveToFile(Jar("sid=abc", "lang=zh"), path);
            var fromFile = store.LoadFromFile(path);
            // Loading keeps the saved order. A missing file gives null rather than an exception.
            Assert.Equal("sid=abc\r\nlang=zh", new CookieManager(fromFile).GetCookieHeader(Site));
            var fromText = store.DeserializeFromString(store.SerializeToString(Jar("x=1")));
            Assert.Equal("1", fromText.GetCookies(new Uri(Site))["x"].Value);
            Assert.Null(store.LoadFromFile(dir.File("missing.dat")));
        }
    }

    [Fact]
    public void CookieFileStore_refuses_other_types()
    {
        var ms = new MemoryStream();
        // A BinaryFormatter payload of another type must be rejected during deserialisation, with
        // a message about the type not being allowed. Text that isn't base64 fails earlier, with
        // FormatException.
        new BinaryFormatter().Serialize(ms, new List<Version> { new Version(1, 2) });
        var store = new CookieFileStore();
        var ex = Assert.Throws<SerializationException>(() => store.DeserializeFromString(Convert.ToBase64String(ms.ToArray())));
        Assert.Contains("Type not allowed", ex.Message);
        Assert.Throws<FormatException>(() => store.DeserializeFromString("not base64"));
    }
}
