namespace Quest.Toad.SqlServer.Doe.Tables.Columns
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Quest.Toad.Controls;
    using Quest.Toad.Gui.Confirmations;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Common.Base.XtraEditors;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.DataTypes;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Tables.Constraints;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;


    public sealed partial class ColumnsControl : BaseControl
    {
        /// <summary>
        /// The components.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The panel 2.
        /// </summary>
        private Panel panel2;

        /// <summary>
        /// The lpg.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpg;

        /// <summary>
        /// The panel 1.
        /// </summary>
        private Panel panel1;

        /// <summary>
        /// The grid.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl grid;

        /// <summary>
        /// The global image list manager.
        /// </summary>
        private Quest.Toad.Controls.GlobalImageListManager globalImageListManager;

        /// <summary>
        /// The simple button down.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButtonDown;

        /// <summary>
        /// The simple button up.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButtonUp;

        /// <summary>
        /// The button add column.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton buttonAddColumn;

        /// <summary>
        /// The button remove column.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton buttonRemoveColumn;
        

        /// <summary>
        /// The button set pr key.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton buttonSetPrKey;

        /// <summary>
        /// The column label.
        /// </summary>
        private ToadLabel columnLabel;

        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl splitter1;

        private Panel panel3;

        private Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl splitter2;

        private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid lpg2;

        private Panel panel4;

        /// <summary>
        /// The InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsControl));
            this.panel2 = new Panel();
            this.lpg = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.panel1 = new Panel();
            this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.panel4 = new Panel();
            this.buttonSetPrKey = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonDown = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonUp = new DevExpress.XtraEditors.SimpleButton();
            this.buttonAddColumn = new DevExpress.XtraEditors.SimpleButton();
            this.buttonRemoveColumn = new DevExpress.XtraEditors.SimpleButton();
            this.columnLabel = new ToadLabel();
            this.globalImageListManager = new Quest.Toad.Controls.GlobalImageListManager(this.components);
            this.splitter1 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();

            this.panel3 = new Panel();
            this.lpg2 = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.splitter2 = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            this.panel2.BackColor = Color.Transparent;
            this.panel2.Controls.Add(this.lpg);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.BackColor = Color.Transparent;
            resources.ApplyResources(this.lpg, "lpg");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            this.lpg.ToolbarVisibleWithoutFail = false;
            this.lpg.PropertyValueChanged += new PropertyValueChangedEventHandler(this.lpg_PropertyValueChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = Color.Transparent;
            this.panel1.Controls.Add(this.grid);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.columnLabel);
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            this.grid.AllowCustomEditorsForNonFastTableDataSource = true;
            this.grid.AllowDeleteRow = false;
            this.grid.AllowInsertRow = false;
            this.grid.AllowSendToLocalStorage = true;
            this.grid.AllowSendToVisualization = true;
            this.grid.AllowTransformAndCleanse = true;
            this.grid.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("grid.Appearance.BackColor")));
            this.grid.Appearance.Options.UseBackColor = true;
            this.grid.AutoValidate = AutoValidate.Disable;
            this.grid.ConfirmationRowDeletion = false;
            resources.ApplyResources(this.grid, "grid");
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.ResetPropertyEditableOnThis = null;
            this.grid.ShowContextMenu = false;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.UseEmbeddedNavigator = true;
            this.grid.KeyDeletePressed += this.grid_KeyDeletePressed;
            this.grid.KeyInsertPressed += this.grid_KeyInsertPressed;
            ////
            //// panel4
            ////

            this.panel4.Controls.Add(this.buttonSetPrKey);
            this.panel4.Controls.Add(this.simpleButtonDown);
            this.panel4.Controls.Add(this.simpleButtonUp);
            this.panel4.Controls.Add(this.buttonAddColumn);
            this.panel4.Controls.Add(this.buttonRemoveColumn);

            resources.ApplyResources(this.panel4, "panel4");
            this.helpTopicProvider.SetHelpFile(this.panel4, "");
            this.helpTopicProvider.SetHelpTopic(this.panel4, "");
            this.panel4.Name = "panel4";
            resources.ApplyResources(this.buttonSetPrKey, "buttonSetPrKey");
            this.globalImageListManager.SetGlobalImages(this.buttonSetPrKey, null);
            this.helpTopicProvider.SetHelpFile(this.buttonSetPrKey, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonSetPrKey, "");
            this.buttonSetPrKey.Name = "buttonSetPrKey";
            this.buttonSetPrKey.Click += this.buttonSetPrKey_Click;
            // 
            // simpleButtonDown
            // 
            resources.ApplyResources(this.simpleButtonDown, "simpleButtonDown");
            this.globalImageListManager.SetGlobalImages(this.simpleButtonDown, new[] { "ImageList" });
            this.helpTopicProvider.SetHelpFile(this.simpleButtonDown, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonDown, "");
            this.simpleButtonDown.ImageIndex = 26;
            this.simpleButtonDown.ImageLocation = DevExpress.XtraEditors.ImageLocation.LeftCenter;
            this.simpleButtonDown.Name = "simpleButtonDown";
            this.simpleButtonDown.Click += this.simpleButtonDown_Click;
            // 
            // simpleButtonUp
            // 
            resources.ApplyResources(this.simpleButtonUp, "simpleButtonUp");
            this.globalImageListManager.SetGlobalImages(this.simpleButtonUp, new[] { "ImageList" });
            this.helpTopicProvider.SetHelpFile(this.simpleButtonUp, "");
            this.helpTopicProvider.SetHelpTopic(this.simpleButtonUp, "");
            this.simpleButtonUp.ImageIndex = 25;
            this.simpleButtonUp.ImageLocation = DevExpress.XtraEditors.ImageLocation.LeftCenter;
            this.simpleButtonUp.Name = "simpleButtonUp";
            this.simpleButtonUp.Click += this.simpleButtonUp_Click;

            // 
            // buttonAddColumn
            // 

            resources.ApplyResources(this.buttonAddColumn, "buttonAddColumn");
            this.globalImageListManager.SetGlobalImages(this.buttonAddColumn, null);
            this.helpTopicProvider.SetHelpFile(this.buttonAddColumn, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonAddColumn, "");
            this.buttonAddColumn.Name = "buttonAddColumn";
            this.buttonAddColumn.Click += this.buttonAddColumn_Click;

            // 
            // buttonRemoveColumn
            // 
            resources.ApplyResources(this.buttonRemoveColumn, "buttonRemoveColumn");
            this.globalImageListManager.SetGlobalImages(this.buttonRemoveColumn, null);
            this.helpTopicProvider.SetHelpFile(this.buttonRemoveColumn, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonRemoveColumn, "");
            this.buttonRemoveColumn.Name = "buttonRemoveColumn";
            this.buttonRemoveColumn.Click += this.buttonRemoveColumn_Click;
            // 
            // columnLabel
            // 
            resources.ApplyResources(this.columnLabel, "columnLabel");
            this.globalImageListManager.SetGlobalImages(this.columnLabel, null);
            this.helpTopicProvider.SetHelpFile(this.columnLabel, "");
            this.helpTopicProvider.SetHelpTopic(this.columnLabel, "");
            this.columnLabel.Name = "columnLabel";
            // 
            // splitter1
            // 
            this.splitter1.AnimationDelay = 20;
            this.splitter1.AnimationStep = 20;
            this.splitter1.BackColor = SystemColors.Control;
            this.splitter1.BorderStyle3D = Border3DStyle.RaisedOuter;
            this.splitter1.CollapseEnabled = true;
            this.splitter1.Control1 = this.panel1;
            this.splitter1.Control2 = this.panel2;
            this.splitter1.ControlHost = this;
            this.splitter1.ControlToHide = this.panel2;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter1, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter1, "");
            this.splitter1.HotColor = Color.Lavender;
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            this.splitter1.UseAnimations = false;
            this.splitter1.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            
            // panel 3
            this.panel3.BackColor = Color.Transparent;
            this.panel3.Controls.Add(this.lpg2);
            resources.ApplyResources(this.panel3, "panel3");
            this.helpTopicProvider.SetHelpFile(this.panel3, "");
            this.helpTopicProvider.SetHelpTopic(this.panel3, "");
            this.panel3.Name = "panel3";
            this.helpTopicProvider.SetHelpFile(this.lpg2, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg2, "");
            this.lpg2.BackColor = Color.Transparent;
            resources.ApplyResources(this.lpg2, "lpg2");
            this.lpg2.Name = "lpg2";
            this.lpg2.PropertySort = PropertySort.Categorized;
            this.lpg2.ToolbarVisible = false;
            this.lpg2.ToolbarVisibleWithoutFail = false;            

            //splitter2
            this.splitter2.AnimationDelay = 20;
            this.splitter2.AnimationStep = 20;
            this.splitter2.BackColor = SystemColors.Control;
            this.splitter2.BorderStyle3D = Border3DStyle.RaisedOuter;
            this.splitter2.CollapseEnabled = true;
            this.splitter2.Control1 = this.panel3;
            this.splitter2.Control2 = this.panel1;
            this.splitter2.ControlHost = this;
            this.splitter2.ControlToHide = this.panel3;
            resources.ApplyResources(this.splitter2, "splitter2");
            this.splitter2.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter2, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter2, "");
            this.splitter2.HotColor = Color.Lavender;
            this.splitter2.Name = "splitter1";
            this.splitter2.TabStop = false;
            this.splitter2.UseAnimations = false;
            this.splitter2.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            
            // 
            // ColumnsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel2);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ColumnsControl";
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
