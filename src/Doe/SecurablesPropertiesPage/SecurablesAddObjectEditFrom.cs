/*
 * A modal dialog for choosing securable objects. A property grid bound to a
 * SecurablesAddObjectProperties picks the selection mode. OK then opens a child picker, loads
 * objects for a schema or owner, or builds a securable for the current server. The caller reads
 * the chosen list through SecurablesObjects after an OK result. A warning or a cancelled child
 * dialog keeps the form open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    public partial class SecurablesAddObjectEditFrom : BaseFormModal
    {
        private ITrl _trl;
        private SecurablesAddObjectProperties _securablesAddObjectProperties;

        public SecurablesAddObjectEditFrom(ITrl trl, ToadObjectType objectType)
        {
            InitializeComponent();

            Text = Global.GetString(typeof(SecurablesAddObjectEditFrom), "Add Objects");
            btnOK.Text = Global.GetString(typeof(SecurablesAddObjectEditFrom), "&OK");
            btnCancel.Text = Global.GetString(typeof(SecurablesAddObjectEditFrom), "&Cancel");

            _trl = trl;
            // One properties object is created per form and shared by the grid and btnOK_Click, so
            // the OK handler sees whatever the user edited in the grid.
            _securablesAddObjectProperties = new SecurablesAddObjectProperties(trl, objectType);
            prGridSelectTypeObject.SelectedObject = _securablesAddObjectProperties;
        }

        /// <summary>
        /// Returns the list the OK handler last stored on the properties object; before a
        /// successful OK it holds whatever that object started with.
        /// </summary>
        public List<SecurableObjectProperties> SecurablesObjects
        {
            get { return _securablesAddObjectProperties.ListSecurablesObjects; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the finally block can dispose whichever child form was
            // created, even if ShowDialog or copying its result throws.
            SecurablesSelectObjectsEditForm objectsForm = null;
            SecureblesSelectObjectsTypesEditForm objectTypesForm = null;
            // The schema/owner checks and a cancelled child dialog clear this; otherwise the form
            // closes with OK.
            var canClose = true;

            try
            {
                switch (_securablesAddObjectProperties.SelectedObjectMode)
                {
                    case EnumSecurablesTypeObject.SpecificObjects:
                        objectsForm = new SecurablesSelectObjectsEditForm(_trl, _securablesAddObjectProperties.ListObjectsTypes);
                        if (objectsForm.ShowDialog() == DialogResult.OK)
                            _securablesAddObjectProperties.ListSecurablesObjects = objectsForm.SelectDBObjectsSorted;
                        else
                            canClose = false;
                        break;

                    case EnumSecurablesTypeObject.AllObjectsOfTheTypes:
                        objectTypesForm = new SecureblesSelectObjectsTypesEditForm(_trl, _securablesAddObjectProperties.ListObjectsTypes);
                        if (objectTypesForm.ShowDialog() == DialogResult.OK)
                        {
                            _securablesAddObjectProperties.ListSecurablesObjects = objectTypesForm.SelectDBObjectsSorted;
                            // The same result is set again after the switch, before Close, when
                            // canClose stays true.
                            DialogResult = DialogResult.OK;
                        }
                        else
                            canClose = false;
                        break;

                    case EnumSecurablesTypeObject.AllObjectsBelongingSchema:
                    case EnumSecurablesTypeObject.AllObjectsBelongingOwner:
                        // A missing schema object, or one with a null or empty name, counts as
                        // unspecified for both the schema and owner modes.
                        if (_securablesAddObjectProperties.SchemaBrowsableS == null ||
                            string.IsNullOrEmpty(_securablesAddObjectProperties.SchemaBrowsableS.Name))
                        {
                            // The wording depends on the server's major version. For example,
                            // version 9 asks for a schema name, while version 8 asks for an owner
                            // name.
                            var message = _trl.Connection.Version.Major >= 9
                                ? Global.GetString(typeof(SecurablesAddObjectEditFrom), "Please specify the schema name.")
                                : Global.GetString(typeof(SecurablesAddObjectEditFrom), "Please specify the owner name.");
                            ConfirmationForm.Show(ConfirmationButtons.OK,
                                Global.GetString(typeof(SecurablesAddObjectEditFrom), "Warning"), message);
                            canClose = false;
                        }
                        else if (_securablesAddObjectProperties.LoadObjectWithCurrentScheme() < 1)
                        {
                            // Reached when LoadObjectWithCurrentScheme returns a count below one,
                            // such as zero, so the form stays open after the warning.
                            ConfirmationForm.Show(ConfirmationButtons.OK,
                                Global.GetString(typeof(SecurablesAddObjectEditFrom), "Warning"),
                                Global.GetString(typeof(SecurablesAddObjectEditFrom), "Objects are not found."));
                            canClose = false;
                        }
                        break;

                    case EnumSecurablesTypeObject.CurrentServer:
                        // This mode has no check or child dialog, so the form closes with OK
                        // unless this call throws, in which case the exception propagates after
                        // the finally block runs.
                        _securablesAddObjectProperties.CreateSecurableOnBasisCurrentServer();
                        break;
                }
            }
            finally
            {
                if (objectsForm != null)
                    objectsForm.Dispose();
                if (objectTypesForm != null)
                    objectTypesForm.Dispose();
            }

            // A mode matching no case also arrives here with canClose true and closes with OK,
            // leaving the securables list as it was.
            if (canClose)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
