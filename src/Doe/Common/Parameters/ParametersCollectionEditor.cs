using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Editors.CollectionEditor;

namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
  /// <summary>
  /// Represents type editor for the collection of ParameterPropertiesOld.
  /// </summary>
  internal sealed class ParametersCollectionEditor : DoeCollectionEditor<ParameterPropertiesOld> {
    /// <summary>
    /// Create the collection editor for the collection of ParameterPropertiesOld.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context infomation.</param>
    /// <returns>The collection editor.</returns>
    protected override DoeCollectionEditorForm CreateForm(ITypeDescriptorContext context) {
      // Starts from the base form and only retitles it and enables up/down buttons, because
      // parameter order matters and must be editable.
      DoeCollectionEditorForm result = base.CreateForm(context);
      // Strings are looked up by this type so each caption can be localized separately.
      result.Text = Util.Global.GetString(typeof(ParametersCollectionEditor), "Parameters Editor");
      result.SetMembersListText(Util.Global.GetString(typeof(ParametersCollectionEditor), "Parameters:"));
      result.SetPropertiesText(Util.Global.GetString(typeof(ParametersCollectionEditor), "Properties:"));
      result.ShowUpDownButtons = true;
      return result;
    }

  }
}
