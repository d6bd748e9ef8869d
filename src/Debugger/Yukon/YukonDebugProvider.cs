/*
 * Runs a stored procedure, function, batch or trigger-firing statement under the SQL Server
 * debugger on its own debug connection, and turns server debug events back into editor code
 * locations. StartExecution clears the per-run caches, gets or creates the shared
 * YukonDebugClient, then starts RunnerThread and blocks until the runner has set the start object
 * id and the debug SPID. The runner executes the code through an adapter, reports result sets, the
 * return value and output parameters, and posts ExecutionFinished to the UI thread. Server
 * registration callbacks fill objectCache and editorLineMasterOffset, which PridToCodeLocation and
 * BreakableLines use to map server ids and line numbers to editor objects. Breakpoint, watch,
 * call-stack and continue requests go to the client only while Started is true and Running is
 * false.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Reflection;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Quest.QP5;
using Quest.Toad.Db;
using Quest.Toad.Debugger;
using Quest.Toad.Notification;
using Quest.Toad.Parser;
using Quest.Toad.Plugin;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Util.Iterators;
using Quest.Toad.Exceptions;
using Quest.FastData;
using Microsoft.SqlServer.Types;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	/// <summary>
	/// One provider instance tracks one debug run at a time. Started needs both startInfo and
	/// initialized, Running and Processing both read runningFlag, and most public calls check these
	/// before they talk to the client.
	/// </summary>
	public sealed class YukonDebugProvider : IDebugProvider, IBackgroundTask, IDisposable, IHasConnection
	{
		/// <summary>
		/// Timeout in seconds, used as CommandTimeout for the object_id lookup in VerifyType.
		/// </summary>
		private const int INTERNAL_COMMAND_TIMEOUT = 10;

		/// <summary>
		/// Localized output texts; DEBUGGER_DESCRIPTION is also the output category in Logging and
		/// the value of Description, and the {0} items are filled with the debug SPID or a value.
		/// </summary>
		private readonly string DEBUGGER_DESCRIPTION = Global.GetString(typeof( YukonDebugProvider ), "SQL Server Debugger");
        private readonly string DEBUGGER_STARTED_1 = Global.GetString(typeof(YukonDebugProvider), "Debugger started [SPID {0}]");
        private readonly string DEBUGGER_FINISHED_1 = Global.GetString(typeof(YukonDebugProvider), "Debugger finished [SPID {0}]");
        private readonly string DEBUGGER_QUERY_1 = Global.GetString(typeof(YukonDebugProvider), "Debugger Query [SPID {0}]");
        private readonly string RETURN_VALUE_1 = Global.GetString(typeof(YukonDebugProvider), "Return value: {0}");
		private readonly string PARAMETER_VALUE_2 = Global.GetString( typeof( YukonDebugProvider ), "Parameter {0}: {1}");
		/// <summary>
		/// These two texts are written as SQL block comments into the statement that
		/// GetTriggerBlock generates.
		/// </summary>
		private readonly string MANUALY_ADJUST_CODE_FOR_TRIGGER = Global.GetString( typeof( YukonDebugProvider ), "Please manually adjust the code that will fire this trigger");
        private readonly string MANUALY_SPECIFY_CODE_FOR_TRIGGER = Global.GetString(typeof(YukonDebugProvider), "Please manually specify the code that will fire this trigger");
        private readonly string ERR_UNABLE_TO_LOCATE_OBJECTID_1 = Global.GetString(typeof(YukonDebugProvider), "Unable to locate object for object_id {0}");
        /// <summary>
        /// Message of the InformationException that ContinueExecuteInternal throws when the client
        /// cannot resume execution.
        /// </summary>
        private readonly string ERR_UNABLE_TO_CONTINUE = Global.GetString(typeof(YukonDebugProvider), "Unable to continue execution, debug halted.  The server may have timed out the debug session.");
        private readonly string ERR_STILL_RUNNING_CANCEL = Global.GetString(typeof(YukonDebugProvider), "Debug procedure still running.  Attempting to cancel command.");

		/// <summary>
		/// Set by Cancel, possibly from another thread, and read by RunnerThread's catch blocks so
		/// that errors caused by the cancel are not reported to the user.
		/// </summary>
		volatile bool cancelled = false;
		bool disposed = false;

		/// <summary>
		/// Backing connection, set by Initialize or InitializeStart; lookups, adapters and the
		/// debug connection are all taken from it.
		/// </summary>
		Connection connection;
		/// <summary>
		/// Client that talks to the server debugger; it can be shared through
		/// YukonDebugClient.COMCache and reused across runs.
		/// </summary>
		YukonDebugClient client;
		/// <summary>
		/// Code and parameters of the current run. It is non-null only between StartExecution and
		/// the end of RunnerThread, which makes Started depend on it.
		/// </summary>
		DebugStart startInfo;
		/// <summary>
		/// Id of the code being debugged: a server object id, or for block code the CRC32 of the
		/// block text without carriage returns. It is reset to 0 when the run ends.
		/// </summary>
		uint startObjectId;
		/// <summary>
		/// Breakpoints that could not yet be sent to the server; they are applied later through
		/// ApplyExistingBreakpoints. Every access locks the list.
		/// </summary>
		List<CodeLocation> breakpoints = new List<CodeLocation>();
        /// <summary>
        /// Starts signaled. RunnerThread resets it on entry and sets it in its last finally, so
        /// Dispose can wait for the runner to end.
        /// </summary>
        ManualResetEvent runnerFinishedWait = new ManualResetEvent(true);
		/// <summary>
		/// Connection that the debugged code executes on; CleanDebugConnection rolls it back and
		/// releases it.
		/// </summary>
		SqlConnection debugConnection;
		Thread runnerThread = null;
		/// <summary>
		/// Command that is running now. It is swapped and cancelled only under setRunCommand, so
		/// Cancel and RunnerThread never race on it.
		/// </summary>
		IDbCommand runCommand;
		/// <summary>
		/// First stack frame that MatchObject accepted for this run; later frames must be this same
		/// object to match.
		/// </summary>
		StackInfo matchedInfo;

		#region Internal Variables

        /// <summary>
        /// Monitor shared by StartExecution and RunnerThread: StartExecution waits on it and the
        /// runner pulses it after setup. It also serializes StepEventHandler and MatchObject
        /// against that setup.
        /// </summary>
        object startInitializationObject = new object();

        /// <summary>
        /// Serializes continue requests, breakpoint changes and ExecutionFinished so that
        /// runningFlag and the client are not changed halfway through an operation.
        /// </summary>
        object continueObject = new object();

        object setRunCommand = new object();

        /// <summary>
        /// Debug session SPID, written with Interlocked.Exchange by RunnerThread; 0 means no
        /// session is active.
        /// </summary>
        internal int debugSpid = 0; //Set to 0 = no debug

		/// <summary>
		/// True once a client is initialized and registered, or an existing one is reused; together
		/// with startInfo it decides Started.
		/// </summary>
		bool initialized = false;

		/// <summary>
		/// True from StartExecution or ContinueExecute until the server stops or finishes; while it
		/// is true, watch, stack and breakpoint calls are not sent to the client.
		/// </summary>
		bool runningFlag = false;

        /// <summary>
        /// Step kind of the last successful continue, reused when a continue arrives with Unknown
        /// state.
        /// </summary>
        Quest.Toad.Debugger.ExecutionState lastExecutionState = Quest.Toad.Debugger.ExecutionState.Unknown;

		/// <summary>
		/// Maps uint ids (server object ids, or batch ids for nested SQL) to ITrl. It is locked for
		/// every compound access, and Monitor.Pulse on it wakes FindIdForTrlWait.
		/// </summary>
		Hashtable objectCache = Hashtable.Synchronized( new Hashtable());

        /// <summary>
        /// Maps an ITrl to the number of lines between the start of its server text and its first
        /// executable chunk; only non-zero offsets are stored.
        /// </summary>
        Hashtable editorLineMasterOffset = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Database id to ITrl map, loaded on first use by GetDatabaseTrl and dropped at each
        /// StartExecution.
        /// </summary>
        Dictionary<int, ITrl> databaseList = null;

        #endregion

        ///<summary>
        ///Yukon YukonDebugProvider Constructor
        ///</summary>
        public YukonDebugProvider()
		{
            // Registering with the shared COM cache at construction lets server events reach this
            // provider before any run has started.
            YukonTrace.Write("Provider>Constructor");
            YukonDebugClient.COMCache.UpdateProvider(this);
		}
        #region Register Yukon Objects
        /// <summary>
        /// Handles registration of nested SQL text that has no object id. The text's CRC32 is
        /// compared with the start id, then with the cache; otherwise a new BatchSQLTrl is created
        /// and cached. Before a run has started, and on any exception, it returns null.
        /// </summary>
        internal ITrl RegisterObjectId(string text, uint bid, uint wid, uint nlvl, YukonDebugEvent yukonDebugEvent)
        {
            if (!Started)
                return null;
			try
			{
				lock(objectCache)
				{
					YukonTrace.Write("Provider>RegisterObjectId  bid:{0}, wid:{1}, nlvl:{2}", bid, wid, nlvl);

					// Carriage returns are removed first so that text with CRLF and with LF line
					// ends gets the same checksum, the same way RunnerThread computes
					// startObjectId for block code.
					uint prid = CRC32.GetCRC32(text.Replace("\r", string.Empty));

					if (startObjectId == prid)
					{
						return startInfo.CodeTrl;
					}
					else
					{
						// The cache is checked under the checksum, but a new block is stored under
						// its BatchId, so a later hit depends on the two being the same value.
						if (objectCache.Contains(prid))
						{
							return (ITrl)objectCache[prid];
						}
						else
						{
							//Does the connection matter?  don't think so.  Just pick a database
							string blockdatabase = string.Empty;
                            BatchSQLTrl blocktrl = new BatchSQLTrl(blockdatabase, (IConnection)connection, 1, text, null);
							// Records the block, window and nesting level as text, for example bid
							// 3, wid 1, nlvl 2 gives "3/1/2", which FindObjectForId later compares
							// against event values.
							blocktrl.ProviderData = string.Format("{0}/{1}/{2}", bid, wid, nlvl);
							objectCache[blocktrl.BatchId] = blocktrl;

							// Wakes one thread blocked in FindIdForTrlWait so it can rescan the
							// cache for the new entry.
							Monitor.Pulse(objectCache);

							return blocktrl;
						}
					}
				}
			}
			catch
			{
			}

			return null;

		}

		/// <summary>
		/// Handles registration of a server object by id. A cached id wins. Otherwise the object is
		/// looked up as a procedure, then as a function, then as a table trigger, and the start
		/// object overrides whatever was found. The result is cached and its line offset computed.
		/// It returns null when the database id is 0, the name is null, the run is not started, or
		/// an exception occurs.
		/// </summary>
		public ITrl RegisterObjectId(uint databaseId, string database, string user, string objectname, uint prid, uint bid, uint wid, uint nlvl, YukonDebugEvent registerEvent)
		{
			if(!Started) return null;

			lock(objectCache)
			{
                YukonTrace.Write("Provider>RegisterObjectId  databaseId:{0}, user:{1}, objectname:{2}, prid:{3}",
						   databaseId, user, objectname, prid);

				// Yukon sends off bogus registration stuff but we knew the ID the previous
				// time around
				if(objectCache.Contains(prid))
				{
					return (ITrl)objectCache[prid];
				}

				try
				{
					if(databaseId != 0 && objectname != null)
					{
						// An unknown database id falls back to the provider's own connection and
						// scheme, so the lookups still run against something.
						ITrl databaseTrl = GetDatabaseTrl(databaseId);
						Connection databaseConnection = databaseTrl == null
															? this.connection
															: (Connection)databaseTrl.Connection;
						TrlScheme databaseScheme = databaseConnection == null
												? this.connection.Scheme
												: databaseConnection.Scheme;
						// The owner filter is the first Extra entry of the database's trl; it is
						// empty when there is none.
						string dborwner = databaseTrl != null && databaseTrl.Parser.Extra != null && databaseTrl.Parser.Extra.Length != 0 ? databaseTrl.Parser.Extra[0] : string.Empty;
						// The same candidate owner, database and name are tried against three
						// object types in order; the first one whose server object_id equals prid
						// is kept.
						ITrl registered = FindType(databaseScheme.ResolveTrlName(databaseConnection, ToadObjectType.SqlProcedure), dborwner, database, user, objectname, prid, bid, wid, nlvl);
						if (registered == null)
							registered = FindType(databaseScheme.ResolveTrlName(databaseConnection, ToadObjectType.Udf), dborwner, database, user, objectname, prid, bid, wid, nlvl);
						if (registered == null)
							registered = FindType("TABLE-TRIGGER", dborwner, database, user, objectname, prid, bid, wid, nlvl);
						// For the object being debugged the editor's own trl is used, so
						// breakpoints and locations refer to the same instance the user opened.
						if(prid == startObjectId)
						{
							registered = startInfo.CodeTrl;
						}
						if(registered != null)
						{
                            YukonTrace.Write("Provider>Object Registered  {0} = {1}", prid, registered.Location);
							objectCache[prid] = registered;
						}
						// The offset is computed only for objects that were actually registered;
						// UpdateOffset stores it for later line translation.
						if (registered != null)
						{
							UpdateOffset(registered);
						}
						// The pulse is sent even when nothing matched, so a waiter in
						// FindIdForTrlWait wakes and falls back to its server lookup.
						Monitor.Pulse(objectCache);
						return registered;
					}
				}
				catch
				{
				}

			}

			return null;

		}

		/// <summary>
		/// Loads the database id map once per run from the SQL Server connection; an id missing
		/// from the map gives null.
		/// </summary>
		internal ITrl GetDatabaseTrl(uint dbId)
		{
			if (databaseList == null)
				databaseList = ((SqlServerConnection)this.connection).GetDatabaseIDs();

			return databaseList.ContainsKey((int)dbId) ? databaseList[(int)dbId] : null;
		}

		/// <summary>
		/// Finds how many lines precede the first executable chunk of an object's server text and
		/// stores that count for the object. The command-line switch yukondebugoffsetfixdisable=1
		/// turns this off, and no entry is stored then.
		/// </summary>
		internal void UpdateOffset(ITrl trl)
		{
			YukonTrace.Write("Provider>UpdateOffset");
			if (Global.CommandLineArguments["yukondebugoffsetfixdisable"] == "1")
			{
				return;
			}
			// Zero is kept when no executable chunk is found, and a zero offset is not stored.
			int matchPointOffset = 0;
			Connection conn = this.connection as Connection;
			if (conn != null && trl != null)
			{
				ITrlCode destination = trl as ITrlCode;
				if (destination != null)
				{
					//Parse source and find offset to executable area
					var chunks = conn.Parser.Chunks(destination.TextFromServer);
					// The first chunk that passes IsValidChunkType decides the offset, and the
					// loop stops there; every chunk looked at is disposed.
					foreach (IParserChunk chunk in chunks)
					{
                        if (IsValidChunkType(chunk))
						{
							// Find the actual match point in the chunk.
							if (chunk.PieceCount > 0)
							{
								foreach (IParsable piece in chunk.Pieces)
								{
									if (piece.ChunkType == chunk.ChunkType)
									{
										matchPointOffset = piece.Line - 1;
										break;
									}
								}
							}
							else
							{
								matchPointOffset = chunk.Line - 1;
							}
							
							chunk.Dispose();
							break;
						}
						else
						{
							chunk.Dispose();
						}
					}

				}
				if (matchPointOffset != 0)
				{
					YukonTrace.Write("OFFSET {0} for {1}", matchPointOffset, trl.Location);
					editorLineMasterOffset.Add(trl, matchPointOffset);
				}
			}
		}

		/// <summary>
		/// Like the offset search in UpdateOffset, but for a chunk with pieces it reads the line of
		/// the body's AS keyword out of the piece's parse XML instead of taking the piece line. A
		/// chunk without pieces gives its line minus one.
		/// </summary>
		private int FindMatchPoint(Chunk chunk)
		{
			int matchPointOffset = 0;
			if (chunk.PieceCount > 0)
			{
				Piece piece;
				foreach (Piece parsable in chunk.Pieces)
				{
					piece = (Piece) parsable;
					if (parsable.ContentType == chunk.ContentType)
					{
						// ParseXmlForAS returns the line attribute unchanged, so this branch does
						// not subtract one the way the pieceless branch does.
						matchPointOffset = ParseXmlForAS(piece.ContentType,
						                                 piece.ParseInfoAsString(ParseInfoFlag.SaveOriginal));
						break;
					}
				}
			}
			else
			{
				matchPointOffset = chunk.Line - 1;
			}
			return matchPointOffset;
		}

        /// <summary>
        /// Rejects pre-server script paragraphs, comments, identifiers, strings, and package and
        /// package body chunks, so that UpdateOffset lands on the first real statement.
        /// </summary>
        private static bool IsValidChunkType(IParsable chunk)
        {
            return (SQLChunkType)chunk.ChunkType != SQLChunkType.ParagraphPreServerScript &&
            chunk.ChunkType != ChunkTypes.Comment && 
            chunk.ChunkType != ChunkTypes.Identifier &&
            chunk.ChunkType != ChunkTypes.String &&
            (SQLChunkType) chunk.ChunkType != SQLChunkType.SqlPackage &&
            (SQLChunkType) chunk.ChunkType != SQLChunkType.PackageBody;
        }

		/// <summary>
		/// Finds the line of the AS that starts a procedure body in the parser's XML. It skips an
		/// AS that belongs to WITH EXECUTE AS, and falls back to the first BEGIN token of a
		/// function body. It returns 0 when neither is found or the line attribute is missing or
		/// not a number.
		/// </summary>
		private int ParseXmlForAS(ChunkTypes chunkTypes, string xml)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the XML fetches no external DTDs or entities.
			doc.XmlResolver = null;
			doc.InnerXml = xml;
			// translate maps only the letters A and S to lower case, so AS, As, aS and as all
			// match without a case-insensitive XPath function.
			XmlNodeList asList = doc.SelectNodes("//PROCEDURE_BODY/TOKEN[translate(@value, 'AS', 'as')=\"as\"]");
			XmlNode withAttribute = doc.SelectSingleNode("//PROCEDURE_BODY/TOKEN[translate(@value, 'WITH', 'with')=\"with\"]");
			XmlNode executeAttribute = doc.SelectSingleNode("//PROCEDURE_BODY/TOKEN[translate(@value, 'EXECUTE', 'execute')=\"execute\"]");
			//Support for the EXECUTE AS property on a stored proc
			//we skip the AS that belongs to WITH EXECUTE AS
			if (withAttribute == null || executeAttribute == null || withAttribute.NextSibling != executeAttribute)
			{
				// The WITH and EXECUTE tokens are only used as a pair when EXECUTE directly
				// follows WITH; otherwise both are cleared and no AS is skipped.
				withAttribute = null;
				executeAttribute = null;
			}
			// This BEGIN match is case-sensitive, unlike the AS, WITH and EXECUTE matches above.
			XmlNode functionBodyNode = doc.SelectSingleNode("//FUNCTION_BODY/TOKEN[@value=\"BEGIN\"]");
			int matchPointOffset = 0;
			if (asList != null && asList.Count > 0)
			{
				XmlNode asNode = null;
				// For "WITH EXECUTE AS OWNER AS BEGIN" the first AS follows EXECUTE and is
				// skipped, so the second AS is chosen.
				foreach (XmlNode xmlNode in asList)
				{
					if (executeAttribute == null || xmlNode.PreviousSibling != executeAttribute)
					{
						asNode = xmlNode;
						break;
					}
				}
				if (asNode == null)
				{
					// If every AS follows that EXECUTE token, the last AS in document order is
					// used.
					asNode = asList[asList.Count-1];
				}
				XmlNode lineAttr = asNode.Attributes.GetNamedItem("line");
				if (lineAttr != null)
				{
					int.TryParse(lineAttr.Value, out matchPointOffset);
				}
			}
			else if (functionBodyNode != null)
			{
				XmlNode lineAttr = functionBodyNode.Attributes.GetNamedItem("line");
				int value = 0;
				if (lineAttr != null)
				{
					int.TryParse(lineAttr.Value, out value);
					matchPointOffset = value;
				}
			}
            return matchPointOffset;
		}

		/// <summary>
		/// Lists every object of the given type in the database and returns the first one whose
		/// name matches exactly, whose owner is empty or equal to dbOwner, and whose server
		/// object_id equals prid. Errors are traced and give null.
		/// </summary>
		private ITrl FindType(string type, string dbOwner, string database, string user, string objectname, uint prid, uint bid, uint wid, uint nlvl)
		{
			YukonTrace.Write("Provider>FindType Type:{0}, DBOwner:{1}, Database:{2}, User:{3}, Name:{4}, PRID:{5}", type, dbOwner, database, user, objectname, prid);
			ITrl trl = null;
			try
			{
				if (trl == null)
				{
					TrlCollection allTrls = TrlScheme.ListTypes(false, connection, type, database);
					if (allTrls != null)
					{
						List<ITrl> foundTrlsList = new List<ITrl>();
						TrlParser parser = new TrlParser();
						foreach (ITrl matchingTrl in allTrls)
						{
							parser.Trl = matchingTrl.Location;
							// String.Compare is case-sensitive here, so the server's spelling of
							// the name has to match the listed object's name.
							if (String.Compare(matchingTrl.Name, objectname) == 0 && parser.Extra != null)
							{
								// This reads as (owner non-empty and equal) or owner empty; an
								// object listed without an owner is accepted for any dbOwner.
								if (parser.Extra[0].Length > 0 && String.Compare(parser.Extra[0], dbOwner) == 0 || parser.Extra[0].Length == 0)
								{
									foundTrlsList.Add(matchingTrl);

									if (VerifyType(prid, matchingTrl))
									{
										YukonTrace.Write("Provider>FindType Found:{0}", matchingTrl.Location);
										return matchingTrl;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				YukonTrace.Write("Provider>EXCEPTION - Exception: {0}", ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Resolves the object's name to an object_id on the server and compares it with prid.
		/// Single quotes in the name are doubled so that the name stays inside the SQL string
		/// literal.
		/// </summary>
		private bool VerifyType(uint prid, ITrl trl)
		{
			ToadDataAdapter adapter = this.connection.Adapter(ConnectionType.Execute, string.Format("select object_id(\'{0}\')", TrlScheme.ObjectName(trl).Replace("'", "''")));
			adapter.DbDataAdapter.SelectCommand.CommandTimeout = INTERNAL_COMMAND_TIMEOUT;
			object obj = (object)adapter.DbDataAdapter.SelectCommand.ExecuteScalar();
			adapter.Dispose();
			// Both sides are compared as int, so a prid above int.MaxValue matches the negative id
			// it wraps to; a name that no longer resolves returns DBNull, the cast throws, and
			// FindType's catch treats that as no match.
			return (int)obj == (int)prid;
		}

		/// <summary>
		/// Maps event ids back to code in three steps: a direct id hit, then a nested block whose
		/// ProviderData equals "bid/wid/nlvl", then the start code for 0/0/0. Anything else gives
		/// null.
		/// </summary>
		internal ITrl FindObjectForId(uint prid, uint bid, uint wid, uint nlvl)
		{
			lock(objectCache)
			{
				if(objectCache.Contains(prid))
				{
					return (ITrl)objectCache[prid];
				}

				//Check to see if there was a BlockTrl for some nested sql
				foreach(ITrl trl in objectCache.Values)
				{
					BatchSQLTrl block = trl as BatchSQLTrl;
					// The same format as RegisterObjectId, so for example bid 3, wid 1, nlvl 2
					// compares against "3/1/2".
					if(block != null && block.ProviderData == string.Format("{0}/{1}/{2}", bid, wid, nlvl))
					{
						return block;
					}
				}

				// RunnerThread tags block start code with "0/0/0", so top-level events with zero
				// ids map to the code being debugged.
				if(bid == 0 && wid == 0 && nlvl == 0)
				{
					return startInfo.CodeTrl;
				}
			}

			return null;
		}

		/// <summary>
		/// Reverse cache lookup by Equals over all entries; a block that is not cached still yields
		/// its own BatchId, and anything else yields 0.
		/// </summary>
		internal uint FindIdForTrl(ITrl trl)
		{
			lock(objectCache)
			{
				foreach(uint id in objectCache.Keys)
				{
					if(trl.Equals(objectCache[id]))
					{
						return id;
					}
				}
				BatchSQLTrl block = trl as BatchSQLTrl;
				if(block != null)
				{
					return block.BatchId;
				}
			}
			return 0;
		}

		/// <summary>
		/// Like FindIdForTrl but willing to wait. Blocks return their BatchId at once; otherwise
		/// the cache is scanned, a registration is awaited for up to one second, the cache is
		/// scanned again, and finally the id is resolved from the server.
		/// </summary>
		internal uint FindIdForTrlWait(ITrl trl)
		{
			lock(objectCache)
			{
				BatchSQLTrl block = trl as BatchSQLTrl;
				if(block != null)
				{
					return block.BatchId;
				}
				foreach(uint id in objectCache.Keys)
				{
					if(trl.Equals(objectCache[id]))
					{
						return id;
					}
				}
				// Monitor.Wait releases the cache lock, so the registration callbacks can add
				// entries and pulse during the wait; it returns after a pulse or after 1000 ms.
				Monitor.Wait(objectCache, 1000*(1));
				foreach(uint id in objectCache.Keys)
				{
					if(trl.Equals(objectCache[id]))
					{
						return id;
					}
				}
                // Clear cache so new objects are resolved.
                SqlServerScheme.ResetObjectIDResolveCache();

				// The resolve cache is cleared first so that an object created or changed during
				// the session is looked up fresh; the result is cast to uint unchecked.
				return (uint)SqlServerScheme.ResolveObjectID(trl);
			}
		}
        #endregion

        /// <summary>
        /// Called for a newly reached stack frame. The client applies any pending breakpoints for
        /// that frame; if it reports failure, the client is told to break at that frame instead.
        /// </summary>
        public void ApplyExistingBreakpoints(StackInfo stackInfo)
		{
			lock(breakpoints)
			{
				YukonTrace.Write("Provider>ApplyExistingBreakpoints");

				// Breakpoints for the frame's trl are removed from the pending list after a
				// successful apply. Others stay, because nested server-side blocks can share a trl
				// and still need their own breakpoints.
				if(client.SetBreakpoints(breakpoints, stackInfo, true))
				{
					foreach( CodeLocation loc in new IterIsolate( breakpoints ))
					{
						// SetBreakpoints already applied any found breakpoints for the
						// procedure. They are now silently "removed" so we can accurately
						// find breakoints to add for the stack location.
						if( loc.CodeTrl.Equals( stackInfo.Trl ))
						{
							// Technically it's done now, so remove it from the list of
							// breakpoints, since additional code locations can be different
							// stack infos with the same trl (server-side nested sql blocks)
							breakpoints.Remove( loc );
						}
					}
				}
				else
				{
					this.client.Break(stackInfo);
				}
			}
		}

		#region Event handlers

		/// <summary>
		/// Converts a server step or breakpoint event into a code location and state, and posts it
		/// to ExecutionFinished on the UI thread. The lock keeps it from running while RunnerThread
		/// is still setting the start ids.
		/// </summary>
		internal void StepEventHandler(DebugEventArgs e)
		{
            lock (startInitializationObject)
            {
                YukonTrace.Write("Provider>StepEventHandler PRID:{0}, State:{1}, Line:{2}, NLvl:{3}",
						   e.Prid, e.State, e.Line, e.Nlvl);

				Quest.Toad.Debugger.ExecutionState overridenState = e.State;
                if (e.Line == 0 && e.State == Quest.Toad.Debugger.ExecutionState.Breakpoint)
                {
                    overridenState = Quest.Toad.Debugger.ExecutionState.Error;
                    YukonTrace.Write("Provider>  Changed effective State:" + overridenState.ToString());
                }

				// The stack level is the nesting level minus two, so an event at nlvl 2 is level 0
				// and nlvl 3 is level 1.
				Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), null,
				                   new DebugExecutionArgs(PridToCodeLocation(e), overridenState, (int) e.Nlvl - 2));
            }
		}

		#endregion

		#region Register Events

		/// <summary>
		/// Both an explicit break and a completed step show as Paused; any other step kind gives
		/// Unknown.
		/// </summary>
		internal static Quest.Toad.Debugger.ExecutionState GetStepState(DebugStep step)
		{
			switch(step)
			{
				case DebugStep.BreakExecution:
					return Toad.Debugger.ExecutionState.Paused;
				case DebugStep.Breakpoint:
					return Toad.Debugger.ExecutionState.Breakpoint;
				case DebugStep.Stepped:
					return Toad.Debugger.ExecutionState.Paused;
				default:
					return Toad.Debugger.ExecutionState.Unknown;
			}
		}

		/// <summary>
		/// Decides whether a stack frame belongs to this run. The first frame with the start object
		/// id, on a client connection whose ConnectOptions equal the provider's, is latched in
		/// matchedInfo; after that only that same frame matches. The warnings are traced only and
		/// do not change the result.
		/// </summary>
		internal bool MatchObject(StackInfo stackInfo, YukonDebugEvent matchEvent)
		{
			lock(startInitializationObject)
			{
				if (matchedInfo == null)
				{
					uint prid = stackInfo.Prid;
					YukonTrace.Write("Provider>MatchObject");
					YukonTrace.Write(
						"Provider>  startObjectId:{0}, objectId:{1}, connection:{2}, client.Connection{3}",
						startObjectId, prid, connection == null ? "null" : connection.Description,
						client == null || client.Connection == null ? "null" : client.Connection.Name);

					if (disposed)
					{
						YukonTrace.Write("Provider>WARNING MatchObject accessed a disposed Provider object");
					}
					if (startObjectId == 0)
					{
						YukonTrace.Write("Provider>WARNING MatchObject startObjectId is zero (0)!!!!");
					}
					// Both the object id and the connection options have to agree, so the same
					// procedure debugged from another connection is not claimed by this provider.
					bool result = startObjectId == prid &&
									  client != null && client.Connection != null && connection.ConnectOptions.Equals(client.Connection.ConnectOptions);
					if (result)
					{
						matchedInfo = stackInfo;
					}
					YukonTrace.Write("Provider>  result:" + result);
					YukonTrace.Write("Provider>  state:" + matchEvent.State.ToString());

					return result;
				}
				// Compared with ==, so once a frame is latched a different frame object does not
				// match even if it has the same ids.
				return matchedInfo == stackInfo;
			}
		}

		/// <summary>
		/// Matches ad hoc code by comparing its text with the start code; String.Compare is
		/// case-sensitive, so any difference in text or case fails.
		/// </summary>
		internal bool MatchObject(string code, YukonDebugEvent matchEvent)
		{
			YukonTrace.Write("Provider>MatchObject");
			YukonTrace.Write("Provider>  startInfo.Code:{0} == code{1}", startInfo.Code, code);

			bool result = String.Compare(startInfo.Code, code) == 0;

			YukonTrace.Write("Provider>  result:" + result);
			YukonTrace.Write("Provider>  state:" + matchEvent.State.ToString());
			return result;
		}

		#endregion

		#region Support Bundle stuff

		/// <summary>
		/// Collects registry details for one COM class key and six interface keys under
		/// HKEY_CLASSES_ROOT for a support bundle. A key that is absent gives a null RegistryKey,
		/// which is passed to GetRegistryInfo as it is.
		/// </summary>
		internal static string GetSupportBundleText()
		{
			StringBuilder buff = new StringBuilder(2000);

			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"CLSID\{87BC18DB-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18DB-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18DC-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18DD-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18DE-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18DF-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));
			using( RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Interface\{87BC18E0-C8B3-11D5-AE96-00B0D0E93CC1}" ))
				buff.AppendLine( SupportBundle.SupportBundle.GetRegistryInfo( key ));

			return buff.ToString();
		}

		#endregion

		#region Main Thread

		/// <summary>
		/// Body of the dedicated runner thread. It resolves the start id and debug connection while
		/// holding startInitializationObject, then executes the code, reports results and output
		/// parameters, and in every outcome posts Finished, cleans the debug connection, resets the
		/// run state and signals runnerFinishedWait.
		/// </summary>
		void RunnerThread()
		{
            lock (runnerThread)
            {
                // Registers this provider as a running background task for the life of the thread;
                // it is disposed in the final finally.
                BackgroundProcess proc = new BackgroundProcess(this);
                // Reset before any work, so that Dispose waiting on this handle blocks until the
                // final finally sets it again.
                runnerFinishedWait.Reset();

                // resetDebug asks for the run to be started again after a FormatException;
                // finishedCalled makes sure Finished is posted only once whichever path ends the
                // run.
                bool resetDebug = false;
                bool finishedCalled = false;

                try
                {
                    // Only manages the start logic
					lock(startInitializationObject)
					{
					try
					{
						// Clears the object id cache so that an object created or altered since
						// the last run resolves to its current id.
						SqlServerScheme.ResetObjectIDResolveCache();
						if (startInfo.CodeTrl.Parser.Type == "BLOCKCODE")
						{
							BatchSQLTrl blockTrl = startInfo.CodeTrl as BatchSQLTrl;
							// Uses the same CR-free checksum as RegisterObjectId, so the server's
							// registration of this block text maps back to the start code.
							startObjectId = CRC32.GetCRC32(((BatchSQLTrl)startInfo.CodeTrl).Block.Replace("\r", ""));
							blockTrl.ProviderData = "0/0/0";
						}
						else
						{
							startObjectId = (uint)SqlServerScheme.ResolveObjectID(startInfo.CodeTrl);
						}

						// A separate debug-type connection is taken so that the debugged code and
						// its session SPID do not share the provider's normal connection.
						debugConnection = (SqlConnection)this.connection.Db(ConnectionType.Debug);

						uint spid;
						// An identifier that cannot be parsed leaves spid at 0, which is the value
						// that means no debug session.
						uint.TryParse(this.connection.ConnectionIdentifier(debugConnection), out spid);
						Interlocked.Exchange(ref debugSpid, (int)spid);

						// Paired with UnsuppressRestartOnConnectionLost in CleanDebugConnection;
						// the debug connection is excluded from automatic restart while the
						// session lasts.
						this.connection.SuppressRestartOnConnectionLost(debugConnection);
						// Tells the shared COM cache which SPID this run uses, so that events from
						// that session can be told apart.
						YukonDebugClient.COMCache.IsolateEvent(debugSpid);

					}
					finally
					{
						// This pulse releases StartExecution, which waits on this lock. It comes
						// after the ids and spid are set, and also when the setup fails.
						Monitor.Pulse(startInitializationObject);
					}
                    }
                    try
                    {
						//Change schema context for execution
						if (startInfo.CodeTrl.Parser.Type == "BLOCKCODE" && 
						    !string.IsNullOrEmpty(startInfo.CodeTrl.Parser.Schema) &&
						    startInfo.CodeTrl.Parser.Schema != this.connection.CurrentSchema(debugConnection))
						{
							// Block code is run in the schema chosen in the editor; the schema is
							// switched only when one is set and differs from the debug
							// connection's current schema.
							this.connection.ChangeSchema(debugConnection, startInfo.CodeTrl.Parser.Schema);
						}

                        this.Logging(this.DEBUGGER_STARTED_1, debugSpid);

                        // The adapter is built with the start code and parameters, and the
                        // parameters are then cleared so that the loop below can add each one
                        // back, in possibly converted form.
                        ToadDataAdapter adapter = connection.Adapter(debugConnection, startInfo.Code, startInfo.Parameters);

                        adapter.DbDataAdapter.SelectCommand.Parameters.Clear();

                        // Any leftover command is cancelled before the new one takes its place,
                        // under the same lock Cancel uses.
                        lock (setRunCommand)
                        {
                            try
                            {
                                if (runCommand != null)
                                {
                                    runCommand.Cancel();
                                }
                            }
                            catch
                            {
                                // Cancelling an execution has caused crashes in the past,
                                // so eat any exceptions.
                            }
                            runCommand = null;
                            runCommand = adapter.DbDataAdapter.SelectCommand;
                        }

                        if (startInfo.Parameters != null)
                        {
                            foreach (IDataParameter dataParameter in startInfo.Parameters)
                            {
                                SqlParameter olddb = dataParameter as SqlParameter;
                                SqlParameter bnewdb = null;

                                // this is a bug in the way it validates the VALUE before the direction - but not supported to pass a non-value
                                if (dataParameter.DbType == DbType.Boolean && dataParameter.Value != null)
                                {
                                    // A boolean given as text is converted before the command is
                                    // built: "1" becomes the int 1, "True" becomes true, and other
                                    // text is left as it is.
                                    int val = 0;
                                    bool boolVal = false;
                                    if (int.TryParse(dataParameter.Value.ToString(), out val))
                                    {
                                        dataParameter.Value = val;
                                    }
                                    else if (bool.TryParse(dataParameter.Value.ToString(), out boolVal))
                                    {
                                        dataParameter.Value = boolVal;
                                    }
                                }


                                // Numeric parameters turn blank text into 0, and output parameters
                                // of any non-object type are sent with a null value.
                                switch (dataParameter.DbType)
                                {
                                    case DbType.Byte:
                                    case DbType.Boolean:
                                    case DbType.Currency:
                                    case DbType.Decimal:
                                    case DbType.Double:
                                    case DbType.Int16:
                                    case DbType.Int32:
                                    case DbType.Int64:
                                    case DbType.SByte:
                                    case DbType.Single:
                                    case DbType.UInt16:
                                    case DbType.UInt32:
                                    case DbType.UInt64:
                                    case DbType.VarNumeric:
                                        // A SmallMoney parameter is replaced by a new SqlParameter
                                        // built from name and value only, so its type is inferred
                                        // from the value.
                                        if (olddb != null && olddb.SqlDbType == SqlDbType.SmallMoney)
                                        {
                                            bnewdb = new SqlParameter(dataParameter.ParameterName, dataParameter.Value);
                                        }
                                        if (dataParameter.Value is string && ((string)dataParameter.Value).Trim().Length == 0)
                                        {
                                            dataParameter.Value = 0;
                                        }
                                        else if (dataParameter.Direction == ParameterDirection.Output)
                                        {
                                            dataParameter.Value = null;
                                        }
                                        break;
                                    case DbType.Object:
										// Table-valued parameters are marked by the UDT type name
										// "UDTT" and replaced by a Structured parameter with the
										// same TypeName.
										if (olddb.UdtTypeName == "UDTT")
										{
											bnewdb = new SqlParameter(dataParameter.ParameterName, SqlDbType.Structured);
											bnewdb.TypeName = olddb.TypeName;
										}
										else
										{
											// Spatial and hierarchy UDT values given as text are
											// parsed into their SQL types in place.
											GetTypesObjectParam(olddb, dataParameter);
										}
                                        break;
                                    default:
                                        if (dataParameter.Direction == ParameterDirection.Output)
                                        {
                                            dataParameter.Value = null;
                                        }
                                        break;
                                }

                                // The replacement is added when one was made, otherwise the
                                // original parameter object.
                                if (bnewdb == null)
                                {
                                    adapter.DbDataAdapter.SelectCommand.Parameters.Add(dataParameter);
                                }
                                else
                                {
                                    adapter.DbDataAdapter.SelectCommand.Parameters.Add(bnewdb);
                                }
                            }
                        }

						try
						{
                            // One GUID groups every result set from this run, so they show
                            // together.
                            Guid scriptGuid = Guid.NewGuid();
							TrlParser parser = new TrlParser(startInfo.CodeTrl);
							// Called once per result set. Each table is shown as a command result;
							// for a function, the first cell of the first table is also logged as
							// the return value.
							adapter.SchemaReady +=
                                delegate(object sender, FastTableArgs args)
                                {
                                    IFastTable table = args.Table;
                                    CommandResult result = new CommandResult(connection, adapter);
									result.ScriptGuid = scriptGuid;
                                    result.Command = string.Format(this.DEBUGGER_QUERY_1, debugSpid);
                                    result.Result = table;
                                    DebugClient.ShowCommandResultCallback(adapter, new ScriptEngineEventArgs(result));
									if (table.TableIndex == 0 && 
									    parser.Type == TrlScheme.SchemeHandler(parser.Scheme).ResolveTrlName(startInfo.CodeTrl.Connection, ToadObjectType.Udf) &&
									    table.Rows.Count > 0 && table.Rows[0].ItemArray.Length > 0)
									{
										Logging(this.RETURN_VALUE_1, table.Rows[0][0] == null
														? string.Empty
														: table.Rows[0][0].ToString());
									}
                                };
                            // Executes the code on the debug connection; this thread stays in Fill
                            // until the execution ends, which is why the run has its own thread.
                            adapter.Fill();

							// Finished is posted before the output parameters are collected, and
							// finishedCalled keeps the finally blocks from posting it again.
							Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), null,
							                   new DebugExecutionArgs(startInfo, Quest.Toad.Debugger.ExecutionState.Finished, 0));

							finishedCalled = true;
							CommandResult result2 = new CommandResult(connection, adapter);
							result2.Result = string.Format(DEBUGGER_FINISHED_1, debugSpid);
							List<IDataParameter> l = new List<IDataParameter>();
							// InputOutput, Output and ReturnValue parameters are gathered for the
							// result and logged; null values are written as "null".
							foreach (IDataParameter p in adapter.DbDataAdapter.SelectCommand.Parameters)
							{
								if (p.Direction == ParameterDirection.InputOutput ||
									p.Direction == ParameterDirection.Output ||
									p.Direction == ParameterDirection.ReturnValue)
								{
									l.Add(p);
									Logging(PARAMETER_VALUE_2, p.ParameterName, SqlServerConnection.IsNullValue(p.Value) ? "null" : p.Value);
								}
							}
							result2.OutputParameters = l.ToArray();
							result2.Command = adapter.DbDataAdapter.SelectCommand.CommandText;
							DebugClient.ShowCommandResultCallback(adapter, new ScriptEngineEventArgs(result2));
						}
						finally
						{
							// Clearing the parameters and runCommand here means that a later
							// Cancel does nothing to the command that has already finished.
							adapter.DbDataAdapter.SelectCommand.Parameters.Clear();
							lock (setRunCommand)
                            {
								runCommand = null;
                            }

							Logging(DEBUGGER_FINISHED_1, debugSpid);
						}
					}
					catch(SqlException se)
					{
                        YukonTrace.Write("Provider>EXCEPTION - SqlException");
                        YukonTrace.Write("Provider>  {0}", se.Message);
                        // Server errors are not reported after a cancel, because cancelling the
                        // command itself raises them.
                        if (!cancelled)
							NotificationManager.Exception(connection, se);
					}
					catch(ThreadAbortException te)
					{
                        YukonTrace.Write("Provider>EXCEPTION - ThreadAbortException");
                        YukonTrace.Write("Provider>  {0}", te.Message);
                    }
                    catch (System.FormatException fe)
                    {
                        // A FormatException is only logged, and resetDebug makes the final finally
                        // post ExternalDebugRunAgain for the same code.
                        YukonTrace.Write("Provider>EXCEPTION - Exception");
                        YukonTrace.Write("Provider>  {0}", fe.Message);

                        Logging(fe.Message);
                        resetDebug = true;

                    }
                    catch (System.Exception e)
					{
                        YukonTrace.Write("Provider>EXCEPTION - Exception");
                        YukonTrace.Write("Provider>  {0}", e.Message);

						// Binary (e.g. timestamp/rowversion) and Object parameters are not supported
						// as bind parameters, so report them with a suitable message.
						bool foundUnsupportedDataType = false;
						// Only the first Binary or Object parameter is reported; its SqlDbType
						// names the type in the message, and any other error is reported
						// unchanged.
						SqlDbType foundType = SqlDbType.VarBinary;
						if (startInfo != null && startInfo.Parameters != null)
						{
							// The foreach casts each parameter to SqlParameter, since the
							// SqlDbType is read from it.
							foreach (SqlParameter foundParm in startInfo.Parameters)
							{
								var foundDbType = foundParm.DbType;
								if (foundDbType == DbType.Binary || foundDbType == DbType.Object)
								{
									foundUnsupportedDataType = true;
									foundType = foundParm.SqlDbType;
								}
								if (foundUnsupportedDataType)
									break;
							}
						}
						if (!cancelled)
						{
							if (foundUnsupportedDataType)
							{
								NotificationManager.Exception(connection, new InformationException(SystemIcons.Information,
								                                                   Global.GetString(
									                                                   typeof (YukonDebugProvider),
									                                                   "Datatype {0} is not supported as a bind parameter",
									                                                   foundType), e));
							}
							else
							{
								NotificationManager.Exception(connection, e);
							}
						}
					}
                    finally
                    {
						// Covers runs that failed before Finished was posted, then posts
						// CleanDebugConnection to the UI thread.
						if (!finishedCalled)
						{
							Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), null,
							                   new DebugExecutionArgs(startInfo, Quest.Toad.Debugger.ExecutionState.Finished, 0));
							finishedCalled = true;
						}
                        Global.BeginInvoke(new MethodInvoker(CleanDebugConnection));
                    }
                }
				catch (System.Exception ex)
				{
					// Reached by failures in the start setup, which holds
					// startInitializationObject and lies outside the inner catch blocks, and by
					// anything thrown from the inner finally.
					YukonTrace.Write("Provider>EXCEPTION - Exception");
					YukonTrace.Write("Provider>  {0}", ex.Message);
					if (!cancelled)
						NotificationManager.Exception(connection, ex);
					// A failed setup never reached the run's finally, so Finished is reported here.
					if (!finishedCalled)
					{
						Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), null,
						                   new DebugExecutionArgs(startInfo, Quest.Toad.Debugger.ExecutionState.Finished, 0));
					}
					Global.BeginInvoke(new MethodInvoker(CleanDebugConnection));
				}
				finally
				{
                    // Signalled first, so Dispose can continue; the fields below are then cleared,
                    // which makes Started false for the next StartExecution.
                    runnerFinishedWait.Set();
					// The code trl is captured before startInfo is cleared, because the run-again
					// request needs it.
					ITrl ci = startInfo == null ? null : startInfo.CodeTrl;
					startInfo = null;
					matchedInfo = null;
					Interlocked.Exchange(ref debugSpid, 0);  // Engine done, clear self before event to UI chaos
					startObjectId = 0;
					if (ci != null)
					{
						if (resetDebug)
						{
							// Asks the debug mediator, on the UI thread, to run the same code
							// again after a FormatException.
							Global.BeginInvoke(new DebugMediator.ExternalDebugRunAgainInvoker(DebugMediator.ExternalDebugRunAgain), this, new ITrl[] { ci });
						}
					}
					proc.Dispose();
					// Running goes false only after all cleanup, so a new run or continue cannot
					// start while the old state is being torn down.
					runningFlag = false;
				}
            }
        }

		//We use this fuction to identify udt (variables by their type)
		private void GetTypesObjectParam(System.Data.SqlClient.SqlParameter sqlParam, System.Data.IDataParameter p)
		{
            // The UDT type name decides the parser: Geometry, Geography and HierarchyId text is
            // parsed into its SQL type; any other name leaves the value unchanged.
            if (sqlParam.UdtTypeName == "Geometry")
			{
				p.Value = SqlGeometry.Parse(p.Value.ToString());
			} 
			else if (sqlParam.UdtTypeName == "Geography")
			{
				p.Value = SqlGeography.Parse(p.Value.ToString());
			}
			else if (sqlParam.UdtTypeName == "HierarchyId")
			{
				p.Value = SqlHierarchyId.Parse(p.Value.ToString());
			}

		}

		/// <summary>
		/// Writes to the trace and to the debugger output category. Without arguments the message
		/// is sent as it is, so braces in, for example, an exception message are not read as format
		/// items.
		/// </summary>
		void Logging( string message, params object[] args )
		{
			YukonTrace.Write( message, args );

			if (args == null || args.Length == 0)
				NotificationManager.SendOutput( this, new OutputEventArgs.OutputCategory( DEBUGGER_DESCRIPTION ), message );
			else
				NotificationManager.SendOutput( this, new OutputEventArgs.OutputCategory( DEBUGGER_DESCRIPTION ), string.Format(message, args));
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke. It clears runningFlag; an event without a
		/// location resumes execution with the event's state; Error events are not forwarded, and
		/// all other events are handed to DebugClient.
		/// </summary>
		void ExecutionFinished(object sender, DebugExecutionArgs args)
		{
            lock (this.continueObject) {
                runningFlag = false;

                if (args.Location == null)
                {
                    ContinueExecuteInternal(args.State);
                    return;
                }

                if (args.State != Quest.Toad.Debugger.ExecutionState.Error)
                {
                    DebugClient.ExecutionFinished(this, args);
                }
            }
		}

		/// <summary>
		/// Chooses the trl for an event by start object id, then by matching the latched frame's
		/// database, block, window and level, then through FindObjectForId, and subtracts that
		/// trl's offset from the line. It returns null when nothing matches.
		/// </summary>
		CodeLocation PridToCodeLocation(DebugEventArgs e)
		{
			int offset = 0;
			if (e.Prid == startObjectId)
			{
				offset = this.GetOffsetForTrl(startInfo.CodeTrl);
				return new CodeLocation(startInfo.CodeTrl, e.Line - (e.Line >= offset ? offset : 0));
			}

			// A frame latched by MatchObject maps to the start code even when the event's prid
			// differs from startObjectId.
			if (matchedInfo != null && matchedInfo.Dbid == e.Dbid && matchedInfo.Bid == e.Bid && matchedInfo.Wid == e.Wid && matchedInfo.Nlvl == e.Nlvl)
			{
				offset = this.GetOffsetForTrl(startInfo.CodeTrl);
				return new CodeLocation(startInfo.CodeTrl, e.Line - (e.Line >= offset ? offset : 0));
			}

			ITrl trl = this.FindObjectForId(e.Prid, e.Bid, e.Wid, e.Nlvl);
			if (trl != null)
			{
				offset = this.GetOffsetForTrl(trl);
				return new CodeLocation(trl, e.Line - (e.Line >= offset ? offset : 0));
			}
			return null;
		}

		/// <summary>
		/// Scans with Equals instead of using the hashtable lookup, so a distinct but equal trl
		/// instance still finds its offset; a trl with no entry gets 0.
		/// </summary>
		internal int GetOffsetForTrl(ITrl trl)
		{
			lock (this.editorLineMasterOffset)
			{
				foreach (ITrl id in editorLineMasterOffset.Keys)
				{
					if (id.Equals(trl))
					{
						return (int)editorLineMasterOffset[id];
					}
				}
				return 0;
			}
		}
        #endregion

        #region Internal Methods

        /// <summary>
        /// Undoes what RunnerThread set up on the debug connection: the restart suppression is
        /// lifted, the connection is rolled back and then released, and the field is cleared so a
        /// second call does nothing.
        /// </summary>
        void CleanDebugConnection()
        {
            if (debugConnection != null && connection != null)
            {
                connection.UnsuppressRestartOnConnectionLost(debugConnection);

                // Yukon needs this to unlock things
                connection.RollbackConnection(debugConnection);

                connection.Release(debugConnection);
                debugConnection = null;
            }
        }

		#endregion

		#region IDebugProvider Members

		/// <summary>
		/// Apply a breakpoint to execution.  If execution is not started when a breakpoint is applied
		/// it is remembered, and applied during the initialization
		/// </summary>
		/// <param name="breakpoint">Location to apply breakpoint</param>
		/// <returns>True, execution engine knew about CodeLocation and could apply the breakpoint
		///    False, unable to set the breakpoint or scheduled to apply the breakpoint.
		///  Exception, indicates an error encountered</returns>
		public bool ApplyBreakpoint(CodeLocation breakpoint)
		{
			lock(continueObject)
			{
				lock (breakpoints)
				{
					YukonTrace.Write("Provider>ApplyBreakpoint");

					// Only a started, paused session can take breakpoints directly; at any other
					// time the breakpoint is queued and applied when execution reaches its code.
					if (Started && !Running)
					{
						// A breakpoint already in the pending list is not sent again, and this
						// path returns true.
						if (!breakpoints.Contains(breakpoint))
						{
							// When the server refuses the breakpoint it is kept as pending, to be
							// retried by ApplyExistingBreakpoints when its code is reached.
							if (!client.SetBreakpoint(breakpoint, true))
							{
								breakpoints.Add(breakpoint);

								return false;
							}
						}

						return true;
					}
					else
					{
						if (!breakpoints.Contains(breakpoint))
						{
							breakpoints.Add(breakpoint);
						}
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Clear a breakpoint from execution.  If execution is not started the breakpoint
		/// is only removed from the remembered list
		/// </summary>
		/// <param name="breakpoint">Location to clear breakpoint</param>
		/// <returns>
		/// True, execution engine was running and the breakpoint was cleared
		/// False, the breakpoint was only removed from the remembered list
		/// </returns>
		public bool ClearBreakpoint(CodeLocation breakpoint)
		{
			lock(continueObject)
			{
				lock (breakpoints)
				{
					YukonTrace.Write("Provider>ClearBreakpoint");
					if (Started && !Running)
					{
						// The server is told to clear the breakpoint, whether it was applied or
						// still pending in the list.
						client.SetBreakpoint(breakpoint, false);
						breakpoints.Remove(breakpoint);
						return true;
					}
					else
					{
						// Outside a paused session only the pending list changes; the server is
						// not contacted and the result is false.
						if (breakpoints.Contains(breakpoint))
						{
							breakpoints.Remove(breakpoint);
						}
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Get a watch/breakpoint from a registered location
		/// </summary>
		/// <param name="watch">Watch to get value for</param>
		/// <returns>Value of watch.</returns>
		public object GetWatch(Watch watch)
		{
			// Evaluates the watch in the local context only, and only while paused; otherwise
			// null.
			if (Started && !Running)
			{
				return client.GetWatch(watch, ContextType.Local);
			}
			else
			{
				return null;
			}
		}

		

		/// <summary>
		/// Check if the debugger supports StepBack
		/// </summary>
		public bool CanStepBack
		{
			// Step back is not offered by this provider.
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Continue execution from currently debugged position
        /// </summary>
        /// <param name="executionState">State of step (over, return, etc)</param>
        public void ContinueExecute(ExecutionState executionState)
        {
            lock (continueObject)
            {
                // A continue is accepted only for a started, initialized and paused session; any
                // other request is traced and ignored.
                if (Started && initialized && !Running)
                {
                    // Set running flag so that Debugger DataSource doesn't issue another run on the same thread.
                    runningFlag = true;
                    ContinueExecuteInternal(executionState);
                    // Remembered only after the continue is sent without an exception, so an
                    // Unknown continue later repeats the last successful step kind.
                    lastExecutionState = executionState;

                }
                else
                {
                    YukonTrace.Write("Provider>  ERROR Continue execute from GUI failed Started:{0}, initialized:{1}, Running:{2}",
                        Started, initialized, Running);
                }
            }
        }

		/// <summary>
		/// Sends a continue of the given step kind to the client. It is also used by
		/// ExecutionFinished to resume automatically on events without a location.
		/// </summary>
		internal void ContinueExecuteInternal(ExecutionState executionState)
        {
            YukonTrace.Write("Provider>ContinueExecuteInternal {0}", executionState);
            if (Started)
			{
                // Unknown is replaced by the last step kind used, for example a later Unknown
                // after a step-over continues as a step-over.
                if (lastExecutionState != Quest.Toad.Debugger.ExecutionState.Unknown && executionState == Quest.Toad.Debugger.ExecutionState.Unknown)
                {
                    executionState = lastExecutionState;
                }
                // If the server refuses to continue, the run is ended: Finished is posted,
                // startInfo is cleared so Started goes false, the run is cancelled, and the caller
                // gets an InformationException.
                if (!client.ContinueExecution(executionState))
                {
                    Global.BeginInvoke(new NotificationManager.DebugStopHandler(ExecutionFinished), null, new DebugExecutionArgs(startInfo, Quest.Toad.Debugger.ExecutionState.Finished, 0));
                    startInfo = null;
                    this.Cancel();
                    throw new InformationException(ERR_UNABLE_TO_CONTINUE);
                }
            }
        }

		/// <summary>
		/// Generate a call stack.  The first node (0) is the most general (in some cases the
		/// main debugged unit).  The last node (x-1) is the most specific position (this includes SQL statement
		/// parsing positions, the last node in the stack is the actual SQL position through the statement.
		/// </summary>
		/// <returns>Call stack</returns>
		public Quest.Toad.Debugger.CallStack GetCurrentCallStack()
        {
            // A call stack exists only while the session is paused; otherwise null is returned.
            YukonTrace.Write("Provider>GetCurrentCallStack");

            if (Started && !Running)
            {
                return client.GetCallStack();
            }

            return null;
        }

		/// <summary>
		/// Get all watch values available
		/// </summary>
		/// <param name="contextType">Type of context to get</param>
		/// <param name="contextLevel">Context level to get info from</param>
		/// <returns>Watch values read</returns>
        public Watch[] GetAllWatches(ContextType contextType, int contextLevel)
        {
            if (Started && !Running)
            {
                YukonTrace.Write("Provider>GetAllWatches");
                YukonTrace.Write("Provider>  contextType:{0}, contextLevel:{1}", contextType, contextLevel);
                // Arguments and Locals are passed on as they are; every other context type
                // requests all watches.
                switch (contextType)
                {
                    case ContextType.Arguments:// Global:
                        return client.GetWatches(ContextType.Arguments, contextLevel);
                    case ContextType.Locals:   // Local:
                        return client.GetWatches(ContextType.Locals, contextLevel);
                    default: // All:
                        return client.GetWatches(ContextType.All, contextLevel);
                }
            }

            // An empty array rather than null when not paused, so callers can iterate without a
            // null check.
            return new Watch[0];
        }

        /// <summary>
        /// Check to see if the debugger is still executing or has finished
        /// </summary>
        public bool Running
        {
            get
            {
                return runningFlag;
            }
        }

        /// <summary>
        /// Get indicator of debugger started yet
        /// </summary>
        public bool Started
        {
            get
            {
                YukonTrace.Write("Provider>Started:{0}", startInfo != null && initialized);
                // startInfo alone is not enough: the client must also be initialized, which
                // InitializeStart sets.
                return startInfo != null && initialized;
            }
        }

        /// <summary>
		/// Start the backend debugger execution
		/// </summary>
		/// <param name="startInfo">Code and parameters to debug</param>
		public void StartExecution(DebugStart startInfo)
		{
            // Prepares a new run and starts RunnerThread, then waits on startInitializationObject
            // until the runner has set startObjectId and debugSpid. Because the runner needs this
            // lock for its setup, its pulse can only come after this thread is waiting.
            lock (startInitializationObject)
            {
				// Cleared so that errors of the new run are reported even if the previous run was
				// cancelled.
				cancelled = false;

				this.startInfo = startInfo;

				lock(objectCache)
				{
					// Ids, offsets and database ids from an earlier run are dropped, so stale
					// registrations cannot map events of this run.
					objectCache.Clear();
					editorLineMasterOffset.Clear();
					if (databaseList != null)
					{
						databaseList.Clear();
						databaseList = null;
					}
				}
				// Set before the runner starts, so Running is true while the code executes and
				// paused-only calls are refused.
				runningFlag = true;

	            // May throw when a new client cannot be initialized; the exception leaves
	            // StartExecution before any thread is started.
	            this.InitializeStart(this.connection);

				YukonTrace.Write("----------------------------------------------------------------------");
				YukonTrace.Write("Provider>StartExecution" + Environment.NewLine + startInfo.Code + Environment.NewLine + startInfo.CodeTrl.Location);

	            // A runner that is still alive is cancelled instead of replaced; this request then
	            // returns without starting a thread and without waiting.
	            if (runnerThread != null && runnerThread.ThreadState != System.Threading.ThreadState.Stopped)
	            {
	                Logging(ERR_STILL_RUNNING_CANCEL);
	                Cancel();
	                return;
	            }

                runnerThread = Quest.Toad.Plugin.Plugin.CreateThread(new ThreadStart(RunnerThread));

                // The runner thread is a multithreaded COM apartment.
                runnerThread.SetApartmentState(ApartmentState.MTA);
                runnerThread.Start();
                // Releases the lock and blocks until RunnerThread pulses it after setup, whether
                // the setup succeeded or failed.
                Monitor.Wait(startInitializationObject);
            }
        }

        /// <summary>
        /// Gets a debug client for the run. An existing client whose Connection is the same object
        /// as the start code's connection is kept; otherwise the COM cache's client for this server
        /// is tried; failing that a new client is created and registered.
        /// </summary>
        void InitializeStart(Connection connection)
        {
            YukonDebugClient.COMCache.UpdateProvider(this);

            // ReferenceEquals is used, so an equal but separate connection object still makes the
            // client be looked up again.
            if (this.client == null || !ReferenceEquals(this.client.Connection, this.startInfo.CodeTrl.Connection))
            {
                ServerInfo serverInfo = YukonDebugClient.COMCache.GetServer(connection);
                if (serverInfo != null)
                {
                    this.client = serverInfo.Client;
                }

                // Only a brand-new client needs InitializeAndRegister; a cached client is adopted
                // and pointed at this provider in the else branch.
                if (this.client == null)
                {
                    initialized = false;
                    lock (this.startInitializationObject)
                    {
                        YukonTrace.Write("Provider>InitializeStart");
                        this.connection = connection;

                        SqlServerConnection sqlserver = (SqlServerConnection)this.connection;

                        // The lock is already held when called from StartExecution; Monitor locks
                        // are reentrant, so this does not block.
                        client = new YukonDebugClient(connection, this);
                        try
                        {
                            client.InitializeAndRegister();
                        }
                        catch
                        {
                            // On failure the half-made client is dropped so the next run tries
                            // again, and initialized stays false, so Started stays false.
                            client = null;
                            throw;
                        }
                        initialized = true;
                    }
                }
                else
                {
                    this.initialized = true;
                    this.client.Provider = this;
                }
            }
        }

		/// <summary>
		/// Initialize the debugger.  This is called once when the Provider is first
		/// created.  This call is intended for expensive operations like registration,
		/// creation of the underlying engine, retrieve engine technique.
		/// </summary>
		/// <param name="connection">The backing connection used to run debugging</param>
		public void Initialize(Connection connection)
		{
			// Only stores the connection; clients and debug connections are created later, per
			// run.
			YukonTrace.Write("Provider>Initialize");
			this.connection = (Connection) connection;
		}

		/// <summary>
		/// Read all the breakpoint lines available to debug for the given trl
		/// </summary>
		/// <param name="trl">TRL to read break points for</param>
		/// <returns>Array of valid breakpoint lines, null is not supported, empty for none</returns>
		public int[] BreakableLines(ITrl trl)
		{
			// Returns the lines the server allows breakpoints on for a trl, using its server id
			// and stored offset. It returns null when not paused or when the id cannot be found.
			YukonTrace.Write("Provider>BreakableLines");

			if (Started && !Running)
			{
                // This may block for up to a second while waiting for the server to register the
                // object.
                uint prid = FindIdForTrlWait(trl);
                // For block code an unresolved result of uint.MaxValue is replaced by the CRC of
                // the start block, the same id RunnerThread uses.
                if (prid == uint.MaxValue && this.startInfo.CodeTrl.Parser.Type == "BLOCKCODE")
                {
                    prid = Quest.Toad.Util.CRC32.GetCRC32(((BatchSQLTrl)this.startInfo.CodeTrl).Block.Replace("\r", ""));
                }

                // An id of 0 means the trl is unknown, and null tells the caller that lines are
                // not available.
                if (prid == 0)
                {
                    return null;
                }
                //NOTE returning an empty array [,] stops the engine from trying to debug anymore.  only here
                //does that make sense....Don't think the base debug UI should be disabling its self.

				YukonTrace.Write("Provider>  objectId:{0}", prid);

				// The offset is passed so the returned lines line up with the editor text rather
				// than the server text.
				return client.GetLines(prid, GetOffsetForTrl(trl));
			}

			return null;
		}

		/// <summary>
		/// Supplies the parameters the user must fill before debugging. Triggers take none, block
		/// code gets the parameters found in its text, and other objects have their parameters
		/// derived from the server, keeping only input and input-output ones.
		/// </summary>
		public IDataParameter[] CallbackParameters(CodeLocation location)
		{
			YukonTrace.Write("Provider>CallbackParameters");
			TrlParser parser = new TrlParser(location.CodeTrl);
			Connection connection = (Connection)location.CodeTrl.Connection;
			TrlScheme scheme = connection.Scheme;
			if (parser.Type == scheme.ResolveTrlName(location.CodeTrl.Connection, ToadObjectType.Trigger))
			{
				return GetTriggerParameters(parser);
			}

			if (parser.Type == "BLOCKCODE")
			{
				BatchSQLTrl blocktrl = location.CodeTrl as BatchSQLTrl;
				if (blocktrl != null)
				{
					List<IDataParameter> paramList = new List<IDataParameter>();
					object[] parameters = Quest.Toad.Util.Global.StatementParameters((Connection)blocktrl.Connection, blocktrl.TextFromServer);
					if (parameters != null)
					{
						IDataParameter parameter;
						foreach (object o in parameters)
						{
							parameter = o as IDataParameter;
							if (parameter != null)
							{
								paramList.Add(parameter);
							}
						}
					}
					return paramList.ToArray();
				}
			}

			// A select connection is taken for derivation and released in the finally, on success
			// and on failure alike.
			SqlConnection con = (SqlConnection)(connection.Db(ConnectionType.Select));
			try
			{
				SqlCommand command = new SqlCommand(TrlScheme.ObjectName(location.CodeTrl), con);

				command.CommandType = CommandType.StoredProcedure;

				// DeriveParameters asks the server for the procedure's parameter list; on failure
				// the catch below builds the list by hand instead.
				SqlCommandBuilder.DeriveParameters(command);

				// Remove output parameters
				ArrayList paramlist = new ArrayList();
				for (int i = 0; i < command.Parameters.Count; i++)
				{
					if (command.Parameters[i].Direction == ParameterDirection.Input ||
					    command.Parameters[i].Direction == ParameterDirection.InputOutput)
					{
						paramlist.Add(command.Parameters[i]);
					}
				}
				
				command.Dispose();

				IDataParameter[] list =
					(IDataParameter[]) paramlist.ToArray(typeof (IDataParameter));
				// Lets the connection adjust the parameter types for the object, such as UDT and
				// table-valued types, before the list is returned.
				SqlServerConnection.SetObjectTypeParameters(location.CodeTrl, list);
				return list;
			}
			catch (Exception)
			{
				// Yukon doesn't like the previous method of calling, so we go back to this next level of sp_procedure_params_rowset
				// May not work for packages, functions will work
				try
				{
					return Quest.Toad.SqlServer.Common.Utils.BuildManualParameters(location.CodeTrl, con);
				}
				catch (Exception exc2)
				{
					Logging(exc2.Message);
				}
				// When the manual fallback fails as well, its message is logged and the original
				// derivation exception is rethrown.
				throw;
			}
			finally
			{
				connection.Release(con);
			}
		}

		/// <summary>
		/// Builds a TriggerSourceTrl for a trigger whose trl is incomplete. With exactly two Extra
		/// entries, the trigger's parent object, that object's owner id and the owner's name are
		/// queried, and Extra is rebuilt; the last entry is then set to "SOURCETRIGGER".
		/// </summary>
		private TriggerSourceTrl GetSourceTriggerTrl(TrlParser parser, string trl, Connection conn)
		{
			//Workarounds for DX24198 Triggers with incomplete trl locations from call stack:
			//the owner and trigger name is known, but the trigger database id is unknown.
			//This function will resolve the database id if we can find it.
			//See also TrlScheme.SchemeHandler for SqlServerTrl.TABLE_NAME_TRIGGER.  That
			//function makes sure there is a table in the right database.

			if (parser.Extra != null && parser.Extra.Length == 2)
			{
				int parentId = 0;
				string dbName = "";
				short schemaOwnerId = 0;
				string schemaOwner = "";

				// On servers of major version 9 or later the trigger name is qualified with the
				// schema from Extra[1]; quotes are doubled to keep the name inside the literal.
				IDataReader reader = conn.Query(ConnectionType.Select,
					string.Format("select parent_obj from dbo.sysobjects where id = object_id(N'{0}') and OBJECTPROPERTY(id, N'IsTrigger') = 1",
							(conn.Version.Major >= 9 ? parser.Extra[1] + "." + parser.DatabaseObject : parser.DatabaseObject).Replace("'", "''")));
				try
				{
					if (reader.Read())
					{
						parentId = (int)reader.GetValue(0);
					}
				}
				finally
				{
					reader.Close();
				}

				// parentId stays 0 when the trigger was not found, and this query then simply
				// returns no row.
				reader = conn.Query(ConnectionType.Select,
				                    string.Format("select name, uid from dbo.sysobjects where name = OBJECT_NAME({0})", parentId));
				try
				{
					if (reader.Read())
					{
						dbName = reader.GetValue(0).ToString();
						schemaOwnerId = (short)reader.GetValue(1);
					}
				}
				finally
				{
					reader.Close();
				}

				// Version 9 and later look up the schema name; older servers look up the user name
				// for the same owner id.
				if (conn.Version.Major >= 9)
				{
					reader = conn.Query(ConnectionType.Select,
					                    string.Format("SELECT schema_name FROM INFORMATION_SCHEMA.SCHEMATA WHERE schema_name = (SCHEMA_NAME({0}) COLLATE database_default)",
					                                  schemaOwnerId));
				}
				else
				{
					reader = conn.Query(ConnectionType.Select,
					                    string.Format("SELECT name FROM dbo.sysusers WHERE name = (USER_NAME({0}) COLLATE database_default)",
					                                  schemaOwnerId));
				}
				try
				{
					if (reader.Read())
					{
						schemaOwner = reader.GetValue(0).ToString();
					}
				}
				finally
				{
					reader.Close();
				}

				// Extra becomes five entries: an empty first entry, the owner twice, the parent
				// object's name read above, and the SOURCETRIGGER marker. GetTriggerBlock reads
				// entries 0, 2 and 3 of this layout.
				parser.Extra = new string[] { "", schemaOwner, schemaOwner, dbName, "SOURCETRIGGER" };
			}

			//Add in final entry for the SourceTrigger special type, specialization for Triggers
			//trigger.location is result of   string.Format("${0}/TABLE-TRIGGER/{1}/{2}", Connection, "NORTHWIND - DBO", "Orders")
			if (parser.Extra != null && parser.Extra[parser.Extra.Length-1] != "SOURCETRIGGER")
			{
				// Already-complete trl locations just get the marker appended, for example a
				// two-part Extra of length 3 becomes length 4 ending in "SOURCETRIGGER".
				string[] extras = new string[parser.Extra.Length + 1];
				parser.Extra.CopyTo(extras, 0);
				extras[extras.Length-1] = "SOURCETRIGGER";
				parser.Extra = extras;
			}
			return new TriggerSourceTrl(parser.Trl, conn);
		}

		public string DefaultCallback(CodeLocation location, IDataParameter[] parameters)
		{
			YukonTrace.Write("Provider>DefaultCallback");
			TrlParser parser = new TrlParser(location.CodeTrl);
			if (parser.Type == ((Connection)location.CodeTrl.Connection).Scheme.ResolveTrlName(location.CodeTrl.Connection, ToadObjectType.Trigger))
			{
				return this.GetTriggerBlock(parser, parameters);
			}

			if (parser.Type == "BLOCKCODE")
			{
				return ((BatchSQLTrl)location.CodeTrl).Block;
			}

			// Procedures and functions get a generated call script; leading whitespace from the
			// declarations part is trimmed.
			return GetRunBlock(location.CodeTrl, parameters).TrimStart();
		}

		/// <summary>
		/// Generates a statement that fires a trigger: a table trl is built from the trigger's
		/// Extra entries, and an INSERT, UPDATE or DELETE template is chosen from the trigger
		/// source. The result starts with a comment asking the user to adjust it.
		/// </summary>
		private string GetTriggerBlock(TrlParser parser, IDataParameter[] parameters)
		{
			StringBuilder buffer = new StringBuilder(1000);
			TrlScheme scheme = TrlScheme.SchemeHandler(parser.Scheme);

			// Uses the provider's connection, and fills in the Extra entries that the table trl
			// below reads.
			TriggerSourceTrl sourceTrlTrl = GetSourceTriggerTrl(parser, parser.ToString(), connection);

			//make a TableTrl from the extras and db, then generate a statement for the
			//operation the trigger fires on
			TableTrl destination = TrlScheme.CreateTrl(new TrlParser(parser.BaseTrl) {
					Type = scheme.ResolveTrlName(sourceTrlTrl.Connection, ToadObjectType.Table),
					Schema = parser.Schema,
					DatabaseObject = parser.Extra[3],
					Extra = new string[] {parser.Extra[0], parser.Extra[2]}
			}.ToString())
				as TableTrl;

			if (sourceTrlTrl != null && destination != null)
			{
				string content = sourceTrlTrl.Source;
				// IndexOf is case-sensitive and needs single spaces, so only these exact spellings
				// choose a template; if both are present, insert is preferred over update, and
				// update over delete.
				int updateN = content.IndexOf("AFTER UPDATE");
				int insert = content.IndexOf("AFTER INSERT");
				int delete = content.IndexOf("AFTER DELETE");

				int updateIO = content.IndexOf("INSTEAD OF UPDATE");
				int insertIO = content.IndexOf("INSTEAD OF INSERT");
				int deleteIO = content.IndexOf("INSTEAD OF DELETE");

                buffer.AppendLine("/*" + MANUALY_ADJUST_CODE_FOR_TRIGGER + "*/");
				if (insert != -1 || insertIO != -1)
				{
					Quest.Toad.DatabaseBrowser.BrowserCallbackActions.GenerateInsertStatement(buffer, new ITrl[] { destination });
				}
				else if (updateN != -1 || updateIO != -1)
				{
					Quest.Toad.DatabaseBrowser.BrowserCallbackActions.GenerateUpdateStatement(buffer, new ITrl[] { destination });
				}
				else if (delete != -1 || deleteIO != -1)
				{
					Quest.Toad.DatabaseBrowser.BrowserCallbackActions.GenerateDeleteStatement(buffer, new ITrl[] { destination });
				}
				else
				{
                    buffer.AppendLine("/*" + MANUALY_SPECIFY_CODE_FOR_TRIGGER + "*/");
				}
			}
			else
            {
				buffer.AppendLine("/*" + MANUALY_SPECIFY_CODE_FOR_TRIGGER + "*/");
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Triggers take no callback parameters, so an empty array is returned.
		/// </summary>
		private IDataParameter[] GetTriggerParameters(TrlParser parser)
		{
			return new IDataParameter[]{};
		}

		/// <summary>
		/// Writes a T-SQL script that calls a procedure or function with the given parameters. A
		/// declarations part (return variable and SETs for output parameters) goes in buffer, the
		/// argument list in exec, and the object name in name; they are joined according to the
		/// object type.
		/// </summary>
		private static string GetRunBlock(ITrl procedure, IDataParameter[] parameters)
		{
			StringBuilder buffer = new StringBuilder();
			StringBuilder suffix = new StringBuilder();	//will place these at the end of the statement
			StringBuilder name = new StringBuilder(TrlScheme.ObjectName(procedure));
			StringBuilder exec = new StringBuilder();
			TrlParser parser = new TrlParser(procedure);

			bool first = true;

			// At most one return value parameter is used; if there are several, the last one wins,
			// and it is assigned by EXEC.
			SqlParameter returnParam = null;

			SqlServerConnection.SetObjectTypeParameters(procedure, parameters);
			foreach (IDataParameter param in parameters)
				if (param.Direction == ParameterDirection.ReturnValue)
				{
					returnParam = param as SqlParameter;
					// Declares the return variable with the SqlDbType name, for example "Declare
					// @RETURN_VALUE Int".
					buffer.AppendFormat("Declare {0} {1}\r\n",
					                    returnParam.ParameterName, returnParam.SqlDbType.ToString());
				}
				else
				{
					SqlParameter sqlparam = param as SqlParameter;

					// Every argument starts on a new indented line; the first is preceded by a
					// space and the others by a comma.
					if (first)
					{
						first = false;
						exec.Append(" ");
					}
					else
					{
						exec.Append(",");
					}

					exec.Append("\n    ");

					bool inout = (sqlparam.Direction == ParameterDirection.Output ||
					              sqlparam.Direction == ParameterDirection.InputOutput);

					// Output arguments are written as "@p out ", and the value they start with is
					// then assigned in the declarations part.
					if (inout)
					{
						exec.AppendFormat("{0} out ", sqlparam.ParameterName);
					}

					//Output parameters cannot take the value directly in the call, so their
					//value is assigned with a SET before the execution statement

					switch (param.DbType)
					{
						// For input @a = "O'Neil" this appends 'O''Neil'; for an output @b = "x"
						// the declarations get "SET @b = 'x'".
						case DbType.AnsiString:
						case DbType.String:
						case DbType.AnsiStringFixedLength:
						case DbType.StringFixedLength:
						{
							if (inout== false )
							{
								if (SqlServerConnection.IsNullValue(param.Value))
								{
									exec.Append("NULL");
								}
								else
								{
									exec.Append("'");
									exec.Append(param.Value.ToString().Replace("'", "''"));
									exec.Append("'");
								}
							}
							else
							{
								if (SqlServerConnection.IsNullValue(param.Value))
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else
								{
									buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, param.Value.ToString().Replace("'", "''"));
								}
							}
							break;
						}

						// Binary values are turned into SQL text by ConvertSqlBinaryToString, as a
						// SET for output and inline for input.
						case DbType.Binary:
						{
							if (inout)
							{
								String strBuffer = SqlServerConnection.ConvertSqlBinaryToString( sqlparam );
								buffer.AppendFormat("SET {0} = {1};", sqlparam.ParameterName, strBuffer);
							}
							else
							{
								String strExec = SqlServerConnection.ConvertSqlBinaryToString( sqlparam );
								exec.Append(strExec);
							}
							break;
						}
						// Object parameters cover UDTs: spatial and hierarchy values are quoted
						// text, a table-valued parameter is passed by its own name, and other UDTs
						// become NULL with a comment.
						case DbType.Object:
						{
                                if (inout)
							{
								if (SqlServerConnection.IsNullValue(param.Value))
								{
									buffer.AppendFormat("\nSET {0} = NULL;", param.ParameterName);
								}
								else 
								{
									//These are all UDT object types that would be valid:
									if (sqlparam.UdtTypeName == "Geometry" || sqlparam.UdtTypeName == "Geography" || sqlparam.UdtTypeName == "HierarchyId")
									{
										exec.Append(param.Value);
									}
									else
									{
										buffer.AppendFormat("\r\n/* {0} Unsupported datatype, must specify manually */\n", param.ParameterName);
										buffer.AppendFormat("\nSET {0} = NULL;", sqlparam.ParameterName);
									}
								}
							}
                                else
                                {
                                   if (SqlServerConnection.IsNullValue(param.Value))
							   {
								   exec.Append("NULL");
							   }
							   else
							   {
								if (sqlparam.UdtTypeName == "Geometry")
								{
									exec.AppendFormat("'{0}'", param.Value);
								}
								else if (sqlparam.UdtTypeName == "Geography")
								{
									exec.AppendFormat("'{0}'", param.Value);
								}
								else if (sqlparam.UdtTypeName == "HierarchyId")
								{
									exec.AppendFormat("'{0}'", param.Value);
								}
								else if (sqlparam.UdtTypeName == "UDTT")
								{
									exec.Append(param.ParameterName);
								}
								else 
								{
									buffer.Append("/* ").Append( param.ParameterName ).Append( " Unsupported datatype, must specify manually */\n");
									exec.Append("NULL");
								}
                                    }
							}
							break;
                            }

						case DbType.Boolean:
						{
							if (inout== false )
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									exec.Append("NULL");
								}
								else if (param.Value is SqlBoolean)
								{
									// A SqlBoolean is written as its byte value, so true gives 1
									// and false gives 0.
									SqlBoolean bVal = (SqlBoolean)param.Value;
									if (bVal.IsNull)
										exec.Append("NULL");
									else
										exec.Append(bVal.ByteValue);        //   boolVal does not generate SQL properly
								}
								else
								{
									exec.Append(param.Value);
								}
							}
							else
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else if (param.Value is SqlBoolean)
								{
									SqlBoolean bVal = (SqlBoolean)param.Value;
									if (bVal.IsNull)
										buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, "NULL");
									else
										buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, bVal.ByteValue);        // boolVal does not generate SQL properly
								}
								else
								{
									buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, param.Value);
								}
							}
							break;
						}

						case DbType.Byte:
						case DbType.Currency:
						case DbType.Decimal:
						case DbType.Double:
						case DbType.Int16:
						case DbType.Int32:
						case DbType.Int64:
						case DbType.SByte:
						case DbType.Single:
						case DbType.UInt16:
						case DbType.UInt32:
						case DbType.UInt64:
						case DbType.VarNumeric:
						{
							if (inout == false)
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) ||
									((param.Value is string) && ((string)param.Value).Length == 0))
								{
									exec.Append("NULL");
								}
								else
								{
									// The invariant culture keeps the decimal point, so 1.5 is
									// written as 1.5 whatever the user's locale.
									exec.Append(Convert.ToString(param.Value, System.Globalization.CultureInfo.InvariantCulture));
								}
							}
							else 
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else
								{
									buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, param.Value);
								}

							}
							break;
						}

						case DbType.Date:
						case DbType.DateTime:
						case DbType.Time:
						case DbType.DateTime2:
						case DbType.DateTimeOffset:
						{
							if (inout == false)
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									exec.Append("NULL");
								}
								else if (param.Value is SqlDateTime)
								{
									// A SqlDateTime is written as yyyy-MM-dd HH:mm:ss, with the
									// ISO T replaced by a space.
									SqlDateTime sqlvalue = (SqlDateTime) param.Value;
									if (sqlvalue.IsNull)
										exec.Append("NULL");
									else
										exec.AppendFormat("'{0}'", sqlvalue.Value.ToString("s").Replace('T', ' '));
								}
								else
								{
									exec.AppendFormat("'{0}'", param.Value);
								}
							}
							else 
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else if (param.Value is SqlDateTime)
								{
									SqlDateTime sqlvalue = (SqlDateTime) param.Value;
									if (sqlvalue.IsNull)
										buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
									else
										buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, sqlvalue.Value.ToString("s").Replace('T', ' '));
								}
								else
								{
									buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, param.Value);
								}
							}
							break;
						}

						case DbType.Guid:
						{
							if (inout == false)
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									exec.Append("NULL");
								}
								else
								{
									exec.AppendFormat("'{0}'", param.Value);
								}
							}
							else 
							{
								if ((SqlServerConnection.IsNullValue(param.Value)) || (param.Value is string) && ((string)param.Value).Length == 0)
								{
									buffer.AppendFormat("\r\nSET {0} = NULL", sqlparam.ParameterName);
								}
								else
								{
									buffer.AppendFormat("\r\nSET {0} = '{1}'", sqlparam.ParameterName, param.Value);
								}
							}
							break;
						}
						default:
						{
							break;
						}
					}
				}

			// Blank lines separate the declarations from the call; suffix is appended between
			// them.
			if (buffer.Length > 0)
			{
				buffer.AppendLine();
			}

			buffer.AppendLine(suffix.ToString());

			if (buffer.Length > 0)
			{
				buffer.AppendLine();
			}

			// A function call is written as SELECT name (args); with no parameters it becomes
			// "SELECT name ()".
			if (parser.Type == "UDF")
			{
				if (parameters.Length == 0)
					exec.Append(" ()");
				else
				{
					exec.Insert( 0, " (" );
					exec.Append( ")" );
				}

				//why not SELECT [col names] in case UDF is SETOF and not a single value.
				name.Insert(0, "SELECT ");
				// A function whose type is Unknown has SystemObject, IsCLRType and SubFolder
				// copied from its entry in the parent folder's listing before IsScalar is read;
				// errors in that lookup are ignored.
				UdfTrl udt = procedure as UdfTrl;
				if (udt != null && udt.FunctionType == UdfType.Unknown)
				{
					try
					{
						Quest.Toad.SqlServer.Trl.Udfs.UdfListTrl udts = new Quest.Toad.SqlServer.Trl.Udfs.UdfListTrl(udt.Location.Substring(0, udt.Location.LastIndexOf('/')), udt.Connection);
						foreach (Quest.Toad.SqlServer.Trl.Udfs.UdfTrl ut in udts.GetTrls())
						{
							if (ut.Location == udt.Location)
							{
								udt.SystemObject = ut.SystemObject;
								udt.IsCLRType = ut.IsCLRType;
								udt.SubFolder = ut.SubFolder;
								break;
							}
						}
					}
					catch
					{
					}
				}
				
				if (udt != null && udt.IsScalar == false)
				{
					// Position 7 is just after "SELECT ", so a table-valued function becomes
					// "SELECT * FROM name (args)".
					name.Insert( 7, "* FROM ");
				}
				
				return buffer.ToString() + name.ToString() + exec.ToString() + ";";
			}
    
			if (parser.Type == "STOREDPROC")
			{
                if (returnParam != null)
                {
                    // With a return parameter the call becomes "EXEC @ret = name args;", which
                    // puts the procedure's return code in the declared variable.
                    buffer.AppendFormat("EXEC {0} = ", returnParam.ParameterName);
                }
                else
                {
                    buffer.Append("EXEC ");
                }
				return buffer.ToString() + name.ToString() + exec.ToString() + ";";
			}

			// Extended procedures get the same call as procedures, with a note that their
			// parameters could not be determined.
			if (parser.Type == "EXSTOREDPROC")
			{
				buffer.AppendFormat("/* {0} */", Global.GetString(typeof(YukonDebugProvider), "Unable to determine parameters for an Extended Stored Procedure"));
				buffer.AppendLine();

                if (returnParam != null)
                {
                    buffer.AppendFormat("EXEC {0} = ", returnParam.ParameterName);
                }
                else
                {
                    buffer.Append("EXEC ");
                }
				return buffer.ToString() + name.ToString() + exec.ToString() + ";";
			}

			// Any other object type gets only this comment, and the user writes the call.
			return "/* Must specify manually */";
		}

		/// <summary>
		/// Description of the provider
		/// </summary>
		public string Description
		{
			get
			{
				return DEBUGGER_DESCRIPTION;
			}
		}

		#endregion

		#region IBackgroundTask Members

		/// <summary>
		/// A run can be cancelled only while it is started.
		/// </summary>
		public bool CanCancel
		{
			get
			{
				return Started;
			}
		}

		/// <summary>
		/// No step count is reported, so progress shows no fraction.
		/// </summary>
		public int TotalSteps
		{
			get
			{
				return 0;
			}
		}

		public bool Processing
		{
			get
			{
				return this.runningFlag;
			}
		}

		public int FinishedSteps
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Cancel the background process
		/// </summary>
		public void Cancel()
		{
			// Stops the current run: the executing command is cancelled, the server debugging is
			// stopped through the shared COM cache, and runningFlag is cleared.
			YukonTrace.Write("Provider>Cancel");
			// Set before the command is cancelled, so the runner sees it when the resulting error
			// reaches its catch blocks.
			cancelled = true;
			// Takes the same lock RunnerThread uses to set and clear runCommand, so the command
			// cancelled here is the one running now.
			lock (this.setRunCommand)
			{
				if (runCommand != null)
				{
					runCommand.Cancel();
				}
			}
			// StopAllDebugging works on the shared COM cache, not on this provider's session
			// alone.
			if(client != null)
			{
				YukonDebugClient.COMCache.StopAllDebugging();
			}
			runningFlag = false;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Runs once: the run is cancelled, the runner is given up to five seconds to finish, and
		/// the provider is removed from the COM cache so server events no longer reach it.
		/// </summary>
		public void Dispose()
		{
			if (disposed == false)
			{
				disposed = true;

				Cancel();

                if (runnerThread != null)
                {
                    // WaitOne returns early if the runner sets runnerFinishedWait sooner; after
                    // five seconds disposal goes on even if the runner is still running.
                    runnerFinishedWait.WaitOne(5 * 1000, true);

                    // Null the thread for GC action
                    runnerThread = null;
                }

                // Let it go.
                YukonDebugClient.COMCache.UpdateProvider(null);

                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region IHasConnection Members

        /// <summary>
        /// Explicit interface member, so the connection is visible only through IHasConnection; it
        /// is the one set by Initialize or InitializeStart.
        /// </summary>
        IConnection IHasConnection.Connection
        {
            get
            {
                return connection;
            }
        }
		#endregion
	}
}
