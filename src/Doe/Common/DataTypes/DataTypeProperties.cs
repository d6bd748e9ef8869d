/*
 * Shows a SQL data type and its length, precision and scale as property-grid rows. The length,
 * precision and scale rows are visible and editable only while the held DataTypeClass2 allows that
 * part. Their setters turn null into the type's default, check the value against the type's min
 * and max, and write it into the held type. The OnPropertiesUpdated override recomputes visibility
 * and editability before handing the event to the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes
{
    /// <summary>
    /// Base data type properties
    /// </summary>
    public class DataTypeProperties : BaseSqlObjectProperties, IComparable
    {
        /// <summary>
        /// These are keys for SetVisible and SetEditable, so each must equal the name of its
        /// property below. 'new' hides a base member with the same name.
        /// </summary>
        public new const string DataType_PropertyName = "DataType";
        public const string Length_PropertyName = "Length";
        public const string Precision_PropertyName = "Precision";
        public const string Scale_PropertyName = "Scale";
        /// <summary>
        /// Length, Precision and Scale read and write straight through this object, so while it is
        /// null those three rows are hidden and locked.
        /// </summary>
        private DataTypeClass2 _smartDataType;

        public DataTypeProperties()
        {
            DefaultVisible = true;
            DefaultEditable = true;
        }

        public DataTypeProperties(DataTypeClass2 dataType)
            : this()
        {
            if (dataType != null)
            {
                // The clone is kept rather than the caller's instance, so later edits go to the
                // object that Clone returned.
                _smartDataType = (DataTypeClass2) dataType.Clone();
            }
        }

        [PropertyOrder(40)]
        [CompareIgnore]
        [GlobalizedCategory("General")]
        [GlobalizedName("Data type")]
        [Editor(typeof (DataTypeEditor), typeof (UITypeEditor))]
        public virtual DataTypeClass2 DataType
        {
            get { return _smartDataType; }
            set
            {
                _smartDataType = value;
                // The subclass hook runs first, so dependent values are settled before the update
                // is raised.
                CoordinatePropertiesValues();
                OnPropertiesUpdated();
            }
        }

        [CompareIgnore]
        [PropertyOrder(50)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Length")]
        public int? Length
        {
            get
            {
                if (DataType != null && DataType.AllowLength)
                {
                    // The stored length is run through ValidateIntegerSimplify with the type's
                    // MinLength and MaxLength before it is shown.
                    return DoeUtils.ValidateIntegerSimplify(DataType.Length, DataType.MinLength, DataType.MaxLength);
                }
                return null;
            }
            set
            {
                // A cleared cell (null) falls back to DefaultLength; any other value is checked
                // against MinLength and MaxLength.
                var val = value.HasValue ? DoeUtils.ValidateIntegerSimplify(value.Value, DataType.MinLength, DataType.MaxLength) : DataType.DefaultLength;
                // The update is raised only when the checked value differs, so entering the same
                // length again raises nothing.
                if (DataType.Length != val)
                {
                    DataType.Length = val;
                    OnPropertiesUpdated();
                }
            }
        }

        [CompareIgnore]
        [PropertyOrder(60)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Precision")]
        public int? Precision
        {
            get
            {
                if (DataType != null && DataType.AllowPrecision)
                {
                    return DataType.Precision;
                }
                return null;
            }
            set
            {
                // Example: clearing the cell gives val = DefaultPrecision. The change test uses
                // this unchecked val, but the stored value is what ValidateInteger returns for
                // MinPrecision to MaxPrecision, converted back by ConvertToInt.
                var val = value.HasValue ? value.Value : DataType.DefaultPrecision;
                if (DataType.Precision != val)
                {
                    DataType.Precision = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(val.ToString(), DataType.MinPrecision, DataType.MaxPrecision, DataType.DefaultPrecision.ToString(), DataType.DefaultPrecision.ToString()), 1);
                    OnPropertiesUpdated();
                }
            }
        }

        [CompareIgnore]
        [PropertyOrder(70)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Scale")]
        public int? Scale
        {
            get { return DataType != null && DataType.AllowScale ? DataType.Scale : (int?) null; }
            set
            {
                // Same flow as Precision: null becomes DefaultScale, the raw val decides whether
                // anything changed, and the stored value comes from ValidateInteger over MinScale
                // to MaxScale.
                var val = value.HasValue ? value.Value : DataType.DefaultScale;

                if (DataType.Scale != val)
                {
                    DataType.Scale = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(val.ToString(), DataType.MinScale, DataType.MaxScale, DataType.DefaultScale.ToString(), DataType.DefaultScale.ToString()), 1);
                    OnPropertiesUpdated();
                }
            }
        }

        #region Overrides of BaseGlobalizedObject
        public override void OnPropertiesUpdated(object sender, EventArgs args)
        {
            // Visibility and editability are recomputed before the base call, so whatever the base
            // notifies already sees rows that match the current type.
            CalculateVisible();
            CalculateEditable();
            base.OnPropertiesUpdated(sender, args);
        }

        protected override void CalculateVisible()
        {
            // A row shows only when a type is set and allows that part. For example, a type
            // allowing only length shows just the Length row.
            SetVisible(Length_PropertyName, DataType != null ? DataType.AllowLength : false);
            SetVisible(Precision_PropertyName, DataType != null ? DataType.AllowPrecision : false);
            SetVisible(Scale_PropertyName, DataType != null ? DataType.AllowScale : false);
        }

        protected override void CalculateEditable()
        {
            SetEditable(DataType_PropertyName, true); //this always true!
            SetEditable(Length_PropertyName, DataType != null ? DataType.AllowLength : false);
            SetEditable(Precision_PropertyName, DataType != null ? DataType.AllowPrecision : false);
            SetEditable(Scale_PropertyName, DataType != null ? DataType.AllowScale : false);
        }
        #endregion

        /// <summary>
        /// Coordinates the properties values.
        /// </summary>
        protected virtual void CoordinatePropertiesValues()
        {
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            // Only the DataType values are compared. Equal types give 0 and anything else gives
            // -1, so the result tells equality, not order; a null argument also gives -1.
            return DataTypeClass2.Equals(DataType, ((DataTypeProperties)obj).DataType) ? 0 : -1;
        }
    }
}
