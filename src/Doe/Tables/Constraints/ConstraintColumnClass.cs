/*
 * Describes one column in a table constraint. It stores only a column ID and the owning table's
 * properties, and looks up the column's name and data type from that table on every read, so a
 * rename or type change of the table column shows up here without copying. Sort direction is kept
 * as an enum and also exposed as script text.
 */
namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
	using System;
	using Torritix.Common.Attributes;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Tables.Columns;

    public sealed class ConstraintColumnClass
    {
        #region Ctor

        /// <summary>
        /// Neither argument is checked. With a null tableProperties, ColumnName and DataType both
        /// return an empty string.
        /// </summary>
        public ConstraintColumnClass(TableProperties tableProperties, string columnID)
        {
            _tableProperties = tableProperties;
            _tableColumnID = columnID;

        } // ConstraintColumnClass

        #endregion Ctor

        #region Properties

		public string ColumnID
	{
	get { return _tableColumnID; }
	set { _tableColumnID = value; }
	}

        /// <summary>
        /// Each get looks the column up again by the current ColumnID. The result is an empty
        /// string when there is no table or no column with that ID.
        /// </summary>
        public string ColumnName
        {
            get
            {
                var columnName = string.Empty;

                if (_tableProperties != null)
                {
                    var tableColumnProperties = _tableProperties.GetColumnByID(_tableColumnID);
                    if (tableColumnProperties != null)
                    {
                        columnName = tableColumnProperties.Name;
                    }
                }

                return columnName;

            } // ColumnName

        } // ColumnName

        /// <summary>
        /// Resolved the same way as ColumnName, but returns the type text with its length, or an
        /// empty string when the lookup fails.
        /// </summary>
        public string DataType
        {
			
            get {
				string dataType = string.Empty;
			

                if (_tableProperties != null)
                {
                    TableColumnProperties tableColumnProperties = _tableProperties.GetColumnByID(_tableColumnID);
                    if (tableColumnProperties != null)
                    {
                        dataType = tableColumnProperties.DataTypeWithLength;
                    }
                }

                return dataType;


            }//dataType

        } // DataType

		public EnumColumnsSortingDirection SortDirectionEnum
		{
			get { return _columnsSortingDirection; }
			set { _columnsSortingDirection = value; }
		}

		/// <summary>
		/// Script text of the sort direction. Default maps to an empty string in both directions.
		/// </summary>
		public string SortDirectionStr
		{
			get { return (SortDirectionEnum==EnumColumnsSortingDirection.Default?"":AttributeUtils.GetScriptString(SortDirectionEnum)); }
			set
				{
					if (string.IsNullOrEmpty(value))
					{
						SortDirectionEnum = EnumColumnsSortingDirection.Default ;
					}
					else
						{
							// Scans every enum value for one whose script string equals value
							// exactly. If none matches, SortDirectionEnum keeps its previous
							// value.
							foreach (var enumVal in Enum.GetValues(typeof(EnumColumnsSortingDirection)))
							{
								if (AttributeUtils.GetScriptString((Enum) enumVal ) == value)
								{
									
									SortDirectionEnum =(EnumColumnsSortingDirection) enumVal;
									break;
								}
							}
							
						}
				}

		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Returns the resolved name, so a column that can't be found prints as an empty string.
		/// </summary>
		public override string ToString()
		{
			return ColumnName;
		} // ToString

		#endregion Public Methods

		/// <summary>
		/// Holds the enum's zero value until it is set.
		/// </summary>
		private EnumColumnsSortingDirection _columnsSortingDirection;
		private TableProperties _tableProperties;
		private string _tableColumnID = "";


	} // class ConstraintColumnClass
}
