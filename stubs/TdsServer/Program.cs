// Stand-in for SQL Server: a plain TDS server on this machine, for the example host and the tests. It speaks the protocol
// System.Data.SqlClient speaks (pre-login without encryption, LOGIN7, SQL batches, RPCs, transaction-manager requests,
// attention, bulk load), writes out each request it gets, and answers from its answers folders. It neither parses nor
// runs T-SQL; it only keeps each session's database: the login's, changed by "use [name]" (or "USE [name];") as a
// batch of its own, and given to a "SELECT DB_NAME()" that no answer answers.
//
// Usage: TdsServer.exe [port [answers folder ...]]
//   port: the port to listen on (else Port in App.config, such as 14330; 0 for any free port).
//   answers folders: searched in the order given, then the folder named by Answers in App.config (the connect's answers).
//   Version in App.config is the version the server gives at login (15.0.2000, say).
//
// Each request is written out, and its text is what the answers' expressions are matched against:
//   a SQL batch: the batch's text, as sent;
//   sp_executesql: the statement, then a line "@name = value" for each parameter (values as T-SQL literals, NULL for null);
//   any other procedure (by name, or one SqlClient calls by number, such as sp_prepexec): "exec name", then those lines.
//
// The answers: the folder's *.txt files, in the ordinal order of their names; the first whose expression matches gives
// the answer, and with none a request gets DONE without rows. A file (UTF-8):
//   line 1: a regular expression, searched for in the request's text (ignoring case; "." matches line ends too);
//   then result sets, each after a blank line:
//     a header line: the columns, tab-separated, each "name type" (a type alone for a column without a name); the types:
//       int, bigint, smallint, tinyint, bit, decimal (or decimal(p,s); 18,0 when not given), float, real, nvarchar, datetime,
//       uniqueidentifier, varbinary, timestamp;
//     then the rows, one a line, the values tab-separated: NULL for null; bit 1/0 or true/false; datetime as
//     2024-05-01 10:30:00.000; varbinary and timestamp as 0x0A1B; in nvarchar, \n and \t stand for a line end and a tab, \\ for a
//     backslash (any other backslash stays as it is). A set without rows is its header alone.
//   before a header, a line "table <schema>.<table> <key column> ...": the table the set's columns are read from and its
//     key, as browse mode (SET NO_BROWSETABLE ON, which a command builder asks for) tells them;
//   a line "rows <count>": the rows a statement that changes rows changed (as an INSERT, UPDATE or DELETE reports them);
//   or, instead of (or after) the result sets, an error: a line "error <number> <class> <message>", raised as the
//   server raises its errors (a class of 10 or less gives a message only).
// A batch of several statements gets all its answer's result sets, one after the other. For example:
//   ^\s*select\s+@@spid\s*$
//   (blank line)
//   spid int
//   51
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;

namespace TdsServer
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(ConfigurationManager.AppSettings["Port"]);
			using (Server server = new Server(port))
			{
				server.Version = new Version(ConfigurationManager.AppSettings["Version"]);
				server.Folders.AddRange(args.Skip(1).Select(Path.GetFullPath));
				server.Folders.Add(Path.Combine(folder, ConfigurationManager.AppSettings["Answers"]));
				server.Output = Console.Out;
				server.Start();
				Console.WriteLine("-- listening on port " + server.Port + ", answers from " + string.Join(", ", server.Folders));
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
