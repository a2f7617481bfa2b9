/*
 * Packs the files of a source folder into one archive: a text header, the files' bytes back to
 * back, then an XML index encoded as Base64. The constructor normalizes the folder path and builds
 * an empty index tree. Pack fills that tree while it streams file contents. In version 2 each file
 * goes through EncryptData first, and the index records both the original and the stored length of
 * every file. The index's start offset is written into the header last.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Encryption;

public partial class FilePacker
{
    private XmlDocument document;
    private Decryptor decryptor;
    public int Version;
    public string SourceFolder;
    public bool IncludeSubfolders;
    public string OutputPath;

    public FilePacker(string sourceFolder, string outputPath, int version)
    {
        document = new XmlDocument();
        decryptor = new Decryptor();
        Version = 1;
        SourceFolder = "";
        IncludeSubfolders = true;
        OutputPath = "";
        // The trailing backslash makes the folder text end at a separator, so cutting its length
        // off the paths found below leaves relative names. An empty folder string makes Substring
        // throw here.
        if (sourceFolder.Substring(sourceFolder.Length - 1, 1) != "\\")
        {
            sourceFolder += "\\";
        }
        SourceFolder = Path.GetFullPath(sourceFolder);
        OutputPath = outputPath;
        Version = version;
        // The index starts as an xr root holding an empty info element and an empty files element;
        // Pack later finds both by tag name.
        XmlElement root = document.CreateElement(null, "xr", null);
        XmlElement info = document.CreateElement(null, "info", null);
        XmlElement files = document.CreateElement(null, "files", null);
        root.AppendChild(info);
        root.AppendChild(files);
        document.AppendChild(root);
    }

    public void Pack()
    {
        string[] paths;
        if (IncludeSubfolders)
        {
            paths = Directory.GetFiles(SourceFolder, "*.*", SearchOption.AllDirectories);
        }
        else
        {
            paths = Directory.GetFiles(SourceFolder, "*.*", SearchOption.TopDirectoryOnly);
        }
        if (File.Exists(OutputPath))
        {
            File.Delete(OutputPath);
        }
        XmlNode filesNode = document.GetElementsByTagName("files").Item(0);
        XmlNode infoNode = document.GetElementsByTagName("info").Item(0);
        // CreateNew throws if the file already exists, which is why any earlier output is deleted
        // just above.
        FileStream stream = new FileStream(OutputPath, FileMode.CreateNew, FileAccess.Write);
        BinaryWriter writer = new BinaryWriter(stream);
        string header = "";
        if (Version == 1)
        {
            header = "aSfot_FilePack_Ver1:______________________________";
        }
        if (Version == 2)
        {
            header = "aSfot_FilePack_Ver2:______________________________";
        }
        // The header's characters are written one byte each, so file data starts right after them,
        // and the underscores after the colon are padding for the offset patched in later.
        writer.Write(header.ToCharArray(), 0, header.Length);
        long totalSize = 0;
        long totalStored = 0;
        for (int i = 0; i < paths.Length; i++)
        {
            FileInfo file = new FileInfo(paths[i]);
            if (!file.Exists)
            {
                continue;
            }
            XmlElement entry = document.CreateElement(null, "f", null);
            // The stored name is the path with the full source folder, trailing separator
            // included, cut off; for example C:\src\ plus a\b.txt gives a\b.txt.
            entry.SetAttribute("n", paths[i].Substring(SourceFolder.Length));
            entry.SetAttribute("c", file.CreationTime.ToString());
            entry.SetAttribute("u", file.LastWriteTime.ToString());
            entry.SetAttribute("h", file.GetHashCode().ToString());
            // This is read before the file's data is written, so it is the file's starting byte
            // offset in the archive.
            entry.SetAttribute("a", stream.Position.ToString());
            entry.SetAttribute("s", file.Length.ToString());
            byte[] data = new byte[0];
            if (Version == 1)
            {
                data = File.ReadAllBytes(file.FullName);
            }
            else if (Version == 2)
            {
                data = decryptor.EncryptData(File.ReadAllBytes(file.FullName), 0);
            }
            // e holds the stored length, which in version 2 can differ from the original length
            // kept in s.
            entry.SetAttribute("e", data.Length.ToString());
            totalSize += file.Length;
            totalStored += data.Length;
            filesNode.AppendChild(entry);
            writer.Write(data);
        }
        XmlElement sizeElement = document.CreateElement(null, "s", null);
        sizeElement.InnerText = totalSize.ToString();
        XmlElement storedElement = document.CreateElement(null, "e", null);
        storedElement.InnerText = totalStored.ToString();
        XmlElement countElement = document.CreateElement(null, "c", null);
        countElement.InnerText = filesNode.ChildNodes.Count.ToString();
        infoNode.AppendChild(sizeElement);
        infoNode.AppendChild(storedElement);
        infoNode.AppendChild(countElement);
        long indexPosition = stream.Position;
        // The index, with its info totals, is serialized after all file data, so it begins at the
        // offset saved just above.
        byte[] index = Encoding.UTF8.GetBytes(document.InnerXml);
        string encodedIndex = Convert.ToBase64String(index, 0, index.Length);
        writer.Write(Encoding.UTF8.GetBytes(encodedIndex));
        char[] positionChars = indexPosition.ToString().ToCharArray();
        // Offset 20 is just past the header's colon, so the offset digits overwrite padding; for
        // example, an index at 5120 replaces the first four underscores with 5120.
        stream.Position = 20;
        writer.Write(positionChars);
        writer.Close();
        stream.Close();
    }
}
