/*
 * Modal dialog that edits one TCP address through an embedded TCPIPAddress control. Callers can
 * set Address before showing the dialog and read it back after OK; OK closes with DialogResult.OK,
 * and Cancel closes through the button's DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Util;
using Quest.Toad.Gui;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes
{
    /// <summary>
    /// Dialog for specifying tcp/ip server address:port
    /// </summary>
    public class TCPIPAddressForm : BaseModalForm
    {
        /// <summary>
        /// Holds the edited address; the Address property passes straight through to it.
        /// </summary>
        TCPIPAddress tcpipAddress1;
        private System.ComponentModel.Container components = null;
        private SimpleButton btnCancel;
        private SimpleButton btnOk;

        /// <summary>
        /// Cleanup resources
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases the components container only on explicit disposal.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TCPIPAddressForm));
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.tcpipAddress1 = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes.TCPIPAddress();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.globalImageListManager.SetGlobalImages(this.btnOk, null);
            this.helpTopicProvider.SetHelpFile(this.btnOk, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.OkClick);
            // 
            // tcpipAddress1
            // 
            this.tcpipAddress1.Address = "TCP://:4022";
            this.tcpipAddress1.DNSName = "";
            this.helpTopicProvider.SetHelpFile(this.tcpipAddress1, "");
            this.helpTopicProvider.SetHelpTopic(this.tcpipAddress1, "");
            this.tcpipAddress1.IPAddress = "";
            this.tcpipAddress1.IsIPAddress = false;
            resources.ApplyResources(this.tcpipAddress1, "tcpipAddress1");
            this.tcpipAddress1.MinimumSize = new System.Drawing.Size(256, 185);
            this.tcpipAddress1.Name = "tcpipAddress1";
            this.tcpipAddress1.Port = 4022;
            // 
            // TCPIPAddressForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tcpipAddress1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "TCPIPAddressForm";
            this.ShowIcon = false;
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Initialize form
        /// </summary>
        public TCPIPAddressForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The address entered in the dialog.
        /// </summary>
        public string Address
        {
            // Returns whatever the embedded control reports, including any edits the user made.
            get
            {
                return this.tcpipAddress1.Address;
            }
            set
            {
                this.tcpipAddress1.Address = value;
            }
        }

        private void OkClick(object sender, System.EventArgs e)
        {
            // Sets the result before closing, so ShowDialog returns OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
