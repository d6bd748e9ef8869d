/*
 * Builds T-SQL that runs SQL Server stored procedures and user-defined functions, and either
 * executes it in a new editor or sends it to an editor, the clipboard or a file. RunObject takes a
 * DebugStart built from the selected objects, rewrites Boolean parameter values as integers, and
 * hands it to ExecuteProcedureInSqlEditor. That method wraps the start's code with a USE line, an
 * optional @return_value capture and a SELECT of output parameters, then runs the result as a
 * script. The other path, GenerateExecuteStatement, reads each object's parameter rows and writes
 * DECLARE, SET and EXEC or SELECT blocks; the three output methods differ only in where that text
 * goes, and ExecStmtOutputHandler picks one by the last-used output setting.
 */
namespace Quest.Toad.SqlServer.ActionHandler.Procedures
{
   using System;
   using System.Windows.Forms;
   using System.Data.SqlClient;
   using System.Data;
   using System.Text;
   using System.Collections;

   using Microsoft.SqlServer.Management.Smo;

   using Quest.Toad.ActionManagement;
   using Quest.Toad.Debugger;
   using Quest.Toad.Doe.Base;
   using Quest.Toad.Editor;
   using Quest.Toad.DatabaseBrowser;
   using Quest.Toad.Trl;
   using Quest.Toad.SqlServer.Common;

   using Quest.Toad.SqlServer.Trl.StoredProcs;
   using Quest.Toad.SqlServer.Trl.Udfs;
   using Quest.Toad.SqlServer.Doe.Base;
   using Quest.Toad.SqlServer.Doe.Common;
   using Quest.Toad.Gui.Confirmations;

   using Quest.FastData;
   using DevExpress.XtraBars;
   using Quest.Toad.CodeInsight;
   using Quest.Toad.Util;
   using Quest.Toad.Gui;
   using Quest.Toad.Settings;

	/// <summary>
	/// Has only static members; the only state it touches is the global settings and main form it
	/// reads.
	/// </summary>
	public sealed class ExecuteProcedure
   {


      /// <summary>
      /// Executes a procedure, or any code, on the server database
      /// </summary>
      public static void RunObject(object sender, ITrl[] trls)
      {
         DebugStart start = DebugStartControl.RunStart(trls);
         // A null start means nothing is run.
         if (start != null)
         {
            if (start.Parameters != null)
            {
               foreach (IDataParameter param in start.Parameters)
               {
                  // An integer-looking value such as "1" becomes that integer, "True" or "False"
                  // become 1 or 0, and any other text is left as it was.
                  if (param.DbType == DbType.Boolean && param.Value != null)
                  {
                     // report: 716235
                     // Convert bool parameters to numeric - Debugger doesn't handle it well
                     int i = 0;
                     bool b = false;
                     if (int.TryParse(param.Value.ToString(), out i))
                     {
                        param.Value = i;
                     }
                     else if (bool.TryParse(param.Value.ToString(), out b))
                     {
                        param.Value = b ? 1 : 0;
                     }
                  }
               }
            }
            // The same start object is handed on, with its parameter values already changed in
            // place.
            ExecuteProcedureInSqlEditor(trls, start);
         }
      }

