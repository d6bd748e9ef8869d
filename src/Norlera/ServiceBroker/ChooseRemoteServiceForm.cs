/*
 * A modal dialog that lets the user pick a Service Broker object through the embedded
 * ChooseObjectControl, then exposes its name and broker GUID once OK is pressed. OK stays disabled
 * while nothing is selected.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Quest.Toad.Gui;
using Quest.Toad.Util;
using System.Drawing;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    public partial class ChooseRemoteServiceForm : BaseModalForm
    {
        /// <summary>
        /// Builds the layout only. The target stays as the designer set it, and Init is not called.
        /// </summary>
        public ChooseRemoteServiceForm()
        {
            InitializeComponent();
        }

        public ChooseRemoteServiceForm(ChooseObjectControl.TargetObject targetObject)
            : this()
        {
            // Route targets get the remote-service title, and every other target gets the GUID
            // title.
            if (targetObject == ChooseObjectControl.TargetObject.Route)
            {
                Text = Global.GetString(GetType(), "Select Remote Service", new object[0]);
            }
            else
            {
                Text = Global.GetString(GetType(), "Select GUID Service Broker", new object[0]);
            }

            Bitmap bitmap = new Bitmap(Toad.Util.Global.ImageList.Images[334]);
            Icon = Icon.FromHandle(bitmap.GetHicon());

            UseDefaultIcon = false;

            chooseObjectControl.Target = targetObject;
            // The button is set from the current selection before subscribing. The handler is
            // attached before Init, so a selection made by Init also updates the button.
            btnOk.Enabled = !string.IsNullOrEmpty(chooseObjectControl.SelectedObject);
            chooseObjectControl.SelectedObjectChanged += ChooseObjectControlSelectedObjectChanged;
            chooseObjectControl.Init(targetObject);
        }

        void ChooseObjectControlSelectedObjectChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = !string.IsNullOrEmpty(chooseObjectControl.SelectedObject);
        }

        public string SelectedObject
        {
            get
            {
                return chooseObjectControl.SelectedObject;
            }
        }

        public string ServiceBrokerGuid
        {
            get
            {
                return chooseObjectControl.ServiceBrokerGuid;
            }
        }

        /// <summary>
        /// Callers read SelectedObject and ServiceBrokerGuid after a DialogResult of OK. Cancel is
        /// handled by the button's own DialogResult.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
