using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Grid;
using Quest.Toad.Util;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties {
    internal sealed partial class ExtendedPropertiesControl {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing ) {
                if ( components != null ) {
                    components.Dispose();
                }
                foreach ( IDisposable item in gridExtended.GridControl.RepositoryItems.Cast<IDisposable>().ToArray() ) {
                    if ( item != null ) {
                        item.Dispose();
                    }
                }

                foreach ( IDisposable disposable in new IDisposable[] {
                    pattern
                } ) {
                    if ( disposable != null ) {
                        disposable.Dispose();
                    }
                }
                gridExtendedView = null;
                pattern = null;
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ExtendedPropertiesControl ) );
            this.gridExtended = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            this.btnUp = new DevExpress.XtraEditors.SimpleButton();
            this.btnDown = new DevExpress.XtraEditors.SimpleButton();
            this.globalImageListManager = new Quest.Toad.Controls.GlobalImageListManager( this.components );
            this.pnlControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.pnlGrid = new DevExpress.XtraEditors.PanelControl();
            ( (System.ComponentModel.ISupportInitialize)( this.gridExtended ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pnlControlButtons ) ).BeginInit();
            this.pnlControlButtons.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.pnlGrid ) ).BeginInit();
            this.pnlGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages( this.toolTip, null );
            // 
            // gridExtended
            // 
            this.gridExtended.AllowCardView = false;
            this.gridExtended.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridExtended.AllowDeleteRow = false;
            this.gridExtended.AllowFooter = Quest.Toad.Grid.SettingOverride.False;
            this.gridExtended.AllowGroup = Quest.Toad.Grid.SettingOverride.False;
            this.gridExtended.AllowInsertRow = false;
            this.gridExtended.AllowSendToLocalStorage = true;
            this.gridExtended.AllowSendToVisualization = true;
            this.gridExtended.AllowSort = Quest.Toad.Grid.SettingOverride.False;
            this.gridExtended.AllowTransformAndCleanse = true;
            this.gridExtended.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.gridExtended.ConfirmationRowDeletion = false;
            resources.ApplyResources( this.gridExtended, "gridExtended" );
            this.helpTopicProvider.SetHelpFile( this.gridExtended, "" );
            this.helpTopicProvider.SetHelpTopic( this.gridExtended, "" );
            this.gridExtended.Name = "gridExtended";
            this.gridExtended.ResetPropertyEditableOnThis = null;
            this.gridExtended.ShowContextMenu = false;
            this.gridExtended.UseEmbeddedNavigator = false;
            // 
            // btnDelete
            // 
            resources.ApplyResources( this.btnDelete, "btnDelete" );
            this.globalImageListManager.SetGlobalImages( this.btnDelete, null );
            this.helpTopicProvider.SetHelpFile( this.btnDelete, "" );
            this.helpTopicProvider.SetHelpTopic( this.btnDelete, "" );
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new System.EventHandler( this.btnDelete_Click );
            // 
            // btnUp
            // 
            resources.ApplyResources( this.btnUp, "btnUp" );
            this.globalImageListManager.SetGlobalImages( this.btnUp, new string[] {
            "ImageList"} );
            this.helpTopicProvider.SetHelpFile( this.btnUp, "" );
            this.helpTopicProvider.SetHelpTopic( this.btnUp, "" );
            this.btnUp.ImageIndex = 25;
            this.btnUp.Name = "btnUp";
            this.btnUp.Click += new System.EventHandler( this.btnUp_Click );
            // 
            // btnDown
            // 
            resources.ApplyResources( this.btnDown, "btnDown" );
            this.globalImageListManager.SetGlobalImages( this.btnDown, new string[] {
            "ImageList"} );
            this.helpTopicProvider.SetHelpFile( this.btnDown, "" );
            this.helpTopicProvider.SetHelpTopic( this.btnDown, "" );
            this.btnDown.ImageIndex = 26;
            this.btnDown.Name = "btnDown";
            this.btnDown.Click += new System.EventHandler( this.btnDown_Click );
            // 
            // pnlControlButtons
            // 
            this.pnlControlButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlControlButtons.Controls.Add( this.btnUp );
            this.pnlControlButtons.Controls.Add( this.btnDelete );
            this.pnlControlButtons.Controls.Add( this.btnDown );
            resources.ApplyResources( this.pnlControlButtons, "pnlControlButtons" );
            this.helpTopicProvider.SetHelpFile( this.pnlControlButtons, "" );
            this.helpTopicProvider.SetHelpTopic( this.pnlControlButtons, "" );
            this.pnlControlButtons.Name = "pnlControlButtons";
            // 
            // pnlGrid
            // 
            this.pnlGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGrid.Controls.Add( this.gridExtended );
            resources.ApplyResources( this.pnlGrid, "pnlGrid" );
            this.helpTopicProvider.SetHelpFile( this.pnlGrid, "" );
            this.helpTopicProvider.SetHelpTopic( this.pnlGrid, "" );
            this.pnlGrid.Name = "pnlGrid";
            // 
            // ExtendedPropertiesControl
            // 
            this.Appearance.BackColor = ( (System.Drawing.Color)( resources.GetObject( "ExtendedPropertiesControl.Appearance.BackColor" ) ) );
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.pnlGrid );
            this.Controls.Add( this.pnlControlButtons );
            this.helpTopicProvider.SetHelpFile( this, "" );
            this.helpTopicProvider.SetHelpTopic( this, "" );
            this.Name = "ExtendedPropertiesControl";
            ( (System.ComponentModel.ISupportInitialize)( this.gridExtended ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pnlControlButtons ) ).EndInit();
            this.pnlControlButtons.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.pnlGrid ) ).EndInit();
            this.pnlGrid.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl gridExtended;
        private DevExpress.XtraGrid.Views.Grid.GridView gridExtendedView;
        public DevExpress.XtraEditors.SimpleButton btnDelete;
        private SimpleButton btnUp;
        private SimpleButton btnDown;
        private GlobalImageListManager globalImageListManager;
        private DevExpress.XtraEditors.PanelControl pnlControlButtons;
        private DevExpress.XtraEditors.PanelControl pnlGrid;
    }
}
