/*
 * Shows log entries in Windows Forms list views and keeps each ILogItem in LogItems, tagging every
 * row with that item's index so a double-click opens FrmLogDetail for it. WriteError(string) marks
 * the latest item and row as failed and adds a red error row. Clear empties the list and both
 * views together so tags and indexes stay aligned.
 */
using PelnoDex.Update.Database.Forms.Updates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Logger;

namespace PelnoDex.Update.Database.Log
{
    public class ListViewLogWriter : ILogWriter
    {
        public System.Threading.Thread Thread { get; set; }
        public List<ILogItem> LogItems { get; private set; }

        private ListView ListViewLog { get; set; }
        private ListView ListViewError { get; set; }

        public ListViewLogWriter(ListView listBoxLog)
        {
            LogItems = new List<ILogItem>();

            ListViewLog = listBoxLog;
            ListViewLog.DoubleClick -= OnDoubleClick;
            ListViewLog.DoubleClick += OnDoubleClick;

            // Without a separate error view, errors go to the log view. Removing before adding
            // leaves exactly one DoubleClick handler, even though both properties hold the same
            // view.
            ListViewError = listBoxLog;
            ListViewError.DoubleClick -= OnDoubleClick;
            ListViewError.DoubleClick += OnDoubleClick;
        }

        public ListViewLogWriter(ListView listBoxLog, ListView listBoxError)
            : this(listBoxLog)
        {
            ListViewError = listBoxError;
            ListViewError.Items.Clear();
            ListViewError.DoubleClick -= OnDoubleClick;
            ListViewError.DoubleClick += OnDoubleClick;
        }

        public void WriteLog(ILogItem log)
        {
            LogItems.Add(log);
            ListViewLog.Items.Add(new ListViewItem(log.LogMessage) { Tag = LogItems.Count - 1 });
            ListViewLog.Items[ListViewLog.Items.Count - 1].EnsureVisible();
        }

        public void WriteError(string log)
        {
            // Needs an earlier WriteLog, because Last() throws on an empty list. For example,
            // after three WriteLog calls the error is stored on item 2, the third row turns red,
            // and the new error row is tagged 2.
            LogItems.Last().Error = log;
            ListViewLog.Items[ListViewLog.Items.Count - 1].ForeColor = System.Drawing.Color.Red;
            ListViewLog.Items[ListViewLog.Items.Count - 1].EnsureVisible();

            ListViewError.Items.Add(new ListViewItem(log) { Tag = LogItems.Count - 1 });
            ListViewError.Items[ListViewError.Items.Count - 1].ForeColor = System.Drawing.Color.Red;
            ListViewError.Items[ListViewError.Items.Count - 1].EnsureVisible();
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            var frmLogDetail = new FrmLogDetail(LogItems[(int)listView.SelectedItems[0].Tag]);
            frmLogDetail.ShowDialog();
        }

        public void Clear()
        {
            LogItems.Clear();
            ListViewLog.Items.Clear();
            ListViewError.Items.Clear();
        }

        public void WriteError(ILogItem log)
        {
            
        }

        public void WriteWarning(ILogItem log)
        {
            
        }
    }
}
