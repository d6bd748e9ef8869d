// Stand-in for the SQL 2000 debugger COM client: its callback interfaces, records and enums as plain .NET types.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SDICLNTLib
{
	/// <summary>The type of a debugged symbol. The SDIT_ names are the SQL_ ones seen from the type-name side.</summary>
	public enum __MIDL___MIDL_itf_sdiclnt_0000_0002
	{
		SQL_BINARY = 1,
		SQL_VARBINARY,
		SQL_SQLBINARY,
		SQL_CHAR,
		SQL_SQLCHAR,
		SQL_VARCHAR,
		SQL_NVARCHAR,
		SQL_SSTRING,
		SQL_WSTRING,
		SQL_NSTRING,
		SQL_NTEXT,
		SQL_TEXT,
		SQL_IMAGE,
		SQL_BIT,
		SQL_SQLTINYINT,
		SQL_SQLSMALLINT,
		SQL_INT,
		SQL_BIGINT,
		SQL_REAL,
		SQL_FLOAT,
		SQL_DECIMAL,
		SQL_NUMERIC,
		SQL_MONEY,
		SQL_MONEY4,
		SQL_UMONEY,
		SQL_DATETIME,
		SQL_SMALLDATETIME,
		SQL_UNIQUEID,
		SQL_TIMESTAMP,
		SQL_VARIANT,

		SDIT_BINARY = SQL_BINARY,
		SDIT_VARBINARY = SQL_VARBINARY,
		SDIT_CHAR = SQL_CHAR,
		SDIT_VARCHAR = SQL_VARCHAR,
		SDIT_NCHAR = SQL_NSTRING,
		SDIT_NVARCHAR = SQL_NVARCHAR,
		SDIT_TEXT = SQL_TEXT,
		SDIT_NTEXT = SQL_NTEXT,
		SDIT_IMAGE = SQL_IMAGE,
		SDIT_BIT = SQL_BIT,
		SDIT_INT1 = SQL_SQLTINYINT,
		SDIT_INT2 = SQL_SQLSMALLINT,
		SDIT_INT4 = SQL_INT,
		SDIT_INT8 = SQL_BIGINT,
		SDIT_FLT4 = SQL_REAL,
		SDIT_FLT8 = SQL_FLOAT,
		SDIT_DECIMAL = SQL_DECIMAL,
		SDIT_NUMERIC = SQL_NUMERIC,
		SDIT_MONEY = SQL_MONEY,
		SDIT_MONEY4 = SQL_MONEY4,
		SDIT_MONEY8 = SQL_UMONEY,
		SDIT_DATETIME1 = SQL_SMALLDATETIME,
		SDIT_DATETIME1LTZ = 100,
		SDIT_DATETIME2 = SQL_DATETIME,
		SDIT_DATETIME2LTZ = 101,
		SDIT_GUID = SQL_UNIQUEID,
		SDIT_TIMESTAMP = SQL_TIMESTAMP,
		SDIT_VARIANT = SQL_VARIANT
	}

	/// <summary>Which symbols to list or set.</summary>
	public enum SYMS
	{
		s_variable = 0,
		s_param = 1,
		s_global = 2
	}

	/// <summary>How far the next run goes.</summary>
	public enum tagSTEPMODE
	{
		NONE = 0,
		STEP_IN = 1,
		STEP_OVER = 2,
		STEP_OUT = 3
	}

	/// <summary>A debugged symbol: its name, type, size, precision, scale, null flag and value bytes.</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct _tagMIDL_SYMINFO
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string bstrName;
		public __MIDL___MIDL_itf_sdiclnt_0000_0002 st;
		public uint cb;
		public byte cbPrec;
		public byte cbScale;
		public int bNULL;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public byte[] Value;
	}

	/// <summary>A breakpoint place: database, procedure id and line.</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct _tagSPINFO
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string m_bstrDBName;
		public uint m_procid;
		public ushort m_idx;
	}

	/// <summary>The calls a debugged server session offers its host.</summary>
	public interface ISqlDebugEventCallback
	{
		void Ping(uint spid);
		void StopDebugEvents(uint spid);
		void Continue(uint spid, tagSTEPMODE stepMode);
		void GetCallstack(uint spid, out int count, out IntPtr frames);
		void EnumSyms(uint spid, ushort nestingLevel, SYMS symbols, out int count, out IntPtr infos);
		void SetSyms(uint spid, ushort nestingLevel, SYMS symbols, int count, ref _tagMIDL_SYMINFO info);
		void GetGlobalSym(uint spid, uint pid, string name, out _tagMIDL_SYMINFO info);
		void SetBps(uint spid, int set, int count, ref _tagSPINFO breakpoint);
	}

	/// <summary>The callbacks a server session makes to the debugging host.</summary>
	public interface ISqlDebugHost
	{
		void OnNewSPID(uint spid, uint pid, string pszServer, ISqlDebugEventCallback pCallback, out int pfDDD, out uint pprid, out uint psid);
		void OnCloseSPID(uint sid, uint pid, uint spid);
		void OnNewSP(uint sid, uint pid, uint spid, string pszDB, uint procid, int celt, IntPtr rgelt);
		void OnNewBatch(uint sid, uint spid, string pszCmd, ushort nlvl);
		void OnStepComplete(uint sid, uint spid, uint pid, uint tid, string pszDB, uint procid, ushort idx, ushort off, int fBpHit);
		void OnError(uint sid, uint spid, uint pid, uint tid, string pszDBName, uint procid, ushort idx, ushort off, int numErr, string pszErr);
		void OnPing();
	}

	/// <summary>A debugging host, as the client registers it.</summary>
	public interface SqlDebugHost : ISqlDebugHost
	{
	}

	/// <summary>
	/// The client side of the debugger: it holds the host that server sessions call back, and
	/// names itself to the server through its SDI string.
	/// </summary>
	[Guid("6a9c1b3e-2f47-4d0b-9a51-0c7e8d2f4b61")]
	public class SqlDebuggerClass
	{
		private ISqlDebugHost _host;

		/// <summary>The host now registered, or null.</summary>
		public ISqlDebugHost Host
		{
			get { return _host; }
		}

		/// <summary>Registers the host that server sessions call back.</summary>
		public void Init(ISqlDebugHost host)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			_host = host;
		}

		/// <summary>
		/// The string the server is given to find this client: the client's class id in braces,
		/// as hex of its characters, with a closing zero.
		/// </summary>
		public void GetSdiString(out string sdiString)
		{
			if (_host == null)
				throw new InvalidOperationException("Init must be called first.");
			string classId = "{" + GetType().GUID.ToString().ToUpperInvariant() + "}";
			StringBuilder hex = new StringBuilder("0x");
			foreach (byte b in Encoding.ASCII.GetBytes(classId))
				hex.Append(b.ToString("x2"));
			hex.Append("0000");
			sdiString = hex.ToString();
		}

		/// <summary>Unregisters the host.</summary>
		public void Exit()
		{
			_host = null;
		}
	}
}
