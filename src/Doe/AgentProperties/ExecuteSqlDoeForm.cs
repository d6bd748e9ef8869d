/*
 * Shows a SQL script read-only in a modal dialog and, when the user presses Execute, runs it on
 * the given connection one batch at a time. ExecuteScript is the only way in: it builds the
 * dialog, shows it, disposes it and returns OK only after every batch has run, or Cancel. The
 * click handler splits the stored script with SplitBatches and sends each batch to the connection
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    /// <summary>
    /// The dialog that shows a script and runs it on the connection when the user confirms. The
    /// script is run batch by batch (split at the batch separator lines); an error is shown and
    /// the dialog stays open. ExecuteScript returns OK once the script has run.
    /// </summary>
    public class ExecuteSqlDoeForm : BaseFormModal
    {
        private readonly IConnection _connection;
        private readonly string _script;
        private readonly TextBox _textScript;

        private ExecuteSqlDoeForm(IConnection connection, string script)
        {
            _connection = connection;
            // A null script is kept as empty, so SplitBatches yields no batch and Execute closes
            // the dialog with OK without running anything.
            _script = script ?? string.Empty;
            Text = Global.GetString(typeof(ExecuteSqlDoeForm), "Execute SQL");
            ClientSize = new Size(560, 360);
            StartPosition = FormStartPosition.CenterParent;

            _textScript = new TextBox();
            _textScript.Multiline = true;
            _textScript.ReadOnly = true;
            _textScript.ScrollBars = ScrollBars.Both;
            _textScript.WordWrap = false;
            _textScript.Font = new Font(FontFamily.GenericMonospace, 9f);
            _textScript.Location = new Point(8, 8);
            _textScript.Size = new Size(544, 308);
            _textScript.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // CRLF is folded to LF first so the second replace does not double the carriage
            // return; every LF then becomes the newline the multiline box needs. Only the
            // displayed copy changes, and _script is run as given.
            _textScript.Text = _script.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);

            Button buttonExecute = new Button();
            buttonExecute.Text = Global.GetString(typeof(ExecuteSqlDoeForm), "Execute");
            buttonExecute.Size = new Size(86, 26);
            buttonExecute.Location = new Point(372, 326);
            buttonExecute.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonExecute.Click += buttonExecute_Click;
            Button buttonCancel = new Button();
            buttonCancel.Text = Global.GetString(typeof(ExecuteSqlDoeForm), "Cancel");
            buttonCancel.Size = new Size(86, 26);
            buttonCancel.Location = new Point(466, 326);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(_textScript);
            Controls.Add(buttonExecute);
            Controls.Add(buttonCancel);
            // Enter presses Execute and Escape presses Cancel; the Cancel button's DialogResult
            // closes the modal dialog without a handler.
            AcceptButton = buttonExecute;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Shows the script and runs it when the user confirms.
        /// </summary>
        public static DialogResult ExecuteScript(IConnection connection, string script)
        {
            using (ExecuteSqlDoeForm form = new ExecuteSqlDoeForm(connection, script))
            {
                return form.ShowDialog();
            }
        }

        private void buttonExecute_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                foreach (string batch in SplitBatches(_script))
                {
                    _connection.Execute(batch);
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex) when (ex is System.Data.Common.DbException || ex is InvalidOperationException)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The batches of the script: the text between lines that hold only the batch separator.
        /// </summary>
        private static IEnumerable<string> SplitBatches(string script)
        {
            // The separator is read from the settings on every split, so a changed setting applies
            // at the next click.
            string separator = SqlServerSettings.Instance.BatchSeparator;
            // Multiline makes ^ and $ match at each line, so only a line holding just the escaped
            // separator, with optional blanks and one optional semicolon, splits the script.
            // IgnoreCase lets 'go' match 'GO', and the trailing \s* absorbs the carriage return of
            // CRLF text. With separator GO, 'SELECT 1\nGO;\nSELECT 2' gives 'SELECT 1\n' and
            // '\nSELECT 2'.
            string[] parts = Regex.Split(script, @"^\s*" + Regex.Escape(separator) + @"\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (string part in parts)
            {
                // Blank pieces, such as the text after a final separator line, are skipped so no
                // empty batch is sent.
                if (part.Trim().Length > 0)
                {
                    yield return part;
                }
            }
        }
    }
}
