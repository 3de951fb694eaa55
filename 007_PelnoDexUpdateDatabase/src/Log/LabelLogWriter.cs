/*
 * Keeps every logged item in memory and mirrors it on a form. Each logged or error item becomes
 * the label's text. Errors are also appended as red rows to the error list, scrolled into view,
 * and flag the second tab page with an error icon. Each error row's Tag holds the index of its
 * item in LogItems, so double-clicking a row opens a detail dialog for that exact item. Clear
 * empties both lists and removes the tab icon.
 */
using System.Collections.Generic;
using Veltatec.Base.Logger;
using System;
using System.Drawing;
using PelnoDex.Update.Database.Forms.Updates;
using System.Windows.Forms;

namespace PelnoDex.Update.Database.Log
{
    public class LabelLogWriter : ILogWriter
    {
        public List<ILogItem> LogItems
        {
            get;
        }

        public Label Label
        {
            get;
        }

        public ListView ListViewError
        {
            get;
        }


        public TabControl TabPanel
        {
            get;
        }

        public LabelLogWriter(Label label, ListView listBoxError, TabControl tabPanel)
        {
            LogItems = new List<ILogItem>();
            Label = label;
            ListViewError = listBoxError;
            ListViewError.DoubleClick -= OnDoubleClick;
            ListViewError.DoubleClick += OnDoubleClick;
            ListViewError.Items.Clear();
            TabPanel = tabPanel;
            // The image list holds one image, the error icon at index 0, which WriteError and
            // Clear select through ImageIndex.
            ImageList imgList = new ImageList();
            imgList.Images.Add("error", SystemIcons.Error.ToBitmap());
            tabPanel.ImageList = imgList;
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            var list = sender as ListView;
            // The first selected row's Tag is its item's index into LogItems, as set in
            // WriteError.
            ILogItem item = LogItems[(int)list.SelectedItems[0].Tag];
            FrmLogDetail frmLogDetail = new FrmLogDetail(item);
            frmLogDetail.ShowDialog();
        }

        #region ILogWriter Members

        public void WriteLog(ILogItem log)
        {
            LogItems.Add(log);
            Label.Text = log.LogMessage;
        }

        public void WriteWarning(ILogItem log)
        {
        }

        public void WriteError(ILogItem log)
        {
            LogItems.Add(log);
            Label.Text = log.LogMessage;
            ListViewError.Items.Add(new ListViewItem(log.LogMessage)
            {
                Tag = LogItems.Count - 1
            });
            ListViewError.Items[ListViewError.Items.Count - 1].ForeColor = Color.Red;
            ListViewError.Items[ListViewError.Items.Count - 1].EnsureVisible();
            // Index 0 is the error icon added in the constructor.
            TabPanel.TabPages[1].ImageIndex = 0;
        }

        public void WriteError(String log)
        {
            WriteError(new LogItem()
            {
                LogMessage = log
            });
        }

        public void Clear()
        {
            LogItems.Clear();
            ListViewError.Items.Clear();
            // ImageIndex -1 shows no image on the tab.
            TabPanel.TabPages[1].ImageIndex = -1;

        }


        #endregion
    }
}
