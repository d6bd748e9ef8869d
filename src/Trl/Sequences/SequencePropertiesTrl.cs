/*
 * Shows the properties of a single sequence and exposes them to other code. Init builds the shared
 * query, and the constructor copies it and binds the database, sequence and schema names from the
 * parser. When the query completes, QueryDone_EventHandler reshapes the first row: it renames
 * captions, hides raw columns, turns "1" flag text into localized true/false strings and adds a
 * derived ExtendedType column. The public accessors load `properties` on first use. Their
 * comparisons with localizedTrue and localizedFalse expect the text the handler wrote. CheckIfMin
 * and CheckIfMax compare stored limits with the bounds of the type that SystemType rebuilds.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;

namespace Quest.Toad.SqlServer.Trl.Sequences
{
    internal sealed class SequencePropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Shared by every instance and assigned only by Init. A constructor that runs before Init
        /// copies null.
        /// </summary>
        static Sql sequencePropertiesSql;


        public SequencePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(SequencePropertiesTrl.CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "2042";
            this.Name = SqlServer.Common.Strings.GetLocalizedName("Properties");
            Sql = sequencePropertiesSql;
            // Parser.Schema supplies the database name and Extra[1] supplies the schema. The
            // locator must therefore carry at least two extra parts, or this indexing throws.
            Parameters = new object[] 
				{
					new SqlParameter("@DatabaseName", Parser.Schema), 
					new SqlParameter("@Name", Parser.DatabaseObject),
					new SqlParameter("@Schema", Parser.Extra[1])
				};
        }

        /// <summary>
        /// Reshaping needs at least one column and one row. On an empty result, neither the
        /// reshaping nor the base handler runs.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if ((table != null) && (table.Columns.Count > 0) && (table.Rows.Count > 0))
            {
                // All column and row edits happen between BeginLoadData and EndLoadData, so they
                // are applied as one batch.
                table.BeginLoadData();

                FastUtil.RenameCaption(table, "object_id", Global.GetString(typeof(SequencePropertiesTrl), "ID"));
                FastUtil.RenameCaption(table, "name", Global.GetString(typeof(SequencePropertiesTrl), "Name"));
                FastUtil.RenameCaption(table, "schema", Global.GetString(typeof(SequencePropertiesTrl), "Schema"));
                int index = table.Columns.IndexOf("schema");
                // The prefix increment places the new column just after "schema". For example, if
                // "schema" is at index 2, ExtendedType is inserted at index 3.
                table.Columns.Insert(++index, new FastColumn("ExtendedType", typeof(string)));
                FastUtil.RenameCaption(table, "ExtendedType", Global.GetString(typeof(SequencePropertiesTrl), "Base type"));

                FastRow firstRow = table.Rows[0];
                // Flag columns arrive as text. Only "1" maps to localizedTrue, and any other text
                // becomes localizedFalse.
                firstRow["SystemObject"] = ((string)firstRow["SystemObject"]).Equals("1") ? localizedTrue : localizedFalse;
                firstRow["is_cycling"] = ((string)firstRow["is_cycling"]).Equals("1") ? localizedTrue : localizedFalse;
                firstRow["is_based_on_system_type"] = ((string)firstRow["is_based_on_system_type"]).Equals("1") ? localizedTrue : localizedFalse;
                // The cached flag is captured as a bool before the column is overwritten with
                // localized text, because the cache_size branch below needs it.
                bool cached = ((string)firstRow["is_cached"]).Equals("1");
                firstRow["is_cached"] = cached ? localizedTrue : localizedFalse;

                FastUtil.HideColumn(table, "principal_id");
                FastUtil.HideColumn(table, "SystemObject");
                FastUtil.HideColumn(table, "schema_id");
                FastUtil.HideColumn(table, "parent_object_id");
                FastUtil.HideColumn(table, "type");
                FastUtil.HideColumn(table, "type_desc");
                FastUtil.HideColumn(table, "is_published");
                FastUtil.HideColumn(table, "is_schema_published");

                FastUtil.RenameCaption(table, "DateCreated", Global.GetString(typeof(SequencePropertiesTrl), "Creation date"));
                FastUtil.RenameCaption(table, "DateModified", Global.GetString(typeof(SequencePropertiesTrl), "Modification date"));

                FastUtil.RenameCaption(table, "start_value", Global.GetString(typeof(SequencePropertiesTrl), "Start value"));
                FastUtil.RenameCaption(table, "increment", Global.GetString(typeof(SequencePropertiesTrl), "Increment"));
                FastUtil.RenameCaption(table, "minimum_value", Global.GetString(typeof(SequencePropertiesTrl), "Minimum value"));
                FastUtil.RenameCaption(table, "maximum_value", Global.GetString(typeof(SequencePropertiesTrl), "Maximum value"));
                FastUtil.RenameCaption(table, "is_cycling", Global.GetString(typeof(SequencePropertiesTrl), "Cycling"));
                FastUtil.RenameCaption(table, "is_cached", Global.GetString(typeof(SequencePropertiesTrl), "Cached"));
                // Cache size is shown only for cached sequences.
                if (!cached)
                {
                    FastUtil.HideColumn(table, "cache_size");
                }
                else
                {
                    if(DoeUtils.ValueIsNull(firstRow["cache_size"]))
                    {
                        // A null cache size can't hold text in its original type, so the column
                        // type is switched to string first. IsCacheSizeEmpty later treats this
                        // string as empty.
                        table.Columns["cache_size"].DataType = typeof(string);
                        firstRow["cache_size"] = Global.GetString(this.GetType(), "Not set");
                    }
                    FastUtil.RenameCaption(table, "cache_size", Global.GetString(typeof(SequencePropertiesTrl), "Cache size"));
                }

                FastUtil.HideColumn(table, "system_type_id");
                FastUtil.HideColumn(table, "is_based_on_system_type");
                FastUtil.HideColumn(table, "user_type_schema");
                FastUtil.HideColumn(table, "user_type_id");
                FastUtil.HideColumn(table, "precision");
                FastUtil.HideColumn(table, "system_type_name");
                FastUtil.HideColumn(table, "user_type_name");
                FastUtil.HideColumn(table, "scale");
                
                FastUtil.HideColumn(table, "is_exhausted");
                FastUtil.RenameCaption(table, "current_value", Global.GetString(typeof(SequencePropertiesTrl), "Current value"));
                                
                // A missing precision or scale reads as 0, and the length argument below is fixed
                // at 0.
                int precision = DoeUtils.ReadIntField(firstRow, "precision", 0);
                int scale =  DoeUtils.ReadIntField(firstRow, "scale", 0);
                // The display type is built from user_type_name together with the precision and
                // scale read above. BaseTypeForScript later reuses this value.
                firstRow["ExtendedType"] = SqlServer.Common.Utils.DatatypeToExtendedName((string)firstRow["user_type_name"], 0, precision, scale);

                

                table.EndLoadData();
                base.QueryDone_EventHandler(sender, e);
            }
        }


        #region ------- Checking whether certain props are min or max -------
        /// <summary>
        /// Returns whether the named property holds the lowest value its sequence type allows.
        /// Types not listed, such as tinyint, always give false.
        /// </summary>
        private bool CheckIfMin(string propertyName)
        {
            bool value = false;
            switch (SystemType.DataTypeStandard)
            {
                case EnumDataTypeStandard.decimal_:
                case EnumDataTypeStandard.numeric_:
                    // The decimal and numeric test counts the '9' characters in the value's text.
                    // It passes when that count equals the precision and the scale is 0. For
                    // example, with precision 5, "-99999" has five nines and passes. CheckIfMax
                    // uses the same test, so the sign plays no part.
                    string decimalValue = properties[propertyName].ToString();

                    int decimalCount = 0;
                    foreach (char ch in decimalValue)
                    {
                        if (ch == '9') decimalCount++;
                    }

                    value = (decimalCount == SystemType.Precision && SystemType.Scale == 0);
                    break;

                case EnumDataTypeStandard.bigint_:
                    System.Data.SqlTypes.SqlInt64 mincheck64 = System.Data.SqlTypes.SqlInt64.MinValue;
                    // SqlInt64.Equals(object) returns true only when the stored object is a
                    // SqlInt64 with the same value. A boxed long never matches. The int and
                    // smallint cases work the same way with their own Sql types.
                    value = mincheck64.Equals(properties[propertyName]);
                    break;

                case EnumDataTypeStandard.int_:
                    System.Data.SqlTypes.SqlInt32 mincheck32 = System.Data.SqlTypes.SqlInt32.MinValue;
                    value = mincheck32.Equals(properties[propertyName]);
                    break;

                case EnumDataTypeStandard.smallint_:
                    System.Data.SqlTypes.SqlInt16 mincheck16 = System.Data.SqlTypes.SqlInt16.MinValue;
                    value = mincheck16.Equals(properties[propertyName]);
                    break;
            }

            return value;
        }

        /// <summary>
        /// Mirror of CheckIfMin, using the MaxValue bounds of the Sql integer types and the same
        /// nine-counting test for decimal and numeric.
        /// </summary>
        private bool CheckIfMax(string propertyName)
        {
            bool value = false;
            switch (SystemType.DataTypeStandard)
            {
                case EnumDataTypeStandard.decimal_:
                case EnumDataTypeStandard.numeric_:
                    string decimalValue = properties[propertyName].ToString();

                    int decimalCount = 0;
                    foreach (char ch in decimalValue)
                    {
                        if (ch == '9') decimalCount++;
                    }

                    value = (decimalCount == SystemType.Precision && SystemType.Scale == 0);
                    break;
                case EnumDataTypeStandard.bigint_:
                    System.Data.SqlTypes.SqlInt64 maxcheck64 = System.Data.SqlTypes.SqlInt64.MaxValue;
                    value = maxcheck64.Equals(properties[propertyName]);
                    break;

                case EnumDataTypeStandard.int_:
                    System.Data.SqlTypes.SqlInt32 maxcheck32 = System.Data.SqlTypes.SqlInt32.MaxValue;
                    value = maxcheck32.Equals(properties[propertyName]);
                    break;

                case EnumDataTypeStandard.smallint_:
                    System.Data.SqlTypes.SqlInt16 maxcheck16 = System.Data.SqlTypes.SqlInt16.MaxValue;
                    value = maxcheck16.Equals(properties[propertyName]);
                    break;
            }

            return value;
        }
        #endregion --------------------
        #region -------- Propeties --------
        /// <summary>
        /// Like the other accessors in this region, this loads `properties` through getProperties
        /// on first use and then reads the cached value.
        /// </summary>
        public string ObjectName
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Name"];
            }
        }

        public string Schema
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Schema"];
            }
        }

        public string BaseTypeForScript
        {
            get
            {
                string baseTypeDefinition = string.Empty;
                if (properties == null)
                {
                    getProperties();
                }
                // A sequence based on a user type is qualified with that type's schema. For
                // example, schema "dbo" and ExtendedType "MyInt" give "dbo.MyInt". A system-based
                // sequence uses ExtendedType alone.
                if (properties["is_based_on_system_type"].Equals(localizedFalse))
                {
                    baseTypeDefinition = string.Format("{0}.{1}", properties["user_type_schema"], properties["ExtendedType"]);
                }
                else
                {
                    baseTypeDefinition = (string)properties["ExtendedType"];
                }
                return baseTypeDefinition;
            }
        }

        /// <summary>
        /// Builds a new DataTypeClass2 on every read, using system_type_name, precision and scale.
        /// CheckIfMin and CheckIfMax read this property up to three times per call.
        /// </summary>
        private DataTypeClass2 SystemType
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                
                DataTypeClass2 systemType = new DataTypeClass2(Connection, () => Parser.Schema);
                // These unboxing casts need precision and scale to be stored as byte. Any other
                // boxed type throws InvalidCastException.
                int precision = (byte)properties["precision"];
                int scale = (byte)properties["scale"];

                systemType.ChangeType((string)properties["system_type_name"]);
                systemType.Precision = precision;
                systemType.Scale = scale;
                return systemType;
            }
        }
        #endregion --------------------
        #region -------- Public Data & Methods --------

        /// <summary>
        /// True when the minimum value equals the smallest value of the sequence's type.
        /// </summary>
        public bool CheckIfMunimumValueIsMinimal()
        {
            return CheckIfMin("minimum_value");
        }
        public bool CheckIfMaximumValueIsMaximal()
        {
            return CheckIfMax("maximum_value");
        }
        /// <summary>
        /// Compares the start value with the type's lowest bound, using the same test as the
        /// minimum check.
        /// </summary>
        public bool CheckIfStartWithIsManimal()
        {
            return CheckIfMin("start_value");
        }

        public string StartWith
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // A missing value gives "0". The value is taken as text, so decimal values keep
                // their full range.
                return DoeUtils.ValueIsNull(properties["start_value"]) ? "0" : properties["start_value"].ToString();
            }
        }
        public long Increment
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // A missing increment comes back as the fallback 0.
                long value = DoeUtils.ConvertToInt64(properties["increment"], 0);
                return value;
            }
        }
        public string MinimumValue
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // Uses the same "0" fallback and text form as StartWith. MaximumValue below does
                // the same.
                return DoeUtils.ValueIsNull(properties["minimum_value"]) ? "0" : properties["minimum_value"].ToString();
            }
        }
        public string MaximumValue
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return DoeUtils.ValueIsNull(properties["maximum_value"]) ? "0" : properties["maximum_value"].ToString();
            }
        }

        public bool IsCycling
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // True only when the handler wrote localizedTrue into this column.
                return ((string)properties["is_cycling"]).Equals(localizedTrue);
            }
        }

        public bool IsCached
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["is_cached"]).Equals(localizedTrue);
            }
        }


        public bool IsCacheSizeEmpty
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }

                // The cache size counts as empty when it holds an SqlInt32 or SqlInt16 null. It
                // also counts as empty when it holds a string, which is the "Not set" text written
                // by QueryDone_EventHandler.
                if(System.Data.SqlTypes.SqlInt32.Null.Equals(properties["cache_size"])) return true;
                if(System.Data.SqlTypes.SqlInt16.Null.Equals(properties["cache_size"])) return true;

                return properties["cache_size"] is string;
                
            }
        }

        public int CacheSize
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                // An empty cache size is reported as -1. Any other value is unboxed as int, so it
                // must be stored as a boxed int.
                return IsCacheSizeEmpty? -1 : (int)properties["cache_size"];
            }
        }

        public bool SystemObject
        {
            get
            {
                // With no rows there is nothing to load, so false is returned without calling
                // getProperties.
                if (FastTable.Rows.Count < 1)
                {
                    return false;
                }
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["SystemObject"]).Equals(localizedTrue);
            }
        }

        #endregion --------------------

        /// <summary>
        /// Reuses or replaces the old control through CheckControl, then clears its previous
        /// layout. For a "SqlServer" connection it adds a General category as the default and
        /// places eight sequence fields under Details. Any other connection type gets an empty
        /// layout, and only Trl is set.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);
            control.Categories.Clear();
            control.Fields.Clear();
            if (trl.Connection.Type == "SqlServer")
            {
                VerticalGridCategory generalCategory = control.Categories.Add(Global.GetString(typeof(SequencePropertiesTrl), "General"));
                VerticalGridCategory detailsCategory = control.Categories.Add(Global.GetString(typeof(SequencePropertiesTrl), "Details"));

                control.DefaultCategory = generalCategory;
                
                control.Fields.Add("current_value", detailsCategory);
                control.Fields.Add("start_value", detailsCategory);
                control.Fields.Add("increment", detailsCategory);
                control.Fields.Add("minimum_value", detailsCategory);
                control.Fields.Add("maximum_value", detailsCategory);
                control.Fields.Add("is_cycling", detailsCategory);
                control.Fields.Add("is_cached", detailsCategory);
                control.Fields.Add("cache_size", detailsCategory);
            }
            control.Trl = trl;
            return control;
        }


        /// <summary>
        /// Must run before any instance is built, because the constructor copies
        /// sequencePropertiesSql. Only one variant is registered, for "SqlServer" version 11.0.
        /// </summary>
        public static void Init()
        {
            // The shared sequence list query is narrowed to a single sequence by name and schema.
            sequencePropertiesSql = new Sql(typeof(SequencePropertiesTrl), "SequenceProperties", "List Sequence Properties",
                                            Query.Sequence.SequenceList2012.Replace("{{Filter}}", " WHERE obj.[name] = :Name AND s.[name] = :Schema"),
                                            "SqlServer", "11.0");
        }
        
    }
}