      /// <summary>
      /// Accepts any object but does nothing unless it is a DebugStart.
      /// </summary>
      public static void ExecuteProcedureInSqlEditor(ITrl[] trls, Object startObject)
      {
         DebugStart start = startObject as DebugStart;
         if (start != null)
         {
            StringBuilder sb = new StringBuilder();
            System.Collections.ArrayList outParameters = new System.Collections.ArrayList();
            sb.Append(string.Format("-- Execute {0}", start.CodeTrl.Description));
            sb.Append(Environment.NewLine).Append(Environment.NewLine);
            string schema = start.CodeTrl.Parser.Schema;
            if (schema != null)
            {
               // Closing brackets are doubled so the name stays one bracketed identifier: a]b
               // becomes [a]]b].
               schema = schema.Replace("]", "]]");
            }
            // The GO after USE ends that batch, so the generated EXEC runs in the chosen database.
            sb.Append(string.Format("USE [{0}];", schema)).Append(Environment.NewLine);
            sb.Append("GO").Append(Environment.NewLine).Append(Environment.NewLine);

            // Get all output parameters
            if (start.Parameters != null && start.Parameters.Length > 0)
            {
               foreach (IDataParameter param in start.Parameters)
               {
                  // Only SqlParameter instances with Output or InputOutput direction are kept; the
                  // procedure's return code is captured separately through @return_value.
                  SqlParameter P = param as SqlParameter;
                  if (P != null)
                  {
                     if ((P.Direction == ParameterDirection.Output) || (P.Direction == ParameterDirection.InputOutput))
                     {
                        outParameters.Add(P);
                     }
                  }
               }
            }

            // Is there a return value?
            bool isReturnValue;
            // Generate exec statement
            string exec = GetProcedureExecStatement(start, out isReturnValue);
            // The flag set here must agree with the SELECT built next, because that SELECT refers
            // to @return_value only when the capture was inserted.
            sb.Append(exec).Append(Environment.NewLine).Append(Environment.NewLine);

            // Then, generate code to select return values of output parameters and return code if any exist
            string selectStatement = GetResultSelectStatement(outParameters, isReturnValue);
            sb.Append(selectStatement).Append(Environment.NewLine);
            sb.Append("GO");

            // Create a new editor and execute the generated SQL
            string sql = sb.ToString(); 

            // The cast requires the code object's connection to be the concrete Connection type;
            // its parser drives the formatting.
            if (BrowserSettings.Instance.AutoFormatGeneratedSQL)
            {
               sql = SqlFormatter.FormatText(((Quest.Toad.Db.Connection)start.CodeTrl.Connection).Parser, sql);
            }
            // Passing the code object gives the new editor that object's connection.
            EditorForm editor = ScriptUtils.OpenScriptInEditor(sql, start.CodeTrl);
            // Execute in script mode so that we get all result sets
            editor.ExecuteSqlScript();
         }
      }

      private static string GetProcedureExecStatement(DebugStart start, out bool returnValue)
      {
         string exec = start.Code.Trim();
         returnValue = false;
         // Check whether we should find return value
         if (start.CodeTrl.Parser.Type == "STOREDPROC")
         {
            int pos = -1;
            string searchKey = "EXEC ";
            if (exec.StartsWith(searchKey))
            {
               pos = 0;
            }
            else
            {
               searchKey = "\nEXEC ";
               pos = exec.IndexOf(searchKey);
            }
            if (pos >= 0)
            {
               // Add return value assignment after exec statement for procedures
               exec = exec.Insert(pos + searchKey.Length, " @return_value = ");
               // The flag is set only together with the DECLARE below, so callers never select an
               // undeclared variable.
               returnValue = true;
               // Also, declare @return_value variable
               exec = "DECLARE @return_value int;\n\n" + exec;
            }
         }
         return exec;
      }

      private static string GetResultSelectStatement(ArrayList outParameters, bool returnValue)
      {
         string result = string.Empty;
         StringBuilder sb = new StringBuilder();
         bool first = true;

         // First, put all output parameters selects in a statement
         if (outParameters.Count > 0)
         {
            foreach (SqlParameter param in outParameters)
            {
               if (!first)
               {
                  sb.Append(", ");
               }
               sb.Append(string.Format("{0} as N'{0}'", param.ParameterName));
               first = false;
            }
         }
         // Add return value select if found
         if (returnValue)
         {
            if ((sb.Length > 0) && (!first))
            {
               sb.Append(", ");
            }
            sb.Append("@return_value as N'@Return Value'");
         }
         // Finally, create a select statement from the fields
         if (sb.Length > 0)
         {
            result = string.Format("SELECT {0};\n", sb.ToString());
         }

         return result;
      }

