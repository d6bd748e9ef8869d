/*
 * Options for dropping or renaming a database, shown in a property grid through the globalized
 * attributes. The drop/rename state and the snapshot flag are hidden from the grid. They only
 * steer which of the visible options CalculateVisible shows.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DatabaseDropOptions: Quest.Toad.SqlServer.Doe.Base.BaseGlobalizedObject
	{
		/// <summary>
		/// These strings must match the property names exactly, since SetVisible finds each
		/// property by this name.
		/// </summary>
		public const string DropHistory_PropertyName = "DropHistory";
		public const string DropSnapshots_PropertyName = "DropSnapshots";
		
		#region DropHistory
		/// <summary>
		/// Both delete options start switched on, while CloseConnections starts switched off.
		/// </summary>
		private bool dropHistory = true;
		[PropertyOrder(0)]
		[GlobalizedCategory( "General")]
		[GlobalizedName( "Delete backup and restore information" )]
		[GlobalizedDescription( "Delete backup and restore information for database.")]
		[System.ComponentModel.Browsable(true)]
		public bool DropHistory
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.dropHistory; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this.dropHistory = value; }
		}
		#endregion

		#region DropSnapshots
		private bool dropSnapshots = true;
		[PropertyOrder(0)]
		[GlobalizedCategory( "General")]
		[GlobalizedName( "Delete snapshots" )]
		[GlobalizedDescription( "Delete snapshots for database if available.")]
		[System.ComponentModel.Browsable(true)]
		public bool DropSnapshots
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.dropSnapshots; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this.dropSnapshots = value; }
		}
		#endregion

		#region CloseConnections
		private bool closeConnections;
		[PropertyOrder(0)]
		[GlobalizedCategory( "General")]
		[GlobalizedName( "Set database single user mode" )]
		[System.ComponentModel.Browsable(true)]
		public bool CloseConnections
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.closeConnections; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this.closeConnections = value; }
		}
		#endregion

		#region IsSnapshot
		/// <summary>
		/// Hidden from the grid, this flag decides in CalculateVisible whether either delete option
		/// is shown at all.
		/// </summary>
		private bool isSnapshot;
		[System.ComponentModel.Browsable(false)]
		public bool IsSnapshot
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.isSnapshot; }
			[System.Diagnostics.DebuggerStepThrough]
			set { this.isSnapshot = value; }
		}
		#endregion

		#region DropOrRenameState
		private EnumDropOrRenameState _dropOrRenameState;
		/// <summary>
		/// Get or set state - for drop or rename database.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public EnumDropOrRenameState DropOrRenameState
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _dropOrRenameState; }
			// The state is read by CalculateVisible, so this setter, unlike the plain ones, calls
			// OnPropertiesUpdated after storing the value.
			set
			{
				_dropOrRenameState = value;
				OnPropertiesUpdated();
			}
		}
		#endregion

		public DatabaseDropOptions(EnumDropOrRenameState dropOrRenameState)
		{
			// Set through the property rather than the field, so OnPropertiesUpdated runs during
			// construction as well.
			this.DropOrRenameState = dropOrRenameState;
			this.ScriptOptions.BatchSeparatorEnabled = false;
			this.DefaultEditable = true;
			this.DefaultVisible = true;
		}

		/// <summary>
		/// For a snapshot, both delete options are hidden. Otherwise DropHistory is shown, and
		/// DropSnapshots is shown only when dropping; for example, renaming a normal database shows
		/// DropHistory alone. CloseConnections is not touched here.
		/// </summary>
		protected override void CalculateVisible()
		{
			base.CalculateVisible();
			bool IsNotSnapshot = !this.IsSnapshot;
			this.SetVisible( DatabaseDropOptions.DropHistory_PropertyName, IsNotSnapshot );
			this.SetVisible( DatabaseDropOptions.DropSnapshots_PropertyName,
				( ( this.DropOrRenameState == EnumDropOrRenameState.Drop ) &&  IsNotSnapshot ) );
		}
	}
}
