/*
 * Truncates each selected table by running one shared, parameterized SQL statement per item,
 * passing the database, owner and table names. The overrides supply what the itemized base handler
 * needs: the prompt text, the confirmation dialog, the per-item action, the success text and the
 * Trl type. Owner and table names come from the parser of the Trl connection and are quoted by the
 * connection's scheme only where it asks for that. Init must run before any item is processed,
 * because it creates the static statement that every execution uses.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing;

using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler.Tables
{
    /// <summary>
    /// Truncates the selected tables
    /// </summary>
    public sealed class TableTruncate : BaseSSItemizedActionHandler2
    {
        /// <summary>
        /// Shared by all instances and null until Init runs; PerformItemizedAction hands it to
        /// Execute as is.
        /// </summary>
        private static Sql actionSql;

        /// <summary>
        /// Text reported after the action completes; it is looked up through Global.GetString with
        /// this type as the key.
        /// </summary>
        protected override string SuccessMessage
        {
            get { return Global.GetString(typeof(TableTruncate), "No errors or messages."); }
        }

        /// <summary>
        /// Gets the confirmation prompt message
        /// </summary>
        /// <returns>Return prompt message</returns>
        protected override string GetPromptMessage()
        {
            return Global.GetString(typeof(TableTruncate), "Truncate selected Table(s)?");
        }

        /// <summary>
        /// Perfroms the table truncate on selected item
        /// </summary>
        /// <param name="item">selected grid item</param>
        protected override void PerformItemizedAction(object item)
        {
            //Process table owner if it is needs to be quoted in SQL
            TrlScheme scheme = Trl.Connection.Scheme as TrlScheme;
            // The owner comes from Extra[1] and Quote is applied only when NeedsQuoteInSql returns
            // true, otherwise the raw text is passed; the table name below follows the same rule.
            string tableOwner = scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.Extra[1])
                                    ? scheme.Quote(Trl.Connection, Trl.Parser.Extra[1], true)
                                    : Trl.Parser.Extra[1];

            string tableName = scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.DatabaseObject)
                                  ? scheme.Quote(Trl.Connection, Trl.Parser.DatabaseObject, true)
                                  : Trl.Parser.DatabaseObject;

            //Create Params
            object[] SqlParams = new object[]
			                     	{
			                     		new SqlParameter("@DatabaseName", Trl.Parser.Schema),
			                     		new SqlParameter("@TableOwner", tableOwner),
			                     		new SqlParameter("@TableName", tableName) 
			                     	};

            //Execute Query
            sqlConnection.Cancel();
            // Runs the statement created by Init with the three parameters; any exception from
            // Execute is not caught here and goes back to the caller.
            sqlConnection.Execute(actionSql, SqlParams);
        }

        /// <summary>
        /// Gets Trl type
        /// </summary>
        protected override System.Type TrlType
        {
            get { return typeof(TableTrl); }
        }

        /// <summary>
        /// Initialize the handler
        /// </summary>
        public static void Init()
        {
            // Registers the truncate statement under the name TableTruncate with its query text
            // from Query.Tables.TableTruncate; calling Init again replaces the shared instance for
            // every handler.
            actionSql = new Sql(typeof(TableTruncate),
                            "TableTruncate",
                            "Executes a truncate table",
                            Quest.Toad.SqlServer.Query.Tables.TableTruncate,
                            "SqlServer",
                            "8.0"
                            );
        }

        /// <summary>
        /// Shows the confirmation if required
        /// </summary>
        /// <param name="trl">the ui element</param>
        /// <returns>Return true for OK</returns>
        protected override bool ShowConfirmation(ITrl trl)
        {
            // Shows a two-button dialog with the warning icon, the application title and
            // PromptMessage; the Truncate Table button maps to OK and Cancel maps to Cancel.
            DialogResult res = ConfirmationForm.Show(
                                    new ConfButtons(
                                        new ConfirmationButton(
                                            Global.GetString(typeof(TableTruncate), "&Truncate Table"),
                                            DialogResult.OK,
                                            true
                                            ),
                                        new ConfirmationButton(
                                            Global.GetString(typeof(TableTruncate), "&Cancel"),
                                            DialogResult.Cancel,
                                            false
                                            )
                                        ),
                                        SystemIcons.Exclamation,
                                        Global.ApplicationTitle,
                                        PromptMessage,
                                        string.Empty
                                    );
            // Only OK confirms; closing the dialog in any other way returns false.
            return res == DialogResult.OK;
        }
    }
}
