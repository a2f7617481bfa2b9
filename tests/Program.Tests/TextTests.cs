/*
 * Unit tests for the program's helpers: string cutting and splitting, changelog version shifting,
 * a hit-counting cache, IPv4 conversion, SQL where-clause building, XML round trips, assembly
 * naming, timing, random codes, collection and table shuffling, paging and table lookups. Each
 * test builds one helper, feeds it ordinary and boundary input, and asserts the exact result, so
 * the expected values document each helper's rules. XmlSample is the payload for the XML test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using DataTableUtilities;
using IpAddressing;
using Paging;
using QueryBuilder;
using RandomCodes;
using StringUtilities;
using TimingUtilities;
using Utilities;
using VersionHistory;
using XmlSerialization;
using Xunit;

/// <summary>
/// Public fields are what the XML converter writes. Tags starts as a list so that the collection
/// initializer in the XML test can add to it.
/// </summary>
public class XmlSample
{
    public string Name;
    public int Count;
    public List<string> Tags = new List<string>();
}

public class StringHelperTests
{
    [Fact]
    public void Finds_text_between_markers_ignoring_case()
    {
        // The markers match in any case, and only the first pair is taken, so the result is
        // "Hello" and not "2".
        Assert.Equal("Hello", StringHelper.SubstringBetween("x<TITLE>Hello</title><title>2</title>", "<title>", "</TITLE>"));
        // A missing end marker, or no markers at all, yields an empty string rather than an
        // exception.
        Assert.Equal("", StringHelper.SubstringBetween("abc", "<", ">"));
        Assert.Equal("", StringHelper.SubstringBetween("a<bc", "<", ">"));
        // The unterminated "[c" is dropped.
        Assert.Equal(new[] { "a", "b" }, StringHelper.SplitBetween("[a][b][c", "[", "]"));
        Assert.Empty(StringHelper.SplitBetween("abc", "[", "]"));
    }

    [Fact]
    public void SplitByString_keeps_or_drops_empty_pieces()
    {
        // The expected pieces show the outer spaces removed and the empty middle piece kept under
        // None.
        Assert.Equal(new[] { "a", "", "b" }, StringHelper.SplitByString(" a,,b ", ",", StringSplitOptions.None));
        Assert.Equal(new[] { "a", "b" }, StringHelper.SplitByString("a,,b", ",", StringSplitOptions.RemoveEmptyEntries));
        // "||||" holds two separators, so one empty piece lies between "b" and "c".
        Assert.Equal(new[] { "a", "b", "", "c" }, StringHelper.SplitByString("a||b||||c", "||", StringSplitOptions.None));
    }

    [Fact]
    public void ReplaceAllIgnoreCase_replaces_every_casing()
    {
        Assert.Equal("dog dog dog!", StringHelper.ReplaceAllIgnoreCase("Cat cat CAT!", "cat", "dog"));
        // Replacing with identical text leaves the original casing alone.
        Assert.Equal("Cat", StringHelper.ReplaceAllIgnoreCase("Cat", "cat", "cat"));
        // The replacement contains the search text, yet it is inserted once and not searched
        // again.
        Assert.Equal("Cats", StringHelper.ReplaceAllIgnoreCase("cat", "cat", "Cats"));
        Assert.Equal("CAT CAT", StringHelper.ReplaceAllIgnoreCase("Cat cat", "cat", "CAT"));
        // An empty search text returns an error string starting with this prefix instead of
        // throwing.
        Assert.StartsWith("strReplace_Error:", StringHelper.ReplaceAllIgnoreCase("cat", "", "x"));
    }

    [Fact]
    public void Left_Right_and_byte_truncation()
    {
        // Counts beyond the length give the whole string, and negative counts give an empty one.
        Assert.Equal("ab", StringHelper.Left("abcdef", 2));
        Assert.Equal("ab", StringHelper.Left("ab", 5));
        Assert.Equal("", StringHelper.Left("ab", -1));
        Assert.Equal("ef", StringHelper.Right("abcdef", 2));
        Assert.Equal("ab", StringHelper.Right("ab", 5));
        Assert.Equal("", StringHelper.Right("ab", -1));
        // In GB18030 each Chinese character takes 2 bytes and each ASCII letter 1: 2+2+1+1 = 6.
        Assert.Equal(6, StringHelper.CountGb18030Bytes("汉字ab"));
        // With 3 bytes, 汉 uses 2 and 字 would need 4, so no character is split. With 1 byte nothing
        // fits.
        Assert.Equal("汉", StringHelper.TruncateToBytes("汉字ab", 3));
        Assert.Equal("汉字a", StringHelper.TruncateToBytes("汉字ab", 5));
        Assert.Equal("", StringHelper.TruncateToBytes("汉字ab", 1));
        Assert.Equal("汉字ab", StringHelper.TruncateToBytes("汉字ab", 6));
        Assert.Equal("", StringHelper.TruncateToBytes("汉字ab", -1));
    }
}

public class UtilityTests
{
    [Fact]
    public void Changelog_headings_are_shifted_by_a_version()
    {
        var r = new ChangelogRewriter();
        // Parts add one by one: 1+1 = 2 and 2+1 = 3.
        Assert.Equal("2.3", r.BumpVersion("1.2", "1.1"));
        Assert.Equal("1.3.8", r.BumpVersion("1.2.3", "0.1.5"));
        // The result has three parts, so the fourth input part is dropped.
        Assert.Equal("1.2.4", r.BumpVersion("1.2.3.9", "0.0.1"));
        // A missing part of the shift counts as zero: 1.2.3 plus 0.1 gives 1.3.3.
        Assert.Equal("1.3.3", r.BumpVersion("1.2.3", "0.1"));
        Assert.Equal("1.3.0", r.BumpVersion("1.2.0", "0.1"));
        Assert.ThrowsAny<Exception>(() => r.BumpVersion("x", "1.0"));
        // Text before the first heading ("early") is dropped. Each heading is shifted (1.5 becomes
        // 1.6, 2.0 becomes 2.1), and every line is trimmed and indented by four spaces. Lines end
        // in CRLF, with one empty line closing each section. "3" is kept as body text, not taken
        // as a heading.
        string log = "early\n1.0.0\r\n  first\r\n\r\n1.1.0\nsecond\nmore\n1.5\n2.0\nlast\n3";
        Assert.Equal("    1.1.0\r\n    first\r\n\r\n    1.2.0\r\n    second\r\n    more\r\n\r\n    1.6\r\n\r\n"
            + "    2.1\r\n    last\r\n    3\r\n\r\n", r.RebaseChangelog(log, "0.1.0"));
        Assert.Equal("    1.1\r\n\r\n", r.RebaseChangelog("1.0\n", "0.1"));
    }

    [Fact]
    public void ExpiringCache_counts_hits_per_key_up_to_capacity()
    {
        // Keys ignore case and are stored lowercase: "IP" and "ip" hit one entry, 1+1 = 2, which
        // is below the threshold of 3.
        var cache = new ExpiringCache(3, 10);
        cache.Put("IP", 1);
        cache.Put("ip", 1);
        Assert.Equal(2, cache.GetHitCount("Ip"));
        Assert.False(cache.IsFrequent("ip"));
        // 2 is below 3, so 5 is added to give 7. At 7 the next put adds nothing.
        cache.Put("ip", 5);
        Assert.Equal(7, cache.GetHitCount("ip"));
        cache.Put("ip", 1);
        Assert.Equal(7, cache.GetHitCount("ip"));
        Assert.True(cache.IsFrequent("IP"));
        Assert.Equal(0, cache.GetHitCount("other"));
        Assert.Equal("ip", cache.FindEntry("IP")[0]);
        // The entry's expiry lies about 10 minutes ahead, set by the second constructor argument.
        Assert.True((DateTime)cache.FindEntry("ip")[2] > DateTime.Now.AddMinutes(9));
        // A zero threshold still leaves a single hit counting as frequent.
        var clamped = new ExpiringCache(0, 0);
        clamped.Put("a", 1);
        Assert.True(clamped.IsFrequent("a"));
    }

    [Fact]
    public void Ipv4Converter_converts_both_ways()
    {
        var c = new Ipv4Converter();
        // 192·16777216 + 168·65536 + 1·256 + 10 = 3232235786.
        Assert.Equal(3232235786L, c.ParseAddress("192.168.1.10"));
        Assert.Equal("192.168.1.10", c.FormatAddress(3232235786L));
        Assert.Equal("255.255.255.255", c.FormatAddress(c.ParseAddress("255.255.255.255")));
        Assert.Equal("0.0.1.0", c.FormatAddress(256));
        // An address with only three parts gives -1.
        Assert.Equal(-1, c.ParseAddress("10.0.1"));
    }

    [Fact]
    public void WhereClauseBuilder_joins_conditions_with_and()
    {
        var q = new WhereClauseBuilder("select * from t", "order by x");
        // With no conditions the empty where clause still sits between two spaces.
        Assert.Equal("select * from t  order by x", q.Build());
        q.AddCondition("a = @a");
        q.AddCondition("b > 1");
        Assert.Equal("where a = @a and b > 1", q.BuildWhereClause());
        Assert.Equal("select * from t where a = @a and b > 1 order by x", q.Build());
        var one = new WhereClauseBuilder("select n from u");
        one.AddCondition("n = @n");
        // With no tail part, Build ends in a trailing space.
        Assert.Equal("select n from u where n = @n ", one.Build());
    }

    [Fact]
    public void XmlConverter_round_trips_public_members()
    {
        var x = new XmlConverter();
        var sample = new XmlSample { Name = "桌面", Count = 3, Tags = { "a", "b" } };
        string xml = x.SerializeToString(typeof(XmlSample), sample);
        Assert.Contains("<Name>桌面</Name>", xml);
        // RoundTrip serializes and deserializes, so it returns a new object with equal values.
        var copy = (XmlSample)x.RoundTrip(typeof(XmlSample), sample);
        Assert.NotSame(sample, copy);
        Assert.Equal("桌面", copy.Name);
        Assert.Equal(3, copy.Count);
        Assert.Equal(new[] { "a", "b" }, copy.Tags);
        // Missing elements keep their defaults, and a wrong root element throws
        // InvalidOperationException.
        Assert.Equal(5, ((XmlSample)x.DeserializeFromString(typeof(XmlSample), "<XmlSample><Count>5</Count></XmlSample>")).Count);
        Assert.Throws<InvalidOperationException>(() => x.DeserializeFromString(typeof(XmlSample), "<Other/>"));
    }

    [Fact]
    public void AssemblyReporter_names_the_assembly_of_an_object()
    {
        var r = new AssemblyReporter();
        // "ver" selects the version part, an unknown part name gives "", and no part gives the
        // full name.
        Assert.Equal("1.0.0.0", r.Describe(new ElapsedTimer(), "ver"));
        Assert.StartsWith("Free_Desktop, Version=1.0.0.0", r.Describe(new ElapsedTimer()));
        Assert.StartsWith("mscorlib,", r.Describe("text"));
        Assert.Equal("", r.Describe(new ElapsedTimer(), "short"));
    }

    [Fact]
    public void ElapsedTimer_measures_between_marks()
    {
        var t = new ElapsedTimer();
        Assert.Equal(0, t.GetElapsedMilliseconds());
        t.MarkStart();
        Thread.Sleep(60);
        t.MarkStop();
        Assert.InRange(t.GetElapsedMilliseconds(), 40, 5000);
        // Seconds are the milliseconds divided by 1000, compared to 6 decimals.
        Assert.Equal(t.GetElapsedMilliseconds() / 1000, t.GetElapsedSeconds(), 6);
        Thread.Sleep(20);
        t.MarkStart();
        // Elapsed time is stop minus start, so a new start after the stop makes it negative.
        Assert.True(t.GetElapsedSeconds() < 0);
    }

    [Fact]
    public void CodeGenerator_makes_codes_from_its_alphabets()
    {
        var g = new CodeGenerator();
        DateTime before = DateTime.Now.AddSeconds(-1);
        // 14 timestamp characters (yyyyMMddHHmmss) plus 6 random lowercase letters or digits make
        // 20.
        string code = g.CreateStampedCode(20);
        Assert.Equal(20, code.Length);
        DateTime stamp = DateTime.ParseExact(code.Substring(0, 14), "yyyyMMddHHmmss", null);
        Assert.InRange(stamp, before, DateTime.Now);
        Assert.Matches("^[0-9a-z]{6}$", code.Substring(14));
        // A length below 14 still returns the whole timestamp.
        Assert.Equal(14, g.CreateStampedCode(3).Length);
        Assert.Matches("^[0-9]{40}$", g.RandomDigits(40));
        Assert.Matches("^[a-z]{40}$", g.RandomLetters(40));
        Assert.Equal("xxx", g.RandomFromAlphabet(3, "x"));
        Assert.Equal("", g.RandomAlphanumeric(0));
        var g1 = new CodeGenerator();
        var g2 = new CodeGenerator();
        // Two generators created back to back are expected to give different digits.
        Assert.NotEqual(g1.RandomDigits(40), g2.RandomDigits(40));
    }

    [Fact]
    public void CollectionHelper_shuffles_splits_and_joins()
    {
        var h = new CollectionHelper();
        var list = Enumerable.Range(1, 50).ToList();
        var shuffled = h.ShuffleItems(list);
        // Shuffling moves the items out, leaving the source list empty. The table shuffle below
        // does the same with rows and keeps the column types.
        Assert.Empty(list);
        Assert.Equal(Enumerable.Range(1, 50), shuffled.OrderBy(i => i));

        var table = new DataTable();
        table.Columns.Add("n", typeof(int));
        for (int i = 0; i < 20; i++) table.Rows.Add(i);
        var copy = h.ShuffleTableRows(table);
        Assert.Equal(0, table.Rows.Count);
        Assert.Equal(typeof(int), copy.Columns["n"].DataType);
        Assert.Equal(Enumerable.Range(0, 20), copy.Rows.Cast<DataRow>().Select(r => (int)r[0]).OrderBy(i => i));

        var chunks = h.SplitIntoChunks(new List<int> { 1, 2, 3, 4, 5 }, 2);
        // Chunks of 2 from five items leave a last chunk of one.
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, chunks.Select(c => c.ToArray()));
        Assert.Empty(h.SplitIntoChunks(new List<int>(), 2));
        // Any of the given characters splits the text, and empty pieces are dropped.
        Assert.Equal(new[] { "a", "b", "c" }, h.SplitByChars("a,b;;c,", ",;"));
        Assert.Equal("1-2-3", h.JoinWithSeparator(new List<int> { 1, 2, 3 }, "-"));
        Assert.Equal("", h.JoinWithSeparator(new List<int>(), "-"));
    }

    [Theory]
    [InlineData(45, 20, 3, false)]
    [InlineData(40, 20, 2, true)]
    [InlineData(0, 20, 0, true)]
    public void Paginator_counts_pages(int items, int size, int pages, bool complete)
    {
        var p = new Paginator(items, size);
        Assert.Equal(pages, p.GetPageCount());
        Assert.Equal(complete, p.GetIsComplete());
    }

    [Fact]
    public void Paginator_window_surrounds_the_current_page()
    {
        // Windows are fixed blocks: page p falls in the block starting at ((p-1)/size)·size+1, so
        // page 20 gives 11–20.
        var p = new Paginator(200, 10, 10);
        Assert.Equal(Enumerable.Range(1, 10), p.GetPageWindow(5));
        Assert.Equal(Enumerable.Range(11, 10), p.GetPageWindow(20));
        // 25 items make only 3 pages, so the window is cut to 1–3.
        Assert.Equal(new[] { 1, 2, 3 }, new Paginator(25, 10, 10).GetPageWindow(1));
        // With a window of 4, page 10 lies in block (10-1)/4 = 2, which covers pages 9–12.
        Assert.Equal(new[] { 9, 10, 11, 12 }, new Paginator(200, 10, 4).GetPageWindow(10));
        // A page size of 0 throws already in the constructor.
        Assert.Throws<DivideByZeroException>(() => new Paginator(5, 0));
    }

    [Fact]
    public void DataTableWrapper_looks_up_values_by_key()
    {
        var w = new DataTableWrapper(new List<string[]> { new[] { "a", "1", "x" }, new[] { "b", "2", "y" } });
        // The first column n holds the key, and value columns v1, v2 follow. An empty list still
        // gets n and v1.
        Assert.Equal(new[] { "n", "v1", "v2" }, w.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal("2", w.LookupValue("b"));
        // A missing key gives "" for a single value and one "" per value column.
        Assert.Equal("", w.LookupValue("c"));
        Assert.Equal(new[] { "1", "x" }, w.GetRowValues("a"));
        Assert.Equal(new[] { "", "" }, w.GetRowValues("c"));

        var dt = new DataTable();
        dt.Columns.Add("key");
        dt.Columns.Add("tag");
        dt.Rows.Add("a", "t1");
        dt.Rows.Add("c", "t2");
        dt.Rows.Add("a", "t1");
        // Both calls add columns filled by looking up the key column. Key "c" is unknown, so its
        // new cells are "".
        w.FillColumnFromLookup(dt, "key", "val");
        w.AddLookupColumns(dt, "key", new[] { "p", "q" });
        Assert.Equal(new object[] { "a", "t1", "1", "1", "x" }, dt.Rows[0].ItemArray);
        Assert.Equal(new object[] { "c", "t2", "", "", "" }, dt.Rows[1].ItemArray);
        // Values from the listed columns are gathered with duplicates removed and joined by
        // commas.
        Assert.Equal("a,c,t1,t2", w.GetDistinctValues(dt, new[] { "key", "tag" }));
        Assert.Equal("a,c", w.GetDistinctCsv(dt, "key"));
        Assert.Equal(new[] { "n", "v1" }, new DataTableWrapper(new List<string[]>()).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
    }
}
