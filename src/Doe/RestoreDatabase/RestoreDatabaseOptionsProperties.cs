/*
 * Keeps the LiteSpeed options of a restore operation for a property grid. LoadDateForLiteSpeed
 * checks whether LiteSpeed is installed and, if so, lists the server's processors. UpdateBySources
 * switches LiteSpeed on only when every source backup was made with it. ListProcessors links the
 * processor list to CPUAffinity by turning the checked processors into a bit mask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
	//
	//Общий класс, в котором храним список всевозможных настроек для операции Restore
	//
	public sealed class RestoreDatabaseOptionsProperties : BaseGlobalizedObject
	{
		#region Fields

		private ITrl _trl;
		private bool _lsInstall;
		private bool _useLiteSpeed;
		private EnumLoggingLevel _loggingLevel = EnumLoggingLevel.Verbose;
		private bool _allProcessors = true;
		private int _cpuAffinity;
		private List<RestoreDatabaseProcessorProperties> _listProcessors = new List<RestoreDatabaseProcessorProperties>();

		#endregion

		#region Constructors

		public RestoreDatabaseOptionsProperties(ITrl trl)
		{
			_trl = trl;
		}

		#endregion

		#region Properties

		[TypeConverter(typeof (BoolConverter))]
		[Editor(typeof (BoolEditor), typeof (UITypeEditor))]
		[PropertyOrder(0)]
		[GlobalizedCategory("Restore With LiteSpeed")]
		[GlobalizedName("Use LiteSpeed")]
		public bool UseLiteSpeed
		{
			get { return _useLiteSpeed; }
			set
			{
				_useLiteSpeed = value;
				OnPropertiesUpdated(this, EventArgs.Empty);
			}
		}

		[GlobalizedName("Logging level")]
		[GlobalizedCategory("Restore With LiteSpeed")]
		[PropertyOrder(20)]
		public EnumLoggingLevel LoggingLevel
		{
			get { return _loggingLevel; }
			set { _loggingLevel = value; }
		}

		[GlobalizedCategory("Restore With LiteSpeed")]
		[PropertyOrder(30)]
		[GlobalizedName("All processors")]
		[Editor(typeof (BoolEditor), typeof (UITypeEditor))]
		[TypeConverter(typeof (BoolConverter))]
		public bool AllProcessors
		{
			get { return _allProcessors; }
			set
			{
				_allProcessors = value;
				OnPropertiesUpdated(this, EventArgs.Empty);
			}
		}

		[GlobalizedCategory("Restore With LiteSpeed")]
		[GlobalizedName("Processors")]
		[Editor(typeof (RestoreDatabaseProcessorsEditor), typeof (UITypeEditor))]
		[PropertyOrder(40)]
		[TypeConverter(typeof (EditorDataConverterWValidation))]
		public EditorData ListProcessors
		{
			// The grid sees only the mask as text, for example "5"; the list itself is held in
			// Processors.
			get { return new EditorData {ObjectValue = CPUAffinity.ToString()}; }
			set
			{
				// Only a list value is applied, and any other ObjectValue is ignored. A mask of 0
				// means all or none of the processors are checked, so the setting falls back to
				// all processors.
				if (value.ObjectValue is List<RestoreDatabaseProcessorProperties>)
				{
					_listProcessors = (List<RestoreDatabaseProcessorProperties>) value.ObjectValue;
					CPUAffinity = GetBitMaskProcessors();
					if (CPUAffinity == 0)
					{
						AllProcessors = true;
					}
				}
			}
		}

		[Browsable(false)]
		public bool LSInstall
		{
			get { return _lsInstall; }
			set { _lsInstall = value; }
		}

		[Browsable(false)]
		public int CPUAffinity
		{
			get { return _cpuAffinity; }
			set { _cpuAffinity = value; }
		}

		[Browsable(false)]
		public List<RestoreDatabaseProcessorProperties> Processors
		{
			get { return _listProcessors; }
			set { _listProcessors = value; }
		}

		public ITrl Trl
		{
			get { return _trl; }
			set { _trl = value; }
		}
		#endregion
		#region Methods

		protected override void CalculateEditable()
		{
			// UseLiteSpeed is read-only in the grid and is set by UpdateBySources.
			SetEditable("UseLiteSpeed", false);
			SetEditable("LoggingLevel", true);
			SetEditable("CPUAffinity", true);
			SetEditable("AllProcessors", true);
			SetEditable("ListProcessors", true);
		}

		protected override void CalculateVisible()
		{
			SetVisible("UseLiteSpeed", true);
			// The LiteSpeed details appear only when LiteSpeed is installed and in use. The
			// processor list also needs all processors to be switched off.
			SetVisible("LoggingLevel", _lsInstall&&_useLiteSpeed);
			SetVisible("AllProcessors", _lsInstall&&_useLiteSpeed);
			SetVisible("ListProcessors", _lsInstall&&_useLiteSpeed&&!_allProcessors);
		}

		public void LoadDateForLiteSpeed()
		{
			// Cleared first so that a failed lookup leaves LiteSpeed marked as not installed.
			_lsInstall = false;
			RestoreDatabaseLiteSpeedInfoTrl infoTlr = RestoreDatabaseLiteSpeedInfoTrl.GetRestoreDatabaseLiteSpeedInfoTrl(Trl.Connection);
			_lsInstall = infoTlr.Installed;
			if (_lsInstall)
			{
				GetListProcessorsMSSQLServer();
			}
		}

		public void UpdateBySources(IEnumerable<RestoreDatabaseSourceProperties> ieSourceProperties)
		{
			// An empty source list gives false, because Any returns false before All, which would
			// be true on an empty sequence, is reached. The setter then raises the update
			// notification.
			UseLiteSpeed = (LSInstall && ieSourceProperties.Any() && ieSourceProperties.All(sourcePropertiesPar => sourcePropertiesPar.LiteSpeedBackup));
		}

		private void GetListProcessorsMSSQLServer()
		{
			RestoreDatabaseServerInfoTrl infoTlr = RestoreDatabaseServerInfoTrl.GetRestoreDatabaseServerInfoTrl(Trl.Location,Trl.Connection);
			for (int i = 0; i < infoTlr.CountProcessors; i++)
			{
				// Names run from CPU 0 to CPU n-1 for a server reporting n processors.
				_listProcessors.Add(new RestoreDatabaseProcessorProperties(string.Format("CPU {0}", i)));
			}
		}

		/// <summary>
		/// Sets bit i for each checked processor at position i. With four processors and the first
		/// and third checked, the mask is 1 | 4 = 5. Positions 32 and above add nothing, and 0 is
		/// returned when every processor is checked.
		/// </summary>
		private int GetBitMaskProcessors()
		{
			int i = 0;
			int BitMaskProcessors = 0;
			bool AllChecked = true;
			foreach (RestoreDatabaseProcessorProperties processor in _listProcessors)
			{
				if (processor.Use)
				{
					BitMaskProcessors = BitMaskProcessors | (i < 32 ? 1 << i : 0);
				}
				else
				{
					AllChecked = false;
				}
				i++;
			}
			if (AllChecked)
			{
				return 0;
			}
			else
			{
				return BitMaskProcessors;
			}
		}

		#endregion
	}
}
