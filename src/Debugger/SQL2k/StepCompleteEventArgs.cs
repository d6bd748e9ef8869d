/*
 * Carries the position where a debug step stopped: the database name and procedure ID are fixed at
 * construction, internal code may overwrite the current line, and a DebuggingObject is attached
 * afterwards.
 */
using System;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Summary description for StepCompleteEventArgs.
	/// </summary>
	public sealed class StepCompleteEventArgs : EventArgs
	{
		private string m_DB = string.Empty;
		private int m_ProcID;
		private int m_CurrentLine;
		private DebuggingObject m_Proc;

		internal string DatabaseName
		{
			get { return m_DB; }
		}

		internal int ProcedureID
		{
			get	{	return m_ProcID;	}
		}

		internal int CurrentLine
		{
			get	{	return m_CurrentLine;	}
			set	{	m_CurrentLine = value;	}
		}

		/// <summary>
		///	DebuggingObject
		/// </summary>
		public DebuggingObject DebuggingObject
		{
			get	{	return m_Proc;	}
		}

		/// <summary>
		/// Until this is called, the public DebuggingObject property returns null, because the
		/// constructor leaves m_Proc unset.
		/// </summary>
		internal void SetDebuggingObject(DebuggingObject Object)
		{
			m_Proc = Object;
		}

		internal StepCompleteEventArgs(string DatabaseName, int ProcedureID, int CurrentLine)
		{
			m_DB = DatabaseName;
			m_ProcID = ProcedureID;
			m_CurrentLine = CurrentLine;
		}
	}
}
