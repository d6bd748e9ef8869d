/*
 * Base class for list nodes inside a schema. It sorts its children and offers a Schema or Owner
 * column only when the ShowOwner setting is on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl
{
	public class LhsListInSchemaSqlTrl : SSFilteredSqlTrl, ITrlExtraColumnsAvailable
	{
		#region Constructor

		public LhsListInSchemaSqlTrl(string trl, Db.IConnection conn)
			: base(trl, conn)
		{
			// The setting is read once here, so later changes do not affect this instance.
			SortedTrls = SqlServerSettings.Instance.ShowOwner;
		}

		#endregion Constructor

		#region Properties

		public virtual List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get
			{
				List<TrlExtraColumn> colums = new List<TrlExtraColumn>();
						
				if (SqlServerSettings.Instance.ShowOwner)
				{
                    // Servers above version 8 label the column Schema and older ones Owner; both
                    // use the expression 1.
                    colums.Add(new SimpleExtraColumn(
                        this.Connection.Version.Major > 8 ?
                            Global.GetString(typeof(LhsListInSchemaSqlTrl), "Schema") :
                            Global.GetString(typeof(LhsListInSchemaSqlTrl), "Owner"), "1", true));
				}
						
				return colums;
			}
		}

		#endregion Properties
	}
}
