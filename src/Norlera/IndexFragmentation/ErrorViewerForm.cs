using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    /// <summary>
    /// Lists the errors met while checking the fragmentation of several databases, one row per
    /// database, with the full text of the selected error below.
    /// </summary>
    public partial class ErrorViewerForm : BaseModalForm
    {
        private readonly List<ErrorRecord> _records = new List<ErrorRecord>();

        public ErrorViewerForm()
        {
            InitializeComponent();
            listErrors.SmallImageList = Global.ImageList;
        }

        /// <summary>
        /// Shows the errors, keyed by database name, in a modal window.
        /// </summary>
        public static void ShowErrors(IConnection connection, Dictionary<string, Exception> errors)
        {
            using (ErrorViewerForm form = new ErrorViewerForm())
            {
                form.Init(connection, errors);
                form.ShowDialog();
            }
        }

        private void Init(IConnection connection, Dictionary<string, Exception> errors)
        {
            _records.Clear();
            listErrors.BeginUpdate();
            try
            {
                listErrors.Items.Clear();
                foreach (KeyValuePair<string, Exception> error in errors)
                {
                    ErrorRecord record = new ErrorRecord(connection, error.Key, error.Value);
                    _records.Add(record);

                    ListViewItem item = new ListViewItem(record.DatabaseName);
                    item.ImageIndex = GetImageIndex(record);
                    item.SubItems.Add(record.ErrorText);
                    item.Tag = record;
                    listErrors.Items.Add(item);
                }
            }
            finally
            {
                listErrors.EndUpdate();
            }

            if (listErrors.Items.Count > 0)
            {
                listErrors.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// The database's icon; a database that can't be read any more shows none.
        /// </summary>
        private static int GetImageIndex(ErrorRecord record)
        {
            try
            {
                return record.ImageIndex;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private void ListErrorsSelectedIndexChanged(object sender, EventArgs e)
        {
            ErrorRecord record = listErrors.SelectedItems.Count > 0 ? listErrors.SelectedItems[0].Tag as ErrorRecord : null;
            memoError.Text = record != null ? record.ErrorText : string.Empty;
        }
    }
}
