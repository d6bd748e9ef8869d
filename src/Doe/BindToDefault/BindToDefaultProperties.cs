/*
 * Holds the property-grid settings for binding a default or a rule to a column or a user data
 * type, and writes the binding script. The constructor reads the database, owner and target names
 * from the given trl's parser. The owner picker lists users or schemas depending on the server
 * version, and the default and rule pickers are filled for the chosen owner. GetScript switches
 * the database, then runs sp_bindefault or sp_bindrule with the chosen object and the target. The
 * action type picks default or rule in both the script and the visibility rules.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.BindToDefault
{
    public sealed class BindToDefaultProperties : BaseGlobalizedObject
    {
        private BindToType _bindToTypeVal;
        private EnumActionType _actionType;

        public enum BindToType { None, Column, UDDT, UDT }

        ITrl _trl;
        IConnection _connection;

        string _nameDatabase;
        string _nameTable;
        string _nameColumn;
        string _sNameOwner;
        string _sNameUDDT;

        ITrl _listDefaults;
        ITrl _listOwners;
        ITrl _listRules;

        /// <summary>
        /// parameters for 'sp_bindefault' or 'sp_bindrule'
        /// </summary>
        public BindToDefaultProperties(BindToType bindToType, EnumActionType actionType, ITrl trl)
        {
            BindToTypeVal = bindToType;
            _trl = trl;

            _actionType = actionType;
            _connection = trl.Connection;
            NameDatabase = trl.Parser.Schema;
            // Extra[1] is taken as the owner for every bind type; for columns, Extra[3] supplies
            // the table and DatabaseObject supplies the column.
            NameOwner = trl.Parser.Extra[1];
           
            // For BindToType.UDT, neither branch runs, so NameTable, NameColumn and NameUDDT are
            // all left null.
            if (BindToTypeVal == BindToType.Column)
            {
                NameColumn = trl.Parser.DatabaseObject;
                NameTable = trl.Parser.Extra[3];
            }
            else
                if(BindToTypeVal == BindToType.UDDT)
                {
                    NameUDDT = trl.Parser.DatabaseObject;
                }

            DefaultVisible = true;
            DefaultEditable = true;
        }

        #region Properties

        [Browsable(false)]
        public BindToType BindToTypeVal
        {
            get { return _bindToTypeVal; }
            set { _bindToTypeVal = value; }
        }

        [GlobalizedCategoryAttribute(" Options"), GlobalizedName("Database"), PropertyOrderAttribute(0)]
        public string NameDatabase
        {
            get { return _nameDatabase; }
            set { _nameDatabase = value; }
        }

        [GlobalizedCategoryAttribute(" Options"), GlobalizedName("Table"), PropertyOrderAttribute(10)]
        public string NameTable
        {
            get { return _nameTable; }
            set { _nameTable = value; }
        }

        [GlobalizedCategoryAttribute(" Options"), GlobalizedName("UDDT"), PropertyOrderAttribute(10)]
        public string NameUDDT
        {
            get { return _sNameUDDT; }
            set { _sNameUDDT = value; }
        }

        [GlobalizedCategoryAttribute(" Options"), GlobalizedName("Column"), PropertyOrderAttribute(20)]
        public string NameColumn
        {
            get { return _nameColumn; }
            set { _nameColumn = value; }
        }

        [GlobalizedCategoryAttribute("Object"),
        GlobalizedNameAttribute("Owner"),
        PropertyOrder(30),  TrlEditor("ListOwners", TrlDisplayType.NameOnly),
        Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl OwnersBrowsable
        {
            get { return _listOwners; }
            set { _listOwners = value; }

        }

        /// <summary>
        /// selected 'owner' or schema name, depends which version of database is connected
        /// </summary>
        [Browsable(false)]
        public string NameOwner
        {
            get { return _sNameOwner; }
            set { _sNameOwner = value; }
        }

        [GlobalizedCategoryAttribute("Object"),
        GlobalizedNameAttribute("Rule"),
        PropertyOrder(50),  TrlEditor("ListRules", TrlDisplayType.NameOnly),
        Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl RulesBrowsable
        {
            get { return _listRules; }
            set { _listRules = value; }
        }
      
        [GlobalizedCategoryAttribute("Object"),
        GlobalizedNameAttribute("Default"),
        PropertyOrder(60),  TrlEditor("ListDefaults", TrlDisplayType.NameOnly),
        Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl DefaultsBrowsable
        {
            get { return _listDefaults; }
            set { _listDefaults = value; }
        }

        [Browsable(false)]
        public ITrl ListDefaults
        {
           get
           {
              // Stays null until an owner is picked, because the defaults list is scoped to the
              // selected owner's name within the current database.
              return OwnersBrowsable == null ? null : DefaultOwnerListTrl.GetDefaultOwnerListTrl(_connection, _nameDatabase, OwnersBrowsable.Name);
           } 
        }

        [Browsable(false)]
        public ITrl ListOwners
        {
            get 
            {
                // Servers with a major version below 9 list database users as owners; version 9
                // and later list schemas. The same split appears in GetScript.
                if (_connection.Version.Major < 9)
                {

                    return UserListTrl.GetUserListTrl(_trl.Connection, _nameDatabase);
                }
                else
                {
                    return SchemaListTrl.GetSchemaListTrl(_connection, _nameDatabase);
                }
            }
         }

        [Browsable(false)]
        public ITrl ListRules
        {
            get 
            {
                // Like ListDefaults, this gives null until an owner is chosen, and is then scoped
                // to that owner.
                return OwnersBrowsable == null ? null : RuleOwnerListTrl.GetRuleOwnerListTrl(_connection, _nameDatabase, OwnersBrowsable.Name);
            }
        }

        #endregion

        #region public methods
        public string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // When the caller passes a builder, the script is appended to it and null is returned.
            // Otherwise a private builder is used and its text is returned at the end.
            StringBuilder sbSql = (sbScript != null) ? (sbScript) : new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            DatabaseVersion databaseVersion = _connection.Version;

            ScriptUtils.GetScriptChangeDB(NameDatabase, sbSql, scriptOptions);

            // CreateLike binds a rule through sp_bindrule; any other action type binds a default
            // through sp_bindefault, and the name below is taken from the matching picker.
            ScriptUtils.GetScriptExecSP(sbSql, scriptOptions, (_actionType != EnumActionType.CreateLike) ? ConstStrings.SysName_sp_bindefault : ConstStrings.SysName_sp_bindrule);

            sbSql.Append(ConstStrings.SqlDelimiter_Blank);

            // Add object name for these sp_binding* sps
            sbSql.Append(DoeUtils.EncloseInScriptString(DoeUtils.EncloseInSquareBrackets(new string[] { OwnersBrowsable.Name, (_actionType != EnumActionType.CreateLike) ? DefaultsBrowsable.Name : RulesBrowsable.Name })));
           
            sbSql.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
            
            // Add the binding database object for these sp_binding* sps
            string sObjectUsage;
 
            // Columns are named as owner, table, column. Any other bind type uses NameUDDT,
            // prefixed by the owner only when the server major version is above 8. For example,
            // version 8 gives the bare type name, while version 9 gives owner plus type.
            if (BindToTypeVal == BindToType.Column)
            {
                sObjectUsage = DoeUtils.EncloseInSquareBrackets(new string[] { NameOwner, NameTable, NameColumn });
            }
            else
            {
                sObjectUsage = ((databaseVersion.Major > 8) ? DoeUtils.EncloseInSquareBrackets(new string[] { NameOwner, NameUDDT }) : DoeUtils.EncloseInSquareBrackets(new string[] { NameUDDT }));
            }

            sbSql.Append(DoeUtils.EncloseInScriptString(sObjectUsage));

            ScriptUtils.AppendSemicolumnAndGo(sbSql, scriptOptions);

            // Matches the choice made at the start: null when the caller's builder received the
            // text.
            string sScript = ((sbScript == null) ? sbSql.ToString() : null);
            return sScript;
        }
        #endregion

        protected override void CalculateEditable()
        {
            // These four names come from the parsed object in the constructor, so they are shown
            // read-only.
            SetEditable("NameDatabase"  , false);
            SetEditable("NameTable"  , false);
            SetEditable("NameColumn" , false);
            SetEditable("NameUDDT" , false);
        }

        protected override void CalculateVisible()
        {
            // Non-column binds hide the table and column fields. For a Column bind, the else-if
            // condition is always met, so the UDDT field is hidden; for UDDT and UDT it stays
            // visible.
            if (BindToTypeVal != BindToType.Column)
            {
                SetVisible("NameTable", false);
                SetVisible("NameColumn", false);
            }
            else if(BindToTypeVal != BindToType.UDDT)
            {
                SetVisible("NameUDDT", false);
            }
            // Only one picker is shown: rules for CreateLike and defaults for every other action,
            // matching the procedure GetScript chooses.
            SetVisible("DefaultsBrowsable", _actionType != EnumActionType.CreateLike);
            SetVisible("RulesBrowsable", _actionType == EnumActionType.CreateLike);
        }
    }
}
