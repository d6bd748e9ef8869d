/*
 * Property-grid object holding LiteSpeed backup settings for a BackupDatabaseGeneralProperties
 * parent: priority, threads, logging level, throttle, transfer size, buffers and processor
 * affinity. Numeric settings are stored as ints and edited through string properties validated by
 * DoeUtils. The throttle is offered as a drop-down from 0 to 100, and the chosen processor list is
 * folded into the CPUAffinity bit mask. Setting Enabled, UseLiteSpeed or BackupType recomputes
 * which properties are visible and editable. These setters and AllProcessors also notify both this
 * object and the parent. Clone copies the field values but shares the processor list and throttle
 * editor data with the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
	public class BackupLiteSpeedAdvancedOptions : BaseGlobalizedObject, ICloneable
	{
		/// <summary>
		/// Parent receives OnPropertiesUpdated after changes, and its BackupType decides whether
		/// UseOlarMap is editable.
		/// </summary>
		private BackupDatabaseGeneralProperties m_parent;

		private bool m_enabled = true;
		private EnumLiteSpeedPriority _priority;
		private int _backupThreads;
		private EnumLoggingLevel _loggingLevel;
		private int _throttle;
		private int _maxTransferSize;
		private int _bufferCount;
		private int _cpuAffinity;
		private bool m_useLiteSpeed;
		private bool _useOlarMap;
		private bool _allProcessors;
		private List<RestoreDatabaseProcessorProperties> _listProcessors;
		private EditorData _throttleData;
		private EnumBackupType _backupType;

		/// <summary>
		/// Defaults: Normal priority, 0 threads, CrashDump logging, throttle 100, transfer size
		/// 1048576 (1024 × 1024), 20 buffers, affinity 0 with all processors selected.
		/// </summary>
		public BackupLiteSpeedAdvancedOptions(BackupDatabaseGeneralProperties parent)
		{
			m_parent = parent;

			_priority = EnumLiteSpeedPriority.Normal;
			_backupThreads = 0;
			_loggingLevel = EnumLoggingLevel.CrashDump;
			_throttle = 100;
			_maxTransferSize = 1048576;
			_bufferCount = 20;
			_cpuAffinity = 0;
			_allProcessors = true;

			_listProcessors = new List<RestoreDatabaseProcessorProperties>();
		}

		#region Properties

		[GlobalizedCategory("Backup with LiteSpeed")]
		[DefaultValue(0)]
		[PropertyOrder(25)]
		[GlobalizedName("Priority")]
		public EnumLiteSpeedPriority Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		[Browsable(false)]
		public int BackupThreads
		{
			get { return _backupThreads; }
			set { _backupThreads = value; }
		}

		[GlobalizedCategory("Backup with LiteSpeed")]
		[PropertyOrder(30)]
		[GlobalizedName("Backup threads")]
		public string BackupThreadsStr
		{
			get { return _backupThreads.ToString(); }
			set
			{
				// The lower bound is 0 here, while MaxTransferSizeStr and BufferCountStr require
				// at least 1. The current text and current value are handed to both helpers.
				string toNumber = DoeUtils.ValidateInteger(value, 0, Int32.MaxValue, BackupThreadsStr, BackupThreadsStr);
				BackupThreads = DoeUtils.ConvertToInt(toNumber, _backupThreads);
			}
		}

		[GlobalizedCategory("Backup with LiteSpeed")]
		[PropertyOrder(35)]
		[GlobalizedName("Logging level")]
		public EnumLoggingLevel LoggingLevel
		{
			get { return _loggingLevel; }
			set { _loggingLevel = value; }
		}

		[PropertyOrder(37)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Optimize object level recovery speed")]
		[Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter))]
		public bool UseOlarMap
		{
			get { return _useOlarMap; }
			set { _useOlarMap = value; }
		}

		[GlobalizedName("Throttle")]
		[DefaultValue(100)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
		[PropertyOrder(40)]
		public EditorData ThrottleData
		{
			get
			{
				// Built lazily once with the 11 choices "0", "10", … "100", preselecting the
				// current throttle; later reads return the same cached object.
				if (_throttleData == null)
				{
					_throttleData = new EditorData();

					_throttleData.ValuesList = new ArrayList();
					for (Int32 i = 0; i <= 100; i += 10)
					{
						_throttleData.ValuesList.Add(i.ToString());
					}
					_throttleData.ToStringValue = _throttle.ToString();
					_throttleData.ObjectValue = _throttle.ToString();
				}
				return _throttleData;
			}
			set
			{
				// ObjectValue must be a numeric string; the cast and Int32.Parse throw otherwise.
				// Only a changed value refreshes the cached _throttleData; the incoming EditorData
				// object itself is not kept.
				Int32 val = Int32.Parse((String)value.ObjectValue);
				if (_throttle != val)
				{
					_throttle = val;
					_throttleData.ToStringValue = _throttle.ToString();
					_throttleData.ObjectValue = _throttle.ToString();
				}
			}
		}

		[Browsable(false)]
		public int MaxTransferSize
		{
			get { return _maxTransferSize; }
			set { _maxTransferSize = value; }
		}

		[DefaultValue(1048576)]
		[PropertyOrder(50)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Max transfer size")]
		public string MaxTransferSizeStr
		{
			get { return MaxTransferSize.ToString(); }
			set 
			{
				string toNumber = DoeUtils.ValidateInteger(value, 1, Int32.MaxValue, MaxTransferSizeStr, MaxTransferSizeStr);
				MaxTransferSize = DoeUtils.ConvertToInt(toNumber, _maxTransferSize);
			}
		}

		[Browsable(false)]
		public int BufferCount
		{
			get { return _bufferCount; }
			set { _bufferCount = value; }
		}

		[DefaultValue(20)]
		[PropertyOrder(55)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Buffer count")]
		public string BufferCountStr
		{
			get { return BufferCount.ToString(); }
			set 
			{
				string toNumber = DoeUtils.ValidateInteger(value, 1, Int32.MaxValue, BufferCountStr, BufferCountStr);
				BufferCount = DoeUtils.ConvertToInt(toNumber, _bufferCount);
			}
		}

		[Browsable(false)]
		[GlobalizedName("CPU affinity")]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[PropertyOrder(60)]
		public int CPUAffinity
		{
			get { return _cpuAffinity; }
			set { _cpuAffinity = value; }
		}

		[PropertyOrder(65)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("All processors")]
		[Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter))]
		public bool AllProcessors
		{
			get { return _allProcessors; }
			set
			{
				// Changing this setting notifies this object and the parent; visibility and
				// editability are recomputed only by the Enabled, UseLiteSpeed and BackupType
				// setters.
				_allProcessors = value;

				OnPropertiesUpdated();

				m_parent.OnPropertiesUpdated();
			}
		}

		[PropertyOrder(70)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Processors")]
		[TypeConverter(typeof(EditorDataConverterWValidation))]
		[Editor(typeof(RestoreDatabaseProcessorsEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public EditorData ListProcessors
		{
			get
			{
				// ObjectValue is overwritten on the next line, so the editor receives CPUAffinity
				// as text, e.g. "5" for processors 0 and 2.
				EditorData ed = new EditorData();
				ed.ObjectValue = _listProcessors;
				ed.ObjectValue = CPUAffinity.ToString();
				return ed;
			}
			set
			{
				// Only a processor list is accepted; any other ObjectValue leaves the settings
				// unchanged.
				if (value.ObjectValue is List<RestoreDatabaseProcessorProperties>)
				{
					_listProcessors = (List<RestoreDatabaseProcessorProperties>)value.ObjectValue;

					CPUAffinity = GetBitMaskProcessors();

					// A mask of 0 means every processor is used, so AllProcessors is switched on.
					if (CPUAffinity == 0)
					{
						AllProcessors = true;
					}
				}
			}
		}

		[PropertyOrder(75)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Processors")]
		public string ListProcessorsString
		{
			// Always returns an empty string; it is a read-only row that CalculateVisible shows in
			// place of ListProcessors.
			get { return String.Empty; }
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;

				CalculateVisible();
				CalculateEditable();

				OnPropertiesUpdated();
				m_parent.OnPropertiesUpdated();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseLiteSpeed
		{
			// True only when the options are enabled and LiteSpeed is selected; every editability
			// rule below depends on it.
			get { return (m_enabled && m_useLiteSpeed); }
			set
			{
				m_useLiteSpeed = value;

				CalculateVisible();
				CalculateEditable();

				OnPropertiesUpdated();
				m_parent.OnPropertiesUpdated();
			}
		}

		[Browsable(false)]
		public List<RestoreDatabaseProcessorProperties> Processors
		{
			get { return _listProcessors; }
			set { _listProcessors = value; }
		}

		[Browsable(false)]
		public int Throttle
		{
			// Read-only; the throttle changes only through the ThrottleData setter.
			get { return _throttle; }
		}

		[Browsable(false)]
		public EnumBackupType BackupType
		{
			get { return _backupType; }
			set 
			{ 
				_backupType = value;

				CalculateVisible();
				CalculateEditable();

				OnPropertiesUpdated();

				m_parent.OnPropertiesUpdated();
			}
		}

		#endregion Properties

		#region // methods

		/// <summary>
		/// Sets bit i for each used processor at position i and returns 0 when every processor is
		/// used, including an empty list. Example: Use flags true, false, true, false give 1 | 4 =
		/// 5.
		/// </summary>
		private int GetBitMaskProcessors()
		{
			int i = 0;
			int mask = 0;
			bool allUse = true;
			foreach (RestoreDatabaseProcessorProperties processor in _listProcessors)
			{
				if (processor.Use)
				{
					// Processors past the 32nd do not fit the int mask and are left out.
					mask = mask | (i < 32 ? 1 << i : 0);
				}
				else
				{
					allUse = false;
				}
				++i;
			}
			if (allUse)
			{
				// all processors to use
				return 0;
			}
			return mask;
		}

		protected override void CalculateEditable()
		{
			SetEditable("Priority", UseLiteSpeed);
			// Reads the parent's BackupType, not this object's, and locks the option for
			// transaction-log backups.
			SetEditable("UseOlarMap", UseLiteSpeed && m_parent.BackupType != EnumBackupType.TransactionLog);			
			SetEditable("BackupThreadsStr", UseLiteSpeed);
			SetEditable("LoggingLevel", UseLiteSpeed);
			SetEditable("ThrottleData", UseLiteSpeed);
			SetEditable("MaxTransferSizeStr", UseLiteSpeed);
			SetEditable("BufferCountStr", UseLiteSpeed);
			SetEditable("AllProcessors", UseLiteSpeed);
			// The processor list is editable only with LiteSpeed on and AllProcessors off.
			SetEditable("ListProcessors", UseLiteSpeed ? !_allProcessors : false);
			SetEditable("ListProcessorsString", false);

			base.CalculateEditable();
		}


		protected override void CalculateVisible()
		{
			SetVisible("Priority", true);
			SetVisible("UseOlarMap", true);
			SetVisible("BackupThreadsStr", true);
			SetVisible("LoggingLevel", true);
			SetVisible("ThrottleData", true);
			SetVisible("MaxTransferSizeStr", true);
			SetVisible("BufferCountStr", true);
			SetVisible("CPUAffinity", true);
			SetVisible("AllProcessors", true);
			// When enabled with LiteSpeed on, exactly one of the list and the placeholder row is
			// shown; with LiteSpeed off both are hidden. When disabled, only the placeholder is
			// shown.
			if (m_enabled)
			{
				SetVisible("ListProcessors", UseLiteSpeed ? !_allProcessors : false);
				SetVisible("ListProcessorsString", UseLiteSpeed ? _allProcessors : false);
			}
			else
			{
				SetVisible("ListProcessors", false);
				SetVisible("ListProcessorsString", true);
			}
			
			base.CalculateVisible();
		}

		public override string ToString()
		{
			// Returns empty text instead of the type name.
			return "";
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The object initializer assigns fields directly, so no setter runs and no
			// recalculation or notification happens. The processor list and throttle editor data
			// are shared by reference, so changes to their contents show in both copies.
			return new BackupLiteSpeedAdvancedOptions(m_parent)
			{
				m_enabled = this.m_enabled,
				m_useLiteSpeed = this.m_useLiteSpeed,
				_allProcessors = this._allProcessors,
				_backupThreads = this._backupThreads,
				_bufferCount = this._bufferCount,
				_cpuAffinity = this._cpuAffinity,
				_listProcessors = this._listProcessors,
				_loggingLevel = this._loggingLevel,
				_maxTransferSize = this._maxTransferSize,
				_priority = this._priority,
				_throttle = this._throttle,
				_useOlarMap = this._useOlarMap,
				_throttleData = this._throttleData
			};
		}

		#endregion
	}
}
