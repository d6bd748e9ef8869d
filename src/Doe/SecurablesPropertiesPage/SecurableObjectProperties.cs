/*
 * Describes one securable database object by name, schema and ToadObjectType, plus a Use flag and
 * a column list. The Key property builds a string from type, schema and name. ToString returns
 * that Key, and FindSecurableObject and ListContain search lists by it. Other getters derive
 * display text, an image index and two name forms, one of them passed through
 * DoeUtils.EncloseInSquareBrackets for scripts. Key is recomputed from the fields on each read, so
 * changing Name, Schema or TypeObject after an object is in a list changes the key it is found by.
 */
namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Doe.Utils;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public sealed class SecurableObjectProperties
    {
        private bool _use;
        private string _schema;
        private string _name;
        private List<string> _listColumns;
        private ToadObjectType _typeObject;

        /// <summary>
        /// Each constructor starts with Use false and a fresh empty column list; this one stores
        /// the identity as given, without null checks.
        /// </summary>
        public SecurableObjectProperties(string name, string schema, ToadObjectType typeObject)
        {
            _use = false;
            _name = name;
            _schema = schema;
            _typeObject = typeObject;
            _listColumns = new List<string>();
        }

        public SecurableObjectProperties(ToadObjectType typeObject)
        {
            _use = false;
            _name = string.Empty;
            _schema = string.Empty;
            _typeObject = typeObject;
            _listColumns = new List<string>();
        }

        /// <summary>
        /// The default instance has type Unknown and empty name and schema, so its Key is
        /// "Unknown..".
        /// </summary>
        public SecurableObjectProperties()
        {
            _use = false;
            _name = string.Empty;
            _schema = string.Empty;
            _typeObject = ToadObjectType.Unknown;
            _listColumns = new List<string>();
        }

        // key for = TypeObject + Owner + Name
        public string Key
        {
            get { return GetKey(_name, _schema, _typeObject); }
        }

        /// <summary>
        /// Parameters come as name, owner, type, but the text is ordered type, owner, name: Table,
        /// "dbo", "Orders" gives "Table.dbo.Orders". A null owner or name formats as an empty
        /// segment.
        /// </summary>
        public static string GetKey(string objectName, string owner, ToadObjectType objectType)
        {
            return string.Format("{0}.{1}.{2}", objectType, owner, objectName);
        }

        public string Schema
        {
            get { return _schema; }
            set { _schema = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ToadObjectType TypeObject
        {
            get { return _typeObject; }
            set { _typeObject = value; }
        }

        public string TypeObjectBrowsable
        {
            // Same value as TypeObjectToString; both go through DoeUtils.GetGlobalizedName.
            get { return DoeUtils.GetGlobalizedName(TypeObject); }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "We are forced to maintain legacy code.")]
        public int Image
        {
            get
            {
                // SystemTable reuses the Table image and AssemblyProcedure the StoredProcedure
                // image. Any type not listed, Unknown included, falls to DoeImageList.Unknown.
                switch (_typeObject)
                {
                    case ToadObjectType.View:
                        return (int)DoeImageList.View;
                    case ToadObjectType.Function:
                        return (int)DoeImageList.Function;
                    case ToadObjectType.Table:
                        return (int)DoeImageList.Table;
                    case ToadObjectType.Trigger:
                        return (int)DoeImageList.Trigger;
                    case ToadObjectType.Procedure:
                        return (int)DoeImageList.StoredProcedure;
                    case ToadObjectType.SystemTable:
                        return (int)DoeImageList.Table;
                    case ToadObjectType.Schema:
                        return (int)DoeImageList.Schema;
                    case ToadObjectType.Script:
                        return (int)DoeImageList.Script;
                    case ToadObjectType.AssemblyFile:
                        return (int)DoeImageList.Assemblies;
                    case ToadObjectType.AssemblyProcedure:
                        return (int)DoeImageList.StoredProcedure;
                    case ToadObjectType.Constraint:
                        return (int)DoeImageList.Constraints;
                    case ToadObjectType.Synonym:
                        return (int)DoeImageList.Synonym;
                    case ToadObjectType.Sequence:
                        return (int)DoeImageList.Sequence;
                    case ToadObjectType.User:
                        return (int)DoeImageList.User;
                    case ToadObjectType.Database:
                        return (int)DoeImageList.Database;
                    case ToadObjectType.Job:
                        return (int)DoeImageList.SQLAgentJob;
                    case ToadObjectType.Backup:
                        return (int)DoeImageList.SQLAgentBackup;
                    case ToadObjectType.PLANG:
                        return (int)DoeImageList.SQLAgentLanguage;
                    case ToadObjectType.Certificate:
                        return (int)DoeImageList.Certificate;
                    case ToadObjectType.XmlSchemaCollection:
                        return (int)DoeImageList.XmlSchemaCollection;
                    case ToadObjectType.AsymmetricKey:
                        return (int)DoeImageList.AsymmetricKey;
                    case ToadObjectType.SymmetricKey:
                        return (int)DoeImageList.SymmetricKey;
                    default:
                        return (int)DoeImageList.Unknown;
                }
            }
        }

        public string TypeObjectToString
        {
            get { return DoeUtils.GetGlobalizedName(_typeObject); }
        }

        #region NotBrowsable properties

        public bool Use
        {
            get { return _use; }
            set { _use = value; }
        }

        [Browsable(false)]
        public List<string> ListColumns
        {
            // Each constructor creates its own list, so two instances share one only if a caller
            // assigns it through this setter.
            get { return _listColumns; }
            set { _listColumns = value; }
        }

        [Browsable(false)]
        public string GetSecurableNameForScript
        {
            get
            {
                // A database securable yields an empty string, so no object name goes into the
                // script for it.
                if (_typeObject == ToadObjectType.Database)
                {
                    return string.Empty;
                }
                else if (string.IsNullOrEmpty(_schema))
                {
                    // When the schema is null or empty, only the name is passed to
                    // EncloseInSquareBrackets.
                    return DoeUtils.EncloseInSquareBrackets(_name);
                }

                string securableName = "{0}.{1}";
                string schemaBracketed = DoeUtils.EncloseInSquareBrackets(_schema);

                // Schema and name are enclosed separately and then joined, so the dot stays
                // outside both enclosed parts.
                return string.Format(securableName,
                                     schemaBracketed,
                                     DoeUtils.EncloseInSquareBrackets(_name));
            }
        }

        public string SecurableName
        {
            get
            {
                // Unlike GetSecurableNameForScript, a database here returns its plain name rather
                // than an empty string.
                if (_typeObject == ToadObjectType.Database)
                {
                    return _name;
                }
                else if (string.IsNullOrEmpty(_schema))
                {
                    return _name;
                }

                // Unenclosed, schema-qualified form: "dbo" and "Orders" give "dbo.Orders".
                return string.Format("{0}.{1}", _schema, _name);
            }
        }

        #endregion NotBrowsable properties

        public override string ToString()
        {
            return Key;
        }

        public static bool ListContain(List<SecurableObjectProperties> securablesList, string key)
        {
            return null != FindSecurableObject(securablesList, key);
        }

        public static SecurableObjectProperties FindSecurableObject(List<SecurableObjectProperties> securablesList, string key)
        {
            SecurableObjectProperties securableObjectProperties = null;
            // This is a linear scan that compares each Key with ordinal, case-sensitive string
            // equality. The first match wins, so later entries with the same key are never
            // returned. A null list throws from the foreach.
            foreach (SecurableObjectProperties sop in securablesList)
            {
                if (sop.Key == key)
                {
                    securableObjectProperties = sop;
                    break;
                }
            }

            // The result is null when nothing matched, which includes an empty list.
            return securableObjectProperties;
        }
    }
}
