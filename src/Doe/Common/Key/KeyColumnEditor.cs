using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
  public sealed class KeyColumnEditor : UITypeEditor
  {

    /// <summary>
    /// Edits an EditorData value in a drop-down editor. Values of other types are returned unchanged;
    /// if the drop-down editor fails, the exception is reported and the original value is returned.
    /// </summary>
    /// <param name="context">The type descriptor context</param>
    /// <param name="provider">The service provider of the property grid</param>
    /// <param name="value">The current state of the edit value col</param>
    public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
    {
      // Values that are not EditorData, including null, pass through untouched.
      if( !( value is EditorData ) )
      {
        return value;
      }
      var editorData = value as EditorData;
      try
      {
        var cellEditor = new DropDownEditor<EditorData>();
        // The drop-down result replaces the value only when EditValue returns; on an exception the
        // original EditorData is kept.
        editorData = (EditorData)cellEditor.EditValue( context, provider, editorData );
      }
      catch( Exception ex )
      {
        // Reports the failure instead of rethrowing, so the property grid keeps working with the
        // old value.
        NotificationManager.Exception( this, ex, true );
      }
      return editorData;
    }

    /// <summary>
    /// Makes the grid show a drop-down arrow for the key column property.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
    {
      return UITypeEditorEditStyle.DropDown;
    }
  
  }
}
