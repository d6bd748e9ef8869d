/*
 * Carries the outcome of an execution: the parameterless constructor marks success with empty
 * text, while the text constructor marks failure and exposes that text as ErrorDescription.
 */
using System;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Summary description for ExecutionFinishedEventArgs.
	/// </summary>
	public sealed class ExecutionFinishedEventArgs : EventArgs
	{
		private string m_Text = string.Empty;
		private bool m_Success;

		public string ErrorDescription
		{
			get	{	return m_Text;	}
		}

		public bool Success
		{
			get	{	return m_Success;	}
		}

		internal ExecutionFinishedEventArgs(string Text)
		{
			m_Text = Text;
			m_Success = false;
		}

		internal ExecutionFinishedEventArgs()
		{
			m_Text = string.Empty;
			m_Success = true;
		}
	}
}
