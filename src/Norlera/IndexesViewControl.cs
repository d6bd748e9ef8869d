/*
 * A grid-based view of indexes that pairs the inherited list grid with a vertical property grid
 * for the index a trl points to. CheckControl is the entry point: it reuses an existing control
 * when the old and new trls match, and otherwise builds a new one. In both cases it calls
 * DisplayIndexProperties, which rebuilds the property categories and fields and binds them to a
 * properties table. The constructor moves the inherited grid into a panel. The toolbar, popup menu
 * and bar manager come from the property grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Norlera
{
	/// <summary>
	/// Provides a view for Index objects
	/// </summary>
    public sealed class IndexesViewControl : BaseGridViewControl
    {
    
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private Panel panel1;
        private Panel panel3;
        private Panel panel2;
        private LabelControl labelControl1;
        /// <summary>
        /// Filled by DisplayIndexProperties; its Categories, Fields and DataSource are replaced on
        /// every call.
        /// </summary>
        private BasePropertyViewControl verticalGrid;

        /// <summary>
        /// Builds the properties location from the trl's connection, schema, second and fourth
        /// Extra entries and database object, appends "/PROPERTIES", then lays out the grid for
        /// that source.
        /// </summary>
        private void DisplayIndexProperties(ShowTrl trlToCheck)
        {
            // CheckControl passes null when the trl is not a ShowTrl; the grid is then left as it
            // was.
            if (trlToCheck == null) return;

            string trl = IndexTrl.GetTrlLocation(trlToCheck.Connection, trlToCheck.Parser.Schema, 
                trlToCheck.Parser.Extra[1], trlToCheck.Parser.Extra[3], trlToCheck.Parser.DatabaseObject );

            IndexPropertiesTrl sourceTrl = new IndexPropertiesTrl( trl + "/" + "PROPERTIES", trlToCheck.Connection );
                     
            // Clearing both collections first keeps a reused control from stacking duplicate
            // categories and fields on each refresh.
            verticalGrid.Categories.Clear();
            verticalGrid.Fields.Clear();
            
            VerticalGridCategory descri = verticalGrid.Categories.Add(Global.GetString(typeof(IndexesViewControl), "Description"));
            VerticalGridCategory optionsCategory = verticalGrid.Categories.Add(Global.GetString(typeof(IndexesViewControl), "Options"));

            verticalGrid.Fields.Add("IndexID", descri);
            verticalGrid.Fields.Add("PK", optionsCategory);
            verticalGrid.Fields.Add("Name", descri);
            verticalGrid.Fields.Add("Schema", descri);

            verticalGrid.Fields.Add("create_date", descri);
            verticalGrid.Fields.Add("modify_date", descri);
            
            verticalGrid.Fields.Add("Unique", optionsCategory);
            verticalGrid.Fields.Add("IsUniqueConstraint", optionsCategory);
            verticalGrid.Fields.Add("TypeDescr", optionsCategory);

            // ColumnList is hidden in the source table itself through FastUtil, rather than simply
            // left out of the field list.
            FastUtil.HideColumn(sourceTrl.FastTable, "ColumnList" );
            verticalGrid.Fields.Add("PadIndex", optionsCategory);
            verticalGrid.Fields.Add("FillFactor", optionsCategory);
            verticalGrid.Fields.Add("IgnoreDuplKeys", optionsCategory);
            verticalGrid.Fields.Add("StatsNorecompute", optionsCategory);

            // The Storage category and its eight fields are added only when the connection is not
            // Azure.
            if (!Common.Utils.IsAzure(trlToCheck.Connection))
            {
                VerticalGridCategory storageCategory = verticalGrid.Categories.Add(Global.GetString(typeof(IndexesViewControl), "Storage"));
                verticalGrid.Fields.Add("StorageType", storageCategory);
                verticalGrid.Fields.Add("StorageName", storageCategory);
                verticalGrid.Fields.Add("PartitionColumn", storageCategory);
                verticalGrid.Fields.Add("PartitionFunction", storageCategory);
                verticalGrid.Fields.Add("PartitionBoundary", storageCategory);
                verticalGrid.Fields.Add("FStreamFilegroup", storageCategory);
                verticalGrid.Fields.Add("FStreamPartitionScheme", storageCategory);
                verticalGrid.Fields.Add("IndexSize", storageCategory);
            }
            verticalGrid.Fields.Add("Description", descri);
            verticalGrid.Fields.Add("FilterDefinition", optionsCategory);
            verticalGrid.Fields.Add("AllowPageLocks", optionsCategory);
            verticalGrid.Fields.Add("AllowRowLocks", optionsCategory);
            verticalGrid.Fields.Add("Enabled", optionsCategory);

            verticalGrid.VerticalGrid.DataSource = sourceTrl.FastTable;
        }

		/// <summary>
		/// Returns oldControl, refreshed, when it is an IndexesViewControl and the callback is the
		/// same. If neither trl is a BaseSqlTrl, the trl types must also match. If both are, they
		/// must be the same type with equal Statement. Any other combination gets a new control.
		/// </summary>
		public static IndexesViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
		{
			IndexesViewControl result = oldControl as IndexesViewControl;
			if (result != null)
			{
				BaseSqlTrl oldSqlTrl = result.Trl as BaseSqlTrl;
				BaseSqlTrl newSqlTrl = trl as BaseSqlTrl;
				//check if sql trls statements are equal also
				if (oldSqlTrl == null && newSqlTrl == null)
				{
					// With no SQL trls on either side, reuse needs the same trl type and the
					// same callback; the refresh then shows the new trl.
					if (result.Trl != null && trl.GetType() == result.Trl.GetType() && result.CreateTrlCallback == createTrlCallback)
					{
						result.DisplayIndexProperties(trl as ShowTrl);
						return result;
					}
				}
				else if (oldSqlTrl != null && newSqlTrl != null && oldSqlTrl.GetType() == newSqlTrl.GetType()
					&& oldSqlTrl.Statement == newSqlTrl.Statement 
					&& result.CreateTrlCallback == createTrlCallback)
				{
					result.DisplayIndexProperties(newSqlTrl as ShowTrl);
					return result;
				}
			}
			// Reached when there is no reusable old control; the new control is filled the same
			// way as a reused one.
			result = new IndexesViewControl(trl, createTrlCallback);
			result.DisplayIndexProperties(trl as ShowTrl);
			return result;
		}
	
		public IndexesViewControl(ITrl trl, CreateTrlCallback createTrl) : base(createTrl)
		{
			//
			// Required for Windows Form Designer support
			//
            InitializeComponent();

            // Rehosts the inherited grid: it is removed from this control's collection and docked
            // to fill panel3. panel1, which holds panel3 and panel2, then fills the space the
            // other docked children leave.
            panel1.BringToFront();
            Controls.Remove(grid);
            panel3.Controls.Add(grid);
            grid.Dock = DockStyle.Fill;
            panel1.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on explicit disposal; the base call runs in
			// both cases.
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IndexesViewControl));
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.verticalGrid = new BasePropertyViewControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.helpTopicProvider.SetHelpFile(this.grid, resources.GetString("grid.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.grid, resources.GetString("grid.HelpTopic"));
            resources.ApplyResources(this.grid, "grid");
            // 
            // splitterControl1
            // 
            this.helpTopicProvider.SetHelpFile(this.splitterControl1, resources.GetString("splitterControl1.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.splitterControl1, resources.GetString("splitterControl1.HelpTopic"));
            resources.ApplyResources(this.splitterControl1, "splitterControl1");
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.TabStop = false;
            // 
            // verticalGrid
            // 
            this.verticalGrid.Connection = null;
            this.verticalGrid.DefaultCategory = null;
            this.helpTopicProvider.SetHelpFile(this.verticalGrid, resources.GetString("verticalGrid.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.verticalGrid, resources.GetString("verticalGrid.HelpTopic"));
            resources.ApplyResources(this.verticalGrid, "verticalGrid");
            this.verticalGrid.InvocationPoint = null;
            this.verticalGrid.MinimumSize = new System.Drawing.Size(400, 100);
            this.verticalGrid.Name = "verticalGrid";
            this.verticalGrid.Trl = null;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.helpTopicProvider.SetHelpFile(this.panel1, resources.GetString("panel1.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.panel1, resources.GetString("panel1.HelpTopic"));
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            this.helpTopicProvider.SetHelpFile(this.panel3, resources.GetString("panel3.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.panel3, resources.GetString("panel3.HelpTopic"));
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.labelControl1);
            this.helpTopicProvider.SetHelpFile(this.panel2, resources.GetString("panel2.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.panel2, resources.GetString("panel2.HelpTopic"));
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // labelControl1
            // 
            this.helpTopicProvider.SetHelpFile(this.labelControl1, resources.GetString("labelControl1.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.labelControl1, resources.GetString("labelControl1.HelpTopic"));
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // IndexesViewControl
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.verticalGrid);
            this.helpTopicProvider.SetHelpFile(this, resources.GetString("$this.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this, resources.GetString("$this.HelpTopic"));
            this.Name = "IndexesViewControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.verticalGrid, 0);
            this.Controls.SetChildIndex(this.grid, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            
        }
		#endregion

        #region Properties

        /// <summary>
        /// Toolbar, PopupMenu and BarManager all return the property grid's own, so hosts get its
        /// bars rather than ones belonging to the list grid.
        /// </summary>
        public override Bar Toolbar
        {
            get { return verticalGrid.Toolbar; }
        }

        public override PopupMenu PopupMenu
        {
            get { return verticalGrid.PopupMenu; }
        }

        public override BarManager BarManager
        {
            get { return verticalGrid.BarManager; }
        }

        #endregion
    }
}
