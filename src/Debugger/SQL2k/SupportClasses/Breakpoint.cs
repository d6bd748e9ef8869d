using System;

namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// This class represents a breakpoint. It holds all 
	/// information needed to define a breakpoint. 
	/// </summary>
    internal sealed class Breakpoint
    {
		private String	m_DatabaseName;
		private int		m_LineNumber;

		/// <summary>
		/// Stores the database name and line number as given; neither is validated and both are
		/// read-only afterwards.
		/// </summary>
		public Breakpoint(String DatabaseName, int LineNumber)
		{
			m_DatabaseName	= DatabaseName;
			m_LineNumber	= LineNumber;
		}

        public String DatabaseName
        {
            get{ return m_DatabaseName; }
        }

        public int LineNumber
        {
            get{ return m_LineNumber; }
        }
    }
}
