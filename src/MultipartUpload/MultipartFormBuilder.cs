/*
 * Builds a multipart/form-data request body as one byte array. Callers fill TextFields and
 * FileFields with (name, value) or (name, path) pairs, then call BuildMultipartBody. It writes
 * every text part first, encoded with TextEncoding, then each file part with code page 1252
 * headers and the file's raw bytes from ReadFileBytes, then the closing boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MultipartUpload
{
    public class MultipartFormBuilder
    {
        public Encoding TextEncoding;

        private string boundary;

        /// <summary>
        /// Index 0 is the field name and index 1 is its value; an array with fewer than two
        /// elements makes BuildMultipartBody throw.
        /// </summary>
        public List<string[]> TextFields;

        /// <summary>
        /// Index 1 serves as both the filename in the part header and the path read from disk.
        /// </summary>
        public List<string[]> FileFields;

        public MultipartFormBuilder()
        {
            TextEncoding = Encoding.Default;
            boundary = "---------------------------7d82af228002fc";
            TextFields = new List<string[]>();
            FileFields = new List<string[]>();
        }

        private byte[] ReadFileBytes(string path)
        {
            // An empty path gives a file part with no content instead of opening a file.
            if (path == "")
            {
                return new byte[0];
            }
            FileInfo fileInfo = new FileInfo(path);
            Stream stream = fileInfo.OpenRead();
            try
            {
                byte[] array = new byte[fileInfo.Length];
                // Convert.ToInt32 throws OverflowException for files over Int32.MaxValue bytes.
                stream.Read(array, 0, Convert.ToInt32(fileInfo.Length));
                return array;
            }
            finally
            {
                stream.Close();
            }
        }

        public byte[] BuildMultipartBody()
        {
            MemoryStream output = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(output);
            Encoding latin = Encoding.GetEncoding(1252);
            string text = "";
            // All text parts are joined into one string so that a single GetBytes call encodes
            // them with TextEncoding.
            for (int index = 0; index < TextFields.Count; index++)
            {
                text = text + "--" + boundary + "\r\n";
                text = text + "Content-Disposition: form-data; name=\"" + TextFields[index][0] + "\"\r\n\r\n";
                text = text + TextFields[index][1] + "\r\n";
            }
            binaryWriter.Write(TextEncoding.GetBytes(text));
            for (int fileIndex = 0; fileIndex < FileFields.Count; fileIndex++)
            {
                binaryWriter.Write(latin.GetBytes("--" + boundary + "\r\n"));
                binaryWriter.Write(latin.GetBytes(string.Concat("Content-Disposition: form-data; name=\"", FileFields[fileIndex][0], "\"; filename=\"", FileFields[fileIndex][1], "\"\r\n")));
                binaryWriter.Write(latin.GetBytes("Content-Type:  image/pjpeg\r\n\r\n"));
                binaryWriter.Write(ReadFileBytes(FileFields[fileIndex][1]));
                binaryWriter.Write(latin.GetBytes("\r\n"));
            }
            // The closing boundary is written even when both lists are empty, so the body is then
            // only this line.
            binaryWriter.Write(latin.GetBytes("--" + boundary + "--\r\n"));
            byte[] result = new byte[output.Length];
            // The writer leaves the position at the end, so rewinding is needed to copy the whole
            // stream into result.
            output.Position = 0L;
            output.Read(result, 0, Convert.ToInt32(output.Length));
            return result;
        }
    }
}
