/*
 * Ties the trace-import property grid to password checks: once Activate has run, editing either
 * password field and leaving the grid both call CheckPasswordAndConfirmation on the selected
 * TraceImportProperties. The designer part supplies the grid, the WHERE-clause editor and the
 * SelectedObject and WhereClauseText accessors.
 */
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Data;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using DevExpress.XtraEditors;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using System.Security;
using Quest.Toad.Editor;
using Quest.FastData;
using System.Security.Principal;

namespace Quest.Toad.SqlServer.Doe.Traces
{
    public sealed partial class TraceImportEditControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        public TraceImportEditControl()
        {
            InitializeComponent();
            // The label text comes from Global.GetString instead of the designer resources, so it
            // is set after InitializeComponent.
            _labelControlWhereClause.Text = Global.GetString(typeof(TraceImportEditControl), "WHERE clause:", new object[0]);
        }

        /// <summary>
        /// The constructor attaches no handlers, so no password checks run until this is called.
        /// Each further call attaches both handlers again.
        /// </summary>
        public void Activate()
        {
            SubscribeEventHandlers();
        }

        private void SubscribeEventHandlers()
        {
            this._basePropertyGridProperties.Validating += OnProperties_Validating;
            this._basePropertyGridProperties.PropertyValueChanged += OnProperties_PropertyValueChanged;
        }

        void OnProperties_PropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            // The grid is assumed to show a TraceImportProperties. A null object returns early,
            // but any other type makes the casts below throw.
            object value = ((System.Windows.Forms.PropertyGrid)sender).SelectedObject;
            if (value == null)
            {
                return;
            }

            GridItem item = e.ChangedItem;
            PropertyDescriptor descriptor = item.PropertyDescriptor;
            if (descriptor == null)
            {
                return;
            }

            // A new password clears the confirmation and is checked with false. A change to the
            // confirmation is checked with true. Edits to other properties are ignored.
            if (string.CompareOrdinal(descriptor.Name, "PasswordSqlProfiler") == 0)
            {
                if (e.ChangedItem.Value != e.OldValue)
                {
                    ((TraceImportProperties)value).PasswordConfirmationSqlProfiler = string.Empty;
                    ((TraceImportProperties)value).CheckPasswordAndConfirmation(false);
                }
            }
            else if (string.CompareOrdinal(descriptor.Name, "PasswordConfirmationSqlProfiler") == 0)
            {
                ((TraceImportProperties)value).CheckPasswordAndConfirmation(true);
            }
        }

        void OnProperties_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            object value = ((System.Windows.Forms.PropertyGrid)sender).SelectedObject;
            if (value == null)
                return;

            // A failed check cancels validation. The grid's AutoValidate setting of
            // EnableAllowFocusChange still lets focus leave.
            e.Cancel = !((TraceImportProperties)value).CheckPasswordAndConfirmation(true);
        }
    }
}
