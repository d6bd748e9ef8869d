/*
 * A modal dialog that hosts the type list and hands back the objects of the checked types. The
 * constructor sets the localized texts, then initializes the control with the ITrl and the types.
 * OK reads the control's SelectDBObjects, which is where the server queries run, stores the result
 * and closes with DialogResult.OK. Cancel closes through its DialogResult without reading
 * anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// Dialog for adding all the objects of some types as securables: the types are checked, and
    /// on OK their objects are the result.
    /// </summary>
    public class SecureblesSelectObjectsTypesEditForm : BaseFormModal
    {
        private IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblSelectTypes;
        private SecureblesSelectObjectsTypesControl secureblesSelectObjectsTypes;
        private DevExpress.XtraEditors.PanelControl pnlButtons;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

        /// <summary>
        /// Null until OK succeeds. Cancel leaves it null.
        /// </summary>
        private List<SecurableObjectProperties> _selectDBObjects;

        public SecureblesSelectObjectsTypesEditForm(ITrl trl, List<ToadObjectType> listTypesObjects)
        {
            InitializeComponent();

            Text = Global.GetString(typeof(SecureblesSelectObjectsTypesEditForm), "Select Object Types");
            lblSelectTypes.Text = Global.GetString(typeof(SecureblesSelectObjectsTypesEditForm), "Select the types of objects:");
            btnOK.Text = Global.GetString(typeof(SecureblesSelectObjectsTypesEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof(SecureblesSelectObjectsTypesEditForm), "&Cancel");

            secureblesSelectObjectsTypes.Initialize(trl, listTypesObjects);
        }

        /// <summary>
        /// The objects of the checked types, read when OK was pressed.
        /// </summary>
        public List<SecurableObjectProperties> SelectDBObjects
        {
            get { return _selectDBObjects; }
        }

        /// <summary>
        /// The same objects, sorted.
        /// </summary>
        public List<SecurableObjectProperties> SelectDBObjectsSorted
        {
            get
            {
                // A null list, an empty list or a single object is returned as it is, as the same
                // instance and not a copy.
                if (SelectDBObjects == null || SelectDBObjects.Count < 2)
                {
                    return SelectDBObjects;
                }

                // An ArrayList is built because DoeUtils.SortArrayList works on one. The order is
                // whatever that method applies to SecurableObjectProperties.
                ArrayList arr = new ArrayList();
                arr.AddRange(SelectDBObjects);
                DoeUtils.SortArrayList(arr);

                List<SecurableObjectProperties> list = new List<SecurableObjectProperties>();
                // The sorted items are copied into a new list, so SelectDBObjects keeps its own
                // order.
                foreach (SecurableObjectProperties securable in arr)
                {
                    list.Add(securable);
                }
                return list;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Reading SelectDBObjects may query the server for each type checked for the first
            // time. The finally block restores the cursor even if a query throws, and in that case
            // DialogResult is never set and the dialog stays open.
            Cursor = Cursors.WaitCursor;
            try
            {
                _selectDBObjects = secureblesSelectObjectsTypes.SelectDBObjects;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblSelectTypes = new DevExpress.XtraEditors.LabelControl();
            this.secureblesSelectObjectsTypes = new Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage.SecureblesSelectObjectsTypesControl();
            this.pnlButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lblSelectTypes
            // 
            this.lblSelectTypes.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSelectTypes.Name = "lblSelectTypes";
            this.lblSelectTypes.Size = new System.Drawing.Size(320, 18);
            // 
            // secureblesSelectObjectsTypes
            // 
            this.secureblesSelectObjectsTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secureblesSelectObjectsTypes.Name = "secureblesSelectObjectsTypes";
            // 
            // pnlButtons
            // 
            this.pnlButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(320, 36);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(158, 7);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(239, 7);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            // 
            // SecureblesSelectObjectsTypesEditForm
            // 
            this.ClientSize = new System.Drawing.Size(320, 260);
            this.Controls.Add(this.secureblesSelectObjectsTypes);
            this.Controls.Add(this.lblSelectTypes);
            this.Controls.Add(this.pnlButtons);
            this.Name = "SecureblesSelectObjectsTypesEditForm";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
