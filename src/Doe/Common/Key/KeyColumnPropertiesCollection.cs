using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Quest.Toad.SqlServer.Doe.Common.Columns;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    /// <summary>
    /// The columns of a key or index, in key order, chosen from the columns of a column
    /// collection (AllColumnCollection). Each key column added is tied to this collection.
    /// </summary>
    public sealed class KeyColumnPropertiesCollection : Collection<KeyColumn>
    {
        private readonly ColumnPropertiesCollection _allColumnCollection;

        public KeyColumnPropertiesCollection(ColumnPropertiesCollection allColumnCollection)
        {
            _allColumnCollection = allColumnCollection;
        }

        /// <summary>
        /// The columns the key columns are chosen from.
        /// </summary>
        public ColumnPropertiesCollection AllColumnCollection
        {
            get { return _allColumnCollection; }
        }

        protected override void InsertItem(int index, KeyColumn keyColumn)
        {
            if (keyColumn != null)
            {
                keyColumn.KeyColumnCollection = this;
            }
            base.InsertItem(index, keyColumn);
        }

        protected override void SetItem(int index, KeyColumn keyColumn)
        {
            if (keyColumn != null)
            {
                keyColumn.KeyColumnCollection = this;
            }
            base.SetItem(index, keyColumn);
        }

        /// <summary>
        /// The key columns as a script lists them: [a], [b] DESC.
        /// </summary>
        public StringBuilder GenerateScript(StringBuilder sbScript)
        {
            bool first = true;
            foreach (KeyColumn keyColumn in this)
            {
                if (keyColumn == null || keyColumn.Column == null)
                {
                    continue;
                }
                if (!first)
                {
                    sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                }
                keyColumn.GenerateScript(sbScript);
                first = false;
            }
            return sbScript;
        }

        public override string ToString()
        {
            return GenerateScript(new StringBuilder()).ToString();
        }
    }
}
