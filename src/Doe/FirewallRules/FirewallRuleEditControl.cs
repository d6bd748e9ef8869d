/*
 * Hosts a property grid and a warning label, both built by InitializeComponent in the designer
 * part, and exposes the grid's selected object, the label's text and the grid itself.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
   public sealed partial class FirewallRuleEditControl : BaseControl
   {
      public FirewallRuleEditControl()
      {
         // Must run first, because the grid and label fields stay null until the designer code
         // creates them.
         InitializeComponent();
      }

      /// <summary>
      /// Provides acces to the PropertyGrid's SelectedObject property
      /// </summary>
      [Browsable( false )]
      public object SelectedObject
      {
         get
         {
            return _basePropertyGridProperties.SelectedObject;
         }
         set
         {
            // Object != compares references, so a distinct but equal object is still assigned to
            // the grid.
            if( _basePropertyGridProperties.SelectedObject != value )
               _basePropertyGridProperties.SelectedObject = value;
         }
      }

      public string DelayWarningText
      {
         get
         {
            return _labelControlDelayWarning.Text;
         }
         set
         {
            // String != compares by value, so setting identical text leaves the label untouched.
            if( _labelControlDelayWarning.Text != value )
               _labelControlDelayWarning.Text = value;
         }
      }

      /// <summary>
      /// Provides access to the PropertyGrid component
      /// </summary>
      [Browsable( false )]
      public Control PropertyGrid
      {
         get
         {
            // Typed as Control, so callers must cast to reach grid-specific members.
            return _basePropertyGridProperties;
         }
      }
   }
}
