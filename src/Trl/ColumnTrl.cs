/*
 * Models one table or view column as a tree node: it holds the column's catalogue facts (type,
 * nullability, keys, identity, computed formula, collation, defaults, rule, XML schema) and
 * derives display images, hint text and SQL value templates from them. Instances come from a
 * ColumnProperties bag, from two short constructors that leave most facts at their defaults, or
 * from Clone through the private copy constructor. Every type-dependent answer goes through
 * BaseTypeName, which resolves user-defined type names by listing the schema's UDDTs over the
 * connection on each call. Read and Write get and replace the column's MS_Description extended
 * property; Write runs a script and then announces the change on the owning table or view.
 */
using System;
using System.Data;
using System.Text;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;

namespace Quest.Toad.SqlServer.Trl
{
    public sealed class ColumnTrl : BaseTrl, ITrlColumn, ITrlDatatype, ITrlComment, ITrlImages, ICloneable, ITrlExtraNotes, ITrlDatatypeTemplatable
    {
        /// <summary>
        /// A plain field bag that the matching constructor copies member for member; only the two
        /// XML namespace fields start as empty strings, the rest start at their type defaults.
        /// </summary>
        public sealed class ColumnProperties
        {
            public int ColumnID;
            public string Comment;
            public string Type;
            public string BaseType;
            public string Datatype;
            public int DatatypeLength;
            public bool CLRType;
            public bool IsUDDT;
            public string TypeSchema;
            public bool AllowNull;
            public bool Key;
            public bool UniqueKey;
            public bool ForeignKey;
            public int NumericPrecision;
            public int NumericScale;
            public int PositionInPKey;
            public string OrderInPKey;
            public bool Identity;
            public string IdentitySeed;
            public string IdentityIncrement;
            public bool IdentityForceForReplication;
            public bool RowGuidCol;
            public bool Computed;
            public string ComputedText;
            public bool UsesDatabaseCollation;
            public bool Persisted;
            public string Collation;
            public bool Filestream;
            public bool Sparse;
            public bool ColumnSet;
            public bool Deterministic;
            public object DefaultValue;
            public string DefaultOwner;
            public string DefaultName;
            public string DefaultCnstr;
            public string DefaultCnstrName;
            public string RuleOwner;
            public string RuleName;
            public string XmlSchemaNamespaceSchema = string.Empty;
            public string XmlSchemaNamespace = string.Empty;
            public int XmlDocumentConstraint;
        }
        /// <summary>
        /// Handed out by DefaultValue for identity or computed columns so a caller can ask, after a
        /// row is posted, what value the server generated.
        /// </summary>
        private class GeneratedValue : IGeneratedValue
        {
            private ColumnTrl columnTrl;

            internal GeneratedValue(ColumnTrl trl)
            {
                columnTrl = trl;
            }

