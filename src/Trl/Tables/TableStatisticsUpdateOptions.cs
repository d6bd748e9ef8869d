/*
 * Property-grid object for statistics update options: mode, sample number, unit and NORECOMPUTE.
 * The drop-down choices come from ModesList and UnitsList, which the editor attributes name. Both
 * lists build new virtual nodes on the parent's connection each time they are read. Number and
 * Unit are visible only when the mode's name equals SAMPLE, as CalculateVisible decides. Of all
 * the setters, only the Mode setter calls OnPropertiesUpdated.
 */
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	internal sealed class TableStatisticsUpdateOptions : BaseGlobalizedObject
	{
		#region Constructors

		public TableStatisticsUpdateOptions(ITrl stat)
		{
			// The parent supplies the connection for every virtual choice node.
			statParentTrl = stat;
		    //statistics options
		    //do not recompute this statistics
			_norecompute = false;
			// The defaults are: mode not specified, 10 PERCENT, automatic recompute left on.
			_mode = DefaultMode;
			_number = 10;
			_numberUnit = DefaultUnit;

			DefaultEditable = true;
			DefaultVisible = true;
		}

		#endregion Constructors

		#region Properties

		[Browsable(false)]
		public ITrl ModesList
		{
			get
			{
				var l = new TrlCollection();
				var modesList = new VirtualListTrl(statParentTrl.Connection);

				// Every getter returns a new VirtualChildTrl, so choices must be compared by Name
				// and not by reference, as CalculateVisible does.
				l.Add(DefaultMode);

				l.Add(new VirtualChildTrl(statParentTrl.Connection, "FULLSCAN"));
				l.Add(SampleMode);
				l.Add(new VirtualChildTrl(statParentTrl.Connection, "RESAMPLE"));

				modesList.Trls = l;
				return modesList;
			}
		}

		[Browsable(false)]
		public ITrl UnitsList
		{
			get
			{
				var l = new TrlCollection();
				var unitsList = new VirtualListTrl(statParentTrl.Connection);

				l.Add(DefaultUnit);
				l.Add(new VirtualChildTrl(statParentTrl.Connection, "ROWS"));

				unitsList.Trls = l;
				return unitsList;
			}
		}

		[Browsable(false)]
		public ITrl SampleMode
		{
			get
			{
				return new VirtualChildTrl(statParentTrl.Connection, "SAMPLE");
			}
		}

		[Browsable(false)]
		public ITrl DefaultMode
		{
			get
			{
				return new VirtualChildTrl(statParentTrl.Connection, SqlServer.Doe.Common.ConstStrings.NotSpecified); ;
			}
		}

		
		private ITrl DefaultUnit
		{
			get
			{
				return new VirtualChildTrl(statParentTrl.Connection, "PERCENT");
			}
		}

		

		#endregion Properties

		#region Properties(BROWSABLE)

		
		//this option specifies the statistics update mode that will be used 
        //when this object gets updated by automatic statistics update.
        [PropertyOrderAttribute(0)]
        [GlobalizedCategory("General")]
		[GlobalizedName("Update mode")]
		[Editor(typeof (TrlEditor), typeof (System.Drawing.Design.UITypeEditor))]
		[TrlEditor("ModesList", TrlDisplayType.DropDownList, true, false)]
		[Browsable(true)]
		public ITrl Mode
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _mode;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_mode = value;
                // Only this setter notifies, so changes to Unit, Number or NoRecompute alone raise
                // no update.
                OnPropertiesUpdated();                
			}
		}

		
		[GlobalizedName("Units")]
        [PropertyOrder(10)]
        [GlobalizedCategory("General")]
		[Editor(typeof (TrlEditor), typeof (System.Drawing.Design.UITypeEditor))]
		[TrlEditor("UnitsList", TrlDisplayType.DropDownList)]
		[Browsable(true)]
		public ITrl Unit
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _numberUnit;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_numberUnit = value;
			}
		}

        [PropertyOrder(20)]
        [GlobalizedCategory("General")]
		[GlobalizedName("Number")]
		[Browsable(true)]
		public int Number
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _number;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Negative input is stored as 0; for example, -5 becomes 0 and 25 stays 25.
				_number = value >= 0 ? value : 0;
			}
		}
		
		
		//Specifies the statistics are not to be automatically recomputed
        [PropertyOrder(100)]
        [GlobalizedCategory("General")]
		[GlobalizedName("NORECOMPUTE")]
		[Browsable(true)]
		public bool NoRecompute
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _norecompute;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_norecompute = value;
			}
		}

		

		#endregion Properties (BROWSABLE)

		#region Methods

		protected override void CalculateVisible()
		{
			// For example, mode SAMPLE shows Number and Unit, while FULLSCAN, RESAMPLE or the
			// not-specified default hides both.
			SetVisible("Number", Mode.Name == SampleMode.Name);
			SetVisible("Unit", Mode.Name == SampleMode.Name);
		}

		#endregion Methods

		#region Data

		private readonly ITrl statParentTrl;
		private ITrl _mode;
		private bool _norecompute;
		private int _number;
		private ITrl _numberUnit;

		#endregion Data
	}
}
