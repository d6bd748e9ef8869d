using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
	/// <summary>
	/// Page of the shrink dialog: the space figures and the shrink options of a database or of a
	/// database file, in a property grid.
	/// </summary>
	internal sealed class ShrinkOptionsControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
	{
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl _labelOptions;
		private BasePropertyGrid _basePropertyGrid;

		public ShrinkOptionsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the options for shrinking a whole database.
		/// </summary>
		public void Initialize(DatabaseShrinkProperties databaseShrinkProperties)
		{
			_labelOptions.Text = Global.GetString(typeof(ShrinkOptionsControl), "Shrink database options:");
			_basePropertyGrid.SelectedObject = databaseShrinkProperties;
		}

		/// <summary>
		/// Shows the options for shrinking one database file; the target size is checked as it is
		/// typed.
		/// </summary>
		public void Initialize(FileShrinkProperties fileShrinkProperties)
		{
			_labelOptions.Text = Global.GetString(typeof(ShrinkOptionsControl), "Shrink file options:");
			fileShrinkProperties.ActivatePropertiesValidator();
			_basePropertyGrid.SelectedObject = fileShrinkProperties;
		}

		[Browsable(false)]
		public BasePropertyGrid PropertyGrid
		{
			get { return _basePropertyGrid; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this._labelOptions = new DevExpress.XtraEditors.LabelControl();
			this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.SuspendLayout();
			// 
			// _labelOptions
			// 
			this._labelOptions.Dock = System.Windows.Forms.DockStyle.Top;
			this._labelOptions.Name = "_labelOptions";
			this._labelOptions.Size = new System.Drawing.Size(450, 18);
			// 
			// _basePropertyGrid
			// 
			this._basePropertyGrid.BackColor = System.Drawing.Color.Transparent;
			this._basePropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this._basePropertyGrid.HelpVisible = true;
			this._basePropertyGrid.Name = "_basePropertyGrid";
			this._basePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this._basePropertyGrid.ToolbarVisible = false;
			// 
			// ShrinkOptionsControl
			// 
			this.Controls.Add(this._basePropertyGrid);
			this.Controls.Add(this._labelOptions);
			this.Name = "ShrinkOptionsControl";
			this.Size = new System.Drawing.Size(450, 350);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
