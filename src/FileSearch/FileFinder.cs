using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace FileSearch
{
    public class FileFinder
    {
        /// <summary>
        /// Filters are separated by ';' and empty entries are dropped. A file matching several
        /// filters is added once per filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> FindFiles(string s, string filters, SearchOption option)
        {
            List<string> files = new List<string>();
            foreach (string filter in filters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string file in Directory.GetFiles(s, filter, option))
                    files.Add(file);
            }
            return files;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScanDirectories(string s)
        {
            Directory.GetDirectories(s, "*.*", SearchOption.AllDirectories);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessFiles(List<string> files, string s, string filter)
        {
        }
    }
}
