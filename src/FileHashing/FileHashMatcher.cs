/*
 * Computes uppercase hex digests of files on disk and compares them with expected strings.
 * GetFileHash is the building block: VerifyFileHash and ComputeListHash call it, and the list hash
 * in turn feeds VerifyListHash and the pattern methods. BuildSearchPattern and MatchHashPattern
 * work as a pair. The first encodes a list of names together with a hash of their files. The
 * second splits that text back apart and checks the hash against the current files under the same
 * prefix.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace FileHashing
{
    public class FileHashMatcher
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFileHash(string path)
        {
            // A missing path returns this empty string rather than throwing.
            string md5_sum = "";
            if (File.Exists(path))
            {
                // BitConverter gives uppercase byte pairs joined by dashes; removing the dashes
                // leaves 32 hex characters for MD5's 16 bytes.
                md5_sum = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(File.ReadAllBytes(path)));
                md5_sum = md5_sum.Replace("-", "");
            }
            return md5_sum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCombinedHash(string path)
        {
            string md5_sha1_sum = "";
            if (File.Exists(path))
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                string md5_sum = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path)));
                // The file is read a second time to feed SHA-1.
                string sha1_sum = BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(path)));
                string md5_hex = md5_sum.Replace("-", "");
                sha1_sum = sha1_sum.Replace("-", "");
                // SHA-1 yields 20 bytes, which is 40 hex characters, so this keeps the first 32,
                // giving a combined result of 32 + 1 + 32 = 65 characters.
                if (sha1_sum.Length > 32) sha1_sum = sha1_sum.Substring(0, 32);
                md5_sha1_sum = (md5_hex + "-" + sha1_sum);
            }
            return md5_sha1_sum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerifyFileHash(string path, string md5_sum)
        {
            bool result = false;
            // The comparison is ordinal and case-sensitive, so lowercase hex will not match the
            // uppercase digest.
            if (GetFileHash(path) == md5_sum)
                result = true;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ComputeListHash(string[] paths)
        {
            string hashList = "";
            for (int k = 0; k < paths.Length; k++)
            {
                // Each digest is followed by a CRLF, so the order of paths changes the result, and
                // a missing file contributes only the CRLF.
                hashList = (hashList + GetFileHash(paths[k]) + "\r\n");
            }
            // The UTF-8 bytes of the joined text are hashed again; an empty array hashes zero
            // bytes.
            return BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(hashList))).Replace("-", "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool VerifyListHash(string[] paths, string md5)
        {
            bool result = false;
            if (ComputeListHash(paths) == md5)
                result = true;
            return result;
        }

        /// <summary>
        /// Builds "name1?name2?*HASH". The hash covers the files with prefix put before each name,
        /// while the names in the pattern stay unprefixed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BuildSearchPattern(string prefix, string[] files)
        {
            string result = "";
            for (int j = 0; j < files.Length; j++)
            {
                result = (result + files[j] + "?");
            }
            // This rewrites the caller's array in place, so after the call it holds the prefixed
            // paths.
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = (prefix + files[i]);
            }
            result = (result + "*" + ComputeListHash(files));
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MatchHashPattern(string prefix, string pat)
        {
            // Names must not contain '*' or '?', and a pattern without '*' makes pair[1] throw
            // IndexOutOfRangeException.
            string[] pair = pat.Split('*');
            // RemoveEmptyEntries drops the empty piece after the trailing '?', so "a?b?" gives {a,
            // b}.
            string[] files = pair[0].Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
            for (int p = 0; p < files.Length; p++)
            {
                // Prefixing mirrors BuildSearchPattern, so the hash is recomputed over the same
                // paths it was built from.
                files[p] = (prefix + files[p]);
            }
            return VerifyListHash(files, pair[1]);
        }
    }
}
