using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
namespace Quest.Toad.SqlServer.Norlera
{
    partial class FederationViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FederationViewControl));
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.panelBottom = new DevExpress.XtraEditors.PanelControl();
            this.toadGridControl1 = new Quest.Toad.Grid.ToadGridControl();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.federationChartControl = new Quest.Toad.SqlServer.Norlera.FederationChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            resources.ApplyResources(this.grid, "grid");
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.MinimumSize = new System.Drawing.Size(500, 100);
            // 
            // splitterControl1
            // 
            resources.ApplyResources(this.splitterControl1, "splitterControl1");
            this.helpTopicProvider.SetHelpFile(this.splitterControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.TabStop = false;
            // 
            // panelBottom
            // 
            this.panelBottom.AllowDrop = true;
            this.panelBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelBottom.Controls.Add(this.federationChartControl);
            this.panelBottom.Controls.Add(this.toadGridControl1);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.helpTopicProvider.SetHelpFile(this.panelBottom, "");
            this.helpTopicProvider.SetHelpTopic(this.panelBottom, "");
            this.panelBottom.Name = "panelBottom";
            // 
            // toadGridControl1
            // 
            this.toadGridControl1.AllowSendToLocalStorage = true;
            this.toadGridControl1.AllowSendToVisualization = false;
            this.toadGridControl1.AllowTransformAndCleanse = false;
            this.toadGridControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.toadGridControl1.ConfirmationRowDeletion = true;
            resources.ApplyResources(this.toadGridControl1, "toadGridControl1");
            this.helpTopicProvider.SetHelpFile(this.toadGridControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.toadGridControl1, "");
            this.toadGridControl1.Name = "toadGridControl1";
            this.toadGridControl1.ShowContextMenu = false;
            this.toadGridControl1.ShowNavigatorPanelEditButtons = true;
            this.toadGridControl1.UseEmbeddedNavigator = false;
            // 
            // popupMenu
            // 
            this.popupMenu.Name = "popupMenu";
            // 
            // federationChartControl
            // 
            resources.ApplyResources(this.federationChartControl, "federationChartControl");
            this.helpTopicProvider.SetHelpFile(this.federationChartControl, "");
            this.helpTopicProvider.SetHelpTopic(this.federationChartControl, "");
            this.federationChartControl.Name = "federationChartControl";
            // 
            // FederationViewControl
            // 
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.panelBottom);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new System.Drawing.Size(500, 222);
            this.Name = "FederationViewControl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.grid, 0);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.splitterControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.panelBottom)).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private SplitterControl splitterControl1;
        private PanelControl panelBottom;
        private Grid.ToadGridControl toadGridControl1;
        private FederationChartControl federationChartControl;
        private PopupMenu popupMenu;

    }
}
