/*
 * Keeps the editable state of one SQL Server rule: database, owner, name and text, plus two
 * binding lists, one for table columns and one for user-defined data types. Each field and each
 * list has a snapshot taken at load time. The constructors read the state through the TRL objects,
 * and InitBindings fills the lists and their snapshots. GetScript compares the current values with
 * the snapshots and the action type. From that it writes DROP/CREATE RULE and
 * sp_unbindrule/sp_bindrule batches. Clone and the equality operators look only at the four text
 * properties.
 */
namespace Quest.Toad.SqlServer.Doe.Rules
{
    using Quest.FastData;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.Rules;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.SqlServer.Trl.Uddts;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.Trl;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    public sealed class RuleProperties : BaseGlobalizedObject, ICloneable
    {
        /// <summary>
        /// TRL node the rule is read through; its Connection, Parser and Location drive every
        /// lookup in the constructors and InitBindings.
        /// </summary>
        private ITrl _trl;
        /// <summary>
        /// Current column bindings as edited, paired with the load-time snapshot below; GetScript
        /// diffs the two.
        /// </summary>
        private List<BoundColumnClass> _bindColumns;
        /// <summary>
        /// Filled only for Modify, in InitBindings; for Create and CreateLike it stays empty, so
        /// every checked column counts as new.
        /// </summary>
        private List<BoundColumnClass> _bindColumnsOrig;
        /// <summary>
        /// Candidate user-defined types; Checked marks a binding. The Orig list is refilled by
        /// InitBindings for every action type.
        /// </summary>
        private List<BoundUddtClass> _uddtList;
        private List<BoundUddtClass> _uddtListOrig;
        /// <summary>
        /// Create, CreateLike or Modify; decides which bindings InitBindings loads and whether
        /// GetScript drops, recreates or only rebinds.
        /// </summary>
        private EnumActionType actionType;
        /// <summary>
        /// Each original* field is fixed when the object is built; the Is*Changed methods and
        /// IsRuleRecreated compare it with its current counterpart.
        /// </summary>
        private string originalDatabaseName;
        private string dbname;
        private string originalOwner;
        private string owner;
        private string originalName;
        private string name;
        private string originalText;
        private string text;

        /// <summary>
        /// Starts a new rule: names and text stay null, the action is Create, and InitBindings
        /// lists candidate columns and types with none marked as bound.
        /// </summary>
        public RuleProperties(ITrl rulesListTrl)
        {
            this._bindColumns = new List<BoundColumnClass>();
            this._bindColumnsOrig = new List<BoundColumnClass>();
            this._uddtList = new List<BoundUddtClass>();
            this._uddtListOrig = new List<BoundUddtClass>();
            this._trl = rulesListTrl;
            this.actionType = EnumActionType.Create;
            this.InitBindings();
        }

        public RuleProperties(RuleTrl ruleTrl, EnumActionType actionType, ScriptOptions scriptOptions)
        {
            this._bindColumns = new List<BoundColumnClass>();
            this._bindColumnsOrig = new List<BoundColumnClass>();
            this._uddtList = new List<BoundUddtClass>();
            this._uddtListOrig = new List<BoundUddtClass>();
            this._trl = ruleTrl;
            base.ScriptOptions = scriptOptions;
            // The parser supplies the database (Schema), the rule name (DatabaseObject) and the
            // owner (Extra[1]). Originals and current values start equal, so a change is detected
            // only after a setter runs.
            this.originalDatabaseName = ruleTrl.Parser.Schema;
            this.originalName = this.name = ruleTrl.Parser.DatabaseObject;
            this.originalOwner = ruleTrl.Parser.Extra[1];
            this.owner = ruleTrl.Parser.Extra[1];
            this.dbname = ruleTrl.Parser.Schema;
            this.actionType = actionType;
            // The rule body is read from the "/PROPERTIES" child of this rule's parser path, on
            // the same connection.
            RulePropertiesTrl trl = new RulePropertiesTrl(this._trl.Parser.ToString() + "/PROPERTIES", this._trl.Connection);
            this.text = trl.Text;
            this.originalText = this.text;
            this.InitBindings();
        }

        private string packUddtName(string owner, string name)
        {
            // For server major version 9 or later the type name is bracket-enclosed with its
            // owner; older servers get the bare bracketed name.
            if (this._trl.Connection.Version.Major >= 9)
            {
                return DoeUtils.EncloseInSquareBrackets(new string[] { owner, name });
            }
            return DoeUtils.EncloseInSquareBrackets(new string[] { name });
        }

        private static string N(string str) =>
            DoeUtils.EncloseInScriptString(str);

        /// <summary>
        /// The copy is built through the Create constructor, so it gets action Create and freshly
        /// loaded binding lists rather than this object's bindings; only the four text properties
        /// are carried over.
        /// </summary>
        public object Clone() =>
            new RuleProperties(this._trl) { DatabaseName = this.DatabaseName, Name = this.Name, Owner = this.Owner, RuleText = this.RuleText };

        [Browsable(false)]
        public List<BoundColumnClass> BoundColumns =>
            this._bindColumns;

        [Browsable(false)]
        public List<BoundUddtClass> BoundUddts =>
            this._uddtList;

        public string DatabaseName
        {
            get =>
                this.dbname;
            set
            {
                this.dbname = value;
            }
        }

        public string Owner
        {
            get =>
                this.owner;
            set
            {
                this.owner = value;
            }
        }

        public string Name
        {
            get =>
                this.name;
            set
            {
                this.name = value;
            }
        }

        public string RuleText
        {
            get =>
                this.text;
            set
            {
                this.text = value;
            }
        }

        public bool IsRuleRecreated
        {
            get
            {
                // Any action other than Modify always recreates. So does Modify with no original
                // text.
                if (this.actionType != EnumActionType.Modify)
                {
                    return true;
                }
                if (this.originalText == null)
                {
                    return true;
                }
                // Carriage returns are stripped before comparing, so "a > 0\r\n" and "a > 0\n"
                // count as the same text and the rule is not recreated.
                return (this.originalText.Replace("\r", "") != this.RuleText.Replace("\r", ""));
            }
        }

        public bool IsDatabaseNameChanged() =>
            (this.originalDatabaseName != this.dbname);

        public bool IsOwnerChanged() =>
            (this.originalOwner != this.Owner);

        public bool IsNameChanged() =>
            (this.originalName != this.Name);

        /// <summary>
        /// Output order is: the drop/create section, then column unbinds, column binds, type
        /// unbinds and type binds. Each statement ends with the batch terminator from AppendGo.
        /// </summary>
        public string GetScript()
        {
            StringBuilder script = new StringBuilder();
            // Since IsRuleRecreated is already true for every non-Modify action, this is true
            // exactly when IsRuleRecreated is.
            if ((this.actionType != EnumActionType.Modify) || this.IsRuleRecreated)
            {
                // Owner-qualified name when an owner is set, else the name alone; DROP always uses
                // this form.
                string str = DoeUtils.EncloseInSquareBrackets((string.IsNullOrEmpty(this.owner) ? new string[] { this.name } : new string[] { this.owner, this.name }));
                StringBuilder sqlScriptCreate = new StringBuilder();
                if (this.actionType == EnumActionType.Modify)
                {
                    // A bound rule can't be dropped: its columns and types are unbound first and bound again below.
                    foreach (BoundColumnClass col in this._bindColumnsOrig.FindAll(c => c.BindColumn))
                        AppendUnbind(script, DoeUtils.EncloseInSquareBrackets(new string[] { col.TableOwner, col.TableName, col.ColumnName }));
                    foreach (BoundUddtClass col in this._uddtListOrig.FindAll(c => c.Checked))
                        AppendUnbind(script, this.packUddtName(col.TableOwner, col.TableName));
                    // The DROP goes into the same builder as CREATE, so with existence checking it
                    // ends up inside the quoted dynamic string. The unbinds above go straight to
                    // the output, ahead of it.
                    sqlScriptCreate.AppendFormat("DROP RULE {0}", str);
                    sqlScriptCreate.AppendLine();
                    sqlScriptCreate.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                }
                // With existence checking on, the CREATE is emitted as a string literal inside an
                // existence test. The opening quote is written here and closed after the escaped
                // text.
                if (base.ScriptOptions.CheckForExistenceEnabled)
                {
                    ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(script, base.ScriptOptions, this._trl).Append(ConstStrings.SqlDelimiter_Blank);
                    script.Append(ConstStrings.SqlIdentifierStart_StringConst).Append(ConstStrings.SqlDelimiter_QuotationMark);
                }
                string objectText = str;
                if (!base.ScriptOptions.SchemaQualifyEnabled)
                {
                    // Without schema qualification CREATE names only the rule, while the DROP
                    // above still uses the owner-qualified form.
                    objectText = DoeUtils.EncloseInSquareBrackets(new string[] { this.Name });
                }
                sqlScriptCreate.AppendFormat("CREATE RULE {0} AS{1}{2}", objectText, Environment.NewLine, this.text);
                if (base.ScriptOptions.CheckForExistenceEnabled)
                {
                    // Quotes are doubled so the text stays inside the literal; a body "@v <> 'x'"
                    // becomes "@v <> ''x''".
                    script.Append(sqlScriptCreate.ToString().Replace("'", "''"));
                    script.Append("'");
                    script.Append(";");
                }
                else
                {
                    script.Append(sqlScriptCreate.ToString());
                }
                ScriptUtils.AppendGo(script, base.ScriptOptions).AppendLine();
            }
            // Bindings are scripted only when the option allows. Example for an unchanged Modify:
            // snapshot has A and B bound, current has B and C. A is unbound, C is bound, and B
            // gets no statement. After a recreate, both B and C are bound again.
            if (base.ScriptOptions.BindingsEnabled)
            {
                List<BoundColumnClass> boundColNew = new List<BoundColumnClass>();
                List<BoundColumnClass> boundColRemoved = new List<BoundColumnClass>();
                foreach (BoundColumnClass col in this.BoundColumns)
                {
                    if (col.BindColumn)
                    {
                        BoundColumnClass colOrig = BoundColumnClass.FindNode(this._bindColumnsOrig, col.TableOwner, col.TableName, col.ColumnName);
                        // For Create, CreateLike and a recreated rule, every checked column is bound. For
                        // Modify, only columns that were not bound in the snapshot are bound.
                        if ((((colOrig == null) || !colOrig.BindColumn) || (this.actionType == EnumActionType.Create)) || (this.actionType == EnumActionType.CreateLike) || this.IsRuleRecreated)
                        {
                            boundColNew.Add(col);
                        }
                    }
                }
                // Removals are computed only for an unchanged Modify. A recreate already unbound
                // every snapshot binding before the DROP, and Create/CreateLike have nothing bound
                // to remove.
                if (this.actionType == EnumActionType.Modify && !this.IsRuleRecreated)
                {
                    foreach (BoundColumnClass colOrig in this._bindColumnsOrig)
                    {
                        if (colOrig.BindColumn)
                        {
                            BoundColumnClass col = BoundColumnClass.FindNode(this.BoundColumns, colOrig.TableOwner, colOrig.TableName, colOrig.ColumnName);
                            if ((((col == null) || !col.BindColumn) || (this.actionType == EnumActionType.Create)) || (this.actionType == EnumActionType.CreateLike))
                            {
                                boundColRemoved.Add(colOrig);
                            }
                        }
                    }
                }
                foreach (BoundColumnClass col in boundColRemoved)
                {
                    AppendUnbind(script, DoeUtils.EncloseInSquareBrackets(new string[] { col.TableOwner, col.TableName, col.ColumnName }));
                }
                foreach (BoundColumnClass col in boundColNew)
                {
                    // The rule and column names go through NBr under the schema-qualify option.
                    // FutureOnly adds the futureonly argument to the same EXEC.
                    script.AppendFormat("EXEC {0}.sp_bindrule @rulename={1}, @objname={2}", ScriptUtils.SysOrDbo(this._trl), DoeUtils.NBr(this.owner, this.name, base.ScriptOptions.SchemaQualifyEnabled), DoeUtils.NBr(col.TableOwner, col.TableName, col.ColumnName, base.ScriptOptions.SchemaQualifyEnabled));
                    if (col.FutureOnly)
                    {
                        script.Append(", @futureonly = 'futureonly'");
                    }
                    script.Append(";");
                    ScriptUtils.AppendGo(script, base.ScriptOptions).AppendLine();
                }
                List<BoundUddtClass> boundUddtNew = new List<BoundUddtClass>();
                List<BoundUddtClass> boundUddtRemoved = new List<BoundUddtClass>();
                foreach (BoundUddtClass col in this.BoundUddts)
                {
                    if (col.Checked)
                    {
                        BoundUddtClass colOrig = BoundUddtClass.FindRecord(this._uddtListOrig, col.TableOwner, col.TableName);
                        // Same selection as for columns. A checked type is bound when the snapshot
                        // did not have it checked, or when the action is Create or CreateLike, or
                        // when the rule is recreated.
                        if ((((colOrig == null) || !colOrig.Checked) || (this.actionType == EnumActionType.CreateLike)) || (this.actionType == EnumActionType.Create) || this.IsRuleRecreated)
                        {
                            boundUddtNew.Add(col);
                        }
                    }
                }
                if (this.actionType == EnumActionType.Modify && !this.IsRuleRecreated)
                {
                    foreach (BoundUddtClass colOrig in this._uddtListOrig)
                    {
                        if (colOrig.Checked)
                        {
                            BoundUddtClass col = BoundUddtClass.FindRecord(this.BoundUddts, colOrig.TableOwner, colOrig.TableName);
                            // A type checked in the snapshot but now unchecked or gone from the
                            // list gets an unbind statement.
                            if (((col == null) || !col.Checked))
                            {
                                boundUddtRemoved.Add(colOrig);
                            }
                        }
                    }
                }
                foreach (BoundUddtClass col in boundUddtRemoved)
                {
                    AppendUnbind(script, this.packUddtName(col.TableOwner, col.TableName));
                }
                foreach (BoundUddtClass col in boundUddtNew)
                {
                    // The type name is owner-qualified according to the server version, whatever
                    // the schema-qualify option says.
                    script.AppendFormat("EXEC {0}.sp_bindrule @rulename={1}, @objname={2}", ScriptUtils.SysOrDbo(this._trl), DoeUtils.NBr(this.owner, this.name, base.ScriptOptions.SchemaQualifyEnabled), DoeUtils.EncloseInScriptString(this.packUddtName(col.TableOwner, col.TableName)));
                    if (col.FutureOnly)
                    {
                        script.Append(", @futureonly = 'futureonly'");
                    }
                    script.Append(";");
                    ScriptUtils.AppendGo(script, base.ScriptOptions).AppendLine();
                }
            }
            return script.ToString();
        }

        /// <summary>
        /// Unbinds the rule from a column or type, named as sp_unbindrule takes it.
        /// </summary>
        private void AppendUnbind(StringBuilder script, string objectName)
        {
            // Quotes in the name are doubled so an apostrophe cannot end the N'...' literal early.
            script.AppendFormat("EXEC {0}.sp_unbindrule N'{1}';", ScriptUtils.SysOrDbo(this._trl), objectName.Replace("'", "''"));
            ScriptUtils.AppendGo(script, base.ScriptOptions).AppendLine();
        }

        /// <summary>
        /// Public and rebuilds both lists from the server, discarding any edits. For Modify it also
        /// retakes the column snapshot, so calling it again resets what GetScript treats as the
        /// original state.
        /// </summary>
        public void InitBindings()
        {
            RuleColumnTrl colTrl = null;
            // Only an existing rule, under Modify or CreateLike, has current column bindings to
            // read.
            if ((this.actionType == EnumActionType.Modify) || (this.actionType == EnumActionType.CreateLike))
            {
                colTrl = new RuleColumnTrl(this._trl.Location + "/COLUMNS", this._trl.Connection);
            }
            this.BoundColumns.Clear();
            // For the script page only the columns the rule is bound to are listed, all marked
            // bound. Otherwise every column of every user table is listed unmarked, where a user
            // table is a row whose type starts with U or u, and the marks are set further down.
            if (base.ScriptOptions.ScriptForScriptPage)
            {
                if ((colTrl != null) && (colTrl.FastTable.Rows.Count > 0))
                {
                    foreach (FastRow row in colTrl.FastTable.Rows)
                    {
                        BoundColumnClass node = new BoundColumnClass(this);
                        node.TableOwner = DoeUtils.ReadField(row, "SchemaName").ToString();
                        node.TableName = DoeUtils.ReadField(row, "TableName").ToString();
                        node.ColumnName = DoeUtils.ReadField(row, "ColumnName").ToString();
                        string baseRowType = DoeUtils.ReadField(row, "BaseType", "").ToString();
                        string tableRowType = DoeUtils.ReadField(row, "Type", "").ToString();
                        // The declared type is preferred; the base type is the fallback when the
                        // declared type is empty.
                        node.ColumnType = string.IsNullOrEmpty(tableRowType) ? baseRowType : tableRowType;
                        node.BindColumn = true;
                        this.BoundColumns.Add(node);
                    }
                }
            }
            else
            {
                TableListTrl tablesTrl = TableListTrl.GetTableListTrl(this._trl.Connection, this._trl.Parser.Schema);
                if ((tablesTrl != null) && (tablesTrl.FastTable.Rows.Count > 0))
                {
                    foreach (FastRow row in tablesTrl.FastTable.Rows)
                    {
                        string objectType = DoeUtils.ReadField(row, "Type").ToString();
                        if (!string.IsNullOrEmpty(objectType) && (((objectType[0] == 'U') || (objectType[0] == 'u'))))
                        {
                            string tableOwner = DoeUtils.ReadField(row, "Owner").ToString();
                            string tableName = DoeUtils.ReadField(row, "Name").ToString();
                            string tableLocation = TableTrl.GetTableTrlLocation(this._trl.Connection, this._trl.Parser.Schema, tableOwner, tableName);
                            TableColumnTrl trlCols = new TableColumnTrl(tableLocation + "/COLUMNS", this._trl.Connection);
                            foreach (FastRow tableColumnsRow in trlCols.FastTable)
                            {
                                BoundColumnClass node = new BoundColumnClass(this);
                                node.TableOwner = tableOwner;
                                node.TableName = tableName;
                                node.ColumnName = DoeUtils.ReadField(tableColumnsRow, "Column Name", "").ToString();
                                string baseRowType = DoeUtils.ReadField(tableColumnsRow, "BaseType", "").ToString();
                                string tableRowType = DoeUtils.ReadField(tableColumnsRow, "Type", "").ToString();
                                node.ColumnType = string.IsNullOrEmpty(tableRowType) ? baseRowType : tableRowType;
                                this.BoundColumns.Add(node);
                            }
                        }
                    }
                }
            }
            // Bound columns that match no listed table column are skipped silently.
            if (!base.ScriptOptions.ScriptForScriptPage && ((this.actionType == EnumActionType.Modify) || (this.actionType == EnumActionType.CreateLike)))
            {
                if ((colTrl != null) && (colTrl.FastTable.Rows.Count > 0))
                {
                    foreach (FastRow row in colTrl.FastTable.Rows)
                    {
                        string schemaName = DoeUtils.ReadField(row, "SchemaName").ToString();
                        string tableName = DoeUtils.ReadField(row, "TableName").ToString();
                        string columnName = DoeUtils.ReadField(row, "ColumnName").ToString();
                        BoundColumnClass col = BoundColumnClass.FindNode(this.BoundColumns, schemaName, tableName, columnName);
                        if (col != null)
                        {
                            col.BindColumn = true;
                        }
                    }
                }
            }
            if (this.actionType == EnumActionType.Modify)
            {
                this._bindColumnsOrig.Clear();
                foreach (BoundColumnClass node in this.BoundColumns)
                {
                    // Nodes are cloned so later edits to BoundColumns do not alter the snapshot.
                    this._bindColumnsOrig.Add((BoundColumnClass) node.Clone());
                }
            }
            // All user-defined types of the database except table types become candidates;
            // ColumnName holds each type's base type.
            this._uddtList.Clear();
            RuleDatatypeTrl dtTrl = new RuleDatatypeTrl(this._trl.Location + "/DATATYPES", this._trl.Connection);
            UddtListTrl uddtTrl = UddtListTrl.GetUddtListTrl(this._trl.Connection, this._trl.Parser.Schema);
            foreach (UddtTrl t in uddtTrl.GetTrls())
            {
                if (!t.IsTableType)
                {
                    BoundUddtClass node = new BoundUddtClass();
                    node.TableOwner = t.Parser.Extra[1];
                    node.TableName = t.Parser.DatabaseObject;
                    node.ColumnName = t.BaseType;
                    this._uddtList.Add(node);
                }
            }
            // Only Modify and CreateLike mark the types the rule is currently bound to; for Create
            // every type stays unchecked.
            if ((this.actionType == EnumActionType.Modify) || (this.actionType == EnumActionType.CreateLike))
            {
                foreach (FastRow row in dtTrl.FastTable.Rows)
                {
                    string schemaName = DoeUtils.ReadField(row, "SchemaName").ToString();
                    string typeName = DoeUtils.ReadField(row, "TypeName").ToString();
                    BoundUddtClass node = BoundUddtClass.FindRecord(this._uddtList, schemaName, typeName);
                    if (node != null)
                    {
                        node.Checked = true;
                    }
                }
            }
            // Unlike the column snapshot, this is taken for every action type. It copies name,
            // owner, base type and Checked.
            this._uddtListOrig.Clear();
            foreach (BoundUddtClass node in this._uddtList)
            {
                BoundUddtClass nodeOrig = new BoundUddtClass();
                nodeOrig.TableName = node.TableName;
                nodeOrig.TableOwner = node.TableOwner;
                nodeOrig.ColumnName = node.ColumnName;
                nodeOrig.Checked = node.Checked;
                this._uddtListOrig.Add(nodeOrig);
            }
        }

        public override int GetHashCode() =>
            base.GetHashCode();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            // Delegates to the == operator, so only database, name, owner and rule text are
            // compared.
            return ((obj as RuleProperties) == this);
        }

        public static bool operator ==(RuleProperties lhs, RuleProperties rhs)
        {
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            // Ordinal comparison of the four text properties; bindings and action type are not
            // compared.
            return ((((lhs.DatabaseName == rhs.DatabaseName) && (lhs.Name == rhs.Name)) && (lhs.Owner == rhs.Owner)) && (lhs.RuleText == rhs.RuleText));
        }

        public static bool operator !=(RuleProperties lhs, RuleProperties rhs) =>
            !(lhs == rhs);
    }
}
