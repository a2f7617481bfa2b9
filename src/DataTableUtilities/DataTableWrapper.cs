/*
 * Wraps a DataTable that works as a lookup table: column 0 holds the key and later columns hold
 * values. Every lookup scans the rows in order and uses the first row whose column 0 text equals
 * the key. The List<string[]> constructor builds such a table, named "nv", with columns n, v1..vk.
 * The Add/Fill methods add columns to another table and fill each row by looking up one of that
 * row's own cells here. GetDistinctValues joins the distinct cell text of a caller's table with
 * commas. Table must be set before any lookup runs.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.UI;

namespace DataTableUtilities
{
    public class DataTableWrapper
    {
        public DataTable Table;
        public DataTableWrapper()
        {
        }

        /// <summary>
        /// The column count comes from the first array: an array of length 3 gives columns n, v1
        /// and v2. Every array is then added as one row, so a later array longer than the first
        /// makes Rows.Add throw.
        /// </summary>
        public DataTableWrapper(List<string[]> nv)
        {
            DataTable nvTable = new DataTable("nv");
            nvTable.Columns.Add("n");
            // An empty list still yields the n and v1 columns, so GetRowValues returns a
            // one-element array.
            if (nv.Count == 0)
            {
                nvTable.Columns.Add("v1");
            }
            else
            {
                int vCount = nv[0].Length - 1;
                for (int i = 1; i <= vCount; i++)
                {
                    nvTable.Columns.Add("v" + i);
                }
                for (int i = 0; i < nv.Count; i++)
                {
                    nvTable.Rows.Add(nv[i]);
                }
            }
            this.Table = nvTable;
        }

        public DataTableWrapper(DataTable dt)
        {
            this.Table = dt;
        }

        public void SetTable(DataTable dt)
        {
            this.Table = dt;
        }


        /// <summary>
        /// Returns the column 1 text of the first row whose key matches, or "" when no row matches.
        /// </summary>
        public string LookupValue(string itemName)
        {
            string value = "";
            int rowCount = Table.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                DataRow row = Table.Rows[i];
                if (row[0].ToString() != itemName)
                {
                    continue;
                }
                value = row[1].ToString();
                break;
            }
            return value;
        }


        /// <summary>
        /// The array has one slot per value column; with columns n, v1 and v2, a missing key yields
        /// ["", ""].
        /// </summary>
        public string[] GetRowValues(string itemName)
        {
            int count = Table.Columns.Count - 1;
            string[] values = new string[count];
            int rowCount = Table.Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                DataRow row = Table.Rows[i];
                if (row[0].ToString() != itemName)
                {
                    continue;
                }
                for (int j = 0; j < count; j++)
                {
                    values[j] = row[j + 1].ToString();
                }
                break;
            }
            // A matched row fills every slot with ToString results, so a null first slot means no
            // row matched.
            if (count > 0 && values[0] == null)
            {
                for (int j = 0; j < count; j++)
                {
                    values[j] = "";
                }
            }
            return values;
        }


        /// <summary>
        /// Modifies dt in place and returns it; adding a column name dt already has throws
        /// DuplicateNameException.
        /// </summary>
        public DataTable FillColumnFromLookup(DataTable dt, string strWhere, string toCloumn)
        {
            dt.Columns.Add(new DataColumn(toCloumn));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                row[toCloumn] = LookupValue(row[strWhere].ToString());
            }
            return dt;
        }

        public DataTable AddLookupColumn(DataTable dt, string strWhere, string toCloumn)
        {
            return AddLookupColumns(dt, strWhere, new string[] { toCloumn });
        }

        /// <summary>
        /// Name j receives value column j+1 of the matched row, so toCloumn must not list more
        /// names than this table has value columns.
        /// </summary>
        public DataTable AddLookupColumns(DataTable dt, string strWhere, string[] toCloumn)
        {
            for (int i = 0; i < toCloumn.Length; i++)
            {
                dt.Columns.Add(new DataColumn(toCloumn[i]));
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                string[] values = GetRowValues(row[strWhere].ToString());
                for (int j = 0; j < toCloumn.Length; j++)
                {
                    row[toCloumn[j]] = values[j];
                }
            }
            return dt;
        }


        public string GetDistinctCsv(DataTable dt, string name)
        {
            return GetDistinctValues(dt, new string[] { name });
        }

        /// <summary>
        /// Gathers distinct cell text across all named columns in first-seen order; cells "a", "b",
        /// "a" give "a,b", and an empty table gives "".
        /// </summary>
        public string GetDistinctValues(DataTable dt, string[] name)
        {
            string result = "";
            List<string> distinctValues = new List<string>();
            for (int k = 0; k < name.Length; k++)
            {
                string columnName = name[k];
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    string value = row[columnName].ToString();
                    if (distinctValues.Contains(value))
                    {
                        continue;
                    }
                    distinctValues.Add(value);
                }
            }
            for (int i = 0; i < distinctValues.Count; i++)
            {
                // The first item gets no leading comma.
                if (i != 0)
                {
                    result += "," + distinctValues[i];
                }
                else
                {
                    result += distinctValues[i];
                }
            }
            return result;
        }

    }
}
