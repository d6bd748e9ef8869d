/*
 * Holds the settings of a spatial index for a property grid: four grid levels, cells per object,
 * the tessellation scheme and a bounding box. When built with index properties, CalculateEditable
 * derives the scheme from the index's first key column and locks or unlocks the related fields.
 * Without index properties, or for a non-spatial index, editability is left to the defaults.
 * Changing the scheme or calling RecalculateEditable raises the properties-updated notification.
 * Clone goes through the copy constructor, so a copy carries the values but not the index link.
 */
using System;

using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Indexes
{
	/// <summary>
	/// Class implementing spatial properties of db object
	/// </summary>
	public sealed class SpatialProperties : BaseGlobalizedObject, ICloneable
	{
		/// <summary>
		/// All four grid levels start at Medium and cells per object starts at 16 until the caller
		/// sets them.
		/// </summary>
		private SpatialLevel _level1 = SpatialLevel.Medium;
		private SpatialLevel _level3 = SpatialLevel.Medium;
		private SpatialLevel _level4 = SpatialLevel.Medium;
		private SpatialLevel _level2 = SpatialLevel.Medium;
		private int cellsPerObject = 16;
		private TessellationScheme _scheme;
		private double _x_min;
		private double _x_max;
		private double _y_min;
		private double _y_max;
		/// <summary>
		/// Set only by the constructor that takes index properties; CalculateEditable uses it to
		/// inspect the index type and key columns.
		/// </summary>
		private IndexPropertiesBase _indexProperties;

		/// <summary>
		/// X_min property
		/// </summary>
		[GlobalizedCategory("Bounding Box")]
		[GlobalizedName("X-min")]
		[PropertyOrder(10)]
		public double X_min
		{
			get { return _x_min; }
			set { _x_min = value; }
		}

		/// <summary>
		/// X_max property
		/// </summary>
		[GlobalizedCategory("Bounding Box")]
		[GlobalizedName("X-max")]
		[PropertyOrder(11)]
		public double X_max
		{
			get { return _x_max; }
			set { _x_max = value; }
		}

		/// <summary>
		/// Y_min property
		/// </summary>
		[GlobalizedCategory("Bounding Box")]
		[GlobalizedName("Y-min")]
		[PropertyOrder(12)]
		public double Y_min
		{
			get { return _y_min; }
			set { _y_min = value; }
		}

		/// <summary>
		/// Y_max property
		/// </summary>
		[GlobalizedCategory("Bounding Box")]
		[GlobalizedName("Y-max")]
		[PropertyOrder(13)]
		public double Y_max
		{
			get { return _y_max; }
			set { _y_max = value; }
		}

		/// <summary>
		/// CellsPerOjbect property
		/// </summary>
		[GlobalizedCategory(" General")]
		[GlobalizedName("Cells per object")]
		[PropertyOrder(10)]
		public int CellsPerObject
		{
			get { return cellsPerObject; }
			set { cellsPerObject = value; }
		}

		/// <summary>
		/// TessellationScheme property
		/// </summary>
		[GlobalizedCategory(" General")]
		[GlobalizedName("Tessellation scheme")]
		[PropertyOrder(10)]
		public TessellationScheme TessellationScheme
		{
			get { return _scheme; }
			set
			{
				_scheme = value;
				OnPropertiesUpdated();
			}
		}

		public void RecalculateEditable()
		{
			OnPropertiesUpdated();
		}

		protected override void CalculateEditable()
		{
			// Returning here also skips base.CalculateEditable, so this override sets no
			// field-level editability.
			if (_indexProperties == null || _indexProperties.IndexType != EnumIndexType.Spatial)
				return;

			// With no key column yet there is nothing to infer the scheme from, so the user may
			// pick it. The method returns before the bounding box and base logic run.
			if (_indexProperties.IndexColumns.Count(EnumIndexColumnType.KeyColumn) == 0)
			{
				SetEditable("TessellationScheme", true);
				return;
			}

			// The first key column's data type is compared by name with the display name of the
			// standard geometry type. Any other type, including geography, is treated as
			// geography.
			bool firstKeyColumnIsGeometry = 0 == Utils.DoeUtils.CompareDBObjectsNames(_indexProperties.IndexColumns.GetColumn(0, EnumIndexColumnType.KeyColumn).DataType,
				Doe.Common.DataTypes.DataTypeClass2.DataTypeStandardList[Quest.Toad.SqlServer.Doe.Common.Enums.EnumDataTypeStandard.geometry_].GlobalizedName);

			if (firstKeyColumnIsGeometry)
			{
				// The field is set directly, so this inferred change does not raise the update
				// notification that the property setter raises.
				_scheme = TessellationScheme.GEOMETRY_GRID;
			}
			else
			{
				_scheme = TessellationScheme.GEOGRAPHY_GRID;
			}

			SetEditable("TessellationScheme", false);

			// The bounding box is editable only for a geometry grid; for a geography grid all four
			// limits are locked.
			SetEditable("X_max", firstKeyColumnIsGeometry);
			SetEditable("X_min", firstKeyColumnIsGeometry);
			SetEditable("Y_max", firstKeyColumnIsGeometry);
			SetEditable("Y_min", firstKeyColumnIsGeometry);

			base.CalculateEditable();
		}

		/// <summary>
		/// Level 1 property
		/// </summary>
		[GlobalizedCategory("Grids")]
		[GlobalizedName("Level 1")]
		[PropertyOrder(10)]
		public SpatialLevel Level1
		{
			get { return _level1; }
			set { _level1 = value; }
		}

		/// <summary>
		/// Level 2 property
		/// </summary>
		[GlobalizedCategory("Grids")]
		[GlobalizedName("Level 2")]
		[PropertyOrder(10)]
		public SpatialLevel Level2
		{
			get { return _level2; }
			set { _level2 = value; }
		}

		/// <summary>
		/// Level 3 property
		/// </summary>
		[GlobalizedCategory("Grids")]
		[GlobalizedName("Level 3")]
		[PropertyOrder(10)]
		public SpatialLevel Level3
		{
			get { return _level3; }
			set { _level3 = value; }
		}

		/// <summary>
		/// Level 4 property
		/// </summary>
		[GlobalizedCategory("Grids")]
		[GlobalizedName("Level 4")]
		[PropertyOrder(10)]
		public SpatialLevel Level4
		{
			get { return _level4; }
			set { _level4 = value; }
		}

		/// <summary>
		/// Base constructor
		/// </summary>
		public SpatialProperties()
		{
			DefaultEditable = true;
			DefaultVisible = true;
		}	

		public SpatialProperties(IndexPropertiesBase indexProperties)
		{
			_indexProperties = indexProperties;
			DefaultEditable = true;
			DefaultVisible = true;
		}	

		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="spatialProp">object that will be copied</param>
		public SpatialProperties(SpatialProperties spatialProp)
		{
			// The index properties link is not copied, so a clone built here skips the
			// editability check.
			_level1 = spatialProp._level1;
			_level2 = spatialProp._level2;
			_level3 = spatialProp._level3;
			_level4 = spatialProp._level4;
			_scheme = spatialProp._scheme;
			cellsPerObject = spatialProp.cellsPerObject;
			_x_max = spatialProp._x_max;
			_x_min = spatialProp._x_min;
			_y_max = spatialProp._y_max;
			_y_min = spatialProp._y_min;
		}

		public object Clone()
		{
			return new SpatialProperties(this);
		}
	}
}
