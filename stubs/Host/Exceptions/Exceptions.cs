// Stand-in for the host's exception types.
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Quest.Toad.Exceptions
{
	[Serializable]
	public class BaseException : Exception
	{
		public BaseException() { }
		public BaseException(string message) : base(message) { }
		public BaseException(string message, Exception inner) : base(message, inner) { }
		protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>An error the database reported: its number, position and the connection it came from.</summary>
	[Serializable]
	public class DatabaseException : BaseException
	{
		public DatabaseException(string message, int number, Quest.Toad.Db.IConnection connection) : base(message)
		{
			ErrorNumber = number;
			Connection = connection;
		}

		public DatabaseException(string message, Quest.Toad.Db.IConnection connection, Exception inner)
			: base(inner == null ? message : message + Environment.NewLine + inner.Message, inner)
		{
			Connection = connection;
			DatabaseException db = inner as DatabaseException;
			if (db != null) { ErrorNumber = db.ErrorNumber; ErrorLine = db.ErrorLine; ErrorColumn = db.ErrorColumn; Name = db.Name; }
		}

		public DatabaseException(string message, int number, int line, int column, Quest.Toad.Db.IConnection connection, Exception inner, bool rollbackRequired)
			: this(message, number, line, column, connection, inner, rollbackRequired, null)
		{
		}

		public DatabaseException(string message, int number, int line, int column, Quest.Toad.Db.IConnection connection, Exception inner, bool rollbackRequired, string name)
			: base(inner == null ? message : message + Environment.NewLine + inner.Message, inner)
		{
			ErrorNumber = number;
			ErrorLine = line;
			ErrorColumn = column;
			Connection = connection;
			RollbackRequired = rollbackRequired;
			Name = name;
		}

		public int ErrorNumber { get; private set; }
		/// <summary>The line of the statement the error is on, counted from 0.</summary>
		public int ErrorLine { get; set; }
		public int ErrorColumn { get; private set; }
		public Quest.Toad.Db.IConnection Connection { get; private set; }
		public bool RollbackRequired { get; private set; }
		/// <summary>The procedure the error was raised in, if any.</summary>
		public string Name { get; private set; }
	}

	/// <summary>An error that is reported nowhere (a cancelled command, for example).</summary>
	[Serializable]
	public class IgnoredException : BaseException
	{
		public IgnoredException(string message) : base(message) { }
		public IgnoredException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>An error shown to the user as information, with an icon.</summary>
	[Serializable]
	public class InformationException : BaseException
	{
		public InformationException(MessageBoxIcon icon, string message) : base(message) { MessageBoxIcon = icon; }
		public InformationException(string message) : this(MessageBoxIcon.Information, message) { }
		public InformationException(System.Drawing.Icon icon, string message) : this(icon, message, (string)null) { }

		public InformationException(System.Drawing.Icon icon, string message, Exception inner) : base(message, inner)
		{
			Icon = icon;
			MessageBoxIcon = MessageBoxIcon.Information;
		}

		public InformationException(System.Drawing.Icon icon, string message, string helpTopic) : base(message)
		{
			Icon = icon;
			HelpTopic = helpTopic;
			MessageBoxIcon = MessageBoxIcon.Information;
		}

		public MessageBoxIcon MessageBoxIcon { get; private set; }
		public System.Drawing.Icon Icon { get; private set; }
		public string HelpTopic { get; private set; }
	}
}
