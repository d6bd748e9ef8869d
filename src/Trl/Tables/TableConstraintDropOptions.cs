/*
 * Holds the options for dropping a table constraint and shows them in a property grid. There are
 * two visible settings, MAXDOP and ONLINE, plus two hidden scripting flags. The constructor turns
 * on the batch separator and makes properties editable and visible by default, and
 * CalculateVisible then hides MAXDOP and shows ONLINE.
 */
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Trl.Tables
{
   public sealed class TableConstraintDropOptions : BaseGlobalizedObject
   {
      /// <summary>
      /// These strings must match the property names, because SetVisible looks the properties up by
      /// name.
      /// </summary>
      public const string MAXDOP_PropertyName = "Clustered_MAXDOP";
      public const string ONLINE_PropertyName = "Clustered_ONLINE";

      public TableConstraintDropOptions()
      {
         ScriptOptions.BatchSeparatorEnabled = true;
         DefaultEditable = true;
         DefaultVisible = true;
      }

      [GlobalizedName("Max degree of parallelism")]
      [GlobalizedDescription("Max degree of parallelism configuration option.")]
      [Browsable(true)]
      [PropertyOrder(0)]
      [GlobalizedCategory("General")]
      public int Clustered_MAXDOP
      { get { return maxdop; } set { maxdop = value; } }

      [PropertyOrder(0)]
      [GlobalizedName("Availability of tables and associated indexes")]
      [GlobalizedDescription("Specifies whether underlying tables and associated indexes are available for queries.")]
      [GlobalizedCategory("General")]
      [Browsable(true)]
      public bool Clustered_ONLINE
      { get { return online; } set { online = value; } }

      /// <summary>
      /// With Browsable(false) the property stays out of the grid but can still be set in code.
      /// </summary>
      [Browsable(false)]
      [PropertyOrder(0)]
      public bool ScriptCheckIfExists
      { get { return ifexists; } set { ifexists = value; } }

      [Browsable(false)]
      [PropertyOrder(0)]
      public bool ScriptExternalKeys
      { get { return scriptExternalKeys; } set { scriptExternalKeys = value; } }

      protected override void CalculateVisible()
      {
         // Because this flag is fixed at true, ONLINE is always made visible.
         bool sqlServer2005 = true;

         // The base visibility runs first so that the two calls below override it.
         base.CalculateVisible();
         SetVisible(MAXDOP_PropertyName, false);
         SetVisible(ONLINE_PropertyName, sqlServer2005);
      }

      int maxdop;
      bool online;
      bool ifexists;
      bool scriptExternalKeys;
   }
}
