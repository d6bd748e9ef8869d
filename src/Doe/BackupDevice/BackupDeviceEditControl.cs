/*
 * Windows Forms control that pairs an object-name editor with a categorized property grid for a
 * backup device. When the name editor reports a change, the control raises OnChangedName to its
 * own subscribers. Owners reach the grid through PropertyGridBackupDevice, and they prepare the
 * name editor through ActivateControl.
 */
namespace Quest.Toad.SqlServer.Doe.BackupDevice
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Quest.Toad.SqlServer.Trl.BackupDevice;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.Util;

	/// <summary>
	/// Summary description for BackupDeviceEditControl.
	/// </summary>
	public sealed class BackupDeviceEditControl : BaseControl
	{
        private System.ComponentModel.IContainer components;
        private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl objectNameDevice;
        private BasePropertyGrid bpgBackupDevice;
        /// <summary>
        /// Key under which OnChangedName handlers are stored in the base Events list. It is static,
        /// so all instances share one key.
        /// </summary>
        private static readonly object onChangeNameEvent = new object ();

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit dispose, then lets the base class
            // clean up.
            if (disposing && components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupDeviceEditControl));
            this.objectNameDevice = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.bpgBackupDevice = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.SuspendLayout();
            // 
            // objectNameDevice
            // 
            this.objectNameDevice.Appearance.Options.UseFont = true;
            this.objectNameDevice.CanGiveFocus = false;
            this.objectNameDevice.DatabaseName = "";
            resources.ApplyResources(this.objectNameDevice, "objectNameDevice");
            this.helpTopicProvider.SetHelpFile(this.objectNameDevice, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameDevice, "");
            this.objectNameDevice.Name = "objectNameDevice";
            this.objectNameDevice.ObjectName = "";
            this.objectNameDevice.SchemaName = "";
            this.objectNameDevice.TextAnyDataChanged += new System.EventHandler(this.objectNameDevice_TextAnyDataChanged);
            // 
            // bpgBackupDevice
            // 
            this.bpgBackupDevice.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.bpgBackupDevice, "bpgBackupDevice");
            this.helpTopicProvider.SetHelpFile(this.bpgBackupDevice, "");
            this.helpTopicProvider.SetHelpTopic(this.bpgBackupDevice, "");
            this.bpgBackupDevice.Name = "bpgBackupDevice";
            this.bpgBackupDevice.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.bpgBackupDevice.ToolbarVisible = false;
            // 
            // BackupDeviceEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bpgBackupDevice);
            this.Controls.Add(this.objectNameDevice);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BackupDeviceEditControl";
            this.ResumeLayout(false);

        }

		#endregion

		/// <summary>
		/// Handlers live in base.Events under onChangeNameEvent rather than in a delegate field.
		/// </summary>
		public event EventHandler OnChangedName
		{
			add { base.Events.AddHandler(onChangeNameEvent, value); }
			remove { base.Events.RemoveHandler(onChangeNameEvent, value); }
		}

		/// <summary>
		/// Gets or sets the name in the explorer tree
		/// </summary>
		public string NameDevice
		{
			get
			{
				return this.objectNameDevice.ObjectName;
			}
			set
			{
				objectNameDevice.ObjectName = value;
			}
		}

        public BasePropertyGrid PropertyGridBackupDevice
        {
           get
           {
              return bpgBackupDevice;
           }
        }

		public Control MissingNameExceptionPlace
		{
			get {return objectNameDevice.MissingNameExceptionPlace;}
		}

		public string ControlName
		{
			get {return objectNameDevice.ObjectName;}
		}

		public void ActivateControl(string name, ITrl trl, EnumActionType type)
		{
			objectNameDevice.ActivateControl(name, trl, type);
		}

        public BackupDeviceEditControl (){
			InitializeComponent();
		}

        /// <summary>
        /// Assigns the editor's current name back through NameDevice, then invokes the stored
        /// handlers. The name editor is passed on as sender, not this control.
        /// </summary>
        private void objectNameDevice_TextAnyDataChanged(object sender, System.EventArgs e)
        {
            NameDevice = this.objectNameDevice.ObjectName;
            EventHandler changedName = (EventHandler)(base.Events[onChangeNameEvent]);
            if (changedName != null)
            {
               changedName(sender, e);
            }
        }
	}
}
