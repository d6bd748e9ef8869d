/*
 * Lets the user edit a database file's autogrowth settings in a modal dialog whose property grid
 * works on the caller's own properties object, so changes land on it as they are made. The
 * constructor snapshots a clone before any edit. Cancel hands that snapshot to SerProperties on
 * the live object, and OK closes with no further step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	internal sealed class DatabaseFileAutogrowthForm : BaseFormModal
	{
		// Private members
		private DatabaseFileAutogrowthProperties initProp;
		/// <summary>
		/// currentProp is the object passed in by the caller, and the grid edits that object directly;
		/// initProp holds a copy taken when the dialog opens.
		/// </summary>
		private DatabaseFileAutogrowthProperties currentProp;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SimpleButton btnOK;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid propertyGrid;

		public DatabaseFileAutogrowthForm(string filename, DatabaseFileAutogrowthProperties properties)
		{
			this.InitializeComponent();
			this.propertyGrid.SelectedObject = properties;
			// Cloned right after binding and before the dialog is shown, so the copy holds the
			// values the caller passed in.
			this.initProp = (DatabaseFileAutogrowthProperties)properties.Clone();
			this.currentProp = properties;

            // A null or empty file name puts a localized "<Untitled>" in the caption instead.
            string  sName = (String.IsNullOrEmpty(filename) ? Global.GetString(typeof(DatabaseFileAutogrowthForm), "<Untitled>") : filename);
            this.Text = string.Format(Global.GetString(typeof(DatabaseFileAutogrowthForm), "Autogrowth for {0}"), sName);
        }

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            this.currentProp.SerProperties(this.initProp);
		}

		protected override void Dispose( bool disposing )
		{
            if (disposing && components != null)
            {
                components.Dispose();
            }
		    base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseFileAutogrowthForm));
			this.propertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			resources.ApplyResources(this.propertyGrid, "propertyGrid");
			this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
			this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid.ToolbarVisible = false;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.helpTopicProvider.SetHelpFile(this.btnOK, "");
			this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
			this.btnOK.Name = "btnOK";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
			this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// DatabaseFileAutogrowthForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.propertyGrid);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "DatabaseFileAutogrowthForm";
			this.ResumeLayout(false);
        }
		#endregion
	}
}
