using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
    /// <summary>
    /// Instance of this struct keeps information about indexes parameters.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct IndexPropertiesStruct
    {
        /// <summary>
        /// Database name.
        /// </summary>
        public string DatabaseName;

        /// <summary>
        /// Schema name.
        /// </summary>
        public string SchemaName;

        /// <summary>
        /// Table\View name.
        /// </summary>
        public string ObjectName;

        /// <summary>
        /// Index parameters list.
        /// </summary>
        public IList<DBObjectIDStruct> Columns;

        /// <summary>
        /// Index name.
        /// </summary>
        public string IndexName;

        #region public IndexPropertiesStruct( string sIndexName, IList<DBObjectIDStruct> ilstColumns )

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IndexPropertiesStruct" /> struct.
        /// </summary>
        /// <param name="sIndexName">Name of the s index.</param>
        /// <param name="ilstColumns">The ilst columns.</param>
        public IndexPropertiesStruct(string sIndexName, IList<DBObjectIDStruct> ilstColumns)
            : this(sIndexName, String.Empty, ilstColumns)
        { }

        #endregion

        #region public IndexPropertiesStruct( string sIndexName, string sParentName, IList<DBObjectIDStruct> ilstColumns )

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IndexPropertiesStruct" /> struct.
        /// </summary>
        /// <param name="sIndexName">Name of the s index.</param>
        /// <param name="sParentName">Name of the s parent.</param>
        /// <param name="ilstColumns">The ilst columns.</param>
        public IndexPropertiesStruct(string sIndexName, string sParentName, IList<DBObjectIDStruct> ilstColumns)
            : this(sIndexName, sParentName, String.Empty, ilstColumns)
        { }

        #endregion

        #region public IndexPropertiesStruct( string sIndexName, string sParentName, string sSchemaName, IList<DBObjectIDStruct> ilstColumns )

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IndexPropertiesStruct" /> struct.
        /// </summary>
        /// <param name="sIndexName">Name of the s index.</param>
        /// <param name="sParentName">Name of the s parent.</param>
        /// <param name="sSchemaName">Name of the s schema.</param>
        /// <param name="ilstColumns">The ilst columns.</param>
        public IndexPropertiesStruct(string sIndexName, string sParentName, string sSchemaName, IList<DBObjectIDStruct> ilstColumns)
            : this(sIndexName, sParentName, sSchemaName, String.Empty, ilstColumns)
        { }

        #endregion

        #region public IndexPropertiesStruct( string sIndexName, string sParentName, string sSchemaName, string sDatabaseName, IList<DBObjectIDStruct> ilstColumns )

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IndexPropertiesStruct" /> struct.
        /// </summary>
        /// <param name="sIndexName">Name of the s index.</param>
        /// <param name="sParentName">Name of the s parent.</param>
        /// <param name="sSchemaName">Name of the s schema.</param>
        /// <param name="sDatabaseName">Name of the s database.</param>
        /// <param name="ilstColumns">The ilst columns.</param>
        public IndexPropertiesStruct(string sIndexName, string sParentName, string sSchemaName, string sDatabaseName,
                                     IList<DBObjectIDStruct> ilstColumns)
        {
            // ilstColumns must not be null, because its Count is read below.
            IndexName = sIndexName;
            ObjectName = sParentName;
            DatabaseName = sDatabaseName;
            SchemaName = sSchemaName;
            // Builds a new list, so later changes to the caller's list do not reach this instance.
            Columns = new List<DBObjectIDStruct>(ilstColumns.Count);
            DBObjectIDStruct tempID = DBObjectIDStruct.Empty;

            foreach (DBObjectIDStruct oItem in ilstColumns)
            {
                // Empty is this struct's default value, so its three names are null. The database,
                // schema and object names are cleared on every column, and they are kept once on
                // the index itself.
                tempID = oItem;
                tempID.DatabaseName = Empty.DatabaseName;
                tempID.SchemaName = Empty.SchemaName;
                tempID.ObjectName = Empty.ObjectName;
                Columns.Add(tempID);
            }
        }

        #endregion

        #region public static bool Equals ( IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget )

        /// <summary>
        /// Values comparision.
        /// </summary>
        /// <param name="tableIDStructStructSource">First index structure.</param>
        /// <param name="tableIDStructStructTarget">Second index structure.</param>
        /// <returns>If true - structures have an equal values, else - false.</returns>
        public static Boolean Equals(IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget)
        { return tableIDStructStructSource.Equals(tableIDStructStructTarget); }

        #endregion

        #region public Boolean Equals ( IndexPropertiesStruct tableIDStructStruct )

        /// <summary>
        /// Value comparision.
        /// </summary>
        /// <param name="tableIDStructStruct">Object to compare.</param>
        /// <returns>If true - equal, else -false.</returns>        
        public Boolean Equals(IndexPropertiesStruct tableIDStructStruct)
        {
            if (DatabaseName != tableIDStructStruct.DatabaseName || SchemaName != tableIDStructStruct.SchemaName ||
                ObjectName != tableIDStructStruct.ObjectName || IndexName != tableIDStructStruct.IndexName)
                return false;
            if (Columns == null || tableIDStructStruct.Columns == null)
                return Columns == tableIDStructStruct.Columns;
            if (Columns.Count != tableIDStructStruct.Columns.Count)
                return false;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].Equals(tableIDStructStruct.Columns[i]))
                    return false;
            }
            return true;
        }

        #endregion

        #region public override Boolean Equals ( Object oTriggerPropertiesStruct )

        /// <summary>
        /// Values comparision.
        /// </summary>
        /// <param name="oTriggerPropertiesStruct">Object to compare.</param>
        /// <returns>If true - equal, else -false.</returns>
        public override Boolean Equals(Object oTriggerPropertiesStruct)
        { return oTriggerPropertiesStruct is IndexPropertiesStruct && Equals((IndexPropertiesStruct)oTriggerPropertiesStruct); }

        #endregion

        #region public override Int32 GetHashCode ()

        /// <summary>
        /// Gets the hash code value of the struct.
        /// </summary>
        /// <returns>Hash code value.</returns>
        public override Int32 GetHashCode()
        { return IndexName == null ? 0 : IndexName.GetHashCode(); }

        #endregion

        #region public static Boolean operator == ( IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget )

        /// <summary>
        /// Value comparision.
        /// </summary>
        /// <param name="tableIDStructStructSource">Source object.</param>
        /// <param name="tableIDStructStructTarget">Target object.</param>
        /// <returns>If true - equal, else - false.</returns>
        public static Boolean operator ==(IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget)
        { return tableIDStructStructSource.Equals(tableIDStructStructTarget); }

        #endregion

        #region public static Boolean operator != ( IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget )

        /// <summary>
        /// Value comparision.
        /// </summary>
        /// <param name="tableIDStructStructSource">Source object.</param>
        /// <param name="tableIDStructStructTarget">Target object.</param>
        /// <returns>If false -  equal, else - true.</returns>
        public static Boolean operator !=(IndexPropertiesStruct tableIDStructStructSource, IndexPropertiesStruct tableIDStructStructTarget)
        { return !(tableIDStructStructSource == tableIDStructStructTarget); }

        #endregion

        #region public override String ToString()

        /// <summary>
        /// Representes the structure compund name as a string.
        /// </summary>
        /// <returns>String represents the parameter compound name.</returns>
        public override String ToString()
        {
            // 256 is only a starting capacity; longer names still fit.
            StringBuilder sb = new StringBuilder(256);
            sb.Append(
                DoeUtils.CompoundName(
                    new[] { DatabaseName, SchemaName, ObjectName, IndexName }
                )
            );
            // With null or no columns, the result is the compound name alone. With two columns it
            // reads "<compound name> (<col1>, <col2>)", where each column is rendered by
            // StringConcatWDelimiter.
            if (Columns != null && Columns.Count > 0)
            {
                // Adds the space only after a non-empty compound name, so the result never starts
                // with a space.
                if (sb.Length > 0) sb.Append(" ");
                sb.Append("(");
                sb.Append(DoeUtils.StringConcatWDelimiter(", ", (IList)Columns));
                sb.Append(")");
            }
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Every field is null, including Columns. The constructor reads the names here to clear
        /// them on each column.
        /// </summary>
        public static IndexPropertiesStruct Empty = default(IndexPropertiesStruct);

    }
}