      public static void GenerateExecuteStatementToEditor(Object sender, ITrl[] trls)
      {
         string sql = GenerateExecuteStatement(trls);
         EditorForm editor = Global.MainForm.ActiveDocument as EditorForm;
         // The active editor is reused only if it is on the first object's connection and is not a
         // database script; otherwise the user picks one, and a null pick drops the text. trls
         // must have at least one element.
         if (editor == null || editor.Connection != trls[0].Connection || editor.DatabaseScript)
         {
            editor = SelectEditorForm.SelectEditor(trls[0].Connection, false);
         }

         if (editor != null)
         {
            Global.MainForm.ActiveDocument = editor;
            editor.Editor.SuspendLayout();
            // The caret offset is saved and restored so appending the script at the end leaves the
            // user's position where it was.
            int offset = editor.Editor.Caret.Offset;
            editor.Editor.Document.AppendText(sql);
            editor.Editor.Caret.Offset = offset;
            editor.Editor.ResumeLayout();
         }
      }
      /// <summary>
      /// Writes the script plus a line break to the file the user picks; File.CreateText overwrites
      /// an existing file, and cancelling writes nothing.
      /// </summary>
      public static void GenerateExecuteStatementToFile(Object sender, ITrl[] trls)
      {
         string sql = GenerateExecuteStatement(trls);

         SaveFileDialog sf = new SaveFileDialog();
         sf.DefaultExt = "sql";
         sf.Filter = "SQL scripts (*.sql)|*.sql|txt files (*.txt)|*.txt|All files (*.*)|*.*";
         DialogResult dr = sf.ShowDialog();
         if (dr == DialogResult.OK)
         {
            System.IO.StreamWriter w = System.IO.File.CreateText(sf.FileName);
            if (w != null)
            {
               w.WriteLine(sql);
               w.Close();
            }
         }
         sf.Dispose();
      }
      public static void GenerateExecuteStatementToClipboard(Object sender, ITrl[] trls)
      {
         string sql = GenerateExecuteStatement(trls);
         // The confirmation is shown before the copy takes place.
         ConfirmationForm.Show(Confirmations.Copy_Confirmation, Global.GetString(typeof(ExecuteProcedure), "Confirmation"), Global.GetString(typeof(ExecuteProcedure), "Script copied to clipboard"));
         // Passing true keeps the text on the clipboard after the application exits.
         Clipboard.SetDataObject(sql, true);
      }

      public static BarItem CreateExecStmtControl(UIActionEntry entry, BarManager manager)
      {
         // The drop-down calls ExecStmtOutputHandler with the selected objects when the user asks
         // for a script.
         BrowserActionDropDown t = new BrowserActionDropDown(entry, manager, Global.GetString(typeof(ExecuteProcedure), "&Execute script"), new BrowserActionDropDown.GenerateScriptDelegate(ExecStmtOutputHandler));
         return t;
      }

      private static void ExecStmtOutputHandler(Object sender, ITrl[] trls)
      {
         // Any setting other than editor, clipboard or file does nothing.
         switch (Global.Settings.LastScriptOutput)
         {
            case "editor":
               GenerateExecuteStatementToEditor(sender, trls);
               break;
            case "clipboard":
               GenerateExecuteStatementToClipboard(sender, trls);
               break;
            case "file":
               GenerateExecuteStatementToFile(sender, trls);
               break;
         }
      }


