/*
 * Reads and writes whole files as text or Base64. ReadText opens the file, lets GetEncoding pick a
 * decoding from a leading byte order mark with Encoding.Default as fallback, then reads
 * everything. WriteText creates any missing directory and overwrites the file. FileToBase64 and
 * Base64ToFile convert between file bytes and a Base64 string.
 */
using System;
using System.IO;
using System.Text;

namespace FileUtilities {
		public class FileHelper {
	#region 从文件加载

		public string ReadText(string path) {
			string content;
					FileStream stream;
					Encoding encoding;
					content="";
					stream = new FileStream(path,FileMode.Open,FileAccess.Read);
					try {
						// GetEncoding leaves the stream at offset 0, so the reader starts from the
						// first byte.
						encoding = GetEncoding(stream,Encoding.Default);
						StreamReader reader = new StreamReader(stream,encoding);
						content=reader.ReadToEnd();
						reader.Close();
					} finally {
						stream.Close();
					}
					return content;
		}

		public bool WriteText(string path,string content) {
			return WriteText(path,content,Encoding.Default);
		}

		public bool WriteText(string path,string content,Encoding encoding) {
			string directory;
					directory = new FileInfo(path).DirectoryName;
					if (!Directory.Exists(directory)) {
						Directory.CreateDirectory(directory);
					}
					// FileMode.Create truncates an existing file, so the old content is replaced
					// rather than appended to.
					FileStream stream = new FileStream(path,FileMode.Create,FileAccess.Write);
					try {
						StreamWriter writer = new StreamWriter(stream,encoding);
						writer.Flush();
						writer.Write(content);
						writer.Flush();
						writer.Close();
					} finally {
						stream.Close();
					}
					return true;
		}

		/// <summary>
		/// FE FF gives big-endian UTF-16, FF FE gives UTF-16 unless the third byte is FF, and EF BB
		/// BF gives UTF-8. Anything else, a null stream or a file under two bytes keeps
		/// defaultEncoding. For example, FF FE 41 00 yields Encoding.Unicode, while FF FE FF keeps
		/// the default.
		/// </summary>
		public Encoding GetEncoding(FileStream stream,Encoding defaultEncoding) {
			Encoding encoding;
					byte second,third;
					long origin;
					encoding=defaultEncoding;
					if (stream!=null) {
						if (stream.Length>=2) {
							third=0;
							origin=stream.Seek(0,SeekOrigin.Begin);
							stream.Seek(0,SeekOrigin.Begin);
							byte first = Convert.ToByte(stream.ReadByte());
							second=Convert.ToByte(stream.ReadByte());
						if (stream.Length >=3) third=Convert.ToByte(stream.ReadByte());
						if (stream.Length >= 4)  Convert.ToByte(stream.ReadByte());
						if (first == 0xfe && second == 0xff) encoding=System.Text.Encoding.BigEndianUnicode;
						if (first == 0xff && second == 0xfe && third != 0xff) encoding=System.Text.Encoding.Unicode;
						if (first == 0xef) {
							if (second == 0xbb) {
								if (third == 0xbf) encoding=System.Text.Encoding.UTF8;
							}
						}
						// origin holds the result of the seek to 0, so this returns the stream to
						// its start.
						stream.Seek(origin, SeekOrigin.Begin);
						}
					}
					return encoding;
		}
		#endregion 从文件加载结束

		public string FileToBase64(string path) {
			FileStream stream;
					stream=new FileStream(path, FileMode.Open, FileAccess.Read);
					try {
						byte[] data=new byte[stream.Length];
						BinaryReader reader=new BinaryReader(stream);
						reader.Read(data, 0, (int)stream.Length);
						string base64=Convert.ToBase64String(data);
						reader.Close();
						return base64;
					} finally {
						stream.Close();
					}
		}

		public bool Base64ToFile(string base64,string path) {
			bool result;
					FileStream stream;
					result=true;
					// The file is created before decoding, so invalid Base64 leaves an empty file
					// and returns false.
					stream = new FileStream(path,FileMode.Create);
					BinaryWriter writer = new BinaryWriter(stream);
					try {
						byte[] data=Convert.FromBase64String(base64);
						writer.Write(data,0,data.Length);
					} catch {
						result=false;
					} finally {
						writer.Flush();
						stream.Close();
					}
					return result;
		}
	}
}
