using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.Toad.SqlServer.Doe.Rules
{
	public class BoundColumnClass : ICloneable
	{
		bool _bindColumn;
		bool _futureOnly;
		private RuleProperties _ruleProperties;

		private string _tableName = string.Empty;
		private string _tableOwner = string.Empty;
		private string _columnName = string.Empty;
		private string _columnType = string.Empty;

		public BoundColumnClass(RuleProperties ruleProperties)
		{
		    _ruleProperties = ruleProperties;
		}

		public string TableName
		{
		    get { return _tableName; }
		    set { _tableName = value; }
		}

		public string TableOwner
		{
		    get { return _tableOwner; }
		    set { _tableOwner = value; }
		}

		public string FullName
		{
			// For example, owner "dbo" and table "Orders" give "dbo.Orders".
			get { return TableOwner + "." + TableName; }
		}

		public string ColumnName
		{
		    get { return _columnName; }
		    set { _columnName = value; }
		}

		public string ColumnType
		{
		    get { return _columnType; }
		    set { _columnType = value; }
		}

		/// <summary>
		/// Selecting the check box on the Table node automatically 
		/// checks the check box for all columns on that table.
		/// </summary>
		public bool? BindTable
		{
			set
			{
				if (value != null)
				{
					// Unlike the getter, this assumes the rule properties and their column list
					// are not null.
					foreach (BoundColumnClass bcol in _ruleProperties.BoundColumns)
					{
						// Ordinal, case-sensitive comparison: owners or tables differing only in
						// case count as different tables.
						if (string.Compare(bcol.TableOwner, TableOwner) == 0 &&
							string.Compare(bcol.TableName, TableName) == 0)
						{
							bcol.BindColumn = (bool)value;
						}
					}
				}
			}
			get
			{
				// With no rule or no columns the table reads as unchecked rather than mixed.
				if (_ruleProperties == null || _ruleProperties.BoundColumns == null || _ruleProperties.BoundColumns.Count < 1)
				{
					return false;
				}

				foreach (BoundColumnClass bcol in _ruleProperties.BoundColumns)
				{
					if (string.Compare(bcol.TableOwner, TableOwner) == 0
						&& string.Compare(bcol.TableName, TableName) == 0)
					{
						if (bcol.BindColumn != BindColumn)
						{
							// Null signals a mixed table, shown as an indeterminate table check
							// box; setting null changes nothing.
							return null;
						}
					}
				}
				return BindColumn;
			}
		}

		/// <summary>
		/// the column will be bound to this rule.
		/// </summary>
		public bool BindColumn
		{
		    get { return _bindColumn; }
		    set { _bindColumn = value; }
		}
		/// <summary>
		/// introduce now, but enforce when doing full object search
		/// </summary>
		public bool FutureOnly
		{
		    get { return _futureOnly; }
		    set { _futureOnly = value; }
		}

		
		/// <summary>
		/// Selecting the future only box on the Table node automatically 
		/// sets future only for all columns on that table.
		/// </summary>
		public bool? FutureOnlyTable
		{
			set
			{
				if (value != null)
				{
					foreach (BoundColumnClass bcol in _ruleProperties.BoundColumns)
					{
						if (string.Compare(bcol.TableOwner, TableOwner) == 0 &&
							string.Compare(bcol.TableName, TableName) == 0)
						{
							bcol.FutureOnly = (bool)value;
						}
					}
				}
			}
			get
			{
				if (_ruleProperties == null || _ruleProperties.BoundColumns == null || _ruleProperties.BoundColumns.Count < 1)
				{
					return false;
				}

				foreach (BoundColumnClass bcol in _ruleProperties.BoundColumns)
				{
					if (string.Compare(bcol.TableOwner, TableOwner) == 0
						&& string.Compare(bcol.TableName, TableName) == 0)
					{
						if (bcol.FutureOnly != FutureOnly)
						{
							return null;
						}
					}
				}
				return FutureOnly;
			}
		}

		/// <summary>
		/// Find a column in a list of boundcolumnclass objects.
		/// </summary>
		/// <param name="list">List of boundcolumnclass objects that needs to be searched</param>
		public static BoundColumnClass FindNode(List<BoundColumnClass> list, string tableOwner, string tableName, string columnName)
		{
			BoundColumnClass result = null;
			if (list != null)
			{
				foreach (BoundColumnClass j in list)
				{
					// Returns the first match only, so a duplicate owner, table and column entry
					// later in the list is never found.
					if (string.Compare(j.TableOwner, tableOwner) == 0
						&& string.Compare(j.TableName, tableName) == 0
						&& string.Compare(j.ColumnName, columnName) == 0)
					{
						result = j;
						break;
					}
				}
			}

			return result;
		}

		public object Clone()
		{
			// The copy shares the same rule properties, so table-level flags on the clone still
			// act on the original rule's column list.
			return new BoundColumnClass(_ruleProperties) { _tableName = _tableName, _tableOwner = _tableOwner, _columnName = _columnName, _columnType = _columnType, _bindColumn = _bindColumn, _futureOnly = _futureOnly };
		}
	}
}
