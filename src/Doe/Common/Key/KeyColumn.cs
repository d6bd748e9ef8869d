/*
 * Represents one column of a key or index together with its sort direction, for display in a
 * globalized property grid and for script generation. The static GetSortObject builds one
 * presentation object per sort direction on first use and reuses it, and SortOrderObject converts
 * between that object and SortOrder. A KeyColumn can be attached to a
 * KeyColumnPropertiesCollection, which AvailableColumnList reads to offer only the columns not
 * already taken by sibling key columns. GenerateScript writes the bracketed column name and, when
 * the direction is not Default, the ordering keyword.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    public sealed class KeyColumn : BaseGlobalizedObject, ICloneable
	{
		private EnumColumnsSortingDirection sortOrder;
		private ColumnProperties2 column;
		private KeyColumnPropertiesCollection collection;

		static GlobalizedEnumPresentation presDefault;
		static GlobalizedEnumPresentation presASC;
		static GlobalizedEnumPresentation presDESC;

		/// <summary>
		/// Each direction's presentation object is created on first request and then reused. Any
		/// value other than the three handled directions returns null.
		/// </summary>
		public static GlobalizedEnumPresentation GetSortObject(EnumColumnsSortingDirection sortOrder)
		{
			switch (sortOrder) 
			{
				case EnumColumnsSortingDirection.Default :
					if (presDefault == null) presDefault = new GlobalizedEnumPresentation (sortOrder);
					return presDefault;

				case EnumColumnsSortingDirection.Ascending :
					if (presASC == null) presASC = new GlobalizedEnumPresentation (sortOrder);
					return presASC;

				case EnumColumnsSortingDirection.Descending :
					if (presDESC == null) presDESC = new GlobalizedEnumPresentation (sortOrder);
					return presDESC;
			}
			return null;
		}

		public KeyColumn()
		{
			this.DefaultEditable = true;
			this.DefaultVisible = true;
		}

		public KeyColumn(ColumnProperties2 column, EnumColumnsSortingDirection sortOrder)
		{
            this.column = column;
			this.sortOrder = sortOrder;
			this.DefaultEditable = true;
			this.DefaultVisible = true;
		}

		[Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute("Sort Order")]
		[Quest.Toad.GlobalizedProperties.PropertyOrderAttribute(20)]
		[Quest.Toad.GlobalizedProperties.GlobalizedCategoryAttribute("General")]
		public EnumColumnsSortingDirection SortOrder
		{
			get{ return this.sortOrder; }
			set{ this.sortOrder = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public GlobalizedEnumPresentation SortOrderObject
		{
			get
			{
				return KeyColumn.GetSortObject(this.SortOrder);
			}

			// Reads the enum value back out of the presentation object, so a presentation built
			// for another enum type would fail the cast.
			set
			{
				this.SortOrder = (EnumColumnsSortingDirection)value.Value;
			}
		}


		[System.ComponentModel.Browsable(false)]
		public ColumnProperties2 Column
		{
			get{ return this.column; }
			set{ this.column = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public string DataType
		{
			get
			{
				return this.column.DataType.ToString(); 
			}
		}

		[System.ComponentModel.Browsable(false)]
		public string Name
		{
			get
			{
				return this.column.Name;
			}
		}

        [System.ComponentModel.Browsable(false)]
		public KeyColumnPropertiesCollection KeyColumnCollection
		{
			get { return this.collection; }
			set { this.collection = value; }
		}

		/// <summary>
		/// Requires KeyColumnCollection to be set, because both loops read it. A column is left out
		/// only if another key column in the collection uses it. This column's own column stays in
		/// the list, so its current choice is still offered. Example: all columns A, B, C, this key
		/// uses A and a sibling uses B, so the result is A, C.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public List<ColumnProperties2> AvailableColumnList
		{
			get
			{
				List<ColumnProperties2> tmpColumnList = new List<ColumnProperties2>();
				foreach(ColumnProperties2 tmpColoumnProperties in this.KeyColumnCollection.AllColumnCollection)
				{
					bool tmpIsAddable = true;
					foreach(KeyColumn tmpKeyColumn in this.KeyColumnCollection)
					{
						if(tmpKeyColumn.Column == tmpColoumnProperties && this.Column != tmpColoumnProperties)
						{
							tmpIsAddable = false;
							break;
						}
					}
					if(tmpIsAddable)
						tmpColumnList.Add(tmpColoumnProperties);
				}

				return tmpColumnList;
			}
		}

		/// <summary>
		/// An unselected key column shows a localized placeholder instead of a column name.
		/// </summary>
		public override string ToString()
		{
			if (this.Column != null)
				return this.Column.ColumnName;
			else
				return Quest.Toad.Util.Global.GetString(typeof(KeyColumn), "(unselected)");
		}

		/// <summary>
		/// Appends to the caller's builder and returns it, so calls can be chained. A key column
		/// with no column appends nothing. A Default direction writes only the bracketed name. Any
		/// other direction adds a blank and then the ordering text from ScriptUtils.
		/// </summary>
		public StringBuilder GenerateScript(StringBuilder sbScript)
		{
			if(this.Column != null) 
			{
				sbScript.Append(DoeUtils.EncloseInSquareBrackets(this.Column.ColumnName));
				if(this.SortOrder != EnumColumnsSortingDirection.Default)
				{
					sbScript.Append(ConstStrings.SqlDelimiter_Blank);
					Quest.Toad.SqlServer.Common.ScriptUtils.GetScriptColumnOrdering(sbScript, this.SortOrder);
				}
			}
			return sbScript;
		}

		#region ICloneable Members

		/// <summary>
		/// The copy gets a new ColumnProperties2 built from the current column and keeps the same
		/// sort order. KeyColumnCollection is not carried over, so the clone must be attached to a
		/// collection again before AvailableColumnList is used.
		/// </summary>
		public object Clone()
		{
			ColumnProperties2 tmpColumnProperties = new ColumnProperties2(this.Column);
			return new KeyColumn(tmpColumnProperties, this.SortOrder);
		}

		#endregion
	}
}
