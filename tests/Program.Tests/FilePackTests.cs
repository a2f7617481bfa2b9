/*
 * Packs a folder of files into a single byte array and reads the files back from it, in both pack
 * versions. FilePacker writes a pack file from a folder and PackedFileArchive reads names and
 * contents out of such bytes. FilePackWriter builds the same kind of package straight from a
 * name-to-bytes dictionary, and its second test parses that layout by hand: a 20-character header,
 * a 30-character index offset, the file data, then a Base64 XML index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using FilePack;
using FilePacking;
using Xunit;

public class FilePackTests
{
    // Version 1 stores files as they are, version 2 through the DES encoding; sizes cover empty,
    // short, a whole number of DES blocks and a longer file.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void PackedFolderReadsBack(int version)
    {
        // A new folder name under the temp folder, so parallel runs do not collide.
        string dir = Path.Combine(Path.GetTempPath(), "pack" + Guid.NewGuid().ToString("N"));
        // Seeded with the version, so the random file is the same on every run.
        var random = new Random(version);
        byte[] big = new byte[1000];
        random.NextBytes(big);
        var files = new Dictionary<string, byte[]>
        {
            { "a.txt", Encoding.UTF8.GetBytes("abc") },
            { Path.Combine("Sub", "Empty.bin"), new byte[0] },
            { Path.Combine("Sub", "Deep", "Block.dat"), Enumerable.Range(0, 16).Select(i => (byte)i).ToArray() },
            { Path.Combine("Sub", "Big.bin"), big },
        };
        try
        {
            foreach (var f in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f.Key)));
                File.WriteAllBytes(Path.Combine(dir, f.Key), f.Value);
            }
            string output = dir + ".pak";
            // The pack is written next to the folder as "<folder>.pak".
            new FilePacker(dir, output, version).Pack();
            byte[] pack = File.ReadAllBytes(output);
            File.Delete(output);
            // The first 20 ASCII bytes are the header, with the version number before the closing
            // colon.
            Assert.Equal("aSfot_FilePack_Ver" + version + ":", Encoding.ASCII.GetString(pack, 0, 20));
            // For version 2 the random file's bytes must not appear in the pack as they are,
            // showing the content went through the encoding.
            if (version == 2) Assert.DoesNotContain(BitConverter.ToString(big), BitConverter.ToString(pack));

            var archive = new PackedFileArchive(pack);
            Dictionary<string, byte[]> all = archive.ReadAllFiles();
            Assert.Equal(files.Keys.OrderBy(k => k), all.Keys.OrderBy(k => k));
            foreach (var f in files)
            {
                Assert.Equal(f.Value, all[f.Key]);
                // Upper-casing every name still finds the file, so lookup by name ignores case.
                Assert.Equal(f.Value, archive.ReadFile(f.Key.ToUpperInvariant()));
            }
            Assert.Null(archive.ReadFile("missing.txt"));

            // A folder given relative to the current folder stores the same names.
            string cwd = Environment.CurrentDirectory;
            // The working folder is always set back, even if packing throws.
            Environment.CurrentDirectory = Path.GetDirectoryName(dir);
            try { new FilePacker(Path.GetFileName(dir), output, version).Pack(); }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.Equal(files.Keys.OrderBy(k => k), new PackedFileArchive(File.ReadAllBytes(output)).ReadAllFiles().Keys.OrderBy(k => k));
            File.Delete(output);
        }
        finally
        {
            // The folder and its subfolders are removed whether or not the test passed.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void BuildPackageWritesHeaderDataAndIndex()
    {
        var data = new Dictionary<string, byte[]>
        {
            { "one.txt", Encoding.UTF8.GetBytes("first file") },
            { "dir\\Two.bin", new byte[] { 0, 255, 7 } },
            { "empty", new byte[0] },
        };
        // Version 1 stores the bytes as they are, so each entry's stored size equals its length.
        byte[] pack = new FilePackWriter(1).BuildPackage(data);

        Assert.StartsWith("evviNo_FilePack_Ver1", Encoding.ASCII.GetString(pack, 0, 20));
        // Bytes 20 to 49 hold the index offset as digits padded with underscores, which are
        // stripped before parsing.
        int indexAt = int.Parse(Encoding.ASCII.GetString(pack, 20, 30).Replace("_", ""));
        var index = new XmlDocument();
        index.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(
            Encoding.ASCII.GetString(pack, indexAt, pack.Length - indexAt))));
        // 13 is the sum of the lengths, 10 + 3 + 0, and c is the file count.
        Assert.Equal("13", index.SelectSingleNode("/xr/info/s").InnerText);
        Assert.Equal("13", index.SelectSingleNode("/xr/info/e").InnerText);
        Assert.Equal("3", index.SelectSingleNode("/xr/info/c").InnerText);
        int end = 0;
        foreach (XmlElement f in index.SelectNodes("/xr/files/f"))
        {
            byte[] value = data[f.GetAttribute("n")];
            int at = int.Parse(f.GetAttribute("a"));
            Assert.Equal(value.Length.ToString(), f.GetAttribute("s"));
            Assert.Equal(value.Length.ToString(), f.GetAttribute("e"));
            Assert.Equal(value, pack.Skip(at).Take(value.Length).ToArray());
            end = at + value.Length;
        }
        // The last entry in the index ends exactly where the index starts, so the data is laid out
        // in index order.
        Assert.Equal(indexAt, end);

        var archive = new PackedFileArchive(pack);
        // Finds "dir\Two.bin" under a name with different case.
        Assert.Equal(data["dir\\Two.bin"], archive.ReadFile("DIR\\two.BIN"));
        Assert.Equal(data, archive.ReadAllFiles());
    }
}
