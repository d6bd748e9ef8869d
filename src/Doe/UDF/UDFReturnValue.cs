/*
 * Models the return value of a user-defined function and writes its RETURNS clause as script. The
 * data type, the CLR flag and TableName together decide whether the value is scalar, inline
 * table-valued or multistatement table-valued, and these flags also decide which properties a
 * property grid shows and allows to be edited. For table-valued returns the class owns a column
 * collection, keys built over those columns, and a check-constraint list, and GetScript writes all
 * of them into the table definition. GetScriptColumnOrdering adds an ORDER clause once an ordering
 * is assigned, and the static GetScriptColumnsExtendedProperties scripts description changes by
 * comparing modified columns against the original ones.
 */
namespace Quest.Toad.SqlServer.Doe.UDF
{
    using Quest.Toad.Db;
    using Common.ExtendedProperties;
    using Common.Columns;
    using Common.CheckConstraints;
    using GlobalizedProperties;
    using Common.Key;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Design;
    using System.Collections;
    using Toad.SqlServer.Doe.Base;
    using System.Text;
    using Common.Enums;
    using System.Diagnostics;

    [SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    public sealed class UDFReturnValue : Common.DataTypes.DataTypePropertiesOld, ICloneable
    {
        private readonly ColumnPropertiesCollection columnProperties;
        private KeyPropertiesCollection keys;
        private KeyColumnPropertiesCollection columnOrdering;

        public UDFReturnValue(Toad.SqlServer.Doe.Common.DataTypes.DataTypeClass2 dt, bool fIsParentCLR)
            : base(dt)
        {
            // The column collection is created with these combined type-list flags, along with the
            // data type's connection and database-name method.
            const Common.DataTypes.EnumStandardTypeListType ctudt = Common.DataTypes.EnumStandardTypeListType.Function |
                Common.DataTypes.EnumStandardTypeListType.ReturnedValue | Common.DataTypes.EnumStandardTypeListType.Column;

            // This assignment goes through the overriding setter below, so
            // CoordinatePropertiesValues runs here, before either collection is assigned.
            CLRObject = fIsParentCLR;

            columnProperties = new ColumnPropertiesCollection(dt.Connection, ctudt, dt.GetDatabaseNameMethod);
            // Keys are built over the same column collection, so key columns refer to the columns
            // edited in ColumnProperties.
            keys = new KeyPropertiesCollection(columnProperties);
        }

        #region properties

        [Browsable(false)]
        public bool IsTableValued { get { return DataType.DataTypeStandard == Common.Enums.EnumDataTypeStandard.table_; } }
        [Browsable(false)]
        public bool IsInlineTableValued { get { return IsTableValued && !CLRObject && string.IsNullOrEmpty(TableName); } }
        [Browsable(false)]
        public bool IsMultistatementTableValued { get { return IsTableValued && !CLRObject && !IsInlineTableValued; } }

        private string tableName = string.Empty;
        [Browsable(true)]
        [PropertyOrder(80)]
        [GlobalizedCategory("General"), GlobalizedName("Table name")]
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        [Editor(typeof(ColumnPropertiesCollectionEditor), typeof(UITypeEditor)), TypeConverter(typeof(ColumnPropertiesCollectionConverter))]
        [Browsable(true)]
        [PropertyOrder(90)]
        [GlobalizedCategory("General"), GlobalizedName("Columns")]
        public ColumnPropertiesCollection ColumnProperties { get { return columnProperties; } }

        private List<Common.CheckConstraints.CheckConstraint> checkConstraits = new List<Common.CheckConstraints.CheckConstraint>();
        [PropertyOrder(100)]
        [Browsable(true)]
        [GlobalizedCategory("General"), GlobalizedName("Check constraints")]
        [Editor(typeof(CheckConstraintCollectionEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(CheckConstraintValueConverter))]
        public List<Common.CheckConstraints.CheckConstraint> CheckConstraints { get { return checkConstraits; } }

        [Browsable(true)]
        [Editor(typeof(KeyPropertiesCollectionEditor), typeof(UITypeEditor))]
        [PropertyOrder(110)]
        [GlobalizedCategory("General"), GlobalizedName("Index/keys")]
        [TypeConverter(typeof(KeyPropertiesCollectionConverter))]
        public KeyPropertiesCollection Keys { get { return keys; } }

        /// <summary>
        /// This stays null until assigned, and while it is null GetScriptColumnOrdering writes
        /// nothing.
        /// </summary>
        [Browsable(false)]
        public KeyColumnPropertiesCollection ColumnOrdering { [DebuggerStepThrough] get { return columnOrdering; } [DebuggerStepThrough] set { columnOrdering = value; } }

        [Browsable(false)]
        public override bool CLRObject
        {
            get { return base.CLRObject; }
            // Inline and multistatement both depend on this flag, so dependent property values are
            // coordinated again after every change.
            set
            {
                base.CLRObject = value;
                CoordinatePropertiesValues();
            }
        }

        protected override void CalculateVisible()
        {
            // Table-specific properties appear only when the return type is table.
            SetVisible("ColumnProperties", IsTableValued);
            SetVisible("TableName", IsTableValued);
            SetVisible("CheckConstraints", IsTableValued);
            SetVisible("Keys", IsTableValued);

            base.CalculateVisible();
        }

        protected override void CalculateEditable()
        {
            SetEditable("ColumnProperties", IsTableValued);
            SetEditable("TableName", IsTableValued);
            SetEditable("CheckConstraints", IsTableValued);
            // Keys become editable as soon as at least one column exists, regardless of
            // IsTableValued, because keys are defined over the columns.
            SetEditable("Keys", ColumnProperties.Count > 0);

            base.CalculateEditable();
        }
        #endregion properties

        public override string ToString() { return DataType.DataTypeStrForScript; }
        public StringBuilder GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            sbScript.Append("RETURNS ");
            // Only a multistatement return names a table variable before the type; with TableName
            // "Result" the script starts "RETURNS @Result " and then the data type string.
            if (IsMultistatementTableValued)
            {
                string sTableName = TableName.Trim();
                // This branch runs only when TableName is non-empty, since an empty name makes
                // the value inline table-valued; a name of only whitespace trims to empty and
                // becomes a bare "@".
                if (!sTableName.StartsWith("@", StringComparison.Ordinal))
                    sTableName = '@' + sTableName;

                sbScript.Append(sTableName + " ");
            }

            sbScript.Append(DataType.DataTypeStrForScript);
            // This covers multistatement and CLR table-valued returns; an inline return or one
            // with zero columns gets the bare type string only.
            if (IsTableValued && !IsInlineTableValued && ColumnProperties.Count > 0)
            {
                sbScript.AppendLine();
                bool blFirst = true;
                sbScript.AppendLine("(");
                foreach (Common.Columns.ColumnProperties2 column in ColumnProperties)
                {
                    // The separator goes before every column except the first, so the list never
                    // has a trailing comma.
                    if (!blFirst)
                        sbScript.AppendLine(", ");
                    else
                        blFirst = false;
                    // Each column's own ScriptOptions is overwritten with the caller's options
                    // before the column is scripted.
                    column.ScriptOptions = scriptOptions;
                    Common.Columns.ColumnProperties2.GetScriptColumn(column, sbScript, scriptOptions);
                }
                // Keys, then each check constraint, follow the columns inside the same
                // parentheses, each preceded by ", ".
                if (keys.Count != 0)
                {
                    sbScript.AppendLine(", ");
                    keys.GetScript(sbScript, scriptOptions);
                }
                if (checkConstraits.Count != 0)
                {
                    foreach (Common.CheckConstraints.CheckConstraint cc in checkConstraits)
                    {
                        sbScript.AppendLine(", ");
                        cc.GetScript(sbScript, scriptOptions);
                    }
                }
                // The closing parenthesis goes on its own line after the last element.
                sbScript.AppendLine().Append(")");
            }
            return sbScript;
        }

        public StringBuilder GetScriptColumnOrdering(StringBuilder sbScript, Quest.Toad.SqlServer.Doe.Base.ScriptOptions scriptOptions)
        {
            // The ORDER clause is written as ORDER, a blank and "(", then the ordering's own
            // script, then ")" and a line break.
            if (ColumnOrdering != null)
            {
                sbScript.Append(Common.ConstStrings.SqlKeyWord_ORDER).Append(Common.ConstStrings.SqlDelimiter_Blank).Append(Common.ConstStrings.SqlDelimiter_RoundOpen);
                ColumnOrdering.GenerateScript(sbScript).Append(Common.ConstStrings.SqlDelimiter_RoundClose).AppendLine();
            }
            return sbScript;
        }
        public static void GetScriptColumnsExtendedProperties(StringBuilder script, IEnumerable<Common.Columns.ColumnProperties2> ilstColumnsModified, IEnumerable<Common.Columns.ColumnProperties2> ilstColumnsOriginal,
                string sName, string sOwnerName, String sDatabaseName, Common.Enums.EnumActionType enumActionType, IConnection iconnection, ScriptOptions scriptOptions)
        {
            SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo declare = null;
            // When extended properties are disabled, nothing is appended for any column.
            if (scriptOptions.ExtendedPropertiesEnabled)
                foreach (Common.Columns.ColumnProperties2 cp in ilstColumnsModified)
                {
                    bool blDescDefinedOrig = false;
                    string strDescOrig = string.Empty;
                    // The original column is matched by name with CompareDBObjectsNames, and the
                    // first match wins; with no originals or no match, the description counts as
                    // never defined.
                    if (ilstColumnsOriginal != null)
                        foreach (Common.Columns.ColumnProperties2 cpOrig in ilstColumnsOriginal)
                            if (Toad.SqlServer.Doe.Utils.DoeUtils.CompareDBObjectsNames(cpOrig.ColumnName, cp.ColumnName) == 0)
                            {
                                blDescDefinedOrig = cpOrig.DescriptionDefined;
                                strDescOrig = cpOrig.Description;
                                break;
                            }
                    // A fresh descriptor for the function column is built for each column from the
                    // connection version, database, owner, function and column names.
                    declare = Common.ExtendedProperties.ExtendedPropsObjectInfo.GetFunctionColumnInfo(iconnection.Version, sDatabaseName, sOwnerName, sName, cp.ColumnName);
                    declare.ScriptOptions = scriptOptions;
                    // The outcomes are: defined before and now empty means drop; defined before
                    // and different means update; defined before and equal means nothing; not
                    // defined before and non-empty means add.
                    if (blDescDefinedOrig) //was defined
                    {
                        if (string.IsNullOrEmpty(cp.Description)) //empty non-expanded description
                            script.AppendLine().Append(declare.DropScript(SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPL.DescriptionKeyName, iconnection));
                        else if (!string.IsNullOrEmpty(cp.Description) &&
                                    Toad.SqlServer.Doe.Utils.DoeUtils.CompareOrdinalStrings(cp.Description, strDescOrig, false) != 0)
                            //is changed
                            script.AppendLine().Append(declare.UpdateScript(SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPL.DescriptionKeyName, cp.Description, iconnection));
                    }
                    else if (!string.IsNullOrEmpty(cp.Description))
                        script.AppendLine().Append(declare.AddScript(SqlServer.Doe.Common.ExtendedProperties.ExtendedPropertiesPL.DescriptionKeyName, cp.Description, iconnection));
                    // The column's other extended properties are scripted for every column using
                    // the same descriptor, whatever happened to its description.
                    string s = cp.ExtendedProperties.GenerateScript(false, declare);
                    if (!string.IsNullOrEmpty(s))
                        script.AppendLine().Append(s);
                }
        }

        #region implementation of interface IClonable
        /// <summary>
        /// The constructor gives the clone its own new collections for the same data type and CLR
        /// flag, and AssignFrom then copies state from this instance.
        /// </summary>
        public object Clone()
        {
            UDFReturnValue retVal = new UDFReturnValue(DataType, CLRObject);
            retVal.AssignFrom(this);
            return retVal;
        }
        #endregion implementation of interface IClonable
    }
}
