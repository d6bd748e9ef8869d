/*
 * Runs a check on the selected table as a confirmed, itemized action. ShowConfirmation asks the
 * user first. PerformItemizedAction then quotes the owner and table names and runs the shared
 * statement with them as parameters. The statement is built once by the static Init, so Init must
 * run before any item is processed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Trl;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.ActionHandler.Tables
{
	public sealed class TableCheck : BaseSSItemizedActionHandler2
	{
		/// <summary>
		/// Shared by every instance and hides the base field of the same name. Only Init sets it,
		/// and PerformItemizedAction reads it.
		/// </summary>
		new private static Quest.Toad.Db.Sql actionSql;

        protected override string SuccessMessage
        {
            get { return Quest.Toad.Util.Global.GetString(typeof(TableCheck), "No errors or messages."); }
        }

		protected override string GetPromptMessage()
		{
			return Quest.Toad.Util.Global.GetString(typeof(TableCheck), "Do you want to run DBCC CHECKTABLE on the selected table?\nCommand will check the table only and will not attempt any type of repair.");
		}

		protected override void PerformItemizedAction(Object item)
		{
			Quest.Toad.Trl.TrlScheme scheme = (Trl.Connection.Scheme as Quest.Toad.Trl.TrlScheme);
			// Extra[1] is used as the owner. Each name is quoted only when the connection's scheme
			// says it needs quoting; otherwise it is passed as is.
			string quotedOwner = scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.Extra[1])
				? scheme.Quote(Trl.Connection, Trl.Parser.Extra[1], true) : Trl.Parser.Extra[1];
			string quotedTableName = scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.DatabaseObject)
				? scheme.Quote(Trl.Connection, Trl.Parser.DatabaseObject, true) : Trl.Parser.DatabaseObject;
			// The names go in as parameters, so their names must match the placeholders in the
			// statement Init built.
			SqlParameter[] parameters = new SqlParameter[2];
			parameters[0] = new SqlParameter("@TableOwner", quotedOwner);
			parameters[1] = new SqlParameter("@TableName", quotedTableName);
			sqlConnection.Execute(actionSql, parameters);
		}

		protected override Type TrlType
		{
			get
			{
				return typeof(Quest.Toad.SqlServer.Trl.Tables.TableTrl);
			}
		}

		/// <summary>
		/// Initializes the action (actionsql).
		/// </summary>
		new public static void Init()
		{
			// Builds the statement once for the whole type from the TableCheck query text.
			actionSql = new Quest.Toad.Db.Sql(typeof(TableCheck), "TableCheck", "Check a table", Query.Tables.TableCheck, "SqlServer", "8.0");
		}

        protected override bool ShowConfirmation(Quest.Toad.Trl.ITrl trl)
        {
            ConfirmationButton button1 = new ConfirmationButton(
                Quest.Toad.Util.Global.GetString(typeof(TableCheck), "C&heck Table"), DialogResult.OK, true);

            ConfirmationButton button2 = new ConfirmationButton(
                Quest.Toad.Util.Global.GetString(typeof(TableCheck), "&Cancel"), DialogResult.Cancel, false);

            ConfButtons buttons = new ConfButtons(new ConfirmationButton[]{button1, button2});
            
            DialogResult res = ConfirmationForm.Show(
                buttons,
                SystemIcons.Exclamation,
                Quest.Toad.Util.Global.ApplicationTitle,
                PromptMessage,
                string.Empty);

            // Only the Check Table button lets the action run; Cancel or any other result returns
            // false.
            return res == DialogResult.OK;
        }
	

    }
}
