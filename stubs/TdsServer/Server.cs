// Stand-in for SQL Server (see Program.cs): the TDS listener and its sessions, one a client connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TdsServer
{
	/// <summary>
	/// Listens on this machine's loopback address and answers each client's requests from the answers: the answers given
	/// in code first, then those of the folders, in order.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private readonly TcpListener _listener;
		private readonly List<TcpClient> _clients = new List<TcpClient>();
		private int _lastSpid = 50;

		public Server(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>The version LOGINACK gives, such as 15.0.2000.</summary>
		public Version Version { get; set; } = new Version(15, 0, 2000);

		/// <summary>Answers searched before the folders' (a test's own).</summary>
		public List<Answer> Answers { get; } = new List<Answer>();

		/// <summary>Folders of answer files, read at each request, so answers can be edited while the server runs.</summary>
		public List<string> Folders { get; } = new List<string>();

		/// <summary>Where logins, requests and mistakes in answer files are written.</summary>
		public TextWriter Output { get; set; } = TextWriter.Null;

		/// <summary>Raised with each request's text (the text the answers' expressions are matched against).</summary>
		public event Action<string> Received;

		public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

		public void Start()
		{
			_listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "TDS listener" }.Start();
		}

		public void Dispose()
		{
			_listener.Stop();
			lock (_clients)
			{
				foreach (TcpClient client in _clients) client.Close();
			}
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
				{
					return; // stopped
				}
				lock (_clients) _clients.Add(client);
				Session session = new Session(this, client, Interlocked.Increment(ref _lastSpid));
				new Thread(session.Run) { IsBackground = true, Name = "TDS session " + session.Spid }.Start();
			}
		}

		internal void Write(string text)
		{
			lock (Output) Output.WriteLine(text);
		}

		internal void OnReceived(string text)
		{
			Received?.Invoke(text);
		}

		internal void Closed(TcpClient client)
		{
			lock (_clients) _clients.Remove(client);
		}

		/// <summary>The first answer whose expression matches the request's text, or null.</summary>
		internal Answer Find(string text)
		{
			IEnumerable<Answer> answers = Answers;
			foreach (string folder in Folders)
			{
				try
				{
					answers = answers.Concat(Answer.Load(folder).ToList());
				}
				catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IOException)
				{
					Write("-- answers of " + folder + " not read: " + ex.Message);
				}
			}
			return answers.FirstOrDefault(a => a.Pattern.IsMatch(text));
		}
	}

	/// <summary>One client connection: reads its messages and writes the server's answers.</summary>
	internal sealed class Session
	{
		// Packet types.
		private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, BulkLoad = 0x07, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
		// DONE status bits.
		private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
		private static readonly Regex UseDatabase = new Regex(@"^\s*use\s+\[((?:[^\]]|\]\])+)\];?\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex CurrentDatabase = new Regex(@"^\s*select\s+db_name\(\)\s*$", RegexOptions.IgnoreCase);
		// The procedures a client may call by number instead of by name.
		private static readonly Dictionary<int, string> Procedures = new Dictionary<int, string>
		{
			{ 1, "sp_cursor" }, { 2, "sp_cursoropen" }, { 3, "sp_cursorprepare" }, { 4, "sp_cursorexecute" }, { 5, "sp_cursorprepexec" },
			{ 6, "sp_cursorunprepare" }, { 7, "sp_cursorfetch" }, { 8, "sp_cursoroption" }, { 9, "sp_cursorclose" }, { 10, "sp_executesql" },
			{ 11, "sp_prepare" }, { 12, "sp_execute" }, { 13, "sp_prepexec" }, { 14, "sp_prepexecrpc" }, { 15, "sp_unprepare" },
		};

		private readonly Server _server;
		private readonly TcpClient _client;
		private readonly Stream _stream;
		private int _packetSize = 4096;
		private string _database = "master", _loginDatabase = "master";
		private long _transaction;

		public Session(Server server, TcpClient client, int spid)
		{
			_server = server;
			_client = client;
			_stream = client.GetStream();
			Spid = spid;
		}

		public int Spid { get; }

		public void Run()
		{
			try
			{
				byte type, status;
				byte[] message;
				while ((message = ReadMessage(out type, out status)) != null)
				{
					MemoryStream reply = new MemoryStream();
					BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
					if ((status & 0x08) != 0)
					{
						EnvChange(w, 18, new byte[0], new byte[0]); // the connection was reset as asked
						_database = _loginDatabase;
					}
					switch (type)
					{
						case PreLogin: WritePreLogin(w); break;
						case Login7: Login(w, message); break;
						case SqlBatch: Request(w, Text(message), false, 0); break;
						case Rpc: Rpcs(w, message); break;
						case TransactionManager: Transaction(w, new TdsReader(message, AllHeaders(message))); break;
						case Attention:
							_server.Write("-- " + Spid + ": attention");
							Done(w, 0xFD, DoneAttention, 0);
							break;
						case BulkLoad: Bulk(w, message); break;
						default:
							_server.Write("-- " + Spid + ": message of type " + type + " not understood");
							return;
					}
					Send(reply.ToArray());
				}
			}
			catch (Exception ex)
			{
				// the client went away, or sent what the server does not understand: the connection ends
				if (!(ex is IOException || ex is SocketException || ex is ObjectDisposedException)) _server.Write("-- " + Spid + ": " + ex);
			}
			finally
			{
				_client.Close();
				_server.Closed(_client);
			}
		}

		#region packets

		/// <summary>A whole message, its packets joined; null at the end of the stream.</summary>
		private byte[] ReadMessage(out byte type, out byte status)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			do
			{
				if (!ReadFully(header)) { type = status = 0; return null; }
				type = header[0];
				status = header[1];
				byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
				if (!ReadFully(data)) return null;
				message.Write(data, 0, data.Length);
			}
			while ((header[1] & 0x01) == 0); // until the end of the message
			return message.ToArray();
		}

		private bool ReadFully(byte[] buffer)
		{
			for (int read = 0, n; read < buffer.Length; read += n)
			{
				if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
			}
			return true;
		}

		/// <summary>Sends a reply in packets of the agreed size.</summary>
		private void Send(byte[] data)
		{
			int size = _packetSize - 8;
			for (int offset = 0, id = 1; offset < data.Length || offset == 0; offset += size, id++)
			{
				int length = Math.Min(size, data.Length - offset);
				bool last = offset + length >= data.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = Reply;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)(packet.Length >> 8);
				packet[3] = (byte)packet.Length;
				packet[4] = (byte)(Spid >> 8);
				packet[5] = (byte)Spid;
				packet[6] = (byte)id;
				Array.Copy(data, offset, packet, 8, length);
				_stream.Write(packet, 0, packet.Length);
				if (last) break;
			}
		}

		/// <summary>Where a request's data begins, past its ALL_HEADERS (transaction descriptor and the like).</summary>
		private static int AllHeaders(byte[] message)
		{
			return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
		}

		private static string Text(byte[] message)
		{
			int start = AllHeaders(message);
			return Encoding.Unicode.GetString(message, start, message.Length - start);
		}

		#endregion

		#region login

		/// <summary>PRELOGIN's answer: the version, and that encryption is not supported, so no TLS follows.</summary>
		private void WritePreLogin(BinaryWriter w)
		{
			byte[][] options =
			{
				new byte[] { (byte)_server.Version.Major, (byte)_server.Version.Minor, (byte)(_server.Version.Build >> 8), (byte)_server.Version.Build, 0, 0 }, // VERSION
				new byte[] { 0x02 }, // ENCRYPTION: not supported
				new byte[] { 0x00 }, // INSTOPT: the instance asked for is this one
				new byte[0], // THREADID
				new byte[] { 0x00 }, // MARS: off
			};
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				w.Write((byte)i);
				w.Write(new[] { (byte)(offset >> 8), (byte)offset, (byte)(options[i].Length >> 8), (byte)options[i].Length });
				offset += options[i].Length;
			}
			w.Write((byte)0xFF);
			foreach (byte[] option in options) w.Write(option);
		}

		/// <summary>LOGIN7: any login is accepted, its password unread; the session starts in the login's database, else master.</summary>
		private void Login(BinaryWriter w, byte[] message)
		{
			TdsReader r = new TdsReader(message, 8);
			_packetSize = r.Int();
			Func<int, string> field = offset =>
			{
				r.Position = offset;
				ushort start = r.UShort(), length = r.UShort();
				r.Position = start;
				return r.Unicode(length);
			};
			string user = field(40), application = field(48), database = field(68);
			if (database.Length > 0) _database = _loginDatabase = database;
			_server.Write("-- " + Spid + ": login " + user + " (" + application + ") to " + _database);

			EnvChange(w, 1, _database, "master");
			EnvChange(w, 7, Tds.Collation, new byte[0]);
			MemoryStream ack = new MemoryStream();
			BinaryWriter ackWriter = new BinaryWriter(ack, Encoding.Unicode);
			ackWriter.Write((byte)1); // SQL interface
			ackWriter.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
			Tds.WriteBVarChar(ackWriter, "Microsoft SQL Server");
			ackWriter.Write(new[] { (byte)_server.Version.Major, (byte)_server.Version.Minor, (byte)(_server.Version.Build >> 8), (byte)_server.Version.Build });
			w.Write((byte)0xAD); // LOGINACK
			w.Write((ushort)ack.Length);
			w.Write(ack.ToArray());
			EnvChange(w, 4, _packetSize.ToString(), "4096");
			Done(w, 0xFD, 0, 0);
		}

		#endregion

		#region requests

		/// <summary>One or more RPCs: each is written out and answered in turn.</summary>
		private void Rpcs(BinaryWriter w, byte[] message)
		{
			TdsReader r = new TdsReader(message, AllHeaders(message));
			while (r.More)
			{
				ushort nameLength = r.UShort();
				string name;
				if (nameLength == 0xFFFF)
				{
					ushort id = r.UShort();
					name = Procedures.TryGetValue(id, out name) ? name : "procedure " + id;
				}
				else
				{
					name = r.Unicode(nameLength);
				}
				r.UShort(); // option flags
				StringBuilder text = new StringBuilder();
				List<string> values = new List<string>();
				while (r.More)
				{
					byte next = r.Byte();
					if (next == 0x80 || next == 0xFE || next == 0xFF) break; // the next RPC of the request follows
					r.Position--;
					string parameter = r.BVarChar();
					bool output = (r.Byte() & 0x01) != 0;
					TypeInfo type = r.TypeInfo();
					string value = r.Value(type);
					values.Add(value);
					// sp_executesql's statement and its parameters' declaration stand as they are; the rest as "@name = value".
					if (name == "sp_executesql" && values.Count == 1) text.Insert(0, Unquote(value));
					else if (name != "sp_executesql" || values.Count > 2) text.Append('\n').Append(parameter).Append(" = ").Append(value).Append(output ? " OUTPUT" : "");
				}
				if (name != "sp_executesql") text.Insert(0, "exec " + name);
				Request(w, text.ToString(), true, r.More ? DoneMore : (ushort)0);
			}
		}

		private static string Unquote(string literal)
		{
			return literal.StartsWith("N'") ? literal.Substring(2, literal.Length - 3).Replace("''", "'") : literal;
		}

		/// <summary>Writes out the request and answers it: the first matching answer's result sets or error, else DONE.</summary>
		private void Request(BinaryWriter w, string text, bool rpc, ushort last)
		{
			_server.Write("-- " + Spid + (rpc ? " rpc" : " batch") + ":\n" + text + "\n");
			_server.OnReceived(text);
			Answer answer;
			try
			{
				answer = _server.Find(text);
				// with no answer of its own, the session's database: the login's, or the one a use changed to
				if (answer == null && !rpc && CurrentDatabase.IsMatch(text)) answer = new Answer("current database", "^\n\n nvarchar\n" + _database.Replace("\\", "\\\\") + "\n");
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
			{
				answer = null;
				_server.Write("-- answer not read: " + ex.Message);
			}
			byte done = rpc ? (byte)0xFF : (byte)0xFD; // DONEINPROC in an RPC, else DONE
			if (answer != null)
			{
				foreach (ResultSet set in answer.ResultSets)
				{
					set.Write(w);
					Done(w, done, DoneMore | DoneCount, set.Rows.Count);
				}
				if (answer.RowsAffected >= 0)
				{
					Done(w, done, DoneMore | DoneCount, answer.RowsAffected, 0xC3); // an INSERT, UPDATE or DELETE alike
				}
				if (answer.ErrorMessage != null)
				{
					Error(w, answer.ErrorNumber, answer.ErrorClass, answer.ErrorMessage);
				}
			}
			Match use = UseDatabase.Match(text);
			if (answer == null && !rpc && use.Success)
			{
				// a change of database, as SqlConnection.ChangeDatabase or a script's USE asks
				string database = use.Groups[1].Value.Replace("]]", "]");
				EnvChange(w, 1, database, _database);
				_database = database;
			}
			bool error = answer != null && answer.ErrorMessage != null && answer.ErrorClass > 10; // a message (class 10 or less) is no error
			if (rpc && !error)
			{
				w.Write((byte)0x79); // RETURNSTATUS: the procedure returned 0
				w.Write(0);
			}
			Done(w, rpc ? (byte)0xFE : (byte)0xFD, (ushort)(last | (error ? DoneError : 0)), 0);
		}

		private void Error(BinaryWriter w, int number, byte errorClass, string message)
		{
			MemoryStream token = new MemoryStream();
			BinaryWriter tokenWriter = new BinaryWriter(token, Encoding.Unicode);
			tokenWriter.Write(number);
			tokenWriter.Write((byte)1); // state
			tokenWriter.Write(errorClass);
			Tds.WriteUsVarChar(tokenWriter, message);
			Tds.WriteBVarChar(tokenWriter, Environment.MachineName);
			Tds.WriteBVarChar(tokenWriter, ""); // procedure
			tokenWriter.Write(1); // line
			w.Write((byte)(errorClass > 10 ? 0xAA : 0xAB)); // ERROR, or INFO for a message
			w.Write((ushort)token.Length);
			w.Write(token.ToArray());
		}

		/// <summary>A transaction-manager request: begin, commit, rollback or save, with the changes of transaction the client expects.</summary>
		private void Transaction(BinaryWriter w, TdsReader r)
		{
			ushort request = r.UShort();
			byte[] descriptor = BitConverter.GetBytes(_transaction);
			switch (request)
			{
				case 5: // begin
					descriptor = BitConverter.GetBytes(_transaction = Spid * 1000L + Environment.TickCount % 1000 + 1);
					_server.Write("-- " + Spid + ": begin transaction");
					EnvChange(w, 8, descriptor, new byte[0]);
					break;
				case 7: // commit
				case 8: // rollback
					_server.Write("-- " + Spid + (request == 7 ? ": commit" : ": rollback"));
					EnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[0], descriptor);
					_transaction = 0;
					break;
				default:
					_server.Write("-- " + Spid + ": transaction request " + request);
					break;
			}
			Done(w, 0xFD, 0, 0);
		}

		/// <summary>A bulk load: its columns and rows are written out, and answered with DONE.</summary>
		private void Bulk(BinaryWriter w, byte[] message)
		{
			TdsReader r = new TdsReader(message);
			TypeInfo[] columns = new TypeInfo[0];
			StringBuilder text = new StringBuilder("-- " + Spid + " bulk load:");
			int rows = 0;
			for (byte token = r.Byte(); token != 0xFD; token = r.Byte())
			{
				if (token == 0x81)
				{
					columns = new TypeInfo[r.UShort()];
					for (int c = 0; c < columns.Length; c++)
					{
						r.Position += 6; // user type, flags
						columns[c] = r.TypeInfo();
						if (columns[c].Type == 0x22 || columns[c].Type == 0x23 || columns[c].Type == 0x63)
						{
							for (int parts = r.Byte(); parts > 0; parts--) r.UsVarChar(); // table name
						}
						columns[c].Name = r.BVarChar();
					}
					text.Append('\n').Append(string.Join("\t", columns.Select(c => c.Name)));
				}
				else
				{
					text.Append('\n').Append(string.Join("\t", columns.Select(c => r.Value(c, true))));
					rows++;
				}
			}
			_server.Write(text.Append('\n').ToString());
			Done(w, 0xFD, DoneCount, rows);
		}

		#endregion

		#region tokens

		private static void Done(BinaryWriter w, byte token, ushort status, long rows, ushort statement = 0xC1)
		{
			w.Write(token);
			w.Write(status);
			w.Write(statement); // the statement: SELECT unless given
			w.Write(rows);
		}

		private static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
		{
			w.Write((byte)0xE3);
			w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
			w.Write(type);
			Tds.WriteBVarChar(w, newValue);
			Tds.WriteBVarChar(w, oldValue);
		}

		private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
		{
			w.Write((byte)0xE3);
			w.Write((ushort)(3 + newValue.Length + oldValue.Length));
			w.Write(type);
			w.Write((byte)newValue.Length);
			w.Write(newValue);
			w.Write((byte)oldValue.Length);
			w.Write(oldValue);
		}

		#endregion
	}
}
