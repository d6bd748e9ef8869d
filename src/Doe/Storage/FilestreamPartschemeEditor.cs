/*
 * Supplies a property-grid drop-down that lists a database's partition schemes that map to at
 * least one FILESTREAM filegroup and, when a partition function is named, use that function.
 * EditValue reads the connection, database and function from the PartSchemeDoeAdditionalOptions
 * carried in the incoming EditorData. It fills the choice list through GetFilestreamPartSchemes
 * and then shows the shared DropDownEditor. When nothing matches, it first offers to open the
 * partition-scheme editor in create mode and then looks again.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.PartitionSchemes;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Util;
using System.Collections;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Storage
{
  public sealed class FilestreamPartschemeEditor : UITypeEditor
  {
    /// <summary>
    /// Returns the incoming value unchanged when it is not EditorData, when it carries no
    /// PartSchemeDoeAdditionalOptions, when the user cancels, or when creation leaves other than
    /// exactly one scheme; otherwise it returns an EditorData for the chosen scheme.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      EditorData editorData = value as EditorData;
      if (editorData == null)
        return value;
      PartSchemeDoeAdditionalOptions options = editorData.DataSource as PartSchemeDoeAdditionalOptions;
      if (options == null)
        return value;
      editorData.ValuesList = FilestreamPartschemeEditor.GetFilestreamPartSchemes(options);
      // An empty list triggers the create prompt; if the user answers No, control falls through
      // and the drop-down opens with no entries.
      if (editorData.ValuesList != null && editorData.ValuesList.Count < 1)
      {
        DialogResult result = ConfirmationForm.Show(ConfirmationButtons.YesNo,
          Global.GetString(typeof(FilestreamPartschemeEditor), "Confirm"),
          Global.GetString(typeof(FilestreamPartschemeEditor), "There is no filestream partition scheme for the partition function '{0}'. Do you want to create a new filestream partition scheme?", options.PartitionFunction));
        if (result == DialogResult.OK
            || result == DialogResult.Yes)
        {
          var props = PartitionSchemeListTrl.GetTrl(options.Connection, options.Database);
          var form = new PartitionSchemeEditForm();
          form.SetTrl(props);
          form.Connection = options.Connection;
          form.ActionType = Common.Enums.EnumActionType.Create;
          form.SetIcon(SqlServer.Doe.Common.Enums.EnumActionType.Create, Quest.Toad.ObjectTag.PartitionScheme);
          form.CustomModeTag = options;
          form.ShowDialog();
          form.Dispose();
          // The list is rebuilt after the dialog closes, whether the form saved or was cancelled.
          // Exactly one match is returned at once as the new value, while zero or several matches
          // keep the old value without opening the drop-down.
          editorData.ValuesList = FilestreamPartschemeEditor.GetFilestreamPartSchemes(options);
          if (editorData.ValuesList.Count == 1)
            return editorData.ValuesList[0];
          return value;
        }
      }
      var dropDownEditor = new DropDownEditor<EditorData>();
      var editorResult = dropDownEditor.EditValue(context, provider, value) as EditorData;
      if (dropDownEditor.DialogResult == DialogResult.OK && editorResult != null)
        return editorResult;
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    /// <summary>
    /// Builds one EditorData per qualifying scheme, named by the scheme's DatabaseObject, in the
    /// order GetTrls yields the schemes.
    /// </summary>
    private static ArrayList GetFilestreamPartSchemes(PartSchemeDoeAdditionalOptions options)
    {
      ArrayList schemes = new ArrayList();
      List<string> filestreamNames = new List<string>();
      List<string> filegroupNames = new List<string>();
      var filegroupsTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl(options.Connection, options.Database);
      // Sorts filegroup names by their Filestream flag; the test further down matches scheme
      // filegroups against the FILESTREAM names with List.Contains, which compares
      // case-sensitively.
      foreach (FilegroupProperties filegroup in filegroupsTrl.Filegroups)
      {
        if (filegroup.Filestream)
          filestreamNames.Add(filegroup.Name);
        else
          filegroupNames.Add(filegroup.Name);
      }

      PartitionSchemeListTrl partSchemeTrl = PartitionSchemeListTrl.GetTrl(options.Connection, options.Database);
      string topLocator;
      foreach (var schemeTrl in partSchemeTrl.GetTrls())
      {
        PartitionSchemeFilegroupsTrl schemesFilegroups = PartitionSchemeFilegroupsTrl.GetTrl(options.Connection, options.Database, schemeTrl.Parser.DatabaseObject);
        topLocator = PartitionSchemeTrl.GetTrlLocator(options.Connection, options.Database, schemeTrl.Parser.DatabaseObject);
        PartitionSchemePropsTrl propsTrl = new PartitionSchemePropsTrl(topLocator + "/PROPERTIES", options.Connection);
        // An empty or null PartitionFunction turns this filter off; otherwise the names must match
        // ignoring case, e.g. 'pfDates' keeps a scheme on 'PFDATES' but skips one on 'pfYears'.
        if (!string.IsNullOrEmpty(options.PartitionFunction) && string.Compare(options.PartitionFunction, propsTrl.FunctionName, true) != 0)
          continue;
        // A scheme is added once, at its first FILESTREAM filegroup: a scheme on FG_A, FS_1 and
        // FS_2, where both FS names are FILESTREAM, yields a single entry.
        foreach (string schemeFilegroups in schemesFilegroups.Filegroups)
          if (filestreamNames.Contains(schemeFilegroups))
          {
            schemes.Add(new EditorData(schemeTrl.Parser.DatabaseObject));
            break;
          }
      }
      return schemes;
    }
  }
}
