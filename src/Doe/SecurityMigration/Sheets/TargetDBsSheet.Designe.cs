/*
 * Declares the designer-built layout of the target-database sheet: an object-selection control and
 * a label, whose settings come from resources. It also declares the column identifiers, whose
 * attributes supply the column captions. The two public events keep their handlers in the
 * component's Events list under static keys. The main part of the class raises these handlers when
 * the inner selection control fires the matching events.
 */
namespace Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets
{
	partial class TargetDBsSheet
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The order of the members fixes the column order. InitializeTreeColumns builds one column
		/// per member in declaration order, and each member's name becomes a column field name
		/// passed to the selection control.
		/// </summary>
		private enum ColumnID
		{
			[Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute("Check State")]
			CheckState,
			[Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute("Name")]
			Name
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetDBsSheet));
            this._objectSelectionControl = new ObjectSelectionControl();
            this.labelControlTarget = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this._objectSelectionControl)).BeginInit();
            this.SuspendLayout();
            // 
            // _objectSelectionControl
            // 
            resources.ApplyResources(this._objectSelectionControl, "_objectSelectionControl");
            this.helpTopicProvider.SetHelpFile(this._objectSelectionControl, "");
            this.helpTopicProvider.SetHelpTopic(this._objectSelectionControl, "");
            this._objectSelectionControl.Name = "_objectSelectionControl";
            // 
            // labelControlTarget
            // 
            this.helpTopicProvider.SetHelpFile(this.labelControlTarget, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControlTarget, "");
            resources.ApplyResources(this.labelControlTarget, "labelControlTarget");
            this.labelControlTarget.Name = "labelControlTarget";
            // 
            // TargetDBsSheet
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlTarget);
            this.Controls.Add(this._objectSelectionControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TargetDBsSheet";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this._objectSelectionControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        /// <summary>
        /// Each static object serves only as a unique key into Events. All instances share the keys
        /// but keep separate handler lists.
        /// </summary>
        private static readonly object s_oNeedLoadBranchEvent = new object();
        private static readonly object s_oTreeCheckedStateChangedEvent = new object();
        private ObjectSelectionControl _objectSelectionControl;
        private DevExpress.XtraEditors.LabelControl labelControlTarget;
        private DevExpress.XtraTreeList.Columns.TreeListColumn[] _atreeListColumns; 

        /// <summary>
        /// Occures when need to load object's branch.
        /// </summary>
        public event DevExpress.XtraTreeList.BeforeExpandEventHandler NeedLoadBranch
        {
            add 
            {
                Events.AddHandler(s_oNeedLoadBranchEvent, value);
            }
            remove
            {
                Events.RemoveHandler(s_oNeedLoadBranchEvent, value);
            }
        }

        public event DevExpress.XtraTreeList.NodeEventHandler TreeCheckedStateChanged
        {
            add
            {
                Events.AddHandler(s_oTreeCheckedStateChangedEvent, value);
            }
            remove
            {
                Events.RemoveHandler(s_oTreeCheckedStateChangedEvent, value);
            }
        }

	}
}
