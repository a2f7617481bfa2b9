/*
 * Collects the files in a folder that match one or more wildcard filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace FileSearch
{
    public class FileFinder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> FindFiles(string folder, string filters, SearchOption option)
        {
            List<string> files = new List<string>();
            // Filters are separated by ';' with empty pieces skipped, so "*.txt;;*.log" runs two
            // searches. Results keep the filter order, and a file matching two filters is listed
            // twice.
            foreach (string filter in filters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                // Directory.GetFiles throws if the folder does not exist.
                foreach (string file in Directory.GetFiles(folder, filter, option))
                    files.Add(file);
            }
            return files;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScanDirectories(string folder)
        {
            Directory.GetDirectories(folder, "*.*", SearchOption.AllDirectories);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessFiles(List<string> files, string folder, string filter)
        {
        }
    }
}
