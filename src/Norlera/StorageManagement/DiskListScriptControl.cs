using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    /// <summary>
    /// Shows the script of the pending file moves and runs it step by step: take the databases
    /// offline, move the files (done by the user), modify the file metadata and bring the
    /// databases online. The session remembers the step reached.
    /// </summary>
    public partial class DiskListScriptControl : Quest.Toad.Controls.BaseUserControl
    {
        private static readonly Regex BlockComment = new Regex(@"/\*.*?\*/", RegexOptions.Singleline);
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        private FileChangesSession _session;
        private FileChangesCollection _fileChanges;
        private IConnection _connection;

        public DiskListScriptControl()
        {
            InitializeComponent();
            UpdateButtons();
        }

        /// <summary>
        /// Binds the control to the session of a connection; the script follows the changes.
        /// </summary>
        public void Init(FileChangesSession session, FileChangesCollection fileChanges, IConnection connection)
        {
            if (_fileChanges != null)
            {
                _fileChanges.Changed -= FileChangesChanged;
            }

            _session = session;
            _fileChanges = fileChanges;
            _connection = connection;
            _fileChanges.Changed += FileChangesChanged;

            UpdateScript();
        }

        private void FileChangesChanged(object sender, FileChangesEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new FileChangesEventHandler(FileChangesChanged), sender, e);
                return;
            }
            UpdateScript();
        }

        private void UpdateScript()
        {
            memoScript.Text = _fileChanges != null ? _fileChanges.GetScript() : string.Empty;
            UpdateButtons();
        }

        /// <summary>
        /// Each step can run only after the one before it.
        /// </summary>
        private void UpdateButtons()
        {
            bool hasChanges = _fileChanges != null && _fileChanges.Count > 0 && _connection != null;
            RequiresAction step = _session != null ? _session.CurrentStep : RequiresAction.None;

            buttonOffline.Enabled = hasChanges && step == RequiresAction.None;
            buttonFilesMoved.Enabled = hasChanges && step == RequiresAction.DatabasesOffline;
            buttonModifyFiles.Enabled = hasChanges && step == RequiresAction.FileMoved;
            buttonOnline.Enabled = hasChanges && step == RequiresAction.FilesModified;
            buttonCancelAll.Enabled = hasChanges;
            labelStep.Text = StepText(step);
        }

        private static string StepText(RequiresAction step)
        {
            switch (step)
            {
                case RequiresAction.DatabasesOffline:
                    return Global.GetString(typeof(DiskListScriptControl), "The databases are offline. Move the files, then confirm.");
                case RequiresAction.FileMoved:
                    return Global.GetString(typeof(DiskListScriptControl), "The files are moved. Modify the file metadata.");
                case RequiresAction.FilesModified:
                    return Global.GetString(typeof(DiskListScriptControl), "The metadata is modified. Bring the databases online.");
                default:
                    return string.Empty;
            }
        }

        private void ButtonOfflineClick(object sender, EventArgs e)
        {
            RunStep(_fileChanges.GenerateOfflineScript(), RequiresAction.DatabasesOffline);
        }

        private void ButtonFilesMovedClick(object sender, EventArgs e)
        {
            // Moving the files is the user's part; the step only records it.
            _session.CurrentStep = RequiresAction.FileMoved;
            UpdateButtons();
        }

        private void ButtonModifyFilesClick(object sender, EventArgs e)
        {
            RunStep(_fileChanges.GenerateModifyFilesScript(), RequiresAction.FilesModified);
        }

        private void ButtonOnlineClick(object sender, EventArgs e)
        {
            if (RunStep(_fileChanges.GenerateOnlineScript(), RequiresAction.DatabasesOnline))
            {
                // The session is finished: its changes are done and nothing is left to keep.
                _fileChanges.Clear();
            }
        }

        private void ButtonCancelAllClick(object sender, EventArgs e)
        {
            _fileChanges.Clear();
        }

        /// <summary>
        /// Runs the script batch by batch and records the step when all batches succeed.
        /// </summary>
        private bool RunStep(string script, RequiresAction step)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                foreach (string batch in SplitBatches(script))
                {
                    using (IDbCommand command = _connection.CreateCommand(batch))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                _session.CurrentStep = step;
                return true;
            }
            catch (Exception ex)
            {
                ConfirmationForm.Show(Global.GetString(GetType(), "Storage Management"), ex.Message);
                return false;
            }
            finally
            {
                Cursor = Cursors.Default;
                UpdateButtons();
            }
        }

        /// <summary>
        /// The batches of a script: comments are dropped (they hold the commented move commands)
        /// and GO lines separate the batches.
        /// </summary>
        private static List<string> SplitBatches(string script)
        {
            List<string> batches = new List<string>();
            string text = BlockComment.Replace(script ?? string.Empty, string.Empty);
            foreach (string part in BatchSeparator.Split(text))
            {
                string batch = RemoveLineComments(part).Trim();
                if (batch.Length > 0)
                {
                    batches.Add(batch);
                }
            }
            return batches;
        }

        private static string RemoveLineComments(string text)
        {
            return Regex.Replace(text, @"^\s*--.*$", string.Empty, RegexOptions.Multiline);
        }
    }
}
