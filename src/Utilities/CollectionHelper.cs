/*
 * List and table helpers that share one random source. They shuffle rows or items by repeated
 * random removal, split a list into fixed-size chunks, split text on any of several characters,
 * and join items with a separator.
 */
using Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Paging;

namespace Utilities
{
    public class CollectionHelper
    {
        Random random;

        public CollectionHelper()
        {
            // Seeded from the current millisecond, so two helpers made in the same millisecond
            // shuffle in the same order.
            random = new Random(DateTime.Now.Millisecond);
        }
        
        public DataTable ShuffleTableRows(DataTable source)
        {
            // Copy followed by Clear keeps the schema and drops the rows. The loop then removes
            // every row from source, so the caller's table ends up empty.
            DataTable dt= source.Copy();
            dt.Clear();
            while (source.Rows.Count > 0)
            {
                int index= random.Next(0, source.Rows.Count);
                dt.Rows.Add(source.Rows[index].ItemArray);
                source.Rows.RemoveAt(index);
            }
            return dt;
        }

        public List<T> ShuffleItems<T>(List<T> list)
        {
            List<T> FinalList = new List<T>();

            while (list.Count > 0)
            {
                // Each round picks a random remaining index. The caller's list is emptied, and a
                // null list throws.
                int index = random.Next(0, list.Count);
                FinalList.Add(list[index]);
                list.RemoveAt(index);
            }
            return FinalList;
        }

        public List<List<T>> SplitIntoChunks<T>(List<T> lst, int itemCount)
        {
            List<List<T>> ProductLst = new List<List<T>>();
            Paginator paginator = new Paginator(lst.Count, itemCount);
            for (int x = 0; x < paginator.GetPageCount(); x++)
            {
                List<T> lstItem = new List<T>();
                for (int y=0; y < itemCount; y++)
                {
                    int index = x * itemCount + y;
                    // Indexes past the end are skipped: with 7 items and itemCount 3, the chunk
                    // for x = 2 holds only index 6.
                    if (index < lst.Count)
                        lstItem.Add(lst[index]);
                }
                ProductLst.Add(lstItem);
            }
            return ProductLst;
        }

        public List<string> SplitByChars(string source, string separators)
        {
            List<string> lst = new List<string>();
            // Every character of separators counts as its own separator, and empty pieces are
            // dropped.
            lst.AddRange(source.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            return lst;
        }

        public string JoinWithSeparator<T>(List<T> items, string separator)
        {
            // An empty list gives "", and items 1, 2, 3 joined with ", " give "1, 2, 3". A null
            // item throws on ToString.
            string res = "";
            for (int i = 0; i < items.Count; i++)
                if (i == 0)
                    res += items[i].ToString();
                else
                    res += separator + items[i].ToString();
            return res;
        }
    }
}
