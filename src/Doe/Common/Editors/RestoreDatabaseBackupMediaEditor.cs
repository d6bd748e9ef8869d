/*
 * Modal property-grid editor for RestoreDatabaseSettingsProperties. It opens the
 * backup-specification form with the instance's TRL, LSInstall option, file list and device list.
 * On OK, it wraps the form's SpecifyBackupProperties in EditorData, stores that on the instance as
 * SourceForRestoreEditorDevice and returns it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;

namespace Quest.Toad.SqlServer.Doe.Common.Editors {

  ////////////////////////////////////////////////////////////
  // class RestoreDatabaseBackupMediaEditor
  ////////////////////////////////////////////////////////////
  [DoNotUse("Not use actually. Remove together with linked classes.")]
  class RestoreDatabaseBackupMediaEditor : UITypeEditor {

    public override object EditValue(ITypeDescriptorContext context,IServiceProvider provider, object value) {
      // The incoming value is returned unchanged when the instance is another type or the dialog
      // is cancelled.
      object edit_value = value;

      RestoreDatabaseSpecifyBackupEditForm frm = null;
      try {
        if (context.Instance is RestoreDatabaseSettingsProperties) {
          frm = new RestoreDatabaseSpecifyBackupEditForm((context.Instance as RestoreDatabaseSettingsProperties).Trl,
                                                         (context.Instance as RestoreDatabaseSettingsProperties).OptionsProperties.LSInstall,
                                                         (context.Instance as RestoreDatabaseSettingsProperties).ListBackupMediaFiles,
                                                         (context.Instance as RestoreDatabaseSettingsProperties).ListBackupMediaDevices);
          if (frm.ShowDialog() == DialogResult.OK) {
            // Right Box Data.
            EditorData ed        = new EditorData();
            ed.ObjectValue       = frm.SpecifyBackupProperties;

            (context.Instance as RestoreDatabaseSettingsProperties).SourceForRestoreEditorDevice = ed;

            edit_value           = ed;
          }
        }
      }
      finally { if (frm != null) { frm.Dispose(); } }
      return edit_value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }
  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.Common.Editors
