using System;

namespace Quest.Toad.SqlServer.Debugger.SQL2k
{
	/// <summary>
	/// Arguments for the LogWriteLine event
	/// </summary>
	/// <remarks>
	/// none
	/// </remarks>
	public sealed class ExecutionLoggingEventArgs : EventArgs
	{
		// properties
		/// <summary>
		/// Information in the log
		/// </summary>
		/// <remarks>
		/// none
		/// </remarks>
		public string LoggingInformation
		{
			get { return m_Text; }
		}

		/// <summary>
		/// Message
		/// </summary>
		/// <remarks>
		/// none
		/// </remarks>
		public string EventName
		{
			get { return m_EventName; }
		}

		// properties (member variables)
		private string m_Text = string.Empty;
		private string m_EventName = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionLoggingEventArgs" /> class
		/// </summary>
		/// <remarks>
		/// none
		/// </remarks>
		internal ExecutionLoggingEventArgs(string EventName, string LoggingInformation)
		{
			m_Text = LoggingInformation;
			m_EventName = EventName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionLoggingEventArgs" /> class
		/// </summary>
		/// <remarks>
		/// none
		/// </remarks>
		internal ExecutionLoggingEventArgs(string LoggingInformation)
		{
			// This overload leaves EventName as an empty string, never null.
			m_Text = LoggingInformation;
		}
		} // class
} // namespace