      /// <summary>
      /// Writes one block per object in array order, each ending with GO; objects that are neither
      /// STOREDPROC nor UDF add nothing. Parameters are read from a child object at Location +
      /// "/PARAMS", both as table rows for DECLAREs and arguments and as child objects for default
      /// values. The whole text is formatted at the end with the first object's connection parser
      /// when auto-format is on.
      /// </summary>
      private static string GenerateExecuteStatement(ITrl[] trls)
      {
         StringBuilder sb = new StringBuilder();
         StringBuilder fields = new StringBuilder();
         string paramInstructions = Global.GetString(typeof(ExecuteProcedure), "TODO: Set parameter values here");
         foreach (ITrl trl in trls)
         {
            // The argument list builder is shared across objects, so it is cleared and the flags
            // reset for each one.
            fields.Length = 0;
            bool paramsFound = false;
            bool first = true;

            if (trl.Parser.Type == "STOREDPROC")
            {
               sb.Append(string.Format("-- Execute Procedure {0}\n", TrlScheme.ObjectName(trl)));

               StoredProcParametersTrl pTrl = new StoredProcParametersTrl(trl.Location + "/PARAMS", trl.Connection);
               FastTable ParameterTable = (FastTable)pTrl.FastTable;
               Quest.Toad.Db.IConnection conn = pTrl.Connection;
               SSSqlPlatforms platform = new SSSqlPlatforms(conn);
               // The int type text comes from the standard data type list so @return_value is
               // declared like every other variable.
               string intString = Quest.Toad.SqlServer.Doe.Common.DataTypes.DataTypeClass2.DataTypeStandardList[Quest.Toad.SqlServer.Doe.Common.Enums.EnumDataTypeStandard.int_].ScriptString;
               ScriptOptions so = ScriptOptions.GetScriptOptionsForRecreateSource(conn);
               Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptChangeDB(trl.Parser.Schema, sb, so);
               // @return_value is declared even when the procedure has no parameters, because the
               // EXEC below always assigns it.
               ScriptUtils.GetScriptDeclareVariable(sb.AppendLine(),           so, platform, "@return_value",		intString,   null);
               // Each row adds a DECLARE and an argument: for @a and output @b, fields ends as
               // "@a, @b OUTPUT".
               foreach (FastRow row in ParameterTable.Rows)
               {
                  ScriptUtils.GetScriptDeclareVariable(sb.AppendLine(), 
                     so, platform, row["Name"].ToString(), row["ExtendedType"].ToString(),  null);
                  if (first)
                  {
                     first = false;
                  }
                  else
                  {
                     fields.Append(", ");
                  }
                  fields.Append(row["Name"].ToString());
                  // The IsOutput cell is unboxed directly, so it must hold a bool.
                  if ((bool)row["IsOutput"])
                     fields.Append(" OUTPUT");
                  
                  paramsFound = true;

               }
               if (paramsFound)
               {
                  sb.Append("\n\n-- ").Append(paramInstructions);

                  // Initialize params with default values
                  sb.AppendLine();
                  // A non-empty value template wins over the dialect's default value, and a
                  // non-empty comment is appended in a block comment after the SET.
                  foreach (ITrl trl0 in pTrl.GetTrls())
                  {
                     string name = trl0.Name;
                     string defValue = LanguageDialect.GetColumnDefaultValue(trl0, null);
                     if (trl0 is ITrlDatatypeTemplatable && !string.IsNullOrEmpty(((ITrlDatatypeTemplatable)trl0).ValueTemplate))
                     {
                        defValue = ((ITrlDatatypeTemplatable)trl0).ValueTemplate;
                     }
                     if (trl0 is ITrlComment && !String.IsNullOrEmpty(((ITrlComment)trl0).Comment))
                     {
                        sb.AppendFormat("SET {0} = {1}; /* {2} */\n", name, defValue, ((ITrlComment)trl0).Comment);
                        
                     }
                     else
                     {
                        sb.AppendFormat("SET {0} = {1};\n", name, defValue);
                        
                     }
                  }
               }
               // The call is named from the parser's Extra[1] value, a dot and DatabaseObject,
               // giving for example EXEC @return_value = dbo.p @a, @b OUTPUT;.
               sb.AppendFormat("\nEXEC {2} = {0} {1};\n", string.Format("{0}.{1}", trl.Parser.Extra[1], trl.Parser.DatabaseObject), fields.ToString(), "@return_value");
               // A SELECT of @return_value follows so the return code shows as its own result.
               sb.AppendFormat("\nSELECT 'Return Value' = {0};\n", "@return_value");
               sb.Append("GO");
               sb.Append(Environment.NewLine).Append(Environment.NewLine);
            }
            else if (trl.Parser.Type == "UDF")
            {
               sb.Append(string.Format("-- Execute Function {0}\n", TrlScheme.ObjectName(trl)));
               UdfParametersTrl pTrl = new UdfParametersTrl(trl.Location + "/PARAMS", trl.Connection);
               FastTable ParameterTable = (FastTable)pTrl.FastTable;
               Quest.Toad.Db.IConnection conn = pTrl.Connection;
               SSSqlPlatforms platform = new SSSqlPlatforms(conn);
               ScriptOptions so = ScriptOptions.GetScriptOptionsForRecreateSource(conn);
               Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptChangeDB(trl.Parser.Schema, sb, so);
               foreach (FastRow row in ParameterTable.Rows)
               {
                  // Unlike the procedure branch, rows with an empty name are skipped here and in
                  // the SET loop, and no @return_value is declared since the function result is
                  // selected directly.
                  if (!String.IsNullOrEmpty(row["Name"].ToString()))
                  {

                     
                     ScriptUtils.GetScriptDeclareVariable(sb.AppendLine(),
                        so, platform, row["Name"].ToString(), row["ExtendedType"].ToString(), null);
                     if (first)
                     {
                        first = false;
                     }
                     else
                     {
                        fields.Append(", ");
                     }
                     fields.Append(row["Name"].ToString());
                     if ((bool)row["IsOutput"])
                        fields.Append(" OUTPUT");

                     paramsFound = true;
                  }

               }

               if (paramsFound)
               {
                  sb.Append("\n\n-- ").Append(paramInstructions);

                  // Initialize params with default values
                  sb.AppendLine();
                  foreach (ITrl trl0 in pTrl.GetTrls())
                  {
                     if (!String.IsNullOrEmpty(trl0.Name))
                     {

                        string name = trl0.Name;
                        string defValue = LanguageDialect.GetColumnDefaultValue(trl0, null);
                        if (trl0 is ITrlDatatypeTemplatable && !string.IsNullOrEmpty(((ITrlDatatypeTemplatable)trl0).ValueTemplate))
                        {
                           defValue = ((ITrlDatatypeTemplatable)trl0).ValueTemplate;
                        }
                        if (trl0 is ITrlComment && !String.IsNullOrEmpty(((ITrlComment)trl0).Comment))
                        {
                           sb.AppendFormat("SET {0} = {1}; /* {2} */\n", name, defValue, ((ITrlComment)trl0).Comment);
                        }
                        else
                        {
                           sb.AppendFormat("SET {0} = {1};\n", name, defValue);
                        }
                       
                     }
                  }
               }

               UdfTrl udf = trl as UdfTrl;
               // Only a UdfTrl that reports itself non-scalar is queried as a table with SELECT *
               // FROM; any other object is called as a scalar inside a SELECT list.
               if ((udf != null) && (!udf.IsScalar))
               {
                  sb.AppendFormat("\nSELECT * FROM {0} ({1});\n", string.Format("{0}.{1}", trl.Parser.Extra[1], trl.Parser.DatabaseObject), fields.ToString());
               }
               else
               {
                  sb.AppendFormat("\nSELECT {0} ({1});\n", string.Format("{0}.{1}", trl.Parser.Extra[1], trl.Parser.DatabaseObject), fields.ToString());
               }
               sb.Append("GO");
               sb.Append(Environment.NewLine).Append(Environment.NewLine);
            }
         }
         // Formatting runs once over the blocks for all objects together.
         if (BrowserSettings.Instance.AutoFormatGeneratedSQL)
         {
            return SqlFormatter.FormatText(((Quest.Toad.Db.Connection)trls[0].Connection).Parser, sb.ToString());
         }
         else
         {
            return sb.ToString();
         }
      }

   }

}
