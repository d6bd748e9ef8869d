/*
 * Lets the user pick a database on a linked server and then browse that database's objects. The
 * constructor that takes an ITrl subscribes to its Updated event, so the database combo box is
 * refilled whenever new data arrives, and fills the box at once if data is already loaded. Until a
 * database is chosen, a centered message panel covers the object browser. Choosing one hides the
 * panel and hands the Trl and the database name to the embedded LinkedServerObjectsControl.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

using Quest.Toad.Trl;
using Quest.Toad.Gui;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.LinkedServers
    {
    public class LinkedServerViewControl : BaseNorleraControl
    {
        #region Auto generated code

        private System.ComponentModel.IContainer components;

        // required by WinForms designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
		{
            this.panelDatabases = new DevExpress.XtraEditors.PanelControl();
            this.cbDatabases = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.lblDatabases = new DevExpress.XtraEditors.LabelControl();
            this.linkedServerObjectsControl = new LinkedServerObjectsControl();
            this.panelMessage = new DevExpress.XtraEditors.PanelControl();
            this.lblChooseDbMessage = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelDatabases)).BeginInit();
            this.panelDatabases.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabases.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessage)).BeginInit();
            this.panelMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDatabases
            // 
            this.panelDatabases.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelDatabases.Controls.Add(this.cbDatabases);
            this.panelDatabases.Controls.Add(this.lblDatabases);
            this.panelDatabases.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.panelDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.panelDatabases, "");
            this.panelDatabases.Location = new System.Drawing.Point(0, 0);
            this.panelDatabases.Name = "panelDatabases";
            this.panelDatabases.Size = new System.Drawing.Size(906, 40);
            this.panelDatabases.TabIndex = 0;
            // 
            // cbDatabases
            // 
            this.cbDatabases.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.cbDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.cbDatabases, "");
            this.cbDatabases.Location = new System.Drawing.Point(72, 10);
            this.cbDatabases.Name = "cbDatabases";
            this.cbDatabases.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDatabases.Properties.DropDownRows = 20;
            this.cbDatabases.Size = new System.Drawing.Size(829, 20);
            this.cbDatabases.TabIndex = 1;
            this.cbDatabases.SelectedIndexChanged += new EventHandler(Databases_SelectedIndexChanged);
            // 
            // lblDatabases
            // 
            this.helpTopicProvider.SetHelpFile(this.lblDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDatabases, "");
            this.lblDatabases.Location = new System.Drawing.Point(11, 13);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(55, 13);
            this.lblDatabases.TabIndex = 0;
            this.lblDatabases.Text = "Databases:";
            // 
            // linkedServerObjectsControl
            // 
            this.linkedServerObjectsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.linkedServerObjectsControl, "");
            this.helpTopicProvider.SetHelpTopic(this.linkedServerObjectsControl, "");
            this.linkedServerObjectsControl.Location = new System.Drawing.Point(0, 40);
            this.linkedServerObjectsControl.Name = "linkedServerObjectsControl";
            this.linkedServerObjectsControl.Size = new System.Drawing.Size(906, 466);
            this.linkedServerObjectsControl.TabIndex = 1;
            this.linkedServerObjectsControl.Trl = null;
            // 
            // panelMessage
            // 
            this.panelMessage.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelMessage.Controls.Add(this.lblChooseDbMessage);
            this.panelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelMessage, "");
            this.helpTopicProvider.SetHelpTopic(this.panelMessage, "");
            this.panelMessage.Location = new System.Drawing.Point(0, 40);
            this.panelMessage.Name = "panelMessage";
            this.panelMessage.Size = new System.Drawing.Size(906, 466);
            this.panelMessage.TabIndex = 2;
            // 
            // lblChooseDbMessage
            // 
            this.lblChooseDbMessage.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblChooseDbMessage, "");
            this.helpTopicProvider.SetHelpTopic(this.lblChooseDbMessage, "");
            this.lblChooseDbMessage.Location = new System.Drawing.Point(296, 220);
            this.lblChooseDbMessage.Name = "lblChooseDbMessage";
            this.lblChooseDbMessage.Size = new System.Drawing.Size(283, 16);
            this.lblChooseDbMessage.TabIndex = 0;
            this.lblChooseDbMessage.Text = "Please choose database to start browsing objects";
            // 
            // LinkedServerViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMessage);
            this.Controls.Add(this.linkedServerObjectsControl);
            this.Controls.Add(this.panelDatabases);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "LinkedServerViewControl";
            this.Size = new System.Drawing.Size(906, 506);
            ((System.ComponentModel.ISupportInitialize)(this.panelDatabases)).EndInit();
            this.panelDatabases.ResumeLayout(false);
            this.panelDatabases.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDatabases.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessage)).EndInit();
            this.panelMessage.ResumeLayout(false);
            this.panelMessage.PerformLayout();
            this.ResumeLayout(false);

        }

		#endregion

        // Declaration of controls
        private PanelControl panelDatabases;
        private LabelControl lblDatabases;
        private ImageComboBoxEdit cbDatabases;
        private LinkedServerObjectsControl linkedServerObjectsControl;
        private PanelControl panelMessage;
        private LabelControl lblChooseDbMessage;

        public LinkedServerViewControl() {
            InitializeComponent();
            // Set after InitializeComponent so the combo box exists; the image index given to each
            // item refers to this list.
            this.cbDatabases.Properties.SmallImages = Global.ImageList;
        }

        public LinkedServerViewControl(ITrl trl)
            : this() {

            this.Trl = trl;

            GetDatabaseList();

            // Keeps the hint label centered whenever the panel resizes; the direct call then
            // centers it for the current size.
            panelMessage.Resize += delegate(object sender, EventArgs e) { CalculateLabelMessageLocation(); };
            CalculateLabelMessageLocation();
        }

        private void CalculateLabelMessageLocation() {
            // Centers the label in the panel. With the designer sizes of 906x466 and 283x16, x =
            // 453 - 141 = 312 and y = 233 - 8 = 225.
            int x = panelMessage.Width / 2 - lblChooseDbMessage.Width / 2;
            int y = panelMessage.Height / 2 - lblChooseDbMessage.Height / 2;
            lblChooseDbMessage.Location = new System.Drawing.Point(x, y);
        }

        private void GetDatabaseList() {
            LinkedServerDatabaseListTrl trl = this.Trl as LinkedServerDatabaseListTrl;
            if (trl != null) {
                trl.BackgroundProcessing = true;
                trl.Updated += delegate(object sender, EventArgs e) { this.DatabaseListTrlUpdated(); };

                // Fills the list immediately only when the table already has columns; otherwise
                // the Updated handler fills it later.
                if (trl.FastTable != null && trl.FastTable.Columns.Count > 0) {
                    FillDatabaseList();
                }
            }
        }

        private void FillDatabaseList() {
            LinkedServerDatabaseListTrl trl = this.Trl as LinkedServerDatabaseListTrl;
            if (trl != null) {
                // Clearing first keeps repeated Updated events from duplicating entries.
                this.cbDatabases.Properties.Items.Clear();
                List<string> list = trl.GetDatabaseList();
                if (list != null) {
                    foreach (string str in list)
                    {
                        ImageComboBoxItem it = new ImageComboBoxItem(str, 206);
                        this.cbDatabases.Properties.Items.Add(it);
                    }
                }
            }
        }

        private void DatabaseListTrlUpdated() {
            LinkedServerDatabaseListTrl trl = this.Trl as LinkedServerDatabaseListTrl;
            if (trl != null) {
                FillDatabaseList();
            }
        }

        private void Databases_SelectedIndexChanged(object sender, EventArgs e) {
            ImageComboBoxItem item = this.cbDatabases.SelectedItem as ImageComboBoxItem;
            if (item != null) {
                // items selected
                this.panelMessage.Visible = false;
                // The Trl must be assigned before FillControl, which receives the parser's schema
                // and the selected item's value as the database name.
                this.linkedServerObjectsControl.Trl = this.Trl;
                this.linkedServerObjectsControl.FillControl(Trl.Parser.Schema, (string)item.Value);
            }
            else {
                // default: choose items
                this.panelMessage.Visible = true;
            }
        }
    }
}
