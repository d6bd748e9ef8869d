/*
 * Shows a table's general properties in a property grid and its description in a text editor, both
 * bound to one TableGeneralProperties object that ActivateControl builds. Text typed into the
 * editor is written straight back to that object's Description. ActivateControl must run before
 * any text change reaches the handler, because the handler uses the object without a null check.
 */
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Tables
{
  public sealed partial class TableGeneralControl : BaseControl
  {
    public TableGeneralControl()
    {
      InitializeComponent();
    }

    public void ActivateControl( TableProperties tableProperties )
    {
      _tableProperties = tableProperties;
      _tableGeneralProperties = new TableGeneralProperties( _tableProperties );
      lpg.SelectedObject = _tableGeneralProperties;
      actiPro_tableDescription.Document.Text = _tableGeneralProperties.Description;
      // For Azure tables the description panel is hidden and collapsed to zero height, and the
      // grid panel fills the whole control.
      if( _tableProperties.IsAzure )
      {
        panel2.Dock = DockStyle.Bottom;
        panel2.Visible = false;
        panel2.Height = 0;
        panel1.Dock = DockStyle.Fill;
      }
    }

    private void ActiPro_tableDescription_DocumentTextChanged( object sender, DocumentModificationEventArgs e )
    {
      _tableGeneralProperties.Description = actiPro_tableDescription.Document.Text;
    }

    public void RefreshLpg()
    {
      // Does nothing until ActivateControl has created the properties object.
      if( _tableGeneralProperties != null )
      {
        _tableGeneralProperties.OnPropertiesUpdated( this, null );
      }
    }
  }
}
