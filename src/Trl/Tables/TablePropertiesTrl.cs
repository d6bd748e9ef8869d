/*
 * Turns a table-properties query result into a one-row property grid and exposes the same values
 * as typed properties. Init registers the query variants in a static Sql object, and each
 * constructor copies it and binds database, name and owner parameters taken from the parsed
 * location string. When the query completes, QueryDone_EventHandler renames captions, hides raw
 * columns, inserts string twins beside them and converts flag columns to localized text, all in
 * the first row. CreateControl lays out the grid categories and field order. The getters lazily
 * fill properties through getProperties and read the values back, many of them only on some
 * connection types or server versions.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Common = Quest.Toad.SqlServer.Common;
using EnumBoolUnavailable = Quest.Toad.SqlServer.Common.EnumBoolUnavailable;
using Global = Quest.Toad.Util.Global;
using Quest.Toad.Grid.Vertical;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Represents Table Properties Toad reference. 
    /// </summary>
    public sealed class TablePropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Shared by every instance and assigned only by Init; the constructor copies this
        /// reference, so Init must run before any instance is created or Sql stays null.
        /// </summary>
        private static global::Quest.Toad.Db.Sql tablePropertiesSql;

        /// <summary>
        /// Initializes a new instance of the TablePropertiesTrl class. 
        /// </summary>
        /// <param name="trl">TRL string</param>
        /// <param name="conn">Connection</param>
        public TablePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl) {
            HelpFile = "TS20.chm";
            HelpTopic = "Tables\\Tables.htm";
            Name = Common.Strings.GetLocalizedName("Properties");
            Sql = tablePropertiesSql;
            // Parser.Schema is bound as @DatabaseName, Parser.DatabaseObject as @Name and
            // Parser.Extra[1] as @Owner, so the parsed location must yield at least two Extra
            // entries, or indexing Extra[1] throws.
            Parameters = new object[] {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject),
                new SqlParameter("@Owner", Parser.Extra[1])};
        }

        /// <summary>
        /// Drive FastGrid generation, to handle data formatting.
        /// <para>Called when query is complete.</para>
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Data</param>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            // An empty or column-less result skips all formatting, and the base handler is then
            // not called either.
            if (this.FastTable != null && this.FastTable.Columns.Count > 0 && this.FastTable.Rows.Count > 0)
            {
                var ssPlatform = new SSSqlPlatforms(base.Connection);
                FastTable ft = this.FastTable;
                ft.BeginLoadData();
                // FileTable columns are shown only off the "SqlAzure" connection type and at major
                // version 11 or later; the same flag later decides whether IsFileTableBrowsable
                // gets a value.
                bool isFileTableNameDisplayed = (Common.Utils.IsAzure(this.Connection) == false) && (this.Connection.Version.Major >= 11);
                FastUtil.RenameCaption(ft, "TableID", Global.GetString(typeof(TablePropertiesTrl), "ID"));
                FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(TablePropertiesTrl), "Name"));
                // The same "Schema" column is captioned "Schema" from major version 9 on and
                // "Owner" below it.
                if (this.Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(ft, "Schema", Global.GetString(typeof(TablePropertiesTrl), "Schema"));
                }
                else
                {
                    FastUtil.RenameCaption(ft, "Schema", Global.GetString(typeof(TablePropertiesTrl), "Owner"));
                }
                FastUtil.RenameCaption(ft, "DateCreated", Global.GetString(typeof(TablePropertiesTrl), "Creation date"));
                FastUtil.RenameCaption(ft, "SystemObject", Global.GetString(typeof(TablePropertiesTrl), "System table"));
                // Hidden rather than removed, so the FilestreamColumnsCount getter can still read
                // it.
                FastUtil.HideColumn(ft, "FilestreamColumnsCount");
                FastUtil.RenameCaption(ft, "AnsiNullsStatus", Global.GetString(typeof(TablePropertiesTrl), "Setting of ANSI_NULLS at creation time"));
                FastUtil.RenameCaption(ft, "QuotedIdentifierStatus", Global.GetString(typeof(TablePropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
                FastUtil.RenameCaption(ft, "Indexable", Global.GetString(typeof(TablePropertiesTrl), "Indexable"));
                FastUtil.RenameCaption(ft, "HasIndex", Global.GetString(typeof(TablePropertiesTrl), "Has index"));
                FastUtil.RenameCaption(ft, "HasClusteredIndex", Global.GetString(typeof(TablePropertiesTrl), "Has clustered index"));
                FastUtil.RenameCaption(ft, "Replicated", Global.GetString(typeof(TablePropertiesTrl), "Replicated"));
                // The index is taken before hiding so the display column can be inserted right
                // after the raw one; if IsFileTable is absent, IndexOf gives -1, the pre-increment
                // makes it 0, and the new column goes first.
                int fstableIndex = ft.Columns.IndexOf("IsFileTable");
                FastUtil.HideColumn(ft, "IsFileTable");
                if (isFileTableNameDisplayed)
                {
                    // Adds a string column to hold the localized yes/no text, because the raw
                    // IsFileTable value stays untouched for the IsFileTable getter.
                    ft.Columns.Insert(++fstableIndex, new FastColumn("IsFileTableBrowsable", typeof(string)));
                    FastUtil.RenameCaption(ft, "IsFileTableBrowsable", Global.GetString(typeof(TablePropertiesTrl), "FileTable"));
                    FastUtil.RenameCaption(ft, "FileTableDirectory", Global.GetString(typeof(TablePropertiesTrl), "FileTable directory"));
                    FastUtil.RenameCaption(ft, "FileTableCollation", Global.GetString(typeof(TablePropertiesTrl), "FileTable table name collation"));
                }
                else
                {
                    // Off Azure only before major version 11, and on Azure at any version, these
                    // columns stay in the table but are not shown.
                    FastUtil.HideColumn(ft, "IsFileTableBrowsable");
                    FastUtil.HideColumn(ft, "FileTableDirectory");
                    FastUtil.HideColumn(ft, "FileTableCollation");
                }
                if (this.Connection.Type != "SqlAzure")
                {
                    // Each numeric space column is hidden and a string twin inserted just after
                    // it, so the grid shows text such as "12.5 MB" while the raw SqlDouble stays
                    // readable by the getters.
                    FastUtil.HideColumn(ft, "DataSpaceUsed");
                    var dataIndex = ft.Columns.IndexOf("DataSpaceUsed");
                    ft.Columns.Insert(++dataIndex, new FastColumn("DataSpaceUsedStr", typeof(string)));
                    FastUtil.RenameCaption(ft, "DataSpaceUsedStr", Global.GetString(typeof(TablePropertiesTrl), "Data space"));
                    FastUtil.RenameCaption(ft, "Filegroup", Global.GetString(typeof(TablePropertiesTrl), "Filegroup"));
                    FastUtil.HideColumn(ft, "IndexSpaceUsed");
                    var indexSpaceIndex = ft.Columns.IndexOf("IndexSpaceUsed");
                    ft.Columns.Insert(++indexSpaceIndex, new FastColumn("IndexSpaceUsedStr", typeof(string)));
                    FastUtil.RenameCaption(ft, "IndexSpaceUsedStr", Global.GetString(typeof(TablePropertiesTrl), "Index space"));
                    FastUtil.RenameCaption(ft, "TextFilegroup", Global.GetString(typeof(TablePropertiesTrl), "Text filegroup"));
                }
                // Done for every connection type: the raw RowCount stays hidden, and RowCountStr,
                // inserted just after it, carries either the number or a permission message.
                FastUtil.HideColumn(ft, "RowCount");
                var rowCountIndex = ft.Columns.IndexOf("RowCount");
                ft.Columns.Insert(++rowCountIndex, new FastColumn("RowCountStr", typeof(string)));
                FastUtil.RenameCaption(ft, "RowCountStr", Global.GetString(typeof(TablePropertiesTrl), "Row count"));
                if (this.Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(ft, "DateModified", Global.GetString(typeof(TablePropertiesTrl), "Modification date"));
                    if (this.Connection.Type != "SqlAzure")
                    {
                        FastUtil.RenameCaption(ft, "Partitioned", Global.GetString(typeof(TablePropertiesTrl), "Partitioned"));
                        FastUtil.RenameCaption(ft, "PartitionScheme", Global.GetString(typeof(TablePropertiesTrl), "Partition scheme"));
                        // PartitionFunction and PartitionBoundary are hidden but keep their raw
                        // values, which the PartitionFunction and PartitionRightBoundary getters
                        // read.
                        FastUtil.HideColumn(ft, "PartitionFunction");
                        FastUtil.HideColumn(ft, "PartitionBoundary");
                        FastUtil.RenameCaption(ft, "PartitionColumn", Global.GetString(typeof(TablePropertiesTrl), "Partition column"));
                    }
                    FastUtil.RenameCaption(ft, "VarDecimalStorageFormatEnabled", Global.GetString(typeof(TablePropertiesTrl), "VarDecimal storage format enabled"));
                }

                // Filestream captions need both a non-"SqlAzure" connection and major version 10
                // or later.
                if (this.Connection.Type != "SqlAzure" && this.Connection.Version.Major >= 10)
                {
                    FastUtil.RenameCaption(ft, "FStreamFilegroup", Global.GetString(typeof(TablePropertiesTrl), "Filestream filegroup"));
                    FastUtil.RenameCaption(ft, "FStreamPartitionScheme", Global.GetString(typeof(TablePropertiesTrl), "Filestream partition scheme"));
                }

                if(ssPlatform.Is2008OrLater)
                {
                    FastUtil.RenameCaption(ft, "LockEscalation", Global.GetString(typeof(TablePropertiesTrl), "Lock Escalation"));
                }

                FastRow ftRow = ft.Rows[0];
                // -1L is the fallback handed to ReadLongIntField; a negative result is shown as a
                // permission message, while zero or more is written as the number itself.
                long rows = DoeUtils.ReadLongIntField(this.FastTable.Rows[0]["RowCount"], -1L);
                if (this.FastTable.Rows.Count > 0 && rows < 0)
                {
                    ftRow["RowCountStr"] = "Do not have permission";
                }
                else
                {
                    ftRow["RowCountStr"] = rows;
                }

                // Read with a default of 0, so a missing or unreadable flag counts as not a
                // FileTable.
                int is_file_table = DoeUtils.ReadBoolOrIntField(ftRow, "IsFileTable", 0);
                if (isFileTableNameDisplayed)
                {
                    // Only written when the column was inserted at 82; otherwise
                    // IsFileTableBrowsable may not exist in the row.
                    ftRow["IsFileTableBrowsable"] = is_file_table != 0 ? localizedTrue : localizedFalse;
                }
                // These columns are read as strings, and only the exact text "1" becomes
                // localizedTrue; "0", "true" or any other text becomes localizedFalse.
                ftRow["SystemObject"] = ((string)ftRow["SystemObject"]).Equals("1") ? localizedTrue : localizedFalse;
                ftRow["AnsiNullsStatus"] = ((string)ftRow["AnsiNullsStatus"]).Equals("1") ? localizedTrue : localizedFalse;
                // Checked for DBNull first because casting DBNull.Value to string throws; a null
                // value is replaced by propertyReadingError instead of a yes/no text.
                if (ftRow["QuotedIdentifierStatus"].Equals(DBNull.Value) == false)
                {
                    ftRow["QuotedIdentifierStatus"] = ((string)ftRow["QuotedIdentifierStatus"]).Equals("1") ? localizedTrue : localizedFalse;
                }
                else
                {
                    ftRow["QuotedIdentifierStatus"] = propertyReadingError;
                }

                if (ftRow["Indexable"].Equals(DBNull.Value) == false)
                {
                    ftRow["Indexable"] = ((string)ftRow["Indexable"]).Equals("1") ? localizedTrue : localizedFalse;
                }
                else
                {
                    ftRow["Indexable"] = propertyReadingError;
                }

                if (ftRow["HasIndex"].Equals(DBNull.Value) == false)
                {
                    ftRow["HasIndex"] = ((string)ftRow["HasIndex"]).Equals("1") ? localizedTrue : localizedFalse;
                }
                else
                {
                    ftRow["HasIndex"] = propertyReadingError;
                }

                ftRow["HasClusteredIndex"] = ((string)ftRow["HasClusteredIndex"]).Equals("1") ? localizedTrue : localizedFalse;
                ftRow["Replicated"] = ((string)ftRow["Replicated"]).Equals("1") ? localizedTrue : localizedFalse;

                // Partitioned is converted only where its caption was set, at major version 9 or
                // later and off "SqlAzure", matching the column set the query returns there.
                if (this.Connection.Version.Major >= 9)
                {
                    if (this.Connection.Type != "SqlAzure")
                    {
                        ftRow["Partitioned"] = ((string)ftRow["Partitioned"]).Equals("1") ? localizedTrue : localizedFalse;
                    }
                    if (ftRow["VarDecimalStorageFormatEnabled"].Equals(DBNull.Value) == false)
                    {
                        ftRow["VarDecimalStorageFormatEnabled"] = ((string)ftRow["VarDecimalStorageFormatEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                    }
                    else
                    {
                        ftRow["VarDecimalStorageFormatEnabled"] = propertyReadingError;
                    }
                }

                if (this.Connection.Type != "SqlAzure")
                {
                    // SqlDouble.Value throws on a SQL null; a value of 12.5 is passed as the
                    // argument to the localized "{0} MB" format.
                    ftRow["DataSpaceUsedStr"] = Global.GetString(typeof(TablePropertiesTrl), "{0} MB", ((System.Data.SqlTypes.SqlDouble)ftRow["DataSpaceUsed"]).Value);
                    ftRow["IndexSpaceUsedStr"] = Global.GetString(typeof(TablePropertiesTrl), "{0} MB", ((System.Data.SqlTypes.SqlDouble)ftRow["IndexSpaceUsed"]).Value);
                }
                // Called after the first row is fully converted, so the base handler works on the
                // display-ready table; EndLoadData then closes the BeginLoadData call made at the
                // start.
                base.QueryDone_EventHandler(sender, e);

                ft.EndLoadData();
            }
        }

        
        #region Properties

        /// <summary>
        /// Gets the ID property value. 
        /// </summary>
        public int ID {
            get {
                // Lazy load: the first getter call fills properties through getProperties and
                // later calls reuse it.
                if (properties == null)
                    getProperties();
                // An unboxing cast, so a DBNull or a boxed type other than int in TableID throws
                // InvalidCastException.
                return (int)properties["TableID"];
            }
        }

        /// <summary>
        /// Gets the Name property value. 
        /// </summary>
        public string TableName {
            get {
                if (properties == null)
                    getProperties();
                return (string)properties["Name"];
            }
        }

        /// <summary>
        /// Gets the Schema property value. 
        /// </summary>
        public string Schema {
            get {
                if (properties == null)
                    getProperties();
                return (string)properties["Schema"];
            }
        }

        /// <summary>
        /// Gets the Creation date property value. 
        /// </summary>
        public DateTime DateCreated {
            get {
                if (properties == null)
                    getProperties();
                return (DateTime)properties["DateCreated"];
            }
        }

        /// <summary>
        /// Gets the Modification date property value. 
        /// </summary>
        public DateTime DateModified {
            get {
                // Below major version 9 no modification date is read and DateTime.MinValue is
                // returned instead.
                if (this.Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();
                    return (DateTime)properties["DateModified"];
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the System Table property value. 
        /// </summary>
        public bool SystemTable {
            get {
                if (properties == null)
                    getProperties();
                // Compares with localizedTrue, the text QueryDone_EventHandler writes for "1"; an
                // unconverted "1" would read as false here.
                return ((string)properties["SystemObject"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Gets the FileTable property value. 
        /// </summary>
        public bool IsFileTable
        {
            get
            {
                if (properties == null)
                    getProperties();
                // Read with a default of 0, and only a positive value counts as a FileTable.
                int isFileTable = DoeUtils.ReadBoolOrIntField(properties["IsFileTable"], 0);
                return isFileTable > 0;
            }
        }

        /// <summary>
        /// Gets the FileTable directory property value. 
        /// </summary>
        public string FileTableDirectory
        {
            get
            {
                // Relies on IsFileTable to load properties first; for a table that is not a
                // FileTable the column is not read and an empty string is returned.
                return IsFileTable ? (string)properties["FileTableDirectory"] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the FileTable collation property value. 
        /// </summary>
        public string FileTableCollation
        {
            get
            {
                return IsFileTable ? (string)properties["FileTableCollation"] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the FilestreamColumns property value. 
        /// </summary>
        public int FilestreamColumnsCount {
            get {
                if (properties == null)
                    getProperties();
                // Read from the column that QueryDone_EventHandler hides but leaves unconverted.
                return (int)properties["FilestreamColumnsCount"];
            }
        }

        /// <summary>
        /// Gets the Setting of ANSI_NULLS at creation time property value. 
        /// </summary>
        public bool AnsiNullsStatus {
            get {
                if (properties == null)
                    getProperties();
                return ((string)properties["AnsiNullsStatus"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Gets the Setting of QUOTED_IDENTIFIER at creation time property value. 
        /// </summary>
        public EnumBoolUnavailable QuotedIdentifierStatus {
            get {
                if (properties == null)
                    getProperties();
                // Three-way result: null or empty text gives Unavailable, localizedTrue gives
                // True, and any other text gives False.
                if (string.IsNullOrEmpty((string)properties["QuotedIdentifierStatus"]) == false) {
                    return ((string)properties["QuotedIdentifierStatus"]).Equals(localizedTrue) ? EnumBoolUnavailable.True : EnumBoolUnavailable.False;
                } else {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the Indexable property value. 
        /// </summary>
        public EnumBoolUnavailable Indexable
        {
            get
            {
                if (properties == null)
                    getProperties();
                if (string.IsNullOrEmpty((string)properties["Indexable"]) == false)
                {
                    return ((string)properties["Indexable"]).Equals(localizedTrue) ? EnumBoolUnavailable.True : EnumBoolUnavailable.False;
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the Has index property value. 
        /// </summary>
        public EnumBoolUnavailable HasIndex
        {
            get
            {
                if (properties == null)
                    getProperties();
                if (string.IsNullOrEmpty((string)properties["HasIndex"]) == false)
                {
                    return ((string)properties["HasIndex"]).Equals(localizedTrue) ? EnumBoolUnavailable.True : EnumBoolUnavailable.False;
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the Has clustered index property value. 
        /// </summary>
        public bool HasClusteredIndex {
            get {
                if (properties == null)
                    getProperties();
                // True only when the stored text equals localizedTrue; the cast throws if the
                // value is not a string.
                return ((string)properties["HasClusteredIndex"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Gets the Replicated property value. 
        /// </summary>
        public bool Replicated {
            get {
                if (properties == null)
                    getProperties();
                return ((string)properties["Replicated"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Gets the Data space property value. 
        /// </summary>
        public double DataSpaceUsed {
            get {
                // Only the exact connection type "SqlServer" reads the value; any other type gets
                // -1 as a not-available marker.
                if (Connection.Type == "SqlServer") {
                    if (properties == null)
                        getProperties();
                    return ((System.Data.SqlTypes.SqlDouble)(properties["DataSpaceUsed"])).Value;
                } else {
                    return -1;
                }                
            }
        }

        /// <summary>
        /// Gets the Filegroup property value. 
        /// </summary>
        public string Filegroup {
            get {
                // Any connection type other than "SqlServer" returns an empty string without
                // loading properties.
                if (Connection.Type == "SqlServer") {
                    if (properties == null)
                        getProperties();
                    return (string)properties["Filegroup"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Index space property value. 
        /// </summary>
        public double IndexSpaceUsed {
            get {
                if (Connection.Type == "SqlServer") {
                    if (properties == null)
                        getProperties();
                    // Reads the hidden raw SqlDouble, not the "MB" string shown in the grid.
                    return ((System.Data.SqlTypes.SqlDouble)properties["IndexSpaceUsed"]).Value;
                } else {
                    return -1;
                }                
            }
        }

        /// <summary>
        /// Gets the Row count property value. 
        /// </summary>
        public long RowCount {
            get {
                if (properties == null)
                    getProperties();
                // Reads the hidden raw RowCount; unboxing to long throws if the stored value is
                // DBNull or a different numeric type.
                return (long)properties["RowCount"];
            }
        }

        /// <summary>
        /// Gets the Partitioned property value. 
        /// </summary>
        public bool Partitioned {
            get {
                var platform = new SSSqlPlatforms(this.Connection);
                // When IsPossiblePartitioning is false the answer is false without touching
                // properties.
                if (platform.IsPossiblePartitioning)
                {
                    if (properties == null)
                        getProperties();
                    // On servers from version 9 on (not Azure) the column holds the localized text by now.
                    string text = properties["Partitioned"] as string;
                    if (text != null && text.Equals(localizedTrue))
                        return true;
                    // Fallback for values that are not the localized text, such as a raw 1 or
                    // true, read with a default of 0.
                    int is_partitioned = DoeUtils.ReadBoolOrIntField(properties["Partitioned"], 0);
                    return is_partitioned != 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the Partition scheme property value. 
        /// </summary>
        public string PartitionScheme {
            get {
                // Partition details need the "SqlServer" connection type and major version 9 or
                // later; otherwise the empty string is returned.
                if (Connection.Type == "SqlServer" && this.Connection.Version.Major >= 9) {
                    if (properties == null)
                        getProperties();
                    return (string)properties["PartitionScheme"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Partition function property value. 
        /// </summary>
        public string PartitionFunction {
            get {
                if (Connection.Type == "SqlServer" && this.Connection.Version.Major >= 9) {
                    if (properties == null)
                        getProperties();
                    return (string)properties["PartitionFunction"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Partition boundary property value. 
        /// </summary>
        public bool PartitionRightBoundary {
            get {
                if (Connection.Type == "SqlServer" && this.Connection.Version.Major >= 9) {
                    if (properties == null)
                        getProperties();
                    // PartitionBoundary is hidden and never converted.
                    // The properties query names the side: RIGHT, LEFT, or nothing when not partitioned.
                    string val = (string)properties["PartitionBoundary"];
                    // Accepts "RIGHT", localizedTrue or "1" as a right boundary; "LEFT" or an
                    // empty value gives false.
                    return val.Equals("RIGHT") || val.Equals(localizedTrue) || val.Equals("1");
                } else {
                    return false;
                }                
            }
        }

        /// <summary>
        /// Gets the Partition column property value. 
        /// </summary>
        public string PartitionColumn {
            get {
                if (Connection.Type == "SqlServer" && this.Connection.Version.Major >= 9) {
                    if (properties == null)
                        getProperties();
                    return (string)properties["PartitionColumn"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Text filegroup property value. 
        /// </summary>
        public string TextFilegroup {
            get {
                if (Connection.Type == "SqlServer") {
                    if (properties == null)
                        getProperties();
                    string val = (string)properties["TextFilegroup"];
                    // An empty filegroup name is reported as ConstStrings.None so the caller
                    // always gets a displayable name.
                    return (val == string.Empty) ? ConstStrings.None : val;
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Filestream filegroup property value. 
        /// </summary>
        public string FStreamFilegroup {
            get {
                // The filestream filegroup is read only at major version 10 or later on
                // "SqlServer"; other cases get an empty string.
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 10) {
                    if (properties == null)
                        getProperties();
                    return (string)properties["FStreamFilegroup"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the Filestream partition scheme property value. 
        /// </summary>
        public string FStreamPartitionScheme {
            get {
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 10) {
                    if (properties == null)
                        getProperties();
                    return (string)properties["FStreamPartitionScheme"];
                } else {
                    return string.Empty;
                }                
            }
        }

        /// <summary>
        /// Gets the VarDecimal storage format enabled property value. 
        /// </summary>
        public EnumBoolUnavailable VarDecimalStorageFormatEnabled {
            get {
                // Unavailable is returned both below major version 9 and when the value is null or
                // empty.
                if (Connection.Version.Major >= 9) {
                    if (properties == null)
                        getProperties();
                    if (string.IsNullOrEmpty((string)properties["VarDecimalStorageFormatEnabled"]) == false) {
                        return ((string)properties["VarDecimalStorageFormatEnabled"]).Equals(localizedTrue) ? EnumBoolUnavailable.True : EnumBoolUnavailable.False;
                    } else {
                        return EnumBoolUnavailable.Unavailable;
                    }
                } else {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }
        /// <summary>
        /// Gets the Lock Escalation property value. 
        /// </summary>
        public EnumTableLockEscalation LockEscalation
        {
            get
            {
                var ssPlatforms = new SSSqlPlatforms(this.Connection);
                // Before the version Is2008OrLater checks for, no value is read and Table is
                // returned as the setting.
                if (ssPlatforms.Is2008OrLater)
                {
                    if (properties == null)
                        getProperties();
                    // A boxed byte must first be unboxed as byte before it can be converted to the
                    // enum; casting the object straight to the enum would throw.
                    return ((EnumTableLockEscalation)(byte)properties["LockEscalation"]);
                }
                else
                {
                    return EnumTableLockEscalation.Table;
                }
            }
        }

        #endregion

        /// <summary>
        /// Creates a visual control corresponding to the Table Properties Toad reference object. 
        /// </summary>
        /// <param name="trl">Calling TRL object</param>
        /// <param name="oldControl">Old control</param>
        /// <returns>New visual control</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // Categories and fields are cleared so that rebuilding on a control returned by
            // CheckControl does not duplicate earlier entries.
            BasePropertyViewControl ctrl = BasePropertyViewControl.CheckControl(trl, oldControl);

            ctrl.Categories.Clear();
            ctrl.Fields.Clear();

            var ssSqlPlatforms = new SSSqlPlatforms(trl.Connection);
            bool isFileTableSvr = ssSqlPlatforms.Is2012OrLater;
            // On servers before Is2012OrLater the FileTable category is still added, but with an
            // empty caption and no fields.
            string fileTableStr = isFileTableSvr ? Global.GetString(typeof(TablePropertiesTrl), "FileTable") : string.Empty;

            VerticalGridCategory general = ctrl.Categories.Add(Global.GetString(typeof(TablePropertiesTrl), "Description"));
            VerticalGridCategory options = ctrl.Categories.Add(Global.GetString(typeof(TablePropertiesTrl), "Options"));
            VerticalGridCategory replication = ctrl.Categories.Add(Global.GetString(typeof(TablePropertiesTrl), "Replication"));
            VerticalGridCategory storage = ctrl.Categories.Add(Global.GetString(typeof(TablePropertiesTrl), "Storage"));
            VerticalGridCategory fileTable = ctrl.Categories.Add(fileTableStr);

            // The Storage category is made the default, although none of the fields added below is
            // placed in it.
            ctrl.DefaultCategory = storage;

            // Field names are the column names of the query table; IsFileTableBrowsable refers to
            // the string column QueryDone_EventHandler inserts.
            ctrl.Fields.Add("TableID", general);
            ctrl.Fields.Add("Name", general);
            ctrl.Fields.Add("Schema", general);
            ctrl.Fields.Add("DateCreated", general);
            ctrl.Fields.Add("DateModified", general);
            ctrl.Fields.Add("SystemObject", general);

            ctrl.Fields.Add("AnsiNullsStatus", options);
            ctrl.Fields.Add("QuotedIdentifierStatus", options);
            ctrl.Fields.Add("Indexable", options);
            ctrl.Fields.Add("HasIndex", options);
            ctrl.Fields.Add("HasClusteredIndex", options);
            if (ssSqlPlatforms.Is2008OrLater)
            {
                // Shown only where the LockEscalation caption is set in QueryDone_EventHandler, on
                // the same Is2008OrLater check.
                ctrl.Fields.Add("LockEscalation", options);
            }

            ctrl.Fields.Add("Replicated", replication);


            if (isFileTableSvr)
            {
                ctrl.Fields.Add("IsFileTableBrowsable", fileTable);
                ctrl.Fields.Add("FileTableDirectory", fileTable);
                ctrl.Fields.Add("FileTableCollation", fileTable);
            }
            // The calling object is attached only after the categories and fields are configured.
            ctrl.Trl = trl;
            return ctrl;
        }

        /// <summary>
        /// Initializes the Table Properties Toad object. 
        /// </summary>
        public static void Init()
        {
            // The first registration creates the Sql object; each Add pairs another query text
            // with a connection type string and a version string, and the constructor later hands
            // this object to Sql.
            tablePropertiesSql = new Sql(typeof(TablePropertiesTrl), "ListTableProperties", "List Table Properties", Query.Tables.TableProperties2005, "SqlServer", "9.0");
            tablePropertiesSql.Add(Query.Tables.TableProperties2K, "SqlServer", "8.0");
            tablePropertiesSql.Add(Query.Tables.TableProperties2008, "SqlServer", "10.0");
            tablePropertiesSql.Add(Query.Tables.TableProperties2012, "SqlServer", "11.0");
            tablePropertiesSql.Add(Query.Tables.AzureTableProperties1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Gets the TRL location for the Table Properties node. 
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="databaseName">Database name</param>
        /// <param name="schemaName">Schema name</param>
        /// <param name="tableName">Table name</param>
        /// <returns>TRL location</returns>
        public static string GetTrlLocation(IConnection connection, string databaseName, string schemaName, string tableName) {
            // The table's own location is built by TableTrl, and this node sits under it; a folder
            // "X" becomes "X/TABLE".
            string folder = TableTrl.GetTableTrlLocation(connection, databaseName, schemaName, tableName);
            return folder + "/TABLE";
        }

        /// <summary>
        /// Gets the instance of TablePropertiesTrl object. 
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="databaseName">Database name</param>
        /// <param name="schemaName">Schema name</param>
        /// <param name="tableName">Table name</param>
        /// <returns>TRL object</returns>
        public static TablePropertiesTrl GetTrl(IConnection connection, string databaseName, string schemaName, string tableName) {
            string trlLocation = GetTrlLocation(connection, databaseName, schemaName, tableName);
            // Each call builds a new instance from the location string; its query parameters come
            // from parsing that location in the constructor.
            TablePropertiesTrl tablePropertiesTrl = new TablePropertiesTrl(trlLocation, connection);
            return tablePropertiesTrl;
        }
    }
}
