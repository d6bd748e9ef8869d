/*
 * Checks whether the registry entries and files that SQL debugging relies on are present, reading
 * either the local registry through Microsoft.Win32 or a SQL Server's registry and file system
 * through extended stored procedures. A null IDbConnection selects local access in every helper,
 * while a non-null one builds T-SQL text whose literals pass through EscapeLiteral. The Check
 * methods combine KeyExists, GetValue and FileExists and turn what they find into InfoItem arrays
 * marked success, warning or error, some with an ErrorType. Two static fields carry extra results
 * out: m_LastLibraryPath, reset by the library and instance checks and set only when a library is
 * found over a connection, and m_ServerDirectory, filled by the instance checks and returned by
 * CheckServer. Because both are static, their values reflect the most recent check made by any
 * caller.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using Quest.Toad.Util;
using System.Windows.Forms;
using Microsoft.Win32;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
	/// <summary>
	/// Holds only static members; every public check can target the local machine (no connection)
	/// or a server (open connection), and the same registry key paths are used in both modes.
	/// </summary>
	internal sealed class RegistryHelper
	{
		/// <summary>
		/// Set to a found library path only when the check ran over a connection, because then the
		/// file lives on the server and no local version check is made; callers read it through
		/// LastLibraryPath right after a check.
		/// </summary>
		private static string m_LastLibraryPath = String.Empty;

		/// <summary>
		/// Written by the instance checks from the SQLPath registry value and copied to the out
		/// parameter by CheckServer, which clears it first so a failed lookup yields an empty
		/// string rather than an older result.
		/// </summary>
		private static string m_ServerDirectory = String.Empty;

		/// <summary>
		/// Doubles every single quote so the value can sit inside an N'...' or '...' literal, e.g.
		/// O'Brien becomes O''Brien; null passes through as null and string.Format then inserts
		/// nothing.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Maps the enum to a root key for local access; any branch other than the two handled
		/// throws, so a new enum member needs a case here and in GetRegistryKeyName.
		/// </summary>
		private static RegistryKey GetRegistryBranch(RigistryBranches Branch)
		{
			RegistryKey result;
			switch ( Branch )
			{
				case RigistryBranches.ClassesRoot:
				{
					result = Registry.ClassesRoot;
					break;
				}
				case RigistryBranches.LocalMachine:
				{
					result = Registry.LocalMachine;
					break;
				}
				default:
				{
					throw(new Exception("Registry path not added"));
				}
			}
			return result;
		}

		/// <summary>
		/// Gives the hive name as text, because the extended stored procedures take the root as a
		/// string rather than a RegistryKey; must stay in step with GetRegistryBranch.
		/// </summary>
		private static string GetRegistryKeyName(RigistryBranches Branch)
		{
			string result;
			switch ( Branch )
			{
				case RigistryBranches.ClassesRoot:
				{
					result = "HKEY_CLASSES_ROOT";
					break;
				}
				case RigistryBranches.LocalMachine:
				{
					result = "HKEY_LOCAL_MACHINE";
					break;
				}
				default:
				{
					throw new Exception("Registry path not added");
				}
			}
			return result;
		}

		/// <summary>
		/// Read-only view of m_LastLibraryPath; meaningful only after a check that sets it and
		/// before the next check resets it.
		/// </summary>
		public static string LastLibraryPath
		{
			get
			{
				return m_LastLibraryPath;
			}
		}

		/// <summary>
		/// Locally, the key exists when OpenSubKey returns a key, which is then closed. Over a
		/// connection, xp_regread is called with only root and key, and its scalar result is
		/// parsed: 1 means true, anything else false.
		/// </summary>
		public static bool KeyExists(RigistryBranches Branch, string Key, IDbConnection con)
		{
			bool result = false;
			// Trace messages are wrapped in Exception objects and passed to the notification
			// manager, the same channel used for real errors in the catch below.
			NotificationManager.PreProcessException(new Exception("DEBUG TRACE: start checking branch '" + Branch + "'"));
			NotificationManager.PreProcessException(new Exception("DEBUG TRACE: start checking key '" + Key + "'"));
			// Errors from GetRegistryBranch or OpenSubKey are not caught in this branch and reach
			// the caller.
			if (con == null)
			{
				RegistryKey retKey = GetRegistryBranch(Branch).OpenSubKey(Key);
				if (retKey != null)
				{
					result = true;
					retKey.Close();
				}
			}
			else
			{
				IDbCommand cmd = con.CreateCommand();
				string sBranch = GetRegistryKeyName(Branch);
				// For example, ClassesRoot with key CLSID\X gives EXECUTE xp_regread
				// N'HKEY_CLASSES_ROOT', N'CLSID\X'.
				string cmdText = string.Format(@"EXECUTE xp_regread N'{0}', N'{1}'", sBranch, EscapeLiteral(Key));
				cmd.CommandText = cmdText;
								
				try
				{
					NotificationManager.PreProcessException(new Exception("DEBUG TRACE: xp_regread command to execute " + cmdText));
					object retVal = cmd.ExecuteScalar();
					// A null reference or DBNull counts as missing; the value is then turned to
					// text and parsed, so "1" gives true while "0" or non-numeric text leaves
					// iRetVal at 0 and gives false.
					if (!(retVal is DBNull) && retVal != null)
					{
						NotificationManager.PreProcessException(new Exception("DEBUG TRACE: xp_regread return value is '" + retVal.ToString() + "'"));
						int iRetVal = -1;
						// TryParse sets iRetVal to 0 on failure, overwriting the -1 start value,
						// so only a parsed 1 selects the true branch.
						int.TryParse(retVal.ToString(), out iRetVal);
						if (iRetVal == 1)
						{
							NotificationManager.PreProcessException(new Exception("DEBUG TRACE: xp_regread returned true"));
							return true;
						}
						else
						{
							NotificationManager.PreProcessException(new Exception("DEBUG TRACE: xp_regread returned false"));
							return false;
						}
					}
					else
					{
						NotificationManager.PreProcessException(new Exception("DEBUG TRACE: xp_regread return value is NULL"));
						return false;
					}
				}
				catch (Exception e)
				{
					// A failing command is reported and not rethrown, so KeyExists falls through
					// and returns false.
					NotificationManager.PreProcessException(e);
				}
			}
			// Reached only on the local path or after an exception; each successful server read
			// has already returned.
			return result;
		}

		/// <summary>
		/// Shortcut that always reads the local registry.
		/// </summary>
		public static string GetValue(RigistryBranches Branch, string Key, string ValueName)
		{
			return GetValue(Branch, Key, ValueName, null);
		}

		/// <summary>
		/// Returns the named value as a string, or null when the key, the value or the server read
		/// is missing; an empty ValueName reads the key's default value.
		/// </summary>
		public static string GetValue(RigistryBranches Branch, string Key, string ValueName, IDbConnection con)
		{
			string result = null;
			if (con == null)
			{
				RegistryKey retKey = GetRegistryBranch(Branch).OpenSubKey(Key);
				if (retKey != null)
				{
					// The cast requires a string value; a value of another registry type throws
					// here, outside any try.
					result = (string)retKey.GetValue(ValueName);
					retKey.Close();
				}
			}
			else
			{
				IDbCommand cmd = con.CreateCommand();
				string sBranch = GetRegistryKeyName(Branch);
				// The value is read into a varchar(255) output variable and selected back, so
				// longer values are cut to 255 characters, and any server error is swallowed,
				// leaving null.
				cmd.CommandText = string.Format("DECLARE @v varchar( 255 ) " +
					"EXECUTE xp_regread N'{0}', N'{1}', N'{2}', @v OUT " +
					"select @v", sBranch, EscapeLiteral(Key), EscapeLiteral(ValueName));
				try
				{
					object retVal = cmd.ExecuteScalar();
					// The cast assumes the single column is text; if it throws, the empty catch
					// below still leaves result null.
					if (!(retVal is DBNull))
						result = (string)retVal;
				}
				catch {}
			}
			return result;
		}

		/// <summary>
		/// Shortcut that always writes to the local registry.
		/// </summary>
		public static bool SetValue(RigistryBranches Branch, string Key, string ValueName, string Value)
		{
			return SetValue(Branch, Key, ValueName, Value, null);
		}

		/// <summary>
		/// Returns true only when the write completed without an exception; it returns false when
		/// the key cannot be opened or the write fails.
		/// </summary>
		public static bool SetValue(RigistryBranches Branch, string Key, string ValueName, string Value, IDbConnection con)
		{
			bool result = false;
			if (con == null)
			{
				// OpenSubKey with the writable flag opens the key for writing. If SetValue throws,
				// the catch leaves result false.
				RegistryKey retKey = GetRegistryBranch(Branch).OpenSubKey(Key, true);
				if (retKey != null)
				{
					try
					{
						retKey.SetValue(ValueName, Value);
						result = true;
					}
					catch {}
					retKey.Close();
				}
			}
			else
			{
				IDbCommand cmd = con.CreateCommand();
				// Counts sysobjects rows named xp_instance_regwrite so the instance-aware
				// procedure is used when the server has it and xp_regwrite otherwise; this query
				// runs outside the try, so its failure reaches the caller.
				cmd.CommandText = "select count(*) from sysobjects where name = 'xp_instance_regwrite'";
				string sProc;
				if ((int)cmd.ExecuteScalar() == 0)
					sProc = "xp_regwrite";
				else
					sProc = "xp_instance_regwrite";
				string sBranch = GetRegistryKeyName(Branch);

				// The value is always written as REG_SZ, and every text part is quote-escaped; the
				// procedure name itself comes from the two fixed choices above.
				cmd.CommandText = string.Format(@"exec {0} N'{1}',N'{2}',N'{3}',REG_SZ,N'{4}'", sProc, sBranch, EscapeLiteral(Key), EscapeLiteral(ValueName), EscapeLiteral(Value));
				try
				{
					cmd.ExecuteScalar();
					result = true;
				}
				catch {}
			}
			return result;
		}

		/// <summary>
		/// Result starts as an empty array, so a missing key gives zero items; locally, a key
		/// without the named value gives null, which the server checks treat as "path not found".
		/// </summary>
		public static string[] GetMultistringValue(RigistryBranches Branch, string Key, string ValueName, IDbConnection con)
		{
			string[] result = new string[0];
			if (con == null)
			{
				RegistryKey retKey = GetRegistryBranch(Branch).OpenSubKey(Key);
				if (retKey != null)
				{
					// The cast requires a multi-string value; a missing value yields null rather
					// than an exception.
					result = (string[])retKey.GetValue(ValueName);
					retKey.Close();
				}
			}
			else
			{
				IDbCommand cmd = con.CreateCommand();
				string sBranch = GetRegistryKeyName(Branch);
				// Same query text as GetValue, but read through a data reader, taking the second
				// column of each row as one string.
				cmd.CommandText = string.Format("DECLARE @v varchar( 255 ) " +
					"EXECUTE xp_regread N'{0}', N'{1}', N'{2}', @v OUT " +
					"select @v", sBranch, EscapeLiteral(Key), EscapeLiteral(ValueName));
				ArrayList retList = new ArrayList();
				IDataReader reader = null;
				
				try
				{
					reader = cmd.ExecuteReader();
					// Any read error is swallowed, so the method returns whatever rows were
					// collected before it, possibly none.
					while (reader.Read())
						retList.Add(reader.GetString (1));
				}
				catch {}
				if (reader != null)
					reader.Close();
				// The reader is closed after the try so it is released whether or not reading
				// failed.
				result = (string[])retList.ToArray(typeof(string));
			}
			return result;
		}

		/// <summary>
		/// Produces one InfoItem: registered and file found (success), registered but file missing
		/// (SSDebugPsNotFound), or key absent (SSDebugPsNotRegistered).
		/// </summary>
		public static InfoItem[] CheckSSDebugPsDll(IDbConnection con)
		{
			m_LastLibraryPath = string.Empty;
			string KeyName = @"CLSID\{87BC18DB-C8B3-11D5-AE96-00B0D0E93CC1}\InprocServer32";
			ArrayList InfoItems = new ArrayList();
			bool has = false;
			if (con == null)
			{
				NotificationManager.PreProcessException(new Exception("DEBUG TRACE: key processing for local machine"));
			}
			else
			{
				NotificationManager.PreProcessException(new Exception("DEBUG TRACE: key processing for connection '" + con.Database + "'"));
			}
			// The existence check comes first because GetValue cannot tell a missing key from an
			// empty value.
			has = RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, KeyName, con);
			NotificationManager.PreProcessException(new Exception("DEBUG TRACE: key checked as '" + has + "'"));
			if (has)
			{
				NotificationManager.PreProcessException(new Exception("DEBUG TRACE: key exists " + KeyName));
				// The empty value name reads the InprocServer32 default value, which holds the
				// library path; over a connection the file check runs on the server.
				string path = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, KeyName, "", con);
				if (RegistryHelper.FileExists(path, con))
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was found at {1}", "ssdebugps.dll", path), InfoItemResult.Success));
				else
				{
					InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was not found at {1}", "ssdebugps.dll", path), InfoItemResult.Error);
					info.ErrorType = ErrorTypes.SSDebugPsNotFound;
					InfoItems.Add(info);
				}
			}
			else
			{
				NotificationManager.PreProcessException(new Exception("DEBUG TRACE: can't find " + KeyName));
				InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "ssdebugps.dll is not registered"), InfoItemResult.Error);
				info.ErrorType = ErrorTypes.SSDebugPsNotRegistered;
				InfoItems.Add(info);
			}
			NotificationManager.PreProcessException(new Exception("DEBUG TRACE: items count in array to return is " + InfoItems.Count));
			return (InfoItem[])InfoItems.ToArray(typeof(InfoItem));
		}

		/// <summary>
		/// Checks the executable's class registration, its file, and its AppID settings, returning
		/// two items or, locally with a found file, up to three.
		/// </summary>
		public static InfoItem[] CheckSQLDbreg2(IDbConnection con)
		{
			m_LastLibraryPath = string.Empty;
			ArrayList InfoItems = new ArrayList();
			// has ends up true when the normal LocalServer32 key exists, false when only the
			// _LocalServer32 form exists, and stays true when neither exists; it later drives the
			// "Run application on this computer" text.
			bool has = true;
			string key = string.Empty;
			// The normal key name is tried first, so when both forms exist the underscore form is
			// never checked.
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"CLSID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}\LocalServer32", con))
			{
				key = @"CLSID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}\LocalServer32";
				has = true;
			}
			else if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"CLSID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}\_LocalServer32", con))
			{
				key = @"CLSID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}\_LocalServer32";
				has = false;
			}
			// An empty key means neither form was found, leading to the "path was not found" error
			// item.
			if (key != string.Empty)
			{
				string path = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, key, "", con);
				// The registered LocalServer32 value is assumed to be wrapped in double quotes, so
				// the first and last characters are stripped. A null value (GetValue swallowed an
				// error) is left as it is; one shorter than two characters throws here.
				if (path != null)
					path = path.Substring(1, path.Length-2);

				// Locally the long path name is shown and FileVersionCheck adds a version item;
				// remotely only m_LastLibraryPath is set, since the file is on the server.
				if (RegistryHelper.FileExists(path, con))
				{
					string lfpath = CheckPL.GetLongPathName(path);
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was found at {1}", "sqldbreg2.exe", lfpath), InfoItemResult.Success));
					try
					{
						if (con == null)
						{
							InfoItems.Add(new FileVersionCheck().CheckSQLDBREG2exe(path));
						}
						else
						{
							m_LastLibraryPath = path;
						}
					}
					catch {}
				}
				else
				{
					InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was not found at {1}", "sqldbreg2.exe", path), InfoItemResult.Error);
					info.ErrorType = ErrorTypes.sqldbreg2NotFoundOrNotRegistered;
					InfoItems.Add(info);
				}
			}
			else
			{
				InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "sqldbreg2.exe path was not found."), InfoItemResult.Error);
				info.ErrorType = ErrorTypes.sqldbreg2NotFoundOrNotRegistered;
				InfoItems.Add(info);
			}

			// The AppID part runs whether or not the class key was found, and builds one text
			// summary of authentication level, activation and account.
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"AppID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}", con))
			{
				string retStr = string.Empty;

				// Authentification level
				retStr += "AuthenticationLevel: ";
				// A missing value shows as Default; a value is parsed as an integer, e.g. "4"
				// gives Packet, 1 to 6 map to names and other numbers to Unknown, while
				// non-numeric text makes Int32.Parse throw out of this method.
				string AppAuthenticationLevel = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"AppID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}", "AuthenticationLevel", con);
				if (AppAuthenticationLevel == null)
				{
					retStr += "Default";
				}
				else
				{
					switch(Int32.Parse(AppAuthenticationLevel))
					{
						case 1:
							retStr += "None";
							break; 
						case 2:
							retStr += "Connect";
							break; 
						case 3:
							retStr += "Call";
							break; 
						case 4:
							retStr += "Packet";
							break; 
						case 5:
							retStr += "Packet Integrity";
							break; 
						case 6:
							retStr += "Packet Privacy";
							break;  
						default:
							retStr += "Unknown";
							break; 
					}
				}
				retStr += "; ";
			
				string BoolStatus = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"AppID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}", "ActivateAtStorage", con);
				// Only the exact string "Y" shows Yes; any other present value shows No, and an
				// absent value leaves this part out.
				if (BoolStatus != null)
				{
					retStr += string.Format("Run application on the computer where data is located: {0}; ", BoolStatus == "Y"?"Yes":"No");
				}
				retStr += string.Format("Run application on this computer: {0}; ", has?"Yes":"No");
				
				string Account = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"AppID\{C36729C6-65AB-4A6F-8B96-53FF94E3A8D2}", "ActivateAtStorage", con);
				// An absent value is shown as Launching user.
				retStr += string.Format("User account: {0}", Account != null ? Account : "Launching user");
				
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "sqldbreg2.exe is registered properly. {0}", retStr), InfoItemResult.Success));
			}
			else
			{
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "sqldbreg2.exe is not registered properly."), InfoItemResult.Error));
			}
			return (InfoItem[])InfoItems.ToArray(typeof(InfoItem));	
		}

		/// <summary>
		/// Reads EnableDCOM under the Ole key; the comparison is case-insensitive, so "y" or "Y"
		/// gives success, any other value gives an error with DCOMNotEnabled, and a missing value
		/// gives an error with no ErrorType.
		/// </summary>
		private static InfoItem m_CheckDCOM(IDbConnection con)
		{
			string enabled = RegistryHelper.GetValue(RigistryBranches.LocalMachine, @"SOFTWARE\Microsoft\Ole", "EnableDCOM", con);
			// The wording switches between client and server only by whether a connection was
			// given.
			string what = con == null ? 
				Global.GetString(typeof(RegistryHelper), "Distributed COM on the client is") : 
				Global.GetString(typeof(RegistryHelper), "Distributed COM on the server is");
			if (enabled != null)
			{
				if (enabled.ToUpper() == "Y")
					return new InfoItem(what + " "
						+ Global.GetString(typeof(RegistryHelper), "enabled"), InfoItemResult.Success, 
						Global.GetString(typeof(RegistryHelper), "Distributed COM application should be enabled in Component Services."));
				else
					return new InfoItem(what + " "
						+ Global.GetString(typeof(RegistryHelper), "not enabled"), InfoItemResult.Error, 
						Global.GetString(typeof(RegistryHelper), "Distributed COM application should be enabled in Component Services."))
						{ErrorType = ErrorTypes.DCOMNotEnabled };
			}
			else
				return new InfoItem(what + " "
					+ Global.GetString(typeof(RegistryHelper), "is not registered or not found on this computer. Registry key not found: HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Ole"), InfoItemResult.Error);
		}

		/// <summary>
		/// Local check of the client machine.
		/// </summary>
		public static InfoItem CheckDCOM()
		{
			return m_CheckDCOM(null);
		}

		/// <summary>
		/// Server check; a null connection throws instead of falling back to the local registry.
		/// </summary>
		public static InfoItem CheckDCOM(IDbConnection con)
		{
			if (con == null)
				throw new Exception("Connection is null");
			return m_CheckDCOM(con);
		}
		
		/// <summary>
		/// Local check; the connection overload below throws on null so a server check never
		/// silently becomes local.
		/// </summary>
		public static InfoItem[] CheckSQLDBG()
		{
			return m_CheckSQLDBG(null);
		}
		
		public static InfoItem[] CheckSQLDBG(IDbConnection con)
		{
			if (con == null)
				throw new Exception("Connection is null");
			return m_CheckSQLDBG(con);
		}
		
		/// <summary>
		/// Gathers every registration problem into issues and turns it into one success or one
		/// error item, then, when a library path was read, adds a file item and locally a version
		/// item.
		/// </summary>
		private static InfoItem[] m_CheckSQLDBG(IDbConnection con)
		{
			m_LastLibraryPath = string.Empty;
			ArrayList InfoItems = new ArrayList();
			// Each problem appends text ending in "; ", so an empty string after all checks means
			// every key and value matched.
			string issues = string.Empty;
			string dllpath = string.Empty;

			#region Get client registry keys
			// CLSID PSFactoryBuffer
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"CLSID\{038A9A32-25E8-429D-B05F-B17C4ADC6171}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"CLSID\{038A9A32-25E8-429D-B05F-B17C4ADC6171}\InProcServer32", "ThreadingModel", con);
				// A missing value returns null, which also differs from "Both" and is recorded as
				// an issue.
				if (retStr != "Both")
				{
					issues += "PSFactoryBuffer ThreadingModel is not Both; ";
				}
				dllpath = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"CLSID\{038A9A32-25E8-429D-B05F-B17C4ADC6171}\InProcServer32", "", con);
			}
			else
			{
				issues += "CLSID PSFactoryBuffer not found; ";
			}

			// Interface ISqlPrivEventHandler
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{038A9A32-25E8-429D-B05F-B17C4ADC6171}", con))
			{
				// The existence check and the value read use the same interface key here.
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{038A9A32-25E8-429D-B05F-B17C4ADC6171}\ProxyStubClsid32", "", con);
				// Each interface must point its ProxyStubClsid32 default value to the same class
				// ID as the CLSID entry checked above, and its NumMethods default value must equal
				// the count given for that interface.
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlPrivEventHandler ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{038A9A32-25E8-429D-B05F-B17C4ADC6171}\NumMethods", "", con);
				// The comparison is on the text exactly, so a value such as " 4" or "04" is also
				// recorded as an issue.
				if (retStr != "4")
				{
					issues += "ISqlPrivEventHandler NumMethods doesn't equal 4; ";
				}
			}
			else
			{
				issues += "ISqlPrivEventHandler interface not found; ";
			}

			// Interface ISqlDebugEvent
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{F239E580-DB73-11D0-938A-00A0C9034910}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E580-DB73-11D0-938A-00A0C9034910}\ProxyStubClsid32", "", con);
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlDebugEvent ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E580-DB73-11D0-938A-00A0C9034910}\NumMethods", "", con);
				if (retStr != "10")
				{
					issues += "ISqlDebugEvent NumMethods doesn't equal 10; ";
				}
			}
			else
			{
				issues += "ISqlDebugEvent interface not found; ";
			}

			// Interface ISqlDebugEventCallback
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{F239E581-DB73-11D0-938A-00A0C9034910}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E581-DB73-11D0-938A-00A0C9034910}\ProxyStubClsid32", "", con);
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlDebugEventCallback ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E581-DB73-11D0-938A-00A0C9034910}\NumMethods", "", con);
				if (retStr != "11")
				{
					issues += "ISqlDebugEventCallback NumMethods doesn't equal 11; ";
				}
			}
			else
			{
				issues += "ISqlDebugEventCallback interface not found; ";
			}

			// Interface ISqlDebugRegistry
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{F239E582-DB73-11D0-938A-00A0C9034910}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E582-DB73-11D0-938A-00A0C9034910}\ProxyStubClsid32", "", con);
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlDebugRegistry ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E582-DB73-11D0-938A-00A0C9034910}\NumMethods", "", con);
				if (retStr != "6")
				{
					issues += "ISqlDebugRegistry NumMethods doesn't equal 6; ";
				}
			}
			else
			{
				issues += "ISqlDebugRegistry interface not found; ";
			}

			// Interface ISqlDebugEventCallback2
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{F239E583-DB73-11D0-938A-00A0C9034910}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E583-DB73-11D0-938A-00A0C9034910}\ProxyStubClsid32", "", con);
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlDebugEventCallback2 ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E583-DB73-11D0-938A-00A0C9034910}\NumMethods", "", con);
				if (retStr != "6")
				{
					issues += "ISqlDebugEventCallback2 NumMethods doesn't equal 6; ";
				}
			}
			else
			{
				issues += "ISqlDebugEventCallback2 interface not found; ";
			}

			// Interface ISqlDebugEvent2
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"Interface\{F239E584-DB73-11D0-938A-00A0C9034910}", con))
			{
				string retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E584-DB73-11D0-938A-00A0C9034910}\ProxyStubClsid32", "", con);
				if (retStr != @"{038A9A32-25E8-429D-B05F-B17C4ADC6171}")
				{
					issues += "ISqlDebugEvent2 ProxyStubClsid32 doesn't equal {038A9A32-25E8-429D-B05F-B17C4ADC6171}; ";
				}
				retStr = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, @"Interface\{F239E584-DB73-11D0-938A-00A0C9034910}\NumMethods", "", con);
				if (retStr != "5")
				{
					issues += "ISqlDebugEvent2 NumMethods doesn't equal 5; ";
				}
			}
			else
			{
				issues += "ISqlDebugEvent2 interface not found; ";
			}

			// The registration item depends only on issues; the file check below runs separately,
			// so a registered but missing library can give one success and one error.
			if (issues == string.Empty)
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} COM library is registered", "sqldbg.dll"), InfoItemResult.Success, 
					Global.GetString(typeof(RegistryHelper), "This library should be registered for debugging.")));
			else
			{
				InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "sqldbg.dll COM library is not registered."), InfoItemResult.Error, 
					Global.GetString(typeof(RegistryHelper), "Registry sqldbg.dll COM library."));
				info.ErrorType = ErrorTypes.sqlbgNotFoundOrNotRegistered;
				InfoItems.Add(info);
			}

			// dllpath stays empty when the CLSID key was missing and is null when its default
			// value could not be read; both skip the file check.
			if (dllpath != string.Empty  && dllpath != null)
			{
				if (RegistryHelper.FileExists(dllpath, con))
				{
					string lfpath = CheckPL.GetLongPathName(dllpath);
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was found at {1}", "sqldbg.dll", lfpath), InfoItemResult.Success));
					// A local check adds a version item from FileVersionCheck, while a remote
					// check only records the server path in m_LastLibraryPath.
					if (con == null)
					{
						InfoItems.Add(new FileVersionCheck().CheckSQLDBGdll(dllpath));
					}
					else
					{
						m_LastLibraryPath = dllpath;
					}
				}
				else
				{
					InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was not found at {1}", "sqldbg.dll", dllpath), InfoItemResult.Error);
					info.ErrorType = ErrorTypes.sqlbgNotFoundOrNotRegistered;
					InfoItems.Add(info);
				}
			}
			#endregion
			
			return (InfoItem[])InfoItems.ToArray(typeof(InfoItem));
		}

		/// <summary>
		/// Always checks the local machine: the existence check passes null and the reads use the
		/// local overloads.
		/// </summary>
		public static InfoItem[] CheckSDIClnt()
		{
			ArrayList InfoItems = new ArrayList();
			string dllpath = string.Empty;

			// The type library's win32 subkey default value supplies the library path.
			if (RegistryHelper.KeyExists(RigistryBranches.ClassesRoot, @"TypeLib\{D4E71BD2-7EA6-11D2-A8D8-3078302C2030}", null))
			{
				dllpath = RegistryHelper.GetValue(RigistryBranches.ClassesRoot, 
					@"TypeLib\{D4E71BD2-7EA6-11D2-A8D8-3078302C2030}\1.0\0\win32", "");
				string a = Global.GetString(typeof(RegistryHelper), "{0} COM library is registered", "sdiclnt.dll");
				InfoItems.Add(new InfoItem(a, InfoItemResult.Success));
			}
			else
			{
				InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "sdiclnt.dll COM library is not registered."), InfoItemResult.Error, 
					Global.GetString(typeof(RegistryHelper), "This library should be registered for debugging."));
				info.ErrorType = ErrorTypes.sdiclntNotFoundOrNotRegistered;
				InfoItems.Add(info);
			}

			// An empty path means the type library was not registered, so no file item is added.
			if (dllpath != string.Empty)
			{
				// Uses File.Exists directly instead of FileExists, which fits the local-only reads
				// above.
				if (File.Exists(dllpath))
				{
					string lfpath = CheckPL.GetLongPathName(dllpath);
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was found at {1}", "sdiclnt.dll", lfpath), InfoItemResult.Success));
					InfoItems.Add(new FileVersionCheck().CheckSDICLNT(dllpath));
				}
				else
				{
					InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "{0} was not found at {1}", "sdiclnt.dll", dllpath), InfoItemResult.Error);
					info.ErrorType = ErrorTypes.sdiclntNotFoundOrNotRegistered;
					InfoItems.Add(info);
				}
			}
			
			return (InfoItem[])InfoItems.ToArray(typeof(InfoItem));
		}

		/// <summary>
		/// Clears m_ServerDirectory, runs the check, then copies the field out, so the out value is
		/// the SQLPath of the last instance looked at, or empty if none was read.
		/// </summary>
		public static InfoItem[] CheckServer(IDbConnection con, EnumServerVersion version, out string ServerDirectory)
		{
			m_ServerDirectory = String.Empty;
			InfoItem[] items = m_CheckServer(con, version);
			ServerDirectory = m_ServerDirectory;
			return items;
		}

		/// <summary>
		/// Local check with EnumServerVersion.None, which goes through the pre-2005 path.
		/// </summary>
		public static InfoItem[] CheckServer()
		{
			return m_CheckServer(null, EnumServerVersion.None);
		}
		
		/// <summary>
		/// Only SQLServer2005 and SQLServer2008 use the 2005 path, which skips the mssdi98.dll
		/// check; every other value, including None, uses m_CheckServer2K.
		/// </summary>
		private static InfoItem[] m_CheckServer(IDbConnection con, EnumServerVersion version)
		{
			if (version == EnumServerVersion.SQLServer2005 || version == EnumServerVersion.SQLServer2008)
				return m_CheckServer2005(con);
			else
				return m_CheckServer2K(con);
		}

		/// <summary>
		/// Finds the instance or instances to inspect and passes each to Get2005InstancesInfo:
		/// locally every name in InstalledInstances, remotely only the instance the connection
		/// points to.
		/// </summary>
		private static InfoItem[] m_CheckServer2005(IDbConnection con)
		{
			ArrayList InfoItems = new ArrayList();
			
			#region Get server directory from registry
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server", con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "SQL Server path was not found in registry"), InfoItemResult.Error));
			else
			{
				string[] Instances = null;
				try
				{
					// Errors are swallowed so a failed read takes the null branch, which reports
					// the same "path was not found" error as a missing root key.
					Instances = RegistryHelper.GetMultistringValue(RigistryBranches.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances", con);
				}
				catch {}
				if (Instances != null)
				{
					// With no connection, every installed instance is checked; an empty list adds
					// no items.
					if (con == null)
					{
						foreach (string instance in Instances)
						{
							InfoItems.AddRange(RegistryHelper.Get2005InstancesInfo(instance, con, string.Empty));
						}
					}
					else
					{
						// we want to know if we are connected to named instance
						IDbCommand cmd = con.CreateCommand();
						cmd.CommandText = "select serverproperty ('servername')";
						object retVal = null;
						try
						{
							// The server name is asked for first with SERVERPROPERTY; when that
							// fails or gives null, @@SERVERNAME is tried.
							retVal = cmd.ExecuteScalar();
						}
						catch {}
						if (retVal == null)
						{
							cmd.CommandText = "select @@servername";
							try
							{
								retVal = cmd.ExecuteScalar();
							}
							catch {}
						}
						string instance;
						// The instance is the text after the first backslash, e.g. HOST\INST gives
						// INST and HOST gives MSSQLSERVER; the > 0 test also maps a name starting
						// with a backslash to MSSQLSERVER.
						if (retVal.ToString().IndexOf(@"\") > 0)
							instance = retVal.ToString().Substring(retVal.ToString().IndexOf(@"\")+1);
						else
							instance = "MSSQLSERVER";

						InfoItems.AddRange(RegistryHelper.Get2005InstancesInfo(instance, con, retVal.ToString()));
					}
				}
				else
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "SQL Server path was not found in registry"), InfoItemResult.Error));
			}
			#endregion 

			return (InfoItem[])InfoItems.ToArray(typeof (InfoItem));
		}

		/// <summary>
		/// Same flow as m_CheckServer2005 but hands each instance to GetInstancesInfo, which also
		/// looks for mssdi98.dll.
		/// </summary>
		private static InfoItem[] m_CheckServer2K(IDbConnection con)
		{
			ArrayList InfoItems = new ArrayList();
			
			#region Get server directory from registry
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server", con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "SQL Server path was not found in registry"), InfoItemResult.Error));
			else
			{
				string[] Instances = null;
				try
				{
					Instances = RegistryHelper.GetMultistringValue(RigistryBranches.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances", con);
				}
				catch {}
				if (Instances != null)
				{
					if (con == null)
					{
						foreach (string instance in Instances)
						{
							InfoItems.AddRange(RegistryHelper.GetInstancesInfo(instance, con, string.Empty));
						}
					}
					else
					{
						// we want to know if we are connected to named instance
						IDbCommand cmd = con.CreateCommand();
						cmd.CommandText = "select serverproperty ('servername')";
						object retVal = null;
						try
						{
							retVal = cmd.ExecuteScalar();
						}
						catch {}
						if (retVal == null)
						{
							cmd.CommandText = "select @@servername";
							try
							{
								retVal = cmd.ExecuteScalar();
							}
							catch {}
						}
						string instance;
						if (retVal.ToString().IndexOf(@"\") > 0)
							instance = retVal.ToString().Substring(retVal.ToString().IndexOf(@"\")+1);
						else
							instance = "MSSQLSERVER";

						InfoItems.AddRange(RegistryHelper.GetInstancesInfo(instance, con, retVal.ToString()));
					}
				}
				else
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "SQL Server path was not found in registry"), InfoItemResult.Error));
			}
			#endregion 

			return (InfoItem[])InfoItems.ToArray(typeof (InfoItem));
		}

		/// <summary>
		/// Reports the SQLPath setup key and the service account of one instance, and stores
		/// SQLPath in m_ServerDirectory for CheckServer.
		/// </summary>
		private static InfoItem[] Get2005InstancesInfo(string InstanceName, IDbConnection con, string ServerName)
		{

			m_LastLibraryPath = String.Empty;

			#region Paths
			string InstanceNameString = InstanceName;
			ArrayList InfoItems = new ArrayList();
			string SqlPathKeyName;
			
			bool bIsANamedInstance = false;
			string ServiceKeyName;
			// The comparison ignores case; MSSQLSERVER uses the fixed default-instance keys, and
			// any other name is put into the named-instance key paths, e.g. INST gives
			// Services\MSSQL$INST.
			if (InstanceNameString.ToUpper() == "MSSQLSERVER")
			{
				SqlPathKeyName = @"SOFTWARE\Microsoft\MSSQLServer\Setup";
				ServiceKeyName = @"SYSTEM\CurrentControlSet\Services\MSSQLSERVER";
			}
			else
			{
				bIsANamedInstance = true;
				SqlPathKeyName = @"SOFTWARE\Microsoft\Microsoft SQL Server\" + InstanceNameString + @"\Setup";
				ServiceKeyName = @"SYSTEM\CurrentControlSet\Services\MSSQL$" + InstanceNameString;
			}

			string InstanceNameDesc;
			// Over a connection the server name found by the caller is shown; locally the text is
			// built, e.g. INST gives Local\INST and MSSQLSERVER gives Local.
			if (con != null)
				InstanceNameDesc = ServerName;
			else
				if (InstanceNameString.ToUpper() == "MSSQLSERVER")
				InstanceNameDesc = "Local";
			else
				InstanceNameDesc = @"Local\" + InstanceNameString;

			// A named instance reads "SQL Server instance 'Local\INST' ", the default one "SQL
			// Server 'Local' "; the trailing space lets the text be used as a prefix in the
			// messages below.
			string InstanceNameToDisplay = bIsANamedInstance ? 
				"SQL Server instance '" + InstanceNameDesc + "'" :
				"SQL Server '" + InstanceNameDesc + "'";
			InstanceNameToDisplay = InstanceNameToDisplay + " ";
			#endregion Paths

			#region Get server directory
			// A missing setup key is only a warning and leaves m_ServerDirectory as it was.
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, SqlPathKeyName, con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "Registry path not found: '{0}'", SqlPathKeyName), InfoItemResult.Warning));
			else
			{
				string path = RegistryHelper.GetValue(RigistryBranches.LocalMachine, SqlPathKeyName, "SQLPath", con);
				// Null when the SQLPath value is absent, which CheckServer then returns as the
				// directory.
				m_ServerDirectory = path;
			}
			#endregion Get server directory

			#region Get Account for service
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, ServiceKeyName, con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0}Can't find SQL Server path", InstanceNameToDisplay), InfoItemResult.Error));
			else
			{
				string Account = RegistryHelper.GetValue(RigistryBranches.LocalMachine, ServiceKeyName, "ObjectName", con);
				// An exact "LocalSystem" gives a warning; any other account, including a null one,
				// gives success, both with the same hint text.
				bool bIsLocalSystem = Account == "LocalSystem";
				string s = Global.GetString(typeof(RegistryHelper), "{0}SQL Server account: '{1}'", InstanceNameToDisplay, Account);
				if (!bIsLocalSystem)
					InfoItems.Add(new InfoItem(s, InfoItemResult.Success, 
						Global.GetString(typeof(RegistryHelper), "In some cases SQL Debugging not work properly with Local System account of SQL Server")));
				else
					InfoItems.Add(new InfoItem(s, InfoItemResult.Warning, 
						Global.GetString(typeof(RegistryHelper), "In some cases SQL Debugging not work properly with Local System account of SQL Server")));
			}
			#endregion Get Account for service

			return (InfoItem[])InfoItems.ToArray(typeof (InfoItem));
		}

		/// <summary>
		/// Same as Get2005InstancesInfo, with an extra look for mssdi98.dll in the binn folder
		/// under SQLPath.
		/// </summary>
		private static InfoItem[] GetInstancesInfo(string InstanceName, IDbConnection con, string ServerName)
		{
			m_LastLibraryPath = String.Empty;

			#region Paths
			string InstanceNameString = InstanceName;
			ArrayList InfoItems = new ArrayList();
			string SqlPathKeyName;
			
			bool bIsANamedInstance = false;
			string ServiceKeyName;
			if (InstanceNameString.ToUpper() == "MSSQLSERVER")
			{
				SqlPathKeyName = @"SOFTWARE\Microsoft\MSSQLServer\Setup";
				ServiceKeyName = @"SYSTEM\CurrentControlSet\Services\MSSQLSERVER";
			}
			else
			{
				bIsANamedInstance = true;
				SqlPathKeyName = @"SOFTWARE\Microsoft\Microsoft SQL Server\" + InstanceNameString + @"\Setup";
				ServiceKeyName = @"SYSTEM\CurrentControlSet\Services\MSSQL$" + InstanceNameString;
			}

			string InstanceNameDesc;
			if (con != null)
				InstanceNameDesc = ServerName;
			else
				if (InstanceNameString.ToUpper() == "MSSQLSERVER")
				InstanceNameDesc = "Local";
			else
				InstanceNameDesc = @"Local\" + InstanceNameString;

			string InstanceNameToDisplay = bIsANamedInstance ? 
				"SQL Server instance '" + InstanceNameDesc + "'" :
				"SQL Server '" + InstanceNameDesc + "'";
			InstanceNameToDisplay = InstanceNameToDisplay + " ";
			#endregion Paths

			#region Get server directory
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, SqlPathKeyName, con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "Registry path not found: '{0}'", SqlPathKeyName), InfoItemResult.Warning));
			else
			{
				string path = RegistryHelper.GetValue(RigistryBranches.LocalMachine, SqlPathKeyName, "SQLPath", con);
				m_ServerDirectory = path;
				// For example, SQLPath C:\MSSQL gives C:\MSSQL\binn\mssdi98.dll; a null SQLPath
				// gives just \binn\mssdi98.dll.
				path = path + @"\binn\mssdi98.dll";
				if (RegistryHelper.FileExists(path, con))
				{
					InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0}mssdi98.dll library was found at SQL Server folder", InstanceNameToDisplay), 
						InfoItemResult.Success));
					try
					{
						// Locally the version item text is prefixed with the instance text;
						// remotely only the path is kept in m_LastLibraryPath, and any error in
						// either branch is swallowed after the found item is already added.
						if (con == null)
						{
							InfoItem info = new FileVersionCheck().CheckMSSDI98dll(path);
							info.Text = InstanceNameToDisplay + info.Text;
							InfoItems.Add(info);
						}
						else
						{
							m_LastLibraryPath = path;
						}
					}
					catch {}
				}
				else
				{
					InfoItem info = new InfoItem(Global.GetString(typeof(RegistryHelper), "{0}mssdi98.dll library was not found at {1}", InstanceNameToDisplay, path), 
						InfoItemResult.Error);
					info.ErrorType = ErrorTypes.mssdi98NotFound;
					InfoItems.Add(info);
				}
			}
			#endregion Get server directory

			#region Get Account for service
			if (!RegistryHelper.KeyExists(RigistryBranches.LocalMachine, ServiceKeyName, con))
				InfoItems.Add(new InfoItem(Global.GetString(typeof(RegistryHelper), "{0}Can't find SQL Server path", InstanceNameToDisplay), InfoItemResult.Error));
			else
			{
				string Account = RegistryHelper.GetValue(RigistryBranches.LocalMachine, ServiceKeyName, "ObjectName", con);
				bool bIsLocalSystem = Account == "LocalSystem";
				string s = Global.GetString(typeof(RegistryHelper), "{0}SQL Server account: '{1}'", InstanceNameToDisplay, Account);
				if (!bIsLocalSystem)
					InfoItems.Add(new InfoItem(s, InfoItemResult.Success, 
						Global.GetString(typeof(RegistryHelper), "In some cases SQL Debugging not work properly with Local System account of SQL Server")));
				else
					InfoItems.Add(new InfoItem(s, InfoItemResult.Warning, 
						Global.GetString(typeof(RegistryHelper), "In some cases SQL Debugging not work properly with Local System account of SQL Server")));
			}
			#endregion Get Account for service

			return (InfoItem[])InfoItems.ToArray(typeof (InfoItem));
		}

		/// <summary>
		/// Locally defers to File.Exists; remotely asks xp_fileexist on the server, so the path is
		/// checked on the server's file system.
		/// </summary>
		private static bool FileExists(string PathToFile, IDbConnection con)
		{
			if (con == null)
				return File.Exists(PathToFile);
			else
			{
				IDbCommand cmd = con.CreateCommand();
				try
				{
					// The path is put in a single-quoted literal after quote escaping.
					cmd.CommandText = string.Format(@"exec master..xp_fileexist '{0}'", EscapeLiteral(PathToFile));
					object retVal = cmd.ExecuteScalar();
					if (!(retVal is DBNull))
					{
						// The first column of the first row is read as a byte, and only 1 counts
						// as present; a value of another type throws and the catch returns false.
						byte bRetVal = (byte)retVal;
						if (bRetVal == 1)
							return true;
						else
							return false;
					}
					else
						return false;
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
