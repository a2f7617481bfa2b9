/*
 * Keeps a short in-memory list of recent messages and pops each message up as it arrives.
 * RecordEntry shows the popup and, when asked, stores a timestamp with the text, dropping the
 * oldest entry past the limit. ShowHistory opens a new history window on each call and passes it
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageHistory;
using MessagePopup;

namespace App.History
{
    public class UsageHistory
    {

        private MessageHistoryForm _historyForm;
        /// <summary>
        /// With 6, adding a seventh entry removes index 0, so only the six most recent are kept.
        /// </summary>
        private int _maxEntries = 6;//暂存条数

        private List<string[]> _entries = new List<string[]>();

        public void ShowHistory()
        {
            _historyForm = new MessageHistoryForm();
            _historyForm.Show();
            _historyForm.AddMessages(_entries);
        }
        public void RecordEntryFromArray(String[] entry)
        {
            // The array needs at least two elements, or an IndexOutOfRangeException is thrown.
            // Entries added this way are always recorded.
            RecordEntry(entry[0], entry[1], true);
        }

        public void RecordEntry(String title, String text, Boolean record)
        {
            String[] entry;
            if (record)
            {
                entry = new String[2];
                // Only the time and the text are stored; the title appears only in the popup.
                entry[0] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                entry[1] = text;
                _entries.Add(entry);
                if (_entries.Count > _maxEntries) _entries.RemoveAt(0);
            }
            // The popup is shown whether or not the entry is recorded.
            new MessageForm().ShowMessage(title, text);
        }

        internal static bool IsRecordingEnabled()
        {
            return true;
        }

        internal static bool IsLimitReached()
        {
            return false;
        }

        internal static void ShowControl(object s)
        {
            ((Control)s).Show();
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static void RemoveEntryAt(object s, int index)
        {
            ((List<string[]>)s).RemoveAt(index);
        }

    }
}
