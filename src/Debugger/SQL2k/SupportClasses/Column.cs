using System;

namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
    /// <summary>
    /// A column of a result set printed as text by the debugger: its name, its type and the width
    /// of its text column.
    /// </summary>
    public class Column
    {
        private string m_ColumnName = string.Empty;
        private Type m_Type;
        private int m_RowLength;

        public string ColumnName
        {
            get { return m_ColumnName; }
            set { m_ColumnName = value; }
        }

        public Type Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// The width of the column in the printed text, in characters.
        /// </summary>
        public int RowLength
        {
            get { return m_RowLength; }
            set { m_RowLength = value; }
        }
    }
}
