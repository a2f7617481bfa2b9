/*
 * Checks the program's file helpers against temporary files: a multipart form body, MD5-based file
 * and list hashes, a search pattern carrying a list hash, multi-filter file search, and text and
 * Base64 reading and writing. Each test makes its own TempDir, whose Dispose removes the folder
 * and everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FileHashing;
using FileSearch;
using FileUtilities;
using MultipartUpload;
using Xunit;

/// <summary>A fresh folder under the system temp folder, deleted on Dispose.</summary>
sealed class TempDir : IDisposable
{
    /// <summary>
    /// A GUID without dashes keeps each instance's folder name unique.
    /// </summary>
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pt_" + Guid.NewGuid().ToString("N"));
    public TempDir() { Directory.CreateDirectory(Path); }
    public string File(string name) => System.IO.Path.Combine(Path, name);
    /// <summary>
    /// Delete failures are ignored, so clean-up never fails a test.
    /// </summary>
    public void Dispose() { try { Directory.Delete(Path, true); } catch { } }
}

public class FileTests
{
    /// <summary>
    /// The MD5 of "abc" as upper-case hex, the form GetFileHash returns.
    /// </summary>
    const string Md5Abc = "900150983CD24FB0D6963F7D28E17F72";

    [Fact]
    public void MultipartFormBuilder_writes_text_and_file_parts()
    {
        using (var dir = new TempDir())
        {
            string pic = dir.File("p.jpg");
            File.WriteAllBytes(pic, new byte[] { 1, 2, 255 });
            var b = new MultipartFormBuilder { TextEncoding = Encoding.UTF8 };
            b.TextFields.Add(new[] { "txt", "反馈" });
            b.FileFields.Add(new[] { "img", pic });
            // The builder uses this fixed boundary, so the whole body can be compared byte for
            // byte.
            string sep = "---------------------------7d82af228002fc";
            byte[] expected = Encoding.UTF8.GetBytes("--" + sep + "\r\nContent-Disposition: form-data; name=\"txt\"\r\n\r\n反馈\r\n")
                .Concat(Encoding.ASCII.GetBytes("--" + sep + "\r\nContent-Disposition: form-data; name=\"img\"; filename=\"" + pic
                    + "\"\r\nContent-Type:  image/pjpeg\r\n\r\n"))
                .Concat(new byte[] { 1, 2, 255 })
                .Concat(Encoding.ASCII.GetBytes("\r\n--" + sep + "--\r\n")).ToArray();
            // Text parts are in TextEncoding, the file part's header is ASCII with two spaces
            // after "Content-Type:", and the closing boundary ends the body.
            Assert.Equal(expected, b.BuildMultipartBody());
            // An empty builder writes only the closing boundary.
            Assert.Equal("--" + sep + "--\r\n", Encoding.ASCII.GetString(new MultipartFormBuilder().BuildMultipartBody()));
        }
    }

    [Fact]
    public void FileHashMatcher_hashes_files_and_lists()
    {
        using (var dir = new TempDir())
        {
            string f = dir.File("a.txt");
            File.WriteAllText(f, "abc");
            var m = new FileHashMatcher();
            Assert.Equal(Md5Abc, m.GetFileHash(f));
            // A missing file hashes to an empty string instead of throwing.
            Assert.Equal("", m.GetFileHash(dir.File("none")));
            Assert.Equal(Md5Abc + "-A9993E364706816ABA3E25717850C26C", m.GetCombinedHash(f));
            Assert.Equal("", m.GetCombinedHash(dir.File("none")));
            Assert.True(m.VerifyFileHash(f, Md5Abc));
            // The comparison is case-sensitive: the same digest in lower case fails.
            Assert.False(m.VerifyFileHash(f, Md5Abc.ToLower()));
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", m.ComputeListHash(new string[0]));
            // A missing file in the list still changes the list hash.
            Assert.Equal("0430D474F89514E2F0DE3D8430398319", m.ComputeListHash(new[] { f, dir.File("none") }));
            // The list hash depends on the order of the names.
            Assert.NotEqual(m.ComputeListHash(new[] { f, dir.File("none") }), m.ComputeListHash(new[] { dir.File("none"), f }));
            Assert.True(m.VerifyListHash(new[] { f, dir.File("none") }, "0430D474F89514E2F0DE3D8430398319"));
        }
    }

    [Fact]
    public void Hash_pattern_is_built_from_names_and_matched_under_a_folder()
    {
        using (var dir = new TempDir())
        {
            File.WriteAllText(dir.File("a.txt"), "abc");
            File.WriteAllText(dir.File("b.txt"), "xyz");
            var m = new FileHashMatcher();
            string prefix = dir.Path + "/";
            var names = new[] { "a.txt", "b.txt" };
            string pattern = m.BuildSearchPattern(prefix, names);
            // BuildSearchPattern changes the caller's array, putting the prefix before each name.
            Assert.Equal(prefix + "a.txt", names[0]);
            // The pattern lists the bare names, each followed by "?", then "*" and the list hash;
            // the hash here is taken from the array after the prefixes were added.
            Assert.Equal("a.txt?b.txt?*" + m.ComputeListHash(names), pattern);
            Assert.True(m.MatchHashPattern(prefix, pattern));
            File.WriteAllText(dir.File("b.txt"), "xyZ");
            Assert.False(m.MatchHashPattern(prefix, pattern));
            // A pattern with no "*" part makes MatchHashPattern throw.
            Assert.Throws<IndexOutOfRangeException>(() => m.MatchHashPattern(prefix, "a.txt?"));
        }
    }

    [Fact]
    public void FindFiles_applies_each_filter_of_the_list()
    {
        using (var dir = new TempDir())
        {
            Directory.CreateDirectory(dir.File("sub"));
            foreach (var n in new[] { "a.txt", "b.log", "c.bin", "sub/d.txt" }) File.WriteAllText(dir.File(n), n);
            var finder = new FileFinder();
            // Filters are separated by ";" and an empty filter is skipped, so "*.txt;;*.log" is
            // two filters.
            var all = finder.FindFiles(dir.Path, "*.txt;;*.log", SearchOption.AllDirectories);
            Assert.Equal(new[] { "a.txt", "b.log", "d.txt" }, all.Select(Path.GetFileName).OrderBy(x => x));
            var top = finder.FindFiles(dir.Path, "*.txt;a.*", SearchOption.TopDirectoryOnly);
            // Results are joined filter by filter, so a.txt, matched by both "*.txt" and "a.*",
            // comes back twice.
            Assert.Equal(new[] { "a.txt", "a.txt" }, top.Select(Path.GetFileName));
            // A list holding only empty filters finds nothing.
            Assert.Empty(finder.FindFiles(dir.Path, ";", SearchOption.AllDirectories));
        }
    }

    [Fact]
    public void FileHelper_writes_text_into_a_new_folder_and_reads_it_back()
    {
        using (var dir = new TempDir())
        {
            var h = new FileHelper();
            string f = dir.File("new/t.txt");
            // WriteText creates the missing "new" folder, and a second call replaces the text.
            Assert.True(h.WriteText(f, "旧的 old"));
            Assert.True(h.WriteText(f, "虚拟 text"));
            Assert.Equal("虚拟 text", h.ReadText(f));
        }
    }

    [Theory]
    [InlineData("utf-8")]
    [InlineData("utf-16")]
    [InlineData("utf-16BE")]
    public void ReadText_follows_the_byte_order_mark(string name)
    {
        using (var dir = new TempDir())
        {
            var enc = Encoding.GetEncoding(name);
            string f = dir.File("t.txt");
            File.WriteAllBytes(f, enc.GetPreamble().Concat(enc.GetBytes("桌面 ab")).ToArray());
            var h = new FileHelper();
            Assert.Equal("桌面 ab", h.ReadText(f));
            using (var s = new FileStream(f, FileMode.Open, FileAccess.Read))
            {
                // The encoding chosen from the mark has the writer's code page even though ASCII
                // is passed as the default.
                Assert.Equal(enc.CodePage, h.GetEncoding(s, Encoding.ASCII).CodePage);
                // GetEncoding rewinds the stream to its start after reading the mark.
                Assert.Equal(0, s.Position);
            }
        }
    }

    [Theory]
    [InlineData(new byte[] { 0xff, 0xfe, 0xff, 0x00 })]
    [InlineData(new byte[] { 0xef, 0xbb, 0x00 })]
    [InlineData(new byte[] { 0xef })]
    [InlineData(new byte[] { 0x41, 0x42 })]
    public void GetEncoding_keeps_the_default_without_a_full_mark(byte[] head)
    {
        using (var dir = new TempDir())
        {
            string f = dir.File("t.bin");
            File.WriteAllBytes(f, head);
            // For these heads GetEncoding returns the very default object it was given.
            using (var s = new FileStream(f, FileMode.Open, FileAccess.Read))
                Assert.Same(Encoding.ASCII, new FileHelper().GetEncoding(s, Encoding.ASCII));
        }
    }

    [Fact]
    public void Base64_file_round_trip_and_bad_text()
    {
        using (var dir = new TempDir())
        {
            var h = new FileHelper();
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(dir.File("in.bin"), data);
            string b64 = h.FileToBase64(dir.File("in.bin"));
            // The result matches the framework's own Base64 of the same bytes.
            Assert.Equal(Convert.ToBase64String(data), b64);
            // A file this process holds open for reading converts too.
            using (new FileStream(dir.File("in.bin"), FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(b64, h.FileToBase64(dir.File("in.bin")));
            Assert.True(h.Base64ToFile(b64, dir.File("out.bin")));
            Assert.Equal(data, File.ReadAllBytes(dir.File("out.bin")));
            // Text that is not Base64 makes the call return false.
            Assert.False(h.Base64ToFile("@@not base64", dir.File("bad.bin")));
            // The output file exists but is empty, so it is created before the decoding fails.
            Assert.Equal(0, new FileInfo(dir.File("bad.bin")).Length);
        }
    }
}
