// Stand-in for the maker's table partitioning library: its link back to the host program, and its connection helper.
using System;
using System.Data.SqlClient;
using System.Drawing;

namespace Quest.DBAdmin.MsSql.TablePartitioning
{
	/// <summary>What the partitioning wizards ask of the program that hosts them.</summary>
	public interface IToadInteroperate
	{
		string GetCreateLikeTableScript(string database, string schema, string table, string newSchema, string newTableName);
		Image GetLeftImage();
		Image GetToadSmallImage();
		Icon GetToadIcon();
		Image GetOpenInEditorImage();
		void OpenInEditor(string script);
		string HelpFile { get; }
		string HelpTopic { get; }
	}

	/// <summary>Makes new connections from one connect string.</summary>
	public class ConnectionHelper
	{
		private readonly string _connectString;

		public ConnectionHelper(string connectString)
		{
			_connectString = connectString;
		}

		public string ConnectString
		{
			get { return _connectString; }
		}

		/// <summary>A new, closed connection.</summary>
		public SqlConnection GetConnection()
		{
			return new SqlConnection(_connectString);
		}
	}

	/// <summary>The error a wizard met.</summary>
	public class PartitioningExceptionEventArgs : EventArgs
	{
		public PartitioningExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}

	public delegate void PartitioningExceptionEventHandler(object sender, PartitioningExceptionEventArgs args);

	public delegate void PartitioningWizardCompleteHandler(object sender);

	public delegate SqlConnection CreateConnectionHandler();
}
