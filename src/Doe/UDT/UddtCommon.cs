/*
 * Holds the edit state of a user-defined type as a pair: a UdtProperties for an alias type and a
 * TableProperties for a table type. Reads and scripting are routed to whichever side IsTableType
 * selects. The constructor picks the initial mode from the action and, when editing, from the
 * loaded type, and it builds both objects so the mode can be switched later. Setters for name,
 * owner and database write to both sides, so the two stay consistent across a switch.
 */
using toad = Quest.Toad;
using ucomm = Quest.Toad.Common;
using udov = Quest.Toad.Norlera;
using uutil = Quest.Toad.Util;
using uplug = Quest.Toad.Plugin;
using uset = Quest.Toad.Settings;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Data.Common;
using usc = Quest.Toad.SqlServer.Common;
using uddg = Quest.Toad.SqlServer.Doe.Common;
using odg = Quest.Toad.SqlServer.Doe.Common.Enums;

using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Doe.Tables;

namespace Quest.Toad.SqlServer.Doe.UDT
{
	/// <summary>
	/// Wrap class for both Udt and Table - Table mode starts with an UDT but has a Table property
	/// </summary>
	public class UddtCommon
	{
		/// <summary>
		/// Selects the active side. The constructor sets it, and it can be changed afterwards.
		/// </summary>
		private bool _isTableType;
		private UdtProperties _udtProp = null;
		private TableProperties _tableProp = null;

		public UddtCommon(ITrl trl, EnumActionType actionType, ScriptOptions scriptOptions)
		{
			UddtListTrl listTrl = UddtListTrl.GetUddtListTrl(trl.Connection, trl.Parser.Schema);
			// The table side uses the script-page variant of its enhanced tab when scripts are
			// produced for the script page.
			TableProperties.EnumInitialOptions initial = (scriptOptions.ScriptForScriptPage ? TableProperties.EnumInitialOptions.EnhancedTabForScriptPage : TableProperties.EnumInitialOptions.EnhancedTab);
			if (actionType == EnumActionType.Create)
			{
				// A new type starts as an alias type. Both property objects are built from the
				// list location because no object exists yet.
				IsTableType = false;
				_udtProp = new UdtProperties(listTrl, trl.Connection, actionType);
				_udtProp.ScriptOptions = scriptOptions;
				_tableProp = new TableProperties(listTrl.Location, listTrl.Connection, actionType, initial);
				_tableProp.ScriptOptions = scriptOptions;
			}
			else if (actionType == EnumActionType.CreateLike || actionType == EnumActionType.EditOrAdd)
			{
				// For an existing type, its properties are loaded from the owner in the parser
				// extras and the object name, to learn whether it is a table type.
				UddtPropertiesTrl propertiesTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[(int)EnumUddtObject.UDDT_OWNER], trl.Parser.DatabaseObject);
				IsTableType = propertiesTrl.TableType;
				if (IsTableType)
				{
					_tableProp = new TableProperties(trl.Location, trl.Connection, actionType, initial);
					_tableProp.ScriptOptions = scriptOptions;
					_udtProp = new UdtProperties(trl, trl.Connection, actionType);
					_udtProp.ScriptOptions = scriptOptions;
					// default intended to cause warning, forcing changes
					_udtProp.BaseDataType.DataTypeStandardIndicator = true;
					_udtProp.BaseDataType.DataTypeStandard = uddg.Enums.EnumDataTypeStandard.int_;
				}
				else
				{
					// For an alias type, the table side is prepared in Create mode and seeded with
					// the type's name and owner, so switching to table type starts from the same
					// identity.
					_tableProp = new TableProperties(listTrl.Location, listTrl.Connection, EnumActionType.Create, initial);
					_tableProp.ScriptOptions = scriptOptions;
					_tableProp.TableName = trl.Parser.DatabaseObject;
					_tableProp.TUdtName = trl.Parser.DatabaseObject;
					_tableProp.TableOwner = trl.Parser.Extra[(int)EnumUddtObject.UDDT_OWNER];
					_tableProp.TUdtOwner = trl.Parser.Extra[(int)EnumUddtObject.UDDT_OWNER];
					_udtProp = new UdtProperties(trl, trl.Connection, actionType);
					_udtProp.ScriptOptions = scriptOptions;
				}
			}
			// Only Create, CreateLike and EditOrAdd build both objects, and these lines need both.
			// They record the action on each side, and the initial kind on the UDT side.
			_tableProp.UdtActionType = actionType;
			_udtProp.OriginalActionType = actionType;
			_udtProp.OriginalTypeIsTable = IsTableType;
		}

		public bool IsTableType
		{
			get
			{
				return _isTableType;
			}
			set
			{
				if (value != _isTableType)
				{
					_isTableType = value;
				}
			}
		}

		public UdtProperties UddtProperties
		{
			get { return _udtProp; }
		}

		public TableProperties TableProperties
		{
			get { return _tableProp; }
		}

		public string Name
		{
			get
			{
				// Reads follow the active side only.
				if (IsTableType)
				{
					return TableProperties.TableName;
				}
				else
				{
					return UddtProperties.UdtName;
				}
			}
			set
			{
				TableProperties.TableName = value;
				TableProperties.TUdtName = value;
				UddtProperties.UdtName = value;
			}
		}

		public string Owner
		{
			get
			{
				if (IsTableType)
				{
					return TableProperties.TableOwner;
				}
				else
				{
					return UddtProperties.UdtOwner;
				}
			}
			set
			{
				TableProperties.TableOwner = value;
				TableProperties.TUdtOwner = value;
				UddtProperties.UdtOwner = value;
			}
		}

		public string Database
		{
			get
			{
				if (IsTableType)
				{
					return TableProperties.TableDatabase;
				}
				else
				{
					return UddtProperties.UdtDb;
				}
			}
			set
			{
				TableProperties.TableDatabase = value;
				UddtProperties.UdtDb = value;
			}
		}

		/// <summary>
		/// Table types are scripted through the table side's UDTT script, and alias types through
		/// the UDT side.
		/// </summary>
		public usc.ScriptClass GetScript()
		{
			if (IsTableType)
			{
				return TableProperties.GetUdttScript();
			}
			else
			{
				return UddtProperties.GetScript();
			}
		}

		public ScriptOptions ScriptOptions
		{
			get
			{
				if (IsTableType)
				{
					return TableProperties.ScriptOptions;
				}
				else
				{
					return UddtProperties.ScriptOptions;
				}
			}
		}

	} //UddtCommon
} //namespace
