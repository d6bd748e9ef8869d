/*
 * Lists the DML triggers of a table or view and builds one child object per trigger. The
 * constructor binds the list query to the database, owner and object name from the location, and
 * Init registers query texts for SqlServer versions 8.0 and 9.0 and for SqlAzure. When the query
 * finishes, OnQueryDone hides and renames columns by server version. On version 8 and below it
 * fills trigger definitions from syscomments; otherwise it derives the CLR and execution context
 * columns. CreateChildTrl copies each row into a DMLTriggerChildTrl, and GetDMLTriggerChildTrl
 * finds one trigger by name through that list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Norlera;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;

using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Triggers
{
    using CommonUtil = Quest.Toad.SqlServer.Common.Utils;

    public class DMLTriggersTrl : SSShowListTrl, ITrlCode
    {
        /// <summary>
        /// Null until Init runs; shared by all instances and subclasses.
        /// </summary>
        internal static Sql listTriggersSql;

        private bool trlTableType;

        public DMLTriggersTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(DMLTriggersTrl.CreateControl), new CreateTrlCallback(DMLTriggersTrl.CreateChildTrl))
        {
            // Only a parser type of exactly TABLE selects the table help topic; any other type
            // gets the view topic.
            trlTableType = Parser.Type.Equals("TABLE");
            HelpFile = "TS20.chm";
            if (trlTableType)
            {
                HelpTopic = "Tables\\Tables.htm";
            }
            else
            {
                HelpTopic = "Views\\Define_View_Properties.htm";
            }

            Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Triggers");
            Sql = listTriggersSql;
            // The database comes from Schema, the owner from Extra[1] and the object name from
            // DatabaseObject.
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                new System.Data.SqlClient.SqlParameter("@ObjOwner", Parser.Extra[1]),
                new System.Data.SqlClient.SqlParameter("@ObjName", Parser.DatabaseObject)
            };
        }

        /// <summary>
        /// Updates resultset before it will be displayed in child control
        /// </summary>
        protected override void OnQueryDone(object sender, FastTable table)
        {
            // The column edits below run between BeginLoadData and the EndLoadData that ends the
            // method.
            table.BeginLoadData();
            base.OnQueryDone(sender, FastTable);
            // Translate captions
            FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(DMLTriggersTrl), "Name"));
            // Hidden columns stay in the table: the version 8 branch below still reads Id and
            // writes Definition.
            FastUtil.HideColumn(table, "DateCreated");
            FastUtil.RenameCaption(table, "Enabled", Global.GetString(typeof(DMLTriggersTrl), "Enabled"));
            FastUtil.RenameCaption(table, "Type", Global.GetString(typeof(DMLTriggersTrl), "Type"));
            FastUtil.RenameCaption(table, "Insert", Global.GetString(typeof(DMLTriggersTrl), "Insert"));
            FastUtil.RenameCaption(table, "Update", Global.GetString(typeof(DMLTriggersTrl), "Update"));
            FastUtil.RenameCaption(table, "Delete", Global.GetString(typeof(DMLTriggersTrl), "Delete"));
            FastUtil.HideColumn(table, "ParentType");
            FastUtil.HideColumn(table, "NotForReplication");
            FastUtil.HideColumn(table, "AnsiNullsStatus");
            FastUtil.HideColumn(table, "QuotedIdentifierStatus");
            FastUtil.RenameCaption(table, "IsEncrypted", Global.GetString(typeof(DMLTriggersTrl), "Encrypted"));
            FastUtil.HideColumn(table, "Definition");
            
            // SqlServer 9 and later, and SqlAzure, share the execution context columns; older
            // SqlServer hides Id instead.
            if ((Connection.Type == "SqlServer" && Connection.Version.Major >= 9) || Connection.Type == "SqlAzure")
            {
                FastUtil.HideColumn(table, "DateModified");
                FastUtil.HideColumn(table, "TriggerType");
                FastUtil.HideColumn(table, "ExecutionContext");
                FastUtil.RenameCaption(table, "ExecutionContextPrincipal", Global.GetString(typeof(DMLTriggersTrl), "Execution Context"));
            }
            else
            {
                FastUtil.HideColumn(table, "Id");
            }

            if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
            {
                FastUtil.HideColumn(table, "AssemblyName");
                FastUtil.HideColumn(table, "ClassName");
                FastUtil.HideColumn(table, "MethodName");
                // IsCLRType is inserted just after TriggerType; for example, TriggerType at index
                // 5 puts IsCLRType at 6. Only SqlServer 9 and later get this column, so the later
                // loop fills it only for SqlServer.
                int _nIndex = table.Columns.IndexOf("TriggerType");
                table.Columns.Insert(++_nIndex, new FastColumn("IsCLRType", typeof(bool)));
                FastUtil.RenameCaption(table, "IsCLRType", Global.GetString(typeof(DMLTriggersTrl), "CLR Type"));
            }

            if (Connection.Type == "SqlServer" && Connection.Version.Major <= 8)
            {
                // Each row costs one extra query. The definition is the trigger's syscomments text
                // chunks concatenated in colid order, and encrypted triggers get an empty
                // definition.
                foreach (FastRow _row in table)
                {
                    if ((bool)_row["IsEncrypted"])
                    {
                        _row["Definition"] = String.Empty;
                    }
                    else
                    {
                        string _sTempSQL = "SELECT text as [Text] FROM dbo.syscomments WHERE id = @Id order by colid";
                        StringBuilder sb = new StringBuilder();
                        using (IDataReader arReader = Connection.Query(_sTempSQL, new object[] { new System.Data.SqlClient.SqlParameter("@Id", _row["Id"]) }))
                        {
                            while (arReader.Read())
                            {
                                sb.Append(arReader.GetString(0));
                            }
                        }
                        _row["Definition"] = sb.ToString();
                    }
                }
            }
            else
            {
                foreach (FastRow _row in table)
                {
                    // This branch also runs for SqlAzure, whose table has no IsCLRType column, so
                    // only SqlServer rows are marked. A TriggerType of TA means a CLR trigger.
                    if(Connection.Type == "SqlServer")
                    _row["IsCLRType"] = ((string)_row["TriggerType"]).Equals("TA");
                    // An ExecutionContext of 1 becomes CALLER and 2 becomes OWNER. Any other
                    // value, including -1 for a missing field, leaves ExecutionContextPrincipal as
                    // loaded.
                    int ExecuteAsPrincipalID_ExecutionContext = DoeUtils.ReadIntField(_row, "ExecutionContext", -1);
                    switch (ExecuteAsPrincipalID_ExecutionContext)
                    {
                        case 1:
                            _row["ExecutionContextPrincipal"] = "CALLER";
                            break;
                        case 2:
                            _row["ExecutionContextPrincipal"] = "OWNER";
                            break;
                    }
                }
            }
            table.EndLoadData();
        }

        #region ITrlCode Members

        /// <summary>
        /// Gets Trl Language. Must be one of Language's members
        /// </summary>
        public string Language
        {
            get
            {
                // Major version 9 and above maps to TSQL2005; anything lower maps to TSQL.
                if (Connection.Version.Major >= 9)
                    return "TSQL2005";
                else
                    return "TSQL";
            }
        }
        public bool CanDebugInformation()
        {
            // Always returns true, whatever the connection.
            return true;
        }

        /// <summary>
        /// Retrieves text from a server
        /// </summary>
        public string TextFromServer
        {
            get { return Quest.Toad.Db.Connection.GetEditorDebugText((Connection)Connection, this); }
        }
        #endregion

        #region CreatorMethods
        #region static methods
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The control comes from CheckControl, given the old control and the child factory,
            // and this trl is then assigned to it.
            Norlera.BaseTriggerViewControl control = Norlera.BaseTriggerViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(DMLTriggersTrl.CreateChildTrl));
            control.Trl = trl;
            return control;
        }

        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "TRIGGER";


            string parentName = parent.Parser.DatabaseObject;
            string parentOwner = parent.Parser.Extra[1];
            parser.DatabaseObject = (string)row["Name"];
            // Extra holds the owner at indexes 1 and 2 and the parent object name at index 3, the
            // layout other objects read the owner and table from.
            parser.Extra = new string[] { string.Empty, parentOwner, parentOwner, parentName };
            ITrl trl = new DMLTriggerChildTrl(parser.Trl, parent.Connection);
            if (trl != null)
            {
                // Below, a ParentType equal to "V " (with its trailing space) selects View; any
                // other value selects Table.
                trl.Description = CommonUtil.GetDbObjectDescription(trl.Parser);
                ((DMLTriggerChildTrl)trl).TriggerName = (string)row["Name"];
                ((DMLTriggerChildTrl)trl).Enabled = (bool)row["Enabled"];
                ((DMLTriggerChildTrl)trl).Type = (string)row["Type"];
                ((DMLTriggerChildTrl)trl).ParentType = row["ParentType"].Equals("V ") ? Db.ToadObjectType.View : Db.ToadObjectType.Table;
                ((DMLTriggerChildTrl)trl).Insert = (bool)row["Insert"];
                ((DMLTriggerChildTrl)trl).Update = (bool)row["Update"];
                ((DMLTriggerChildTrl)trl).Delete = (bool)row["Delete"];
                ((DMLTriggerChildTrl)trl).Script = (string)row["Definition"];
                ((DMLTriggerChildTrl)trl).IsEncrypted = (bool)row["IsEncrypted"];
                ((DMLTriggerChildTrl)trl).NotForReplication = (bool)row["NotForReplication"];
                ((DMLTriggerChildTrl)trl).AnsiNull = (bool)row["AnsiNullsStatus"];
                ((DMLTriggerChildTrl)trl).QuotedIdentifier = (bool)row["QuotedIdentifierStatus"];
                if ((parent.Connection.Type == "SqlServer" && parent.Connection.Version.Major >= 9) || parent.Connection.Type == "SqlAzure")
                {
                    // -1 marks a missing ExecutionContext and is stored as a null principal ID.
                    int ExecuteAsPrincipalID_ExecutionContext = DoeUtils.ReadIntField(row, "ExecutionContext", -1);
                    if (ExecuteAsPrincipalID_ExecutionContext != -1)
                        ((DMLTriggerChildTrl)trl).ExecuteAsPrincipalID = ExecuteAsPrincipalID_ExecutionContext;
                    else
                        ((DMLTriggerChildTrl)trl).ExecuteAsPrincipalID = null;
                    ((DMLTriggerChildTrl)trl).ExecuteName = (string)row["ExecutionContextPrincipal"];
                }
                else
                {
                    ((DMLTriggerChildTrl)trl).ExecuteAsPrincipalID = null;
                    ((DMLTriggerChildTrl)trl).ExecuteName = string.Empty;
                }
                // CLR details exist only in the SqlServer 9 and later result; a TriggerType of TA
                // marks a CLR trigger.
                if (parent.Connection.Type == "SqlServer" && parent.Connection.Version.Major >= 9)
                {
                    ((DMLTriggerChildTrl)trl).AssemblyName = (string)row["AssemblyName"];
                    ((DMLTriggerChildTrl)trl).ClassName = (string)row["ClassName"];
                    ((DMLTriggerChildTrl)trl).MethodName = (string)row["MethodName"];
                    ((DMLTriggerChildTrl)trl).IsCLR = ((string)row["TriggerType"]).Equals("TA");
                }
            }
            return trl;
        }

        #region init method
        public static void Init()
        {
            listTriggersSql = new Sql(typeof(DMLTriggersTrl), "ListDMLTriggers", "List DML (Table/View) Triggers", Query.Triggers.DMLTriggers2K, "SqlServer", "8.0");
            listTriggersSql.Add(Query.Triggers.DMLTriggers2005, "SqlServer", "9.0");
            // SqlAzure uses its own query under version key "10.25".
            listTriggersSql.Add(Query.Triggers.AzureDMLTriggers1_0, "SqlAzure", "10.25");
        }
        #endregion

        public static ITrl GetDMLTriggerChildTrl(IConnection connection, string databaseName, string owner, string objName, string triggerName)
        {
            ITrl trl = null;


            DMLTriggersTrl _triggersTrl = DMLTriggersTrl.GetTrl(connection, databaseName, owner, objName);

            // The previous BackgroundProcessing value is restored in finally, even when GetTrls
            // throws.
            bool _isBackgroundProcessing = _triggersTrl.BackgroundProcessing;
            try
            {
                // Background processing is switched off for the duration of the GetTrls call.
                _triggersTrl.BackgroundProcessing = false;
                TrlCollection _TrlList = _triggersTrl.GetTrls();

                // The loop does not stop at a match, so with duplicate names the last one wins;
                // with no match the result stays null. Names are compared case-sensitively.
                foreach (ITrl _trl in _TrlList)
                {
                    if (_trl.Parser.DatabaseObject == triggerName)
                    {
                        trl = _trl;
                    }
                }
            }
            finally
            {
                _triggersTrl.BackgroundProcessing = _isBackgroundProcessing;
            }

            return trl;
        }
        #region location cache methods

        /// <summary>
        /// Gets location
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="database"></param>
        /// <param name="owner"></param>
        /// <param name="objName"></param>
        /// <returns></returns>
        public static string GetLocation(IConnection connection, string database, string owner, string objName)
        {
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "TRIGGER";
            parser.Schema = database;

            parser.DatabaseObject = objName;
            // Only two extra entries are set, so Extra[1] holds the owner and no table part is
            // included.
            parser.Extra = new string[] { string.Empty, owner };
            return parser.Trl;
        }

        /// <summary>
        /// Gets Trl
        /// </summary>
        public static DMLTriggersTrl GetTrl(IConnection connection, string database, string owner, string objName)
        {
            string location = GetLocation(connection, database, owner, objName);
            // A new list object is created on every call.
            return new DMLTriggersTrl(location, connection);
        }
        #endregion
        #endregion
        #endregion
    }
}

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableTriggersTrl : Quest.Toad.SqlServer.Trl.Triggers.DMLTriggersTrl
    {
        /// <summary>
        /// Unlike the base constructor, this always uses the table help topic, whatever the parser
        /// type; Name is set again to the same localized string.
        /// </summary>
        public TableTriggersTrl(string trl, Quest.Toad.Db.IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Tables\\Tables.htm";
            Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Triggers");
        }
    }
}
