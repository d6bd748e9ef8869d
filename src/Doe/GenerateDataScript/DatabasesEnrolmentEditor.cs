/*
 * Lets the user tick, in a modal list, the non-system databases on the current connection that a
 * data script should cover, and stores the choice in the DataScriptProperties being edited.
 */
namespace Quest.Toad.SqlServer.Doe.GenerateDataScript {
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.GenerateDDLScript;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.Trl;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Enrolment editor for the list of database names to run data scripts for.
    /// </summary>
    public sealed class DatabasesEnrolmentEditor : UITypeEditor {
        /// <summary>
        /// The list is changed in place, so the incoming value is always returned unchanged,
        /// including when the instance has another type or no databases are listed.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            DataScriptProperties dataScriptProperties = context.Instance as DataScriptProperties;
            if (dataScriptProperties == null) {
                return value;
            }

            DatabaseListTrl databaseListTrl = DatabaseListTrl.GetDatabaseListTrl(dataScriptProperties.IConnection);
            if (databaseListTrl == null) {
                return value;
            }

            TrlCollection trls = databaseListTrl.GetTrls();
            if (trls.Count <= 0) {
                return value;
            }

            List<TableRecord> records = new List<TableRecord>();

            foreach (DatabaseTrl trl in trls) {
                // System databases are never offered, so any that were in DatabasesList are
                // dropped once the user confirms.
                if (trl.SystemObject == true) {
                    continue;
                }

                TableRecord record = new TableRecord();
                record.ObjectName = trl.Parser.Schema;
                record.ImageIndex = trl.ImageIndex;
                record.ObjectOwner = ((DatabaseTrlData)trl.Data).Owner;
                // A database starts checked only if its name is already saved, so reopening shows
                // the previous choice.
                record.Checked = dataScriptProperties.DatabasesList.Contains(record.ObjectName);

                records.Add(record);
            }

            var form = DatabasesEnrolmentForm.Enrolment(records);
            // The choice is read from the Checked flags of the same records given to the form;
            // clearing first leaves exactly the checked names.
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK) {
                dataScriptProperties.DatabasesList.Clear();
                foreach (TableRecord tableRecord in records) {
                    if (tableRecord.Checked == true) {
                        dataScriptProperties.DatabasesList.Add(tableRecord.ObjectName);
                    }
                }
                dataScriptProperties.NotifyAboutChanges();
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