            public object ActualValue(IConnection connection, IDbConnection dbConnection, Quest.FastData.IFastRow postedRow)
            {
                if (columnTrl.identity)
                {
                    try
                    {
                        using (ProxyDataReader dr = (ProxyDataReader)connection.Query(dbConnection, "SELECT @@identity"))
                        {
                            if (dr.Read())
                                return ((System.Data.SqlClient.SqlDataReader)dr.DataReader).GetSqlValue(0);
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
        }
        #region private fields

        private int columnid;
        //Column data
        private string comment;
        private string baseType;
        private string dataTypeBrowsable;
        private string type;
        private int datatypeLength; // The declared length: characters for (n)char and (n)varchar, else bytes.
        private bool isCLRType;
        private bool isUDDT;
        private string typeSchema;
        //Constraint
        private bool allowNull;
        private bool key;
        private bool uniqueKey;
        private bool foreignKey;

        private int numericPrecision; // The number of digits contained within this value.
        private int numericScale; // The number of fractional digits contained within this value.
        private int positionInPKey;
        private string orderInPKey;

        private bool identity;
        private string identitySeed; // numeric or null
        private string identityIncrement; // numeric or null
        private bool identityForceForReplication; // Force identity value columns to be inserted for replication copies
        private bool rowGuidCol;

        private bool computed;
        private string computedText;

        private bool usesDatabaseCollation;
        private bool persisted;

        private string collation; //data_types.collation_name 

        private bool filestream;
        private bool sparse;
        private bool columnSet;
        private bool deterministic;
        private object dfltValue;
        private string dfltOwner;
        private string dfltName;
        private string dfltCnstr;
        private string defaultCnstrName; // default constraint name
        private string ruleOwner;
        private string ruleName;

        private string xmlSchemaNamespaceSchema;
        private string xmlSchemaNamespace;
        private int xmlDocumentConstraint;

        #endregion private fields

        #region Constructor etc
        /// <summary>
        /// Used by Clone; copies every field, so reference values such as the default value object
        /// are shared with the source, and the base is built from the source's parser rather than a
        /// locator string.
        /// </summary>
        private ColumnTrl(ColumnTrl copyTrl) : base(copyTrl.Parser, copyTrl.Connection)
        {
            this.xmlDocumentConstraint = copyTrl.xmlDocumentConstraint;
            this.xmlSchemaNamespace = copyTrl.xmlSchemaNamespace;
            this.xmlSchemaNamespaceSchema = copyTrl.xmlSchemaNamespaceSchema;
            this.ruleName = copyTrl.ruleName;
            this.ruleOwner = copyTrl.ruleOwner;
            this.defaultCnstrName = copyTrl.defaultCnstrName;
            this.dfltCnstr = copyTrl.dfltCnstr;
            this.dfltName = copyTrl.dfltName;
            this.dfltOwner = copyTrl.dfltOwner;
            this.dfltValue = copyTrl.dfltValue;
            this.deterministic = copyTrl.deterministic;
            this.columnSet = copyTrl.columnSet;
            this.sparse = copyTrl.sparse;
            this.filestream = copyTrl.filestream;
            this.collation = copyTrl.collation;
            this.persisted = copyTrl.persisted;
            this.usesDatabaseCollation = copyTrl.usesDatabaseCollation;
            this.computedText = copyTrl.computedText;
            this.computed = copyTrl.computed;
            this.rowGuidCol = copyTrl.rowGuidCol;
            this.identityForceForReplication = copyTrl.identityForceForReplication;
            this.identityIncrement = copyTrl.identityIncrement;
            this.identitySeed = copyTrl.identitySeed;
            this.identity = copyTrl.identity;
            this.orderInPKey = copyTrl.orderInPKey;
            this.positionInPKey = copyTrl.positionInPKey;
            this.numericScale = copyTrl.numericScale;
            this.numericPrecision = copyTrl.numericPrecision;
            this.foreignKey = copyTrl.foreignKey;
            this.uniqueKey = copyTrl.uniqueKey;
            this.key = copyTrl.key;
            this.allowNull = copyTrl.allowNull;
            this.typeSchema = copyTrl.typeSchema;
            this.isUDDT = copyTrl.isUDDT;
            this.isCLRType = copyTrl.isCLRType;
            this.type = copyTrl.type;
            this.dataTypeBrowsable = copyTrl.dataTypeBrowsable;
            this.datatypeLength = copyTrl.datatypeLength;
            this.baseType = copyTrl.baseType;
            this.comment = copyTrl.comment;
            this.columnid = copyTrl.columnid;
        }

        /// <summary>
        /// The node's name is the DatabaseObject part parsed from the locator, so the locator must
        /// end in the column's name.
        /// </summary>
        public ColumnTrl(string trl, IConnection conn, ColumnProperties columnProperties)
            : base(trl, conn)
        {
            this.comment = columnProperties.Comment;
            this.datatypeLength = columnProperties.DatatypeLength;
            this.isCLRType = columnProperties.CLRType;
            this.isUDDT = columnProperties.IsUDDT;
            this.baseType = columnProperties.BaseType;
            this.type = columnProperties.Type;
            this.dataTypeBrowsable = columnProperties.Datatype;

            this.key = columnProperties.Key;
            this.uniqueKey = columnProperties.UniqueKey;
            this.allowNull = columnProperties.AllowNull;

            this.Name = Parser.DatabaseObject;

            this.dfltValue = columnProperties.DefaultValue;

            this.identity = columnProperties.Identity;
            this.identityForceForReplication = columnProperties.IdentityForceForReplication;
            this.typeSchema = columnProperties.TypeSchema;

            this.numericPrecision = columnProperties.NumericPrecision; // The number of digits contained within this value.
            this.numericScale = columnProperties.NumericScale; // The number of fractional digits contained within this value.

            this.foreignKey = columnProperties.ForeignKey;
            this.positionInPKey = columnProperties.PositionInPKey;
            this.orderInPKey = columnProperties.OrderInPKey;
            this.identitySeed = columnProperties.IdentitySeed;
            this.identityIncrement = columnProperties.IdentityIncrement;
            this.rowGuidCol = columnProperties.RowGuidCol;
            this.computed = columnProperties.Computed;
            this.computedText = columnProperties.ComputedText;
            this.usesDatabaseCollation = columnProperties.UsesDatabaseCollation;
            this.persisted = columnProperties.Persisted;
            this.collation = columnProperties.Collation; 
            this.filestream = columnProperties.Filestream;
            this.deterministic = columnProperties.Deterministic;

            this.dfltOwner = columnProperties.DefaultOwner;
            this.dfltName = columnProperties.DefaultName;
            this.dfltCnstr = columnProperties.DefaultCnstr;
            this.ruleOwner = columnProperties.RuleOwner;
            this.ruleName = columnProperties.RuleName;

            this.xmlSchemaNamespaceSchema = columnProperties.XmlSchemaNamespaceSchema;
            this.xmlSchemaNamespace = columnProperties.XmlSchemaNamespace;
            this.xmlDocumentConstraint = columnProperties.XmlDocumentConstraint;
            this.defaultCnstrName = columnProperties.DefaultCnstrName;
            this.sparse = columnProperties.Sparse;
            this.columnSet = columnProperties.ColumnSet;
            this.columnid = columnProperties.ColumnID;
        }

        /// <summary>
        /// Sets only id, comment, types, nullability, primary key and literal default; identity,
        /// computed, foreign and unique key flags stay false, so DefaultValue returns null and
        /// ReadOnly depends on the type alone.
        /// </summary>
        public ColumnTrl(string trl, int columnId, string comment, string basetype, string type, string dataTypeBrowsable, bool allowNull, bool key, IConnection conn, string defaultValue) : base(trl, conn)
        {
            this.columnid = columnId;
            this.comment = comment;
            this.type = type;
            this.baseType = basetype;
            this.dataTypeBrowsable = dataTypeBrowsable;
            this.key = key;
            this.allowNull = allowNull;
            this.Name = Parser.DatabaseObject;
            this.dfltValue = defaultValue;
        }

        /// <summary>
        /// Same as the form above but without a column id, which stays 0.
        /// </summary>
        public ColumnTrl(string trl, string comment, string basetype, string type, string dataTypeBrowsable, bool allowNull, bool key, IConnection conn, string defaultValue) : base(trl, conn)
        {
            this.comment = comment;
            this.type = type;
            this.baseType = basetype;
            this.dataTypeBrowsable = dataTypeBrowsable;
            this.key = key;
            this.allowNull = allowNull;
            this.Name = Parser.DatabaseObject;
            this.dfltValue = defaultValue;
        }
        #endregion

        /// <summary>
        /// Shows the column name, then the image hint on the next line when it is not empty; a NOT
        /// NULL primary key named Id yields Id, Primary key and Not null on three lines (texts
        /// localized). The setter ignores assignments.
        /// </summary>
        public override string Description
        {
            get
            {
                string ret = Parser.DatabaseObject;

                if (!string.IsNullOrEmpty(ImageHint))
                {
                    ret += Environment.NewLine + ImageHint;
                }

                return ret;
            }
            set
            {
            }
        }

        public string DefaultCnstrName
        {
            get
            {
                return defaultCnstrName;
            }
        }
        public string TypeSchema
        {
            get
            {
                return typeSchema;
            }
        }
        public bool IsComputed
        {
            get
            {
                return computed;
            }
        }
        public bool IsFilestream
        {
            get { return filestream; }
        }
        public bool IsColumnSet
        {
            get { return columnSet; }
        }
        public bool IsSparse
        {
            get { return sparse; }
        }

        public string XmlDocumentOwner
        {
            get
            {
                return xmlSchemaNamespaceSchema;
            }
        }

        public int Length
        {
            get
            {
                return datatypeLength;
            }
        }
        public string XmlDocumentName
        {
            get
            {
                return xmlSchemaNamespace;
            }
        }
        /// <summary>
        /// Only 1 maps to Document; 0, any other value and the 0 left by the short constructors all
        /// map to Content.
        /// </summary>
        public EnumXmlDocumentOrContent XmlDocumentOrContent
        {
            get
            {
                switch (xmlDocumentConstraint)
                {
                    case 0:
                        return EnumXmlDocumentOrContent.Content;
                    case 1:
                        return EnumXmlDocumentOrContent.Document;
                    default:
                        return EnumXmlDocumentOrContent.Content;
                }
            }
        }
        public bool IsDeterministic
        {
            get { return deterministic; }
        }
        public bool IsRowGuidCol
        {
            get { return rowGuidCol; }
        }
        public bool IsIdentity
        {
            get { return identity; }
        }
        public string IdentitySeed
        {
            get { return identitySeed; }
        }
        public string IdentityIncrement
        {
            get { return identityIncrement; }
        }
        public bool IdentityForceForReplication
        {
            get { return identityForceForReplication; }
        }
        public int PrecisionSize
        {
            get
            {
                return numericPrecision;
            }
        }
        public int ScaleSize
        {
            get
            {
                return numericScale;
            }
        }
        public int ColumnID
        {
            get
            {
                return columnid;
            }
        }
        public string Collation
        {
            get 
            {
                return collation;
            }
        }
        public string Formula
        {
            get
            {
                return computedText;
            }
        }
        /// <summary>
        /// Unlike IsComputed, which returns the stored flag, this is true only when formula text is
        /// present, so the two agree only when the caller supplied them consistently.
        /// </summary>
        public bool Computed
        {
            get
            {
                return !string.IsNullOrEmpty(computedText);
            }
        }
        public bool Persisted
        {
            get { return persisted; }
        }
        public string DefaultName
        {
            get { return dfltName; }
        }
        public string RuleOwner
        {
            get { return ruleOwner; }
        }
        public string RuleName
        {
            get { return ruleName; }
        }

        /// <summary>
        /// Gets the column comment
        /// </summary>
        public string Comment
        {
            get
            {
                return comment;
            }
        }
        /// <summary>
        /// Gets the ColumnName
        /// </summary>
        public string ColumnName
        {
            get
            {
                return Parser.DatabaseObject; ;
            }
        }

        /// <summary>
        /// Gets the datatype of this column.
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
        }
        public string BaseType
        {
            get
            {
                return baseType;
            }
        }
        public string Datatype
        {
            get
            {
                return dataTypeBrowsable;
            }
        }

        public bool IsCLRType
        {
            get { return isCLRType; }
        }

        public bool IsUDDT
        {
            get { return isUDDT; }
        }

        /// <summary>
        /// The first true flag in the order primary, foreign, unique, identity, computed,
        /// filestream picks the base image; a nullable column then gets a composite of overlay 795
        /// over that base, so a nullable foreign key gives CompositeImageIndex(795, 490).
        /// </summary>
        public int ImageIndex
        {

            get
            {
                int result = 157; // 157 - transparent

                if (this.PrimaryKey)
                {
                    result = 57;
                }
                else if (this.ForeignKey)
                {
                    result = 490;
                }
                else if (this.UniqueKey)
                {
                    result = 56;
                }
                else if (this.IsIdentity)
                {
                    result = 769;
                }
                else if (this.IsComputed)
                {
                    result = 275; 
                }
                else if (this.IsFilestream)
                {
                    result = 728;
                }

                if (this.AllowNulls)
                {
                    result = CompositeImageManager.CompositeImageIndex(795, result);
                }

                return result;
            }
        }

        /// <summary>
        /// Uses the same precedence as ImageIndex but in text, and adds Not null only when nulls
        /// are disallowed. Trim removes the leading newline when no key text was chosen, so a plain
        /// NOT NULL column gives just Not null and a plain nullable column gives an empty hint.
        /// </summary>
        string ImageHint
        {
            get
            {
                string result = string.Empty;
                if (this.PrimaryKey)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Primary key");
                }
                else if (this.ForeignKey)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Foreign key");
                }
                else if (this.UniqueKey)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Unique key");
                }
                else if (this.IsIdentity)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Identity");
                }
                else if (this.IsComputed)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Computed");
                }
                else if (this.IsFilestream)
                {
                    result = Global.GetString(typeof(ColumnTrl), "Filestream");
                }

