/*
 * Value records that describe a user-defined table type through its check constraints, its columns
 * and its indexes.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    /// <summary>
    /// One check constraint: its id, schema, name, qualified full name and definition text.
    /// </summary>
    public struct UDTTCheckConstr
    {
        public Int32 ID;

        public String Schema;

        public String Name;

        public String FullName;

        public String Definition;
    }

    /// <summary>
    /// One column with its type, key position and order, nullability, identity seed and increment,
    /// computed text, collation, default constraint and XML schema binding.
    /// </summary>
    public struct UDTTColumn
    {
        public String ColumnName;

        public Int32 ColumnID;

        public String TypeSchema;

        public String Type;

        public String UserType;

        public Int32 Length;

        public Int32 Precision;

        public Int32 Scale;

        public Boolean IsPrimaryKey;

        public Int32 PosInKey;

        public String OrderInKey;

        public Boolean NotNull;

        public Boolean IsIdentity;

        public Int32 Seed;

        public Int32 Increment;

        public Boolean IsRowGuidCol;

        public Boolean IsComputed;

        public String ComputedText;

        public Boolean UsesDatabaseCollation;

        public Boolean IsPersisted;

        public String Collation;

        public String DefaultCnstr;

        public String Description;

        public Int32 XmlDocumentConstraint;

        public String XmlSchemaNamespaceSchema;

        public String XmlSchemaNamespace;
    }

    /// <summary>
    /// One index with flags for clustered, ignore-duplicate-key, primary key and unique constraint.
    /// </summary>
    public struct UDTTIndex
    {
        public Int32 ID;

        public String Name;

        public Boolean Clustered;

        public Boolean IgnoreDupKey;

        public Boolean PrimaryKey;

        public Boolean UniqueConstr;
    }
}
