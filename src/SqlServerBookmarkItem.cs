/*
 * Holds one serializable bookmark: a browse type, a string value and a flag that marks the value
 * as a directory. All three can be set through the full constructor or through the empty
 * constructor plus the three read-write properties.
 */
using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer
{
    [Serializable]
    public class SqlServerBookmarkItem
    {
        EnumBrowseType m_type;
        string m_value;
        bool m_isDirectory;

        public SqlServerBookmarkItem() { }

        /// <summary>
        /// The arguments come in the order type, directory flag, value, which differs from the
        /// order of the fields.
        /// </summary>
        public SqlServerBookmarkItem(EnumBrowseType type, bool directory, string value)
        {
            m_type = type;
            m_value = value;
            m_isDirectory = directory;
        }

        public EnumBrowseType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        
        public string Value 
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public bool IsDirectory 
        {
            get { return m_isDirectory; }
            set { m_isDirectory = value; }
        }
    }
}
