using System;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Summary description for OpenObjectEventArgs.
	/// </summary>
	public sealed class OpenObjectEventArgs : EventArgs
	{
		#region Fields (4) 

        /// <summary>
        /// The breakable lines array is stored by reference, not copied.
        /// </summary>
        private int[] m_breaklines;
		private string m_DB = string.Empty;
		private DebuggingObject m_DebugObj;
		/// <summary>
		/// Defaults to -1, but the only constructor always overwrites it.
		/// </summary>
		private int m_ProcID = -1;

        #endregion Fields 

		#region Constructors (1) 

		internal OpenObjectEventArgs(string DatabaseName, int ProcedureID, int[] BreakableLines)
		{
			m_DB = DatabaseName;
			m_ProcID = ProcedureID;
			m_breaklines = BreakableLines;
		} // ()

        #endregion Constructors 

		#region Properties (5) 

		internal string DatabaseName
		{
			get { return m_DB; }
		} // ()

		internal int ObjectID
		{
			get { return m_ProcID; }
		} // ()

		internal int[] BreakableLines
		{
			get { return m_breaklines; }
		} // ()

		/// <summary>
		/// DebuggingObject
		/// </summary>
		/// <remarks>
		/// Must be set in the event handler if the default action of
		/// the SQLDebugger is required
		/// </remarks>
		public DebuggingObject DebuggingObject
		{
			// Stays null until SetDebuggingObject is called.
			get { return m_DebugObj; }
		} // ([DebuggingObject])

		#endregion Properties 

		#region Methods (1) 

		#region Set Debugging Object
        /// <summary>
		/// Sets the DebuggingObject
		/// </summary>
		/// <remarks>
		/// For use by the QuestSQLDebugger object's default action
		/// on SwitchSource
		/// </remarks>
		internal void SetDebuggingObject(DebuggingObject DebuggingObject)
		{
			m_DebugObj = DebuggingObject;
		} // ()

		#endregion Debugging Object Title

	    #endregion Methods 
	} // class
} // namespace
