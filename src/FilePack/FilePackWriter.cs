/*
 * Packs named byte arrays into one buffer: a text header, then each entry's stored bytes, then a
 * base64 copy of an XML index. The index lives in the instance's XmlDocument, whose empty info and
 * files elements come from the constructor. BuildPackage adds one f element per entry plus totals
 * under info, so a second call on the same instance appends to the first call's index. After the
 * index is written, its start offset is written as decimal digits into the header at byte 20.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;
using Encryption;

namespace FilePack
{
    public class FilePackWriter
    {
        /// <summary>
        /// Selects the header text and the storage form: 1 stores the bytes as given, and 2 stores
        /// the result of decryptor.EncryptData.
        /// </summary>
        public int FormatVersion = 1;
        private XmlDocument document = new XmlDocument();
        private Decryptor decryptor = new Decryptor();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilePackWriter(int version)
        {
            FormatVersion = version;
            XmlElement root = document.CreateElement(null, "xr", null);
            XmlElement info = document.CreateElement(null, "info", null);
            XmlElement files = document.CreateElement(null, "files", null);
            root.AppendChild(info);
            root.AppendChild(files);
            document.AppendChild(root);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] BuildPackage(Dictionary<string, byte[]> data)
        {
            XmlNode files = document.GetElementsByTagName("files").Item(0), info = document.GetElementsByTagName("info").Item(0);
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            string header = "";
            // For any other version the header stays empty and each entry gets zero data bytes, so
            // only the index is written.
            if (FormatVersion == 1)
            header = "evviNo_FilePack_Ver1:______________________________";
            if (FormatVersion == 2)
            header = "evviNo_FilePack_Ver2:______________________________";
            // Header characters are ASCII, so each takes one byte and the first entry starts at
            // the header's length.
            writer.Write(header.ToCharArray(), 0, header.Length);
            long size = 0;
            long sizeEnc = 0;
            foreach (KeyValuePair<string, byte[]> f in data)
            {
                XmlElement file = document.CreateElement(null, "f", null);
                file.SetAttribute("n", f.Key);
                // The offset is absolute within the package and is read before this entry's bytes
                // are written.
                file.SetAttribute("a", ms.Position.ToString());
                // s holds the original length, while e below holds the length actually written.
                file.SetAttribute("s", f.Value.Length.ToString());
                file.SetAttribute("c", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                file.SetAttribute("u", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                file.SetAttribute("h", f.Value.GetHashCode().ToString());
                byte[] enc = new byte[0];
                if (FormatVersion == 1)
                enc = f.Value;
                if (FormatVersion == 2)
                enc = decryptor.EncryptData(f.Value, 0);
                file.SetAttribute("e", enc.Length.ToString());
                size += f.Value.Length;
                sizeEnc += enc.Length;
                files.AppendChild(file);
                writer.Write(enc);
            }
            XmlElement si = document.CreateElement(null, "s", null);
            si.InnerText = size.ToString();
            XmlElement ei = document.CreateElement(null, "e", null);
            ei.InnerText = sizeEnc.ToString();
            XmlElement c = document.CreateElement(null, "c", null);
            // This counts every f element in the document, including any left by earlier calls.
            c.InnerText = files.ChildNodes.Count.ToString();
            info.AppendChild(si);
            info.AppendChild(ei);
            info.AppendChild(c);
            // pos is where the index begins, right after the last entry's data.
            long pos = ms.Position;
            // The index is serialized XML, UTF-8 encoded and then base64 encoded, and that base64
            // text is written as UTF-8 bytes.
            byte[] index = Encoding.UTF8.GetBytes(document.InnerXml);
            string base64 = Convert.ToBase64String(index, 0, index.Length);
            writer.Write(Encoding.UTF8.GetBytes(base64));
            long length = ms.Length;
            byte[] output = new byte[length];
            // GetBuffer can be longer than the written data, so only Length bytes are copied.
            Buffer.BlockCopy(ms.GetBuffer(), 0, output, 0, Convert.ToInt32(length));
            writer.Close();
            ms.Close();
            // A MemoryStream over output writes straight into that array, so the patch below lands
            // in the returned bytes.
            ms = new MemoryStream(output);
            writer = new BinaryWriter(ms);
            char[] posc = pos.ToString().ToCharArray();
            // For an index at 5120, this writes '5', '1', '2', '0' into bytes 20 to 23, one byte
            // per digit under BinaryWriter's default UTF-8 encoding.
            ms.Position = 20;
            writer.Write(posc);
            writer.Close();
            ms.Close();
            return output;
        }

    }
}
