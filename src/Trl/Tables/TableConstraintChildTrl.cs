/*
 * Represents one constraint of a table and supports dropping it and editing its notes. The
 * location's Schema is the database, Extra[1] the owner, Extra[3] the table and DatabaseObject the
 * constraint name, and every method reads these parts. Dropping produces ALTER TABLE ... DROP
 * CONSTRAINT text, offers options only for primary keys and names the table-level constraint lists
 * affected. Notes are the extended property named by SqlPrincipal_MS_Description. They are read
 * through a property list and written by executing a drop-and-create script, after which the
 * cached property list is invalidated.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Text;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using DevExpress.XtraBars;
using Quest.Toad.Util;
using Quest.Toad.Norlera;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableConstraintChildTrl : BaseTrl, ITrlDrop, ITrlDropOption, ITrlExtraNotes
    {
        private bool _enabled;
        private EnumConstraintType _eConstraintType;
        /// <summary>
        /// DropOptions returns this only when the constraint is a primary key.
        /// </summary>
        TableConstraintDropOptions dropOptions = new TableConstraintDropOptions();
        public TableConstraintChildTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
        }

        #region Public Property

        public bool Enabled
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _enabled; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _enabled = value; }
        }
        public EnumConstraintType ConstraintType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _eConstraintType; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _eConstraintType = value; }
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            string _sTempSQL = string.Empty;

            // A null or differently typed options object yields null here, which turns off both
            // the existence guard and the ONLINE clause.
            TableConstraintDropOptions constraintOptions = options as TableConstraintDropOptions;
            if (Connection.Type == "SqlServer")
            {
                // The guard checks the owner-qualified constraint name as a string literal, e.g.
                // [dbo].[O'Key] becomes '[dbo].[O''Key]'.
                if (constraintOptions != null && constraintOptions.ScriptCheckIfExists)
                {
                    _sTempSQL = string.Format("IF (OBJECT_ID({0}) IS NOT NULL)" + Environment.NewLine,
                            DoeUtils.EncloseInSquareBrackets(Parser.Extra[1], Parser.DatabaseObject).EncloseInScriptStringWithoutN());
                }

                // Each closing bracket in a name is doubled so the name stays inside its brackets;
                // for example, table T]x becomes [T]]x].
                _sTempSQL += string.Format("ALTER TABLE [{0}].[{1}] " + Environment.NewLine + "DROP CONSTRAINT [{2}]",
                            Parser.Extra[1].Replace("]", "]]"),
                            Parser.Extra[3].Replace("]", "]]"),
                            Parser.DatabaseObject.Replace("]", "]]"));
                // The ONLINE clause is appended before the terminating semicolon.
                if (constraintOptions != null && constraintOptions.Clustered_ONLINE)
                {
                    _sTempSQL += " WITH ( ONLINE = ON )";
                }
                _sTempSQL += ";";
            }
            else
            {
                // Other connection types get the same statement without the guard or any options.
                _sTempSQL = string.Format("ALTER TABLE [{0}].[{1}] " + Environment.NewLine + " DROP CONSTRAINT [{2}];",
                            Parser.Extra[1].Replace("]", "]]"),
                            Parser.Extra[3].Replace("]", "]]"),
                            Parser.DatabaseObject.Replace("]", "]]"));
            }
            return _sTempSQL;
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // The table's location is rebuilt from the database, owner and table, and both
            // returned objects sit under it with fixed suffixes.
            string _sTempSQL = TableTrl.GetTableTrlLocation(Connection,
                                        Parser.Schema,
                                        Parser.Extra[1],
                                        Parser.Extra[3]);
            return new ITrl[] { new TableConstraintsTrl(_sTempSQL + "/CONSTRAINTS", Connection), new TableConstraintsListTrl(_sTempSQL + "/TABLE-CONSTRAINT", Connection) };
        }
        #endregion

        #region ITrlDropOption Members

        object ITrlDropOption.DropOptions
        {
            get
            {
                // Any constraint type other than PK gets no drop options.
                if (ConstraintType != EnumConstraintType.PK)
                {
                    return null;
                }
                return this.dropOptions;
            }
        }

        object ITrlDropOption.GenerateSqlDropOptions
        {
            get
            {
                // Delegates to DropOptions, so both properties return the same instance or null.
                return ((ITrlDropOption)this).DropOptions;
            }
        }

        #endregion

        #region ITrlExtraNotes Members

        public string Read()
        {
            ExtendedPropertiesPL _pl = new ExtendedPropertiesPL();
            ExtendedProperty _oProp = new ExtendedProperty();

            ExtendedPropsObjectInfo _oPropObjectInfo = ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject);
            // The property list is loaded for the constraint identified by database, owner, table
            // and constraint name.
            _pl.Initialize(EnumActionType.Alter, _oPropObjectInfo, Connection, false);

            if (_pl.Properties.Count > 0)
            {
                // The first property whose name matches the description key is used. When none
                // matches, the value of a freshly constructed ExtendedProperty is returned
                // instead.
                foreach (ExtendedProperty _oTempProps in _pl.Properties)
                {
                    if (_oTempProps.Name == ConstStrings.SqlPrincipal_MS_Description)
                    {
                        _oProp = _oTempProps;
                        break;
                    }
                }
            }
            return _oProp.Value;
        }

        public void Write(string notes)
        {
            StringBuilder _scriptBuilder = new StringBuilder();

            ExtendedPropsObjectInfo _oPropObjectInfo = ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject);

            ScriptOptions _oScriptOption = new ScriptOptions();
            // The script is run as one statement, so the database change is built without a batch
            // separator.
            _oScriptOption.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, _scriptBuilder, _oScriptOption);
            // Appends, after the database change, the drop-and-create script for the description
            // property carrying the new notes.
            _scriptBuilder.Append(_oPropObjectInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, Connection));

            string _sql = _scriptBuilder.ToString();

            CommandResult _cmdResult = ScriptEngineHelper.ExecuteStatement(ref _sql, (Connection)Connection);
            // A failed execution is rethrown, and the cache is then left untouched.
            if (_cmdResult.Exception != null)
                throw _cmdResult.Exception;
            string _sTrlLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(Connection, _oPropObjectInfo);
            // Invalidates the cached extended-properties list at this constraint's location, so
            // the cache does not keep serving the old description.
            Quest.Toad.Cache.LiveCache.InvalidateCache(_sTrlLocation, false);
        }

        public string NotesDescription(ITrl trl)
        {
            // Joins the description key, a localized connecting word and the target's description,
            // separated by spaces.
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(TableConstraintChildTrl), "of") + " " + trl.Description;
        }

        public bool NotesSupported
        {
            get
            {
                // Notes are offered on every connection type except SqlAzure.
                return Connection.Type != "SqlAzure" ? true : false;
            }
        }

        public string NotesMenuCaption
        {
            get { return ConstStrings.SqlPrincipal_MS_Description; }
        }
        #endregion
    }


    
}
