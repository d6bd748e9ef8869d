using System;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// The identity of a database object: its server, database, schema, name, the name of a child
    /// (a column of a table, the method of an assembly class) and its kind. The constructors that
    /// take names only fill them from the most specific part: (child, object, schema, database)
    /// for four names, (child, object, schema) for three, (object, schema) for two.
    /// Tag carries whatever extra data a caller attaches, and ID a number the list it came from
    /// gives the object (a language id, an account id).
    /// </summary>
    [Serializable]
    public struct DBObjectIDStruct : IFormattable
    {
        public string ServerName;
        public string DatabaseName;
        public string SchemaName;
        public string ObjectName;
        public string ChildObjectName;
        public ToadObjectType ObjectType;
        public int ID;
        public object Tag;

        public static readonly DBObjectIDStruct Empty = new DBObjectIDStruct(null, null, null, null, null, ToadObjectType.Undefined);

        #region Constructors

        public DBObjectIDStruct(string objectName)
            : this(null, null, null, objectName, null, ToadObjectType.Undefined)
        {
        }

        public DBObjectIDStruct(string objectName, int id)
            : this(null, null, null, objectName, null, ToadObjectType.Undefined)
        {
            ID = id;
        }

        public DBObjectIDStruct(string objectName, ToadObjectType objectType)
            : this(null, null, null, objectName, null, objectType)
        {
        }

        public DBObjectIDStruct(string objectName, string schemaName)
            : this(null, null, schemaName, objectName, null, ToadObjectType.Undefined)
        {
        }

        public DBObjectIDStruct(string objectName, string schemaName, ToadObjectType objectType)
            : this(null, null, schemaName, objectName, null, objectType)
        {
        }

        public DBObjectIDStruct(string objectName, string schemaName, string databaseName, ToadObjectType objectType)
            : this(null, databaseName, schemaName, objectName, null, objectType)
        {
        }

        public DBObjectIDStruct(string childObjectName, string objectName, string schemaName)
            : this(null, null, schemaName, objectName, childObjectName, ToadObjectType.Undefined)
        {
        }

        public DBObjectIDStruct(string childObjectName, string objectName, string schemaName, string databaseName)
            : this(null, databaseName, schemaName, objectName, childObjectName, ToadObjectType.Undefined)
        {
        }

        public DBObjectIDStruct(string childObjectName, string objectName, string schemaName, string databaseName, ToadObjectType objectType)
            : this(null, databaseName, schemaName, objectName, childObjectName, objectType)
        {
        }

        /// <summary>
        /// An identity down to the server: the names from the innermost (child) to the server.
        /// </summary>
        public DBObjectIDStruct(string childObjectName, string objectName, string schemaName, string databaseName, string serverName)
            : this(serverName, databaseName, schemaName, objectName, childObjectName, ToadObjectType.Undefined)
        {
        }

        private DBObjectIDStruct(string serverName, string databaseName, string schemaName, string objectName, string childObjectName, ToadObjectType objectType)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            SchemaName = schemaName;
            ObjectName = objectName;
            ChildObjectName = childObjectName;
            ObjectType = objectType;
            ID = 0;
            Tag = null;
        }

        #endregion

        /// <summary>
        /// The object's numeric id on the server (object_id, language id, ...); the same value
        /// as ID.
        /// </summary>
        public int ObjectID
        {
            get { return ID; }
            set { ID = value; }
        }

        /// <summary>
        /// True when no name at all is set.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(ServerName) && string.IsNullOrEmpty(DatabaseName) &&
                    string.IsNullOrEmpty(SchemaName) && string.IsNullOrEmpty(ObjectName) &&
                    string.IsNullOrEmpty(ChildObjectName);
            }
        }

        #region Equality

        /// <summary>
        /// Two identities are equal when their names (compared ignoring case, as the server
        /// compares names by default) and their kinds are equal. ID and Tag are not part of it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is DBObjectIDStruct))
                return false;
            DBObjectIDStruct other = (DBObjectIDStruct)obj;
            return NameEquals(ServerName, other.ServerName) &&
                NameEquals(DatabaseName, other.DatabaseName) &&
                NameEquals(SchemaName, other.SchemaName) &&
                NameEquals(ObjectName, other.ObjectName) &&
                NameEquals(ChildObjectName, other.ChildObjectName) &&
                Kind(ObjectType) == Kind(other.ObjectType);
        }

        public override int GetHashCode()
        {
            int hash = (int)Kind(ObjectType);
            foreach (string name in new string[] { ServerName, DatabaseName, SchemaName, ObjectName, ChildObjectName })
            {
                hash = unchecked(hash * 31 + (string.IsNullOrEmpty(name) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(name)));
            }
            return hash;
        }

        public static bool operator ==(DBObjectIDStruct left, DBObjectIDStruct right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DBObjectIDStruct left, DBObjectIDStruct right)
        {
            return !left.Equals(right);
        }

        // The kind of a default (zeroed) identity, NONE, means "not set", as Empty's Undefined does.
        private static ToadObjectType Kind(ToadObjectType kind)
        {
            return kind == ToadObjectType.NONE ? ToadObjectType.Undefined : kind;
        }

        private static bool NameEquals(string name1, string name2)
        {
            // A null name and an empty one both mean "not set".
            return string.Equals(name1 ?? string.Empty, name2 ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region ToString

        /// <summary>
        /// The text shown for the object: schema.object, or the object name alone when there is no
        /// schema; the child name is appended after a dot when set.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// The identity's display text, as ToString gives it.
        /// </summary>
        public static explicit operator string(DBObjectIDStruct id)
        {
            return id.ToString();
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return ToString(null, formatProvider);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            string result = ObjectName ?? string.Empty;
            if (!string.IsNullOrEmpty(SchemaName))
            {
                result = SchemaName + "." + result;
            }
            if (!string.IsNullOrEmpty(ChildObjectName))
            {
                result = string.IsNullOrEmpty(result) ? ChildObjectName : result + "." + ChildObjectName;
            }
            return result;
        }

        #endregion
    }
}
