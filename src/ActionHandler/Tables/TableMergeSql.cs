/*
 * Builds a T-SQL MERGE script for each selected table and delivers it to a SQL editor, to a file
 * chosen in a save dialog, or to the clipboard. GenerateMergeStatement walks the columns of every
 * TableTrl in the selection. It collects the quoted names into separate builders for the source
 * select, the join condition, the update list, the insert columns and the insert values, then
 * fills one fixed MERGE template per table. The three output methods share that generator.
 * MergeStmtOutputHandler, wired to the drop-down that CreateMergeStmtControl builds, picks one of
 * them from the last script output setting.
 */
namespace Quest.Toad.SqlServer.ActionHandler.Tables
{
	using System;
	using System.Text;
	using System.Data;
	using System.IO;
	using Quest.Toad.DatabaseBrowser;
	using Quest.Toad.Util;
	using Quest.Toad.ActionManagement;
	using Quest.Toad.SqlServer.Trl;
	using Quest.Toad.SqlServer.Trl.Tables;
	using Quest.Toad.Trl;
	using Quest.Toad.Gui.Confirmations;
	using DevExpress.XtraBars;
	using System.Windows.Forms;
	using DevExpress.Utils;
	public sealed class TableMergeSql
	{
		/// <summary>
		/// Sends the script to the editor found from sender; if none is found, the script is
		/// dropped. trls[0] is read here, so an empty array fails.
		/// </summary>
		public static void GenerateMergeStatementToEditor(object sender, ITrl[] trls)
		{
			string script = GenerateMergeStatement(trls);
			ISqlDocument doc = SqlDocument.FindEditor(sender);
			if (doc != null)
				BrowserCallbackActions.SendSqlTo(doc, new StringBuilder(script), trls[0], false);
		}

		public static void GenerateMergeStatementToFile(object sender, ITrl[] trls)
		{
			string script = GenerateMergeStatement(trls);

			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.DefaultExt = "sql";
			fileDialog.Filter = "SQL scripts (*.sql)|*.sql|txt files (*.txt)|*.txt|All files (*.*)|*.*";
			DialogResult result = fileDialog.ShowDialog();

			// Only an OK result writes the file; CreateText overwrites any existing file of that
			// name, and the dialog is disposed on both the OK and cancel paths.
			if (result == DialogResult.OK)
			{
				StreamWriter text = System.IO.File.CreateText(fileDialog.FileName);
				if (text != null)
				{
					text.WriteLine(script);
					text.Close();
				}
			}
			fileDialog.Dispose();
		}

		public static void GenerateMergeStatementToClipboard(object sender, ITrl[] trls)
		{
			string script = GenerateMergeStatement(trls);

			// Passing true keeps the text on the clipboard after the application exits; a
			// confirmation is shown afterwards.
			Clipboard.SetDataObject(script, true);
			ConfirmationForm.Show(Confirmations.CopySuccess, Global.GetString(typeof(TableMergeSql), "Confirmation"), Global.GetString(typeof(TableMergeSql), "Script copied to clipboard"));
		}

