using System;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////////////////////////////
// Class: BoundUddtClass
//
// Purpose:
//		Class used by the Doe and UDDT Rules to store the table name and whether it is 
//		checked off.
//
/////////////////////////////////////////////////////////////////////////////////////////////

namespace Quest.Toad.SqlServer.Doe.Rules
{
    /// <summary>
    /// Holds one owner, table and column name with two flags; the static FindRecord overloads look
    /// records up by those names.
    /// </summary>
    public class BoundUddtClass
    {
        #region Members

        private string _tableOwner = string.Empty;
        private string _tableName = string.Empty;
        private string _columnName = string.Empty;
        private bool _checked = false;
        private bool _futureOnly = false;

        #endregion

        #region Properties

        public string TableOwner
        {
            get { return _tableOwner; }
            set { _tableOwner = value; }
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        public bool FutureOnly
        {
            get { return _futureOnly; }
            set { _futureOnly = value; }
        }

        public string FullName
        {
            // Joins owner and table with a dot, e.g. owner dbo and table Orders give dbo.Orders;
            // no bracket quoting is added.
            get { return TableOwner + "." + TableName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Finds the record based on the owner, name and column name requested.
        /// </summary>
        /// <param name="recordList">The record list to search through</param>
        /// <param name="owner">The owner to find in the list.</param>
        /// <param name="name">The name to find in the list.</param>
        /// <param name="columnName">The column name to find in the list.</param>
        /// <returns>The record searched on, or null if none were found.</returns>
        public static BoundUddtClass FindRecord(List<BoundUddtClass> recordList, string owner, string name,
            string columnName)
        {
            BoundUddtClass foundItem = null;

            foreach (BoundUddtClass bcTemp in recordList)
            {
                // String.Compare here is case-sensitive and culture-aware. The first matching
                // record wins, so any duplicate later in the list is never returned. A null list
                // throws.
                if (String.Compare(bcTemp.TableOwner, owner) == 0 &&
                    String.Compare(bcTemp.TableName, name) == 0 &&
                    String.Compare(bcTemp.ColumnName, columnName) == 0)
                {
                    foundItem = bcTemp;
                    break;
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Finds the record based on the owner, name requested.
        /// </summary>
        /// <param name="recordList">The record list to search through</param>
        /// <param name="owner">The owner to find in the list.</param>
        /// <param name="name">The name to find in the list.</param>
        /// <returns>The record searched on, or null if none were found.</returns>
        public static BoundUddtClass FindRecord(List<BoundUddtClass> recordList, string owner, string name)
        {
            BoundUddtClass foundItem = null;

            foreach (BoundUddtClass bcTemp in recordList)
            {
                // Ignores ColumnName, so when a table has several column records this returns
                // whichever comes first in the list.
                if (String.Compare(bcTemp.TableOwner, owner) == 0 && String.Compare(bcTemp.TableName, name) == 0)
                {
                    foundItem = bcTemp;
                    break;
                }
            }

            return foundItem;
        }

        #endregion
    }
}
