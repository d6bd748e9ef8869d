using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase {

  ////////////////////////////////////////////////////////////
  // class RestoreDatabaseSelectMarkedTranEditor
  ////////////////////////////////////////////////////////////
  /// <summary>
  /// Property-grid editor of the marked transaction to stop a log restore at. On OK the dialog
  /// itself is handed back in the value, and the settings read the chosen marks and the
  /// include flag from it.
  /// </summary>
  public sealed class RestoreDatabaseSelectMarkedTranEditor : UITypeEditor {

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      object edit_value = value;

      RestoreDatabaseSettingsProperties settings = context != null ? context.Instance as RestoreDatabaseSettingsProperties : null;
      // Without a log source there are no marks to choose from.
      if (settings == null || settings.SourceTransactions == null)
        return edit_value;

      RestoreDatabaseSelectMarkedTranEditForm frm = null;
      try {
        frm = new RestoreDatabaseSelectMarkedTranEditForm(settings.SourceTransactions.ListMarkTransactions, settings.Include);
        if (frm.ShowDialog() == DialogResult.OK) {
          EditorData ed = new EditorData();
          ed.ObjectValue = frm;
          edit_value = ed;
        }
      }
      finally { if (frm != null) { frm.Dispose(); } }
      return edit_value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }
  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.RestoreDatabase