		/// <summary>
		/// Entries in trls that are not TableTrl are skipped, and every builder is cleared at the
		/// start of each table, so columns never carry over from one table to the next.
		/// </summary>
		private static string GenerateMergeStatement(ITrl[] trls)
		{
			StringBuilder resultText = new StringBuilder();
			StringBuilder columnNames = new StringBuilder();
			StringBuilder whereClause = new StringBuilder();
			StringBuilder matchedClause = new StringBuilder();
			StringBuilder sourcesValue = new StringBuilder();
			StringBuilder columnValues = new StringBuilder();
			// Placeholders: {0} table name, {1} the source select list, {2} the join condition,
			// {3} the update assignments, {4} the insert column list, {5} the insert values taken
			// from Source.
			string sourceStatement =
				@"MERGE {0} AS Target 
USING (SELECT {1}) AS Source 
   ON ({2})
 WHEN MATCHED THEN 
      UPDATE SET {3}
 WHEN NOT MATCHED BY TARGET THEN 
      INSERT ({4})
      VALUES ({5})
OUTPUT $action, Inserted.*, Deleted.*; 
GO";

			foreach (ITrl trl in trls)
			{
				if (trl is TableTrl)
				{
					columnNames.Length = 0;
					whereClause.Length = 0;
					matchedClause.Length = 0;
					columnValues.Length = 0;
					sourcesValue.Length = 0;
					TrlCollection trlCollection = ((TableTrl)trl).GetColumnTrls();
					resultText.Append(string.Format("-- Merge Table {0}\n", TrlScheme.ObjectName(trl)));
					// i numbers the value placeholders, starting at 1 for the first column.
					int i = 1;
					foreach (ColumnTrl currentTrl in trlCollection)
					{
						string currentFieldName = trl.Connection.Scheme.Quote(trl.Connection, currentTrl.Parser.DatabaseObject, true);
						if (columnNames.Length > 0)
						{
							columnNames.Append(", ");
						}

						columnNames.Append(currentFieldName);

						if (columnValues.Length > 0)
						{
							columnValues.Append(", ");
						}

						// The source row is a single SELECT of literal placeholders aliased to the
						// columns; for example, columns Id and Name give <Col1> as Id, <Col2> as
						// Name, with names quoted by the connection scheme.
						columnValues.AppendFormat("<Col{0}> as {1}", i++, currentFieldName);

						if (sourcesValue.Length > 0)
						{
							sourcesValue.Append(", ");
						}

						sourcesValue.AppendFormat("Source.{0}", currentFieldName);

						// Primary key columns form the ON condition, joined with and, while all
						// other columns go into UPDATE SET, so a key column is never updated. For
						// example, key Id and column Name give ON (Target.Id = Source.Id) and
						// UPDATE SET Target.Name = Source.Name.
						if (currentTrl.PrimaryKey)
						{
							if (whereClause.Length > 0)
							{
								whereClause.Append(" and ");
							}

							whereClause.AppendFormat("Target.{0} = Source.{0}", currentFieldName);
						}
						else
						{
							if (matchedClause.Length > 0)
							{
								// The line break plus padding lines up each further assignment
								// under the first one in the template.
								matchedClause.Append(",\n                 ");
							}
							matchedClause.AppendFormat("Target.{0} = Source.{0}", currentFieldName);
						}
					}

					// A table without a primary key still gets a script, with a comment left in
					// the ON clause for the user to fill in.
					if (whereClause.Length == 0)
					{
						whereClause.Append("/* Please complete */");
					}

					resultText.AppendFormat(sourceStatement, TrlScheme.ObjectName(trl), columnValues.ToString(), whereClause.ToString(), matchedClause.ToString(), columnNames.ToString(), sourcesValue.ToString());
					resultText.Append(Environment.NewLine).Append(Environment.NewLine);
				}
			}

			// When the browser setting asks for it, the whole script is reformatted with the
			// parser of the first object's connection.
			if (Quest.Toad.DatabaseBrowser.BrowserSettings.Instance.AutoFormatGeneratedSQL)
			{
				return SqlFormatter.FormatText(((Quest.Toad.Db.Connection)trls[0].Connection).Parser, resultText.ToString());
			}

			return resultText.ToString();
		}

		public static BarItem CreateMergeStmtControl(UIActionEntry entry, BarManager manager)
		{
			BrowserActionDropDown control = new BrowserActionDropDown(entry, manager, Global.GetString(typeof(TableMergeSql), "&Merge statement"), MergeStmtOutputHandler);
			return control;
		}

		private static void MergeStmtOutputHandler(object sender, ITrl[] trls)
		{
			// Output goes where the last used script output setting points; any other value
			// produces nothing.
			switch (Global.Settings.LastScriptOutput)
			{
				case "editor":
					GenerateMergeStatementToEditor(sender, trls);
					break;
				case "clipboard":
					GenerateMergeStatementToClipboard(sender, trls);
					break;
				case "file":
					GenerateMergeStatementToFile(sender, trls);
					break;
				// appendeditor uses an existing editor when one is found; otherwise it falls back
				// to the editor lookup from the original sender.
				case "appendeditor":
					Quest.Toad.Editor.EditorForm form = BrowserActionDropDown.FindEditorToAppend();
					if (form != null)
					{
						sender = form;
					}

					GenerateMergeStatementToEditor(sender, trls);
					break;
			}
		}
	}
}
