using System;
using System.ComponentModel;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    /// <summary>
    /// Base of the storage management pages: a toolbar to shrink the selected database or file
    /// and a filter box. A page says what is selected and applies the
    /// filter.
    /// </summary>
    public partial class BaseControlWithToolBar : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// The action that opens the shrink editor for a database or a database file.
        /// </summary>
        private const string ShrinkActionName = "Quest.Toad.SqlServer.Doe.Databases.Shrink.ShrinkEditForm.Alter";

        protected IConnection _connection;

        public BaseControlWithToolBar()
        {
            InitializeComponent();

            barButtonShrinkDatabase.Glyph = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[609];
            barButtonShrinkFile.Glyph = Quest.Toad.Controls.GlobalImageListManager.ImageList.Images[609];
        }

        /// <summary>
        /// True while the page waits for data and should be refreshed when shown.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool WaitingForRefresh { get; set; }

        /// <summary>
        /// The selected database; empty when none.
        /// </summary>
        protected virtual string GetSelectedDatabase()
        {
            return string.Empty;
        }

        /// <summary>
        /// The logical name of the selected file; empty when a database or nothing is selected.
        /// </summary>
        protected virtual string GetSelectedFileName()
        {
            return string.Empty;
        }

        /// <summary>
        /// The type of the selected file (0 data, 1 log, 2 filestream, 4 full-text); -1 when no
        /// file is selected.
        /// </summary>
        protected virtual int GetSelectedFileType()
        {
            return -1;
        }

        /// <summary>
        /// Shows only the databases whose name contains the text.
        /// </summary>
        protected virtual void FIlterTextChanged(string filterValue)
        {
        }

        /// <summary>
        /// Enables or disables the toolbar, e.g. while the page loads.
        /// </summary>
        protected void EnableBarItems(bool enable)
        {
            barButtonShrinkDatabase.Enabled = enable;
            barButtonShrinkFile.Enabled = enable;
            textEditFilter.Enabled = enable;
        }

        private void BarButtonShrinkDatabaseItemClick(object sender, ItemClickEventArgs e)
        {
            string database = GetSelectedDatabase();
            if (_connection == null || string.IsNullOrEmpty(database))
            {
                ShowNothingSelected(Global.GetString(typeof(BaseControlWithToolBar), "Select a database to shrink."));
                return;
            }
            OpenShrinkEditor(DatabaseTrl.GetDatabaseTrl(_connection, database));
        }

        private void BarButtonShrinkFileItemClick(object sender, ItemClickEventArgs e)
        {
            string database = GetSelectedDatabase();
            string fileName = GetSelectedFileName();
            // Only data and log files can be shrunk.
            int fileType = GetSelectedFileType();
            if (_connection == null || string.IsNullOrEmpty(database) || string.IsNullOrEmpty(fileName) || (fileType != 0 && fileType != 1))
            {
                ShowNothingSelected(Global.GetString(typeof(BaseControlWithToolBar), "Select a data or log file to shrink."));
                return;
            }

            DBFileChildTrl fileTrl = DBFileChildTrl.GetTrl(_connection, database, fileName);
            if (fileTrl != null)
            {
                OpenShrinkEditor(fileTrl);
            }
        }

        private static void OpenShrinkEditor(ITrl trl)
        {
            ActionEntry entry = ActionManager.GetActionByName(ShrinkActionName);
            if (entry != null)
            {
                BaseDoeForm.Alter(entry, new ITrl[] { trl });
            }
        }

        private static void ShowNothingSelected(string text)
        {
            ConfirmationForm.Show(Global.GetString(typeof(BaseControlWithToolBar), "Storage Management"), text);
        }

        private void TextEditFilterEditValueChanged(object sender, EventArgs e)
        {
            FIlterTextChanged(textEditFilter.Text);
        }
    }
}
