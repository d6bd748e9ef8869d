using System;
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    /// <summary>
    /// Parser of an object reference path read for an editor action. It keeps the action type and
    /// names the parts of a SQL Server locator: the database in the Schema slot, the schema or
    /// owner in Extra[1] and the object in DatabaseObject. For Create the locator is the one the
    /// action started from (a list or a parent), so there is no object name yet. The derived
    /// parsers rebuild the path in ToString, and Trl returns that rebuilt path.
    /// </summary>
    public class ObjectTrlParser : TrlParser
    {
        #region Private Members

        private EnumActionType _enumActionType;

        /// <summary>
        /// The browser type of each kind of object, as SqlServerScheme reads it.
        /// </summary>
        private static readonly Dictionary<ToadObjectType, string> s_dicParserTypes = new Dictionary<ToadObjectType, string>
        {
            { ToadObjectType.Database, "DATABASE" },
            { ToadObjectType.Table, "TABLE" },
            { ToadObjectType.View, "VIEW" },
            { ToadObjectType.Index, "INDEX" },
            { ToadObjectType.Trigger, "TRIGGER" },
            { ToadObjectType.StoredProc, "STOREDPROC" },
            { ToadObjectType.ExtendedSP, "EXSTOREDPROC" },
            { ToadObjectType.Function, "UDF" },
            { ToadObjectType.UDDT, "UDDT" },
            { ToadObjectType.Default, "DEFAULT" },
            { ToadObjectType.Rule, "RULE" },
            { ToadObjectType.Sequence, "SEQUENCE" },
            { ToadObjectType.Assembly, "ASSEMBLY" },
            { ToadObjectType.AsymmetricKey, "ASYMMETRICKEY" },
            { ToadObjectType.Certificate, "CERTIFICATE" },
            { ToadObjectType.SymmetricKey, "SYMMETRICKEY" },
            { ToadObjectType.User, "USER" },
            { ToadObjectType.Role, "ROLE" },
            { ToadObjectType.PartitionFunction, "PARTITIONFUNCTION" },
            { ToadObjectType.PartitionScheme, "PARTITIONSCHEME" },
            { ToadObjectType.Login, "LOGIN" },
            { ToadObjectType.ServerRole, "SERVERROLE" },
            { ToadObjectType.FullTextCatalog, "FULLTEXTCATALOG" },
            { ToadObjectType.Alert, "ALERT" },
            { ToadObjectType.Operator, "OPERATOR" },
            { ToadObjectType.Job, "JOB" },
            { ToadObjectType.Synonym, "SYNONYM" },
            { ToadObjectType.Schema, "SCHEMA" },
            { ToadObjectType.Credential, "CREDENTIAL" },
            { ToadObjectType.MaintenancePlan, "MAINTPLAN" },
            { ToadObjectType.LinkedServer, "LINKEDSERVER" },
            { ToadObjectType.XMLSchemaCollection, "XMLSCHEMACOLLECTION" },
            { ToadObjectType.ServerTrigger, "SERVER-TRIGGER" },
            { ToadObjectType.DatabaseTrigger, "DATABASE-TRIGGER" },
            { ToadObjectType.Server, "SERVER" },
        };

        #endregion Private Members

        #region Constructors

        public ObjectTrlParser(ITrl itrl, EnumActionType enumActionType)
            : base(itrl)
        {
            _enumActionType = enumActionType;
        }

        /// <summary>
        /// The given type value replaces the type of the locator.
        /// </summary>
        public ObjectTrlParser(ITrl itrl, EnumActionType enumActionType, String sParserTypeValue)
            : this(itrl, enumActionType)
        {
            this.Type = sParserTypeValue;
        }

        public ObjectTrlParser(ITrlParser itrlParser, EnumActionType enumActionType)
            : base(itrlParser)
        {
            _enumActionType = enumActionType;
        }

        public ObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType)
            : this((ITrlParser)trlParser, enumActionType)
        {
        }

        public ObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, String sParserTypeValue)
            : this((ITrlParser)trlParser, enumActionType)
        {
            this.Type = sParserTypeValue;
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// The editor action the locator was read for.
        /// </summary>
        public EnumActionType ActionType
        {
            get { return _enumActionType; }
        }

        /// <summary>
        /// The database, kept in the Schema slot of SQL Server locators.
        /// </summary>
        public string DatabaseName
        {
            get { return this.Schema; }
        }

        /// <summary>
        /// The schema or owner, kept in Extra[1]; null when the locator has none.
        /// </summary>
        public string SchemaName
        {
            get { return (this.Extra != null && this.Extra.Length > 1) ? this.Extra[1] : null; }
        }

        /// <summary>
        /// The object; empty for Create, where the locator is the one the action started from.
        /// </summary>
        public string ObjectName
        {
            get { return _enumActionType == EnumActionType.Create ? String.Empty : this.DatabaseObject; }
        }

        /// <summary>
        /// The kind of object the locator's type names; None for types that are not objects.
        /// </summary>
        public ToadObjectType ObjectType
        {
            get
            {
                foreach (KeyValuePair<ToadObjectType, string> kvp in s_dicParserTypes)
                {
                    if (String.Equals(kvp.Value, this.Type, StringComparison.OrdinalIgnoreCase))
                        return kvp.Key;
                }
                return ToadObjectType.None;
            }
        }

        /// <summary>
        /// The path as the parser (or the derived parser's ToString) builds it.
        /// </summary>
        public new string Trl
        {
            get { return this.ToString(); }
            set { base.Trl = value; }
        }

        #endregion Public properties

        #region Public static methods

        /// <summary>
        /// Makes the parser describe the same locator for another action. Returns false when there
        /// is no parser to convert.
        /// </summary>
        public static bool ConvertTo(ObjectTrlParser objectTrlParser, EnumActionType enumActionType)
        {
            if (objectTrlParser == null)
                return false;

            objectTrlParser._enumActionType = enumActionType;
            return true;
        }

        /// <summary>
        /// Gives the browser type of an object kind. The parent kind is used when the object kind
        /// has no browser type of its own. Returns false when neither has one.
        /// </summary>
        public static bool ResolveParserType(ITrlParser itrlParser, ToadObjectType enumDBObjectType, ToadObjectType enumDBObjectTypeParent, out string sType)
        {
            if (s_dicParserTypes.TryGetValue(enumDBObjectType, out sType))
                return true;
            if (s_dicParserTypes.TryGetValue(enumDBObjectTypeParent, out sType))
                return true;

            sType = null;
            return false;
        }

        #endregion Public static methods

        #region Protected methods

        protected virtual bool OnConvertTo(EnumActionType enumActionType)
        {
            return ConvertTo(this, enumActionType);
        }

        /// <summary>
        /// For Create the locator is the one the action started from, so its type is the parent's
        /// and the object's own kind is not known; otherwise the locator is the object's and its
        /// parent is not named.
        /// </summary>
        protected virtual void OnResolveObjectType(out ToadObjectType enumDBObjectType, out ToadObjectType enumDBObjectTypeParent)
        {
            if (_enumActionType == EnumActionType.Create)
            {
                enumDBObjectType = ToadObjectType.None;
                enumDBObjectTypeParent = this.ObjectType;
            }
            else
            {
                enumDBObjectType = this.ObjectType;
                enumDBObjectTypeParent = ToadObjectType.None;
            }
        }

        #endregion Protected methods
    }
}
