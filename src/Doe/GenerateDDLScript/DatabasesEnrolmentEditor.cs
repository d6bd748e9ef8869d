/*
 * Lets the user pick which databases a DDL script settings object should cover, through a modal
 * dialog opened from a property grid. EditValue lists the databases known to the record's
 * connection and pre-checks the names already in the record's DatabasesList. If the dialog ends
 * with OK, it rewrites that list in place from the checked entries and raises the record's change
 * notification. It always hands back the value it was given.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Drawing.Design;

using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Grid;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
    public sealed class DatabasesEnrolmentEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any context instance that is not a DDLScriptProperties ends the edit with the value
            // unchanged.
            DDLScriptProperties record = context.Instance as DDLScriptProperties;

            if (record == null)
                return value;

            DatabaseListTrl databases = DatabaseListTrl.GetDatabaseListTrl(record.IConnection);
            // No database list, or an empty one, also returns the value without showing the
            // dialog.
            if (databases == null)
            {
                return value;
            }
            TrlCollection trlObjects = databases.GetTrls();
            if (trlObjects.Count <= 0)
            {
                return value;
            }

            List<ObjectRecord> objectRecords = new List<ObjectRecord>();

            ObjectRecord objectRecord;

            foreach (DatabaseTrl databaseTrl in trlObjects)
            {
                objectRecord = new ObjectRecord();
                objectRecord.ObjectName = databaseTrl.Parser.Schema;
                objectRecord.ObjectOwner = ((DatabaseTrlData)databaseTrl.Data).Owner;
                objectRecord.ImageIndex = databaseTrl.ImageIndex;
                // An entry starts checked only when its exact name is already in the record's
                // list.
                objectRecord.Checked = record.DatabasesList.Contains(objectRecord.ObjectName);
                objectRecords.Add(objectRecord);
            }

            DatabasesEnrolmentForm dbEnrolmentForm = DatabasesEnrolmentForm.Enrolment(objectRecords);
            if (dbEnrolmentForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // The list is cleared and rebuilt only on OK, so cancelling keeps the previous
                // selection.
                record.DatabasesList.Clear();
                foreach (ObjectRecord newObjectRecord in objectRecords)
                {
                    if (newObjectRecord.Checked)
                        record.DatabasesList.Add(newObjectRecord.ObjectName);
                }
                record.NotifyAboutChanges();
            }
            // The result is the incoming value because the edit lands in DatabasesList itself.
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
