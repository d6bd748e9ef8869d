/*
 * A property-grid editor that edits nothing: opening it runs the mail-system test on the
 * AlertSystemProperties being edited and hands the value back unchanged.
 */
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using Quest.Toad.Gui;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
  public sealed class TestMailSystemEditor : UITypeEditor
  {
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      // When the edited object is of any other type, the click silently does nothing.
      AlertSystemProperties alertSystemProperties = context.Instance as AlertSystemProperties;
      if (alertSystemProperties != null)
      {
        alertSystemProperties.TestMailSystem();
      }
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // Modal style makes the grid show an ellipsis button whose click calls EditValue.
      return UITypeEditorEditStyle.Modal;
    }
  }
}
