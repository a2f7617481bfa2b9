/*
 * Reads a packed archive held entirely in a byte array. A 50-character header gives a format type
 * and the offset of a Base64-encoded XML manifest stored from that offset to the end of the array,
 * and the constructor parses that manifest once into an XmlDocument. Each child of the manifest's
 * first "files" element describes one entry, with attribute "a" as its byte offset and "e" as its
 * stored length. ReadFile finds one entry by case-insensitive name and ReadAllFiles walks every
 * entry; both read the stored bytes and pass them through the decryptor when the header marked
 * type 2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace FilePacking
{
    public partial class PackedFileArchive
    {
        /// <summary>
        /// Like the other one-line helpers down to CloseReader, casts its Object arguments to a
        /// concrete type and forwards a single call, so a wrong runtime type throws
        /// InvalidCastException; NoInlining keeps the JIT from folding these calls into their
        /// callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SeekStream(Object s, Int64 ad) { ((Stream)s).Position = ad; }

        /// <summary>
        /// The second argument is a start index and the third a length, not an end index, so (20,
        /// 30) takes characters 20 through 49.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object SliceString(Object s, Int32 ad, Int32 ae) { return ((String)s).Substring(ad, ae); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object ReplaceText(Object s, Object ad, Object ae) { return ((String)s).Replace((String)ad, (String)ae); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int64 ParseLong(Object s) { return Convert.ToInt64((String)s); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 ToIntSize(Int64 s) { return Convert.ToInt32(s); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object ReadBytes(Object s, Int32 ad) { return ((BinaryReader)s).ReadBytes(ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object DecodeString(Object s, Object ad) { return ((Encoding)s).GetString((Byte[])ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetUtf8Encoding() { return Encoding.UTF8; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LoadManifest(Object s, Object ad) { ((XmlDocument)s).LoadXml((String)ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseStream(Object s) { ((Stream)s).Close(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object ToLowerName(Object s) { return ((String)s).ToLower(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetElementsByTag(Object s, Object ad) { return ((XmlDocument)s).GetElementsByTagName((String)ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object ItemAt(Object s, Int32 ad) { return ((XmlNodeList)s).Item(ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetChildNodes(Object s) { return ((XmlNode)s).ChildNodes; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetNodeAt(Object s, Int32 ad) { return ((XmlNodeList)s)[ad]; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetAttributes(Object s) { return ((XmlNode)s).Attributes; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetValue(Object s) { return ((XmlNode)s).Value; }

        /// <summary>
        /// Plain string equality is case-sensitive, so GetVerFile lowercases both sides before
        /// comparing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Boolean NamesEqual(Object s, Object ad) { return (String)s == (String)ad; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object GetAttribute(Object s, Object ad) { return ((XmlAttributeCollection)s)[(String)ad]; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Int32 ParseInt(Object s) { return Convert.ToInt32((String)s); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Object DecryptBytes(Object s, Object ad) { return ((Encryption.Decryptor)s).DecryptData((Byte[])ad); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseReader(Object s) { ((BinaryReader)s).Close(); }

        /// <summary>
        /// Shortens a requested read so it never runs past the end of the stream, returning 0 when
        /// the position is at or beyond the end. With Length 1000, Position 950 and a length of
        /// 100, remaining is 50 and 50 is returned.
        /// </summary>
        private static Int32 ClampToRemaining(Stream s, Int32 length)
        {
            Int64 remaining = Math.Max(0L, s.Length - s.Position);
            return length > remaining ? (Int32)remaining : length;
        }

        /// <summary>
        /// Format type from the header: 1 returns stored bytes as they are, 2 passes them through
        /// the decryptor; it stays 1 if the header matches neither type string.
        /// </summary>
        private int ptype;
        private XmlDocument filesXml;
        private Encryption.Decryptor decryptor;
        /// <summary>
        /// The whole archive is kept so each read opens a fresh MemoryStream over it and no stream
        /// position is shared between calls.
        /// </summary>
        public byte[] pack;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PackedFileArchive(byte[] pack)
        {
            this.ptype = 1;
            this.filesXml = new System.Xml.XmlDocument();
            this.decryptor = new Encryption.Decryptor();
            this.pack = pack;
            MemoryStream pinput = new MemoryStream(pack);
            BinaryReader f = new BinaryReader(pinput);
            SeekStream(pinput, 0);
            // BinaryReader's default encoding is UTF-8, so the 50 characters map to 50 bytes only
            // when the header is single-byte text.
            String PackHeader = new String(f.ReadChars(50));
            String PackType = (String)SliceString(PackHeader, 0, 20);
            // The 30-character offset field is padded with underscores, which are stripped before
            // parsing, so "__________________________1234" becomes 1234.
            Object VerOffsetStr = ReplaceText(SliceString(PackHeader, 20, 30), "_", "");
            if (PackType == "aSfot_FilePack_Ver1:") this.ptype = 1;
            if (PackType == "aSfot_FilePack_Ver2:") this.ptype = 2;
            // Convert.ToInt64 throws FormatException if anything other than a number remains after
            // the underscores are removed.
            Int64 VerOffset = ParseLong(VerOffsetStr);
            pinput.Position = VerOffset;
            // The manifest runs from the offset to the end of the array; ToIntSize throws
            // OverflowException if that span exceeds Int32.MaxValue.
            byte[] VesListBytes = (byte[])ReadBytes(f, ToIntSize(pack.Length - VerOffset));
            // The manifest is decoded twice: the raw bytes as UTF-8 Base64 text, then the Base64
            // result as UTF-8 XML.
            byte[] VesListXmlBytes = Convert.FromBase64String((String)DecodeString(GetUtf8Encoding(), VesListBytes));
            String VesListXml = (String)DecodeString(GetUtf8Encoding(), VesListXmlBytes);
            LoadManifest(this.filesXml, VesListXml);
            f.Close();
            CloseStream(pinput);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlNode GetVerFile(String name)
        {
            XmlNode FileNode = null;
            // The argument and every "n" attribute are lowercased, so lookups ignore case.
            name = (String)ToLowerName(name);
            // Only the first "files" element is searched, and each of its children must carry an
            // "n" attribute.
            XmlNode Files = (XmlNode)ItemAt(GetElementsByTag(this.filesXml, "files"), 0);
            Int32 FilesCount = ((XmlNodeList)GetChildNodes(Files)).Count;
            for (int i = 0; i < FilesCount; i++)
            {
                 String thisName = (String)GetValue(((XmlAttributeCollection)GetAttributes(GetNodeAt(GetChildNodes(Files), i)))["n"]);
                // The first child whose name matches wins, so later duplicates are never returned.
                if (NamesEqual(name, thisName.ToLower()))
                {
                    FileNode = (XmlNode)GetNodeAt(GetChildNodes(Files),i);
                    break;
                }
            }
            // Null when no entry matches, which ReadFile passes on as a null result.
            return FileNode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] ReadFile(String name)
        {
            byte[] RetDat = default(byte[]);
            var VerFile = GetVerFile(name);
            if (VerFile == null)
                return null;
            var Hash = GetValue(GetAttribute(VerFile.Attributes, "h"));
            String Size = ((XmlNode)GetAttribute(VerFile.Attributes, "s")).Value;
            String FileName = ((XmlNode)GetAttribute(VerFile.Attributes, "n")).Value;
            String Created = ((XmlNode)GetAttribute(VerFile.Attributes, "c")).Value;
            String Update = ((XmlNode)GetAttribute(VerFile.Attributes, "u")).Value;
            String PackLen = ((XmlNode)GetAttribute(VerFile.Attributes, "e")).Value;
            // "a" holds the entry's byte offset within the pack, as a decimal string.
            String PackOffsetStr = ((XmlAttributeCollection)GetAttributes(VerFile))["a"].Value;

            MemoryStream pinput = new System.IO.MemoryStream(this.pack);
            BinaryReader f = new System.IO.BinaryReader(pinput);
            // Each call uses its own stream, so the seek cannot disturb other reads.
            SeekStream(pinput, System.Convert.ToInt64(PackOffsetStr));
            if (ptype == 1)
                RetDat = (byte[])ReadBytes(f, ClampToRemaining(pinput, System.Convert.ToInt32(PackLen)));
            if (ptype == 2)
                RetDat = (byte[])DecryptBytes(this.decryptor, ReadBytes(f, ClampToRemaining(pinput, ParseInt(PackLen))));
            CloseReader(f);
            CloseStream(pinput);

            // Stays null if ptype is neither 1 nor 2.
            return RetDat;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<String, byte[]> ReadAllFiles()
        {
            Dictionary<String, byte[]> RetDat = new Dictionary<string, byte[]>();
            MemoryStream pinput = new System.IO.MemoryStream(pack);
            BinaryReader f = new System.IO.BinaryReader(pinput);
            // Walks the same children as GetVerFile but keys results by the "n" value as stored,
            // without lowercasing.
            XmlNode Files = filesXml.GetElementsByTagName("files").Item(0);
            Int32 FilesCount = Files.ChildNodes.Count;
            for (int i = 0; i < FilesCount; i++)
            {
                String FileName = Files.ChildNodes[i].Attributes["n"].Value;
                String Size = Files.ChildNodes[i].Attributes["s"].Value;
                String PackOffsetStr = Files.ChildNodes[i].Attributes["a"].Value;
                String Created = Files.ChildNodes[i].Attributes["c"].Value;
                String Update = Files.ChildNodes[i].Attributes["u"].Value;
                String FileHash = Files.ChildNodes[i].Attributes["h"].Value;
                String PackLen = Files.ChildNodes[i].Attributes["e"].Value;
                // Each entry seeks to its own offset, so entries may be read in any order
                // regardless of where their bytes lie in the pack.
                pinput.Position = System.Convert.ToInt64(PackOffsetStr);
                byte[] Data = new byte[0];
                if (ptype == 1)
                {
                    Data = f.ReadBytes(ClampToRemaining(pinput, System.Convert.ToInt32(PackLen)));
                    // Dictionary.Add throws ArgumentException if two entries share an exact name.
                    RetDat.Add(FileName, Data);
                }
                if (ptype == 2)
                {
                    // Type 2 entries go through the one decryptor instance created in the
                    // constructor.
                    Data = decryptor.DecryptData(f.ReadBytes(ClampToRemaining(pinput, System.Convert.ToInt32(PackLen))));
                    RetDat.Add(FileName, Data);
                }
            }
            f.Close();
            pinput.Close();
            return RetDat;
        }
    }
}