                if (!this.AllowNulls)
                {
                    result += Environment.NewLine + Global.GetString(typeof(ColumnTrl), "Not null");
                }

                return result.Trim();
            }
        }
        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }
        /// <summary>
        /// -1 means no state image is drawn.
        /// </summary>
        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// True for the listed character, binary, date/time, GUID and timestamp types, matched on
        /// the lower-cased base name without its length; nvarchar(50) gives nvarchar, hence true,
        /// while int gives false. A null base type returns false before BaseTypeName runs, and each
        /// call lists the UDDTs again.
        /// </summary>
        public bool QuoteInSql
        {
            get
            {
                if (baseType == null)
                {
                    return false;
                }
                switch (BaseTypeName.ToLower())
                {
                    case "binary":
                    case "char":
                    case "datetime":
                    case "datetime2":
                    case "datetimeoffset":
                    case "date":
                    case "hierarhyid":
                    case "time":
                    case "nchar":
                    case "ntext":
                    case "nvarchar":
                    case "smalldatetime":
                    case "sysname":
                    case "text":
                    case "timestamp":
                    case "varbinary":
                    case "varchar":
                    case "uniqueidentifier":
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Lists the schema's UDDTs under the parser's BaseTrl and returns the base type of the one
        /// whose name equals the given text exactly (case-sensitive); otherwise returns the input
        /// unchanged, null included.
        /// </summary>
        private string BaseDatatype(string datatype)
        {
            UddtListTrl uddtListTrl = new UddtListTrl(Parser.BaseTrl + "/UDDT/" + Parser.Schema, Connection);
            TrlCollection uddts = uddtListTrl.GetTrls();
            foreach (UddtTrl uddt in uddts)
            {
                if (datatype == uddt.Parser.DatabaseObject)
                {
                    return uddt.BaseType;
                }
            }

            return datatype;
        }

        public bool UniqueKey
        {
            get
            {
                return uniqueKey;
            }
        }

        /// <summary>
        /// Matched on the lower-cased base name, so a UDDT built on datetime counts as a date/time
        /// column.
        /// </summary>
        bool IsDateTimeColumn
        {
            get
            {
                switch (BaseTypeName.ToLower())
                {
                    case "datetime":
                    case "datetime2":
                    case "date":
                    case "time":
                    case "smalldatetime":
                    case "datetimeoffset":
                        return true;
                }
                return false;
            }
        }
        public bool ForeignKey
        {
            get
            {
                return foreignKey;
            }
        }
        /// <summary>
        /// Chooses on the stored computed flag, not on formula text; the declared literal default
        /// is exposed separately as DefaultValueLiteral.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if (identity || computed)
                {
                    return new GeneratedValue(this);
                }
                else
                {
                    //Datatype default ignored
                    return null;
                }
            }
        }
        public object DefaultValueLiteral
        {
            get
            {
                return dfltValue;
            }
        }
        public bool AllowNulls
        {
            get
            {
                return allowNull;
            }
        }
        public bool PrimaryKey
        {
            get
            {
                return key;
            }
        }
        /// <summary>
        /// The timestamp test compares the base name without lower-casing, unlike QuoteInSql and
        /// IsDateTimeColumn.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return identity ||(BaseTypeName=="timestamp") || computed;
            }
        }
        public string[] Categories
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Resolves the stored base type through the UDDT list, falls back to the displayed
        /// datatype when that result is null or empty, and cuts everything from the first
        /// parenthesis: a null base type with datatype decimal(18,2) gives decimal.
        /// </summary>
        string BaseTypeName
        {
            get
            {
                string ret = BaseDatatype(this.baseType);
                if (string.IsNullOrEmpty(ret))
                {
                    ret = BaseDatatype(this.dataTypeBrowsable);
                }
                int index = ret.IndexOf("(");
                if (index != -1)
                {
                    ret = ret.Substring(0, index);
                }
                return  ret;
            }
        }

        /// <summary>
        /// Always ReturnValue, whatever the column.
        /// </summary>
        public ParameterDirection Direction
        {
            get { return ParameterDirection.ReturnValue; }
        }

        #region ICloneable Members

        /// <summary>
        /// The copy is a new node with the same facts; nothing is reloaded from the server.
        /// </summary>
        object ICloneable.Clone()
        {
            return new ColumnTrl(this);
        }

        #endregion

        /// <summary>
        /// Chooses view-column or table-column lookup from the parser type, using the schema and
        /// Extra entries 1 and 3, loads the properties in Alter mode and returns the first
        /// MS_Description value, or an empty string when there is none.
        /// </summary>
        public string Read()
        {
            ExtendedPropertiesPL pl = new ExtendedPropertiesPL();
            ExtendedPropsObjectInfo info;
            if (Parser.Type == "VIEW-COLUMN")
            {
                info = ExtendedPropsObjectInfo.GetViewColumnInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], this.ColumnName);
            }
            else
            {
                info = ExtendedPropsObjectInfo.GetTableColumnInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], this.ColumnName);
            }
            pl.Initialize(EnumActionType.Alter, info, Connection, false);
            string propDesc = string.Empty;

            foreach (ExtendedProperty ep in pl.Properties)
            {
                if (ep.Name == ConstStrings.SqlPrincipal_MS_Description)
                {
                    propDesc = ep.Value;
                    break;
                }
            }
            return propDesc;
        }

        /// <summary>
        /// Builds one script without batch separators: a database-change header from the parser's
        /// Schema, then a drop-and-create of the description property holding the note. A server
        /// error is rethrown before any notification, so the owning table or view is announced as
        /// Altered only after the script succeeded.
        /// </summary>
        public void Write(string note)
        {
            StringBuilder sb = new StringBuilder();
            ExtendedPropsObjectInfo info;
            if (Parser.Type == "VIEW-COLUMN")
            {
                info = ExtendedPropsObjectInfo.GetViewColumnInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], this.ColumnName);
            }
            else
            {
                info = ExtendedPropsObjectInfo.GetTableColumnInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], this.ColumnName);
            }
            ScriptOptions options = new ScriptOptions();
            options.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, sb, options);

            sb.Append(info.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, note, Connection));

            string text = sb.ToString();
            CommandResult cr = ScriptEngineHelper.ExecuteStatement(ref text, (Quest.Toad.Db.Connection)Connection);
            if (cr.Exception != null)
                throw cr.Exception;

            ITrl trl;
            if (Parser.Type == "VIEW-COLUMN")
            {
                trl = ViewTrl.GetViewTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3]);
            }
            else
            {
                trl = TableTrl.GetTableTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3]);
            }
            NotificationManager.DBObjectAlert(this, trl, ObjectActivity.Altered, null);
        }

        #region ITrlExtraNotes Members

        /// <summary>
        /// Joins the MS_Description constant, a localized of and the node's description with
        /// Windows line breaks turned into spaces; a node described as Id, Primary key on two lines
        /// appears as Id Primary key.
        /// </summary>
        public string NotesDescription(ITrl trl)
        {
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(ColumnTrl), "of") + " " + trl.Description.Replace("\r\n", " ");
        }

        public bool NotesSupported
        {
            get { return true; }
        }

        public string NotesMenuCaption
        {
            get { return ConstStrings.SqlPrincipal_MS_Description; }
        }

        #endregion

        #region ITrlDatatypeTemplatable Members

        /// <summary>
        /// Checks run in this order: uniqueidentifier gives newid(), any date/time type gives
        /// getdate(), a nullable column gives NULL, an unquoted type gives 0, and a quoted type
        /// gives N'' if its base name starts with n and '' otherwise. So a NOT NULL nvarchar gives
        /// N'', a NOT NULL int gives 0, and a nullable varchar gives NULL. Each check lists the
        /// UDDTs again through BaseTypeName.
        /// </summary>
        public string ValueTemplate
        {
            get
            {
                if(BaseTypeName.ToLower().CompareTo("uniqueidentifier") == 0)
                    return "newid()";
                if (this.IsDateTimeColumn)
                    return "getdate()";
                if (AllowNulls) return "NULL";
                if (!QuoteInSql) return "0";
                if (QuoteInSql)
                {
                    if (BaseTypeName.ToLower()[0] == 'n')
                    {
                        return "N''";
                    }
                    else
                    {
                        return "''";
                    }
                }
                return null;
            }
        }

        #endregion
    }
}
