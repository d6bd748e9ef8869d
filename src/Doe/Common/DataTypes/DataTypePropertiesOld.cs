/*
 * Wraps a cloned DataTypeClass2 for a property grid and exposes its length, precision and scale as
 * separate editable properties. Setters validate new values against the type's own limits and call
 * OnPropertiesUpdated only when the value actually changes. Replacing DataType runs the
 * CoordinatePropertiesValues hook before the update notification. CalculateVisible and
 * CalculateEditable show and enable each numeric field only when the current type allows it.
 */
using Quest.Toad.SqlServer.Doe.Base;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes
{
	/// <summary>
	/// DataTypeProperties class with EditorAttribute working propertygrid
	/// </summary>
	public class DataTypePropertiesOld : BaseSqlObjectProperties, System.IComparable
	{
		#region Private fileds
		/// <summary>
		/// Null after the parameterless constructor until DataType is assigned; the property
		/// getters below dereference it without a check.
		/// </summary>
		private DataTypeClass2 _smartDataType;
		#endregion
		
		#region Constructors
	    /// <summary>
	    /// DataTypeProperties()
	    /// </summary>
		public DataTypePropertiesOld() : base()
		{
			DefaultVisible = true;
			DefaultEditable = true;
		}
		
	    /// <summary>
	    /// DataTypeProperties(DataTypeClass2 dataType)
	    /// </summary>
		public DataTypePropertiesOld(DataTypeClass2 dataType) : this()
		{
			// Works on a clone, so edits made through this object do not touch the caller's
			// instance; the DataType setter stores the given reference without cloning.
			_smartDataType = (DataTypeClass2) dataType.Clone();
		}
		#endregion
		#region Data Properties
	    /// <summary>
	    /// DataType
	    /// </summary>
		[Editor(typeof(DataTypeEditor), typeof(UITypeEditor))]
		[Quest.Toad.SqlServer.Common.Attributes.CompareIgnore]
		[GlobalizedName("Data type"), GlobalizedCategory("General"), PropertyOrder(40) ]
		public virtual DataTypeClass2 DataType
		{
			get { return _smartDataType; }
			set
			{
				// The hook runs before OnPropertiesUpdated, so subclasses can sync dependent
				// values before listeners are notified.
				_smartDataType = value;

				// propagate to properties
				CoordinatePropertiesValues();
				
				//
				// Update
				//
				OnPropertiesUpdated();
			}
		}
		
		/// <summary>
		/// Length
		/// </summary>
		[CompareIgnore]
		[GlobalizedCategory("General"), PropertyOrder(50), GlobalizedName("Length")]
		[TypeConverter(typeof(Int32SmartConverter))]
		public int Length
		{
			get
			{
				// For types without a length this reports -1 instead of the stored value.
				if (DataType.AllowLength)
				{
					return DoeUtils.ValidateIntegerSimplify(DataType.Length, DataType.MinLength, DataType.MaxLength);
				}
				else
				{
					return -1;
				}
			}
			set
			{
				// Validation runs first, so a value that validates to the current length is
				// treated as no change and raises no update.
				int sValidatedLength = DoeUtils.ValidateIntegerSimplify(value, DataType.MinLength, DataType.MaxLength);
				if (DataType.Length != sValidatedLength)
				{
					DataType.Length = sValidatedLength;
					OnPropertiesUpdated();
				}
			}
		}
		
		/// <summary>
		/// Precision
		/// </summary>
		[CompareIgnore]
		[GlobalizedCategory("General"), PropertyOrder(60), GlobalizedName("Precision")]
		public int Precision
		{
			get
			{
				return DataType.Precision;
			}
			set
			{
				// Unlike Length, the raw value is compared before validation, so an out-of-range
				// input can still cause a write and an update.
				if (DataType.Precision != value)
				{
					// The value goes through a string round trip, with MinPrecision and
					// MaxPrecision as bounds and DefaultPrecision as its fallback, then is
					// converted back to an int.
					DataType.Precision = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(), DataType.MinPrecision, DataType.MaxPrecision, DataType.DefaultPrecision.ToString(), DataType.DefaultPrecision.ToString()), 1);
					OnPropertiesUpdated();
				}
			}
		}
		
		/// <summary>
		/// Scale
		/// </summary>
		[CompareIgnore]
		[GlobalizedCategory("General"), PropertyOrder(70), GlobalizedName("Scale")]
		public int Scale
		{
			get
			{
				return DataType.Scale;
			}
			set
			{
				if (DataType.Scale != value)
				{
					DataType.Scale = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(), DataType.MinScale, DataType.MaxScale, DataType.DefaultScale.ToString(), DataType.DefaultScale.ToString()), 1);
					OnPropertiesUpdated();
				}
			}
		}
		#endregion


		#region prepareViewProperties
	    /// <summary>
	    /// CalculateVisible
	    /// </summary>
		protected override void CalculateVisible()
		{
			// The null checks cover the parameterless constructor, which leaves DataType unset.
			SetVisible("Length", DataType != null && DataType.AllowLength);
			SetVisible("Precision", DataType != null && DataType.AllowPrecision);
			SetVisible("Scale", DataType != null && DataType.AllowScale);
		}

	    /// <summary>
	    /// CalculateEditable
	    /// </summary>
		protected override void CalculateEditable()
		{
			SetEditable("Length", DataType != null && DataType.AllowLength);
			SetEditable("Precision", DataType != null && DataType.AllowPrecision);
			SetEditable("Scale", DataType != null && DataType.AllowScale);
		}

		#endregion
		#region propagate data properties to method parameters
		/// <summary>
		/// Propagates object properties to data base functional properties
		/// </summary>
		protected virtual void CoordinatePropertiesValues()
		{
		}
		#endregion
		#region IComparable Members

	    /// <summary>
	    /// CompareTo(Object obj)
	    /// </summary>
		public virtual int CompareTo(object obj)
		{
			// Returns 0 only when DataTypeClass2.Equals matches both data types; every other case
			// gives -1. An argument that is not a DataTypePropertiesOld fails the cast.
			if (obj == null)
			{
				return -1;
			}
			
			if (!DataTypeClass2.Equals(DataType, ((DataTypePropertiesOld) obj).DataType))
			{
				return -1;
			}
			else
				return 0;
		}

		#endregion
	}
}
