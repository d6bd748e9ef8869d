/*
 * Editor form for an Azure firewall rule. It binds a FirewallRuleProperties target to an edit
 * control, checks the rule name and its start and end IP addresses, and builds the script through
 * a FirewallRuleSqlObject. For Create, page activation is wired at once. For other actions, a
 * loading SqlObject is built first and ActivePageChanged is wired only once LoadDone fires, or at
 * once if the object is already ready. Each page's setup runs once, tracked by flag bits in a
 * BitVector32, and activating one page disables every other page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;

using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe.Base;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Firewall;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
   public sealed class FirewallRuleEditForm : SqlServerDoeForm
   {
      /// <summary>
      /// Each flag is one bit shifted by its PageIndexID, so General is 1 and Script is 2. These
      /// values serve directly as masks into _bv32PagesActivated.
      /// </summary>
      [Flags]
      private enum PageIndexIDFlags
      {
         None = 0,
         General           = 1 << (int)PageIndexID.General,
         Script            = 1 << (int)PageIndexID.Script,
      }

      /// <summary>
      /// None is -1 so it lies outside the 0-based page positions. General is 0 and Script is 1,
      /// and ActivatePage uses these as indexes into SelectPageList.Items.
      /// </summary>
      private enum PageIndexID
      {
         None = -1,
         General,
         Script,
      }

      /// <summary>
      /// Records which pages have already run their one-time activation, indexed by a
      /// PageIndexIDFlags mask (General 0x1, Script 0x2).
      /// </summary>
      private BitVector32 _bv32PagesActivated = new BitVector32();

      public FirewallRuleEditForm()
      {
         // The designer controls must exist before InitializeComponentOwn sets help topics on the
         // SQL page.
         InitializeComponent();
         InitializeComponentOwn();
      }
      
      #region InitializeComponentOwn
      private void InitializeComponentOwn()
      {
         // The UI stays disabled until OnGeneralActivated calls EnableUI after binding the
         // properties.
         DisableUI();

         helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
         helpTopicProvider.SetHelpTopic(SqlPageControl, @"Database_Browser/SQL_Script.htm");

         ContextDatabaseForAzure = "master";
      }
      #endregion
   
      /// <summary>
      /// Scripting happens only when CheckForErrors records no errors; otherwise the returned
      /// ScriptInfo carries just the errors. On success, the first of the last scripting
      /// notifications is passed as the statement, so that collection is expected to hold at least
      /// one entry, and all notifications are copied into the result.
      /// </summary>
      public override ScriptInfo GetScript()
      {
         ScriptInfo scriptInfo = new ScriptInfo();
         if (CheckForErrors(scriptInfo))
         {
            ScriptOptions scriptOptions = SqlObject.PropertiesTarget.ScriptOptions;
            NotificationInfoCollection ncicStatements = SqlObject.GetLastScriptingNotifications(Trl);
            SqlObject.GetScript(ncicStatements[0].Statement, scriptOptions);
            scriptInfo.NotificationInfo.AddRange(ncicStatements);
         }
         return scriptInfo;
      }

      protected override void Initialize()
      {
         base.Initialize();

         DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.FirewallRules);

         SetIcon(ActionType, 686);

         // Create has nothing to load, so pages can be activated immediately, and the SqlObject
         // getter creates an empty object on first use.
         if (EnumActionType.Create == ActionType)
         {
            ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
         }
         else
         {
            // The object built here loads the existing rule. If it reports IsReady straight away,
            // the LoadDone subscription is removed and pages are wired directly, so OnLoadDone
            // does not run.
            SqlObject = new FirewallRuleSqlObject(Trl.Location, ActionType, Connection, true);
            SqlObject.LoadDone += new RoutedEventHandler(OnLoadDone);
            if (SqlObject.IsReady)
            {
               SqlObject.LoadDone -= new RoutedEventHandler(OnLoadDone);
               ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
            }
         }
      }

      #region TrlType
      protected override Type TrlType
      {
         get
         {
            return typeof(AzureFirewallRuleTrl);
         }
      }
      #endregion

      #region ConvertFrom
      /// <summary>
      /// Maps a page index to its single-bit flag. None, or any value not listed, yields
      /// PageIndexIDFlags.None.
      /// </summary>
      static private PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
      {
         PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;
         switch (pageIndexID)
         {
            case PageIndexID.General:
               pageIndexIDFlags = PageIndexIDFlags.General;
               break;
            case PageIndexID.Script:
               pageIndexIDFlags = PageIndexIDFlags.Script;
               break;
         }
         return pageIndexIDFlags;
      }
      #endregion

      #region OnGeneralActivated
      /// <summary>
      /// Runs once per form through the OnPageActivated guard, so the PropertiesUpdated handler
      /// below is attached only once. For Alter, a clone of the loaded target is stored as
      /// PropertiesOriginal, so later edits to PropertiesTarget do not change that copy.
      /// </summary>
      void OnGeneralActivated(Object sender, EventArgs e)
      {
         if (EnumActionType.Create != ActionType)
         {
            DatabaseObject = SqlObject.PropertiesTarget.RuleName;
            if (EnumActionType.Alter == ActionType)
               SqlObject.PropertiesOriginal = (FirewallRuleProperties)SqlObject.PropertiesTarget.Clone();
         }

         SqlObject.PropertiesTarget.ActivatePropertiesValidator();

         firewallRuleEditControl.DelayWarningText = Global.GetString(GetType(),
            "There is usually up to a five minutes delay before changes will take effect");

         firewallRuleEditControl.SelectedObject = SqlObject.PropertiesTarget;
         // Keeps the form's DatabaseObject in step with the rule name as it is edited, assigning
         // only when the name actually differs.
         SqlObject.PropertiesTarget.PropertiesUpdated += new EventHandler (
            (senderPar, ePar) => { FirewallRuleProperties firewallRuleProperties = (FirewallRuleProperties)senderPar; if (DatabaseObject != firewallRuleProperties.RuleName) DatabaseObject = firewallRuleProperties.RuleName; });
         EnableUI();
      }
      #endregion

      #region OnScriptActivated
      void OnScriptActivated(Object sender, EventArgs e)
      {
      }
      #endregion

      /// <summary>
      /// Treats the base form's PageIndex as a PageIndexID, which relies on the page order matching
      /// the enum values.
      /// </summary>
      private void OnActivePageChanged_NotInherited(Object sender, EventArgs e)
      {
         ActivatePage((PageIndexID)PageIndex);
      }

      #region ActivatePage
      /// <summary>
      /// Enables the chosen page, runs its one-time activation, then disables the rest. For
      /// example, activating Script (1) with two items leaves item 1 enabled and item 0 disabled.
      /// </summary>
      private void ActivatePage(PageIndexID pageIndexID)
      {
         DoePageControl doePageControl = (DoePageControl)SelectPageList.Items[(int)pageIndexID].Value;
         doePageControl.Enabled = true;

         PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);
         OnPageActivated(pageIndexIDFlags);

         int iPageCount = SelectPageList.Items.Count;
         for (int i = 0; i < iPageCount; ++i)
         {
            if (i != (int)pageIndexID)
               ((DoePageControl)SelectPageList.Items[i].Value).Enabled = false; 
         }
      }
      #endregion
   
      #region OnPageActivated
      /// <summary>
      /// For PageIndexIDFlags.None the mask is 0, and BitVector32 reports (data &amp; 0) == 0 as
      /// true, so nothing runs. The bit is set only after the handler returns, so a handler that
      /// throws leaves the bit clear and runs again on the next activation.
      /// </summary>
      private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
      {
         if (false == _bv32PagesActivated[(int)pageIndexIDFlags])
         {
            switch (pageIndexIDFlags)
            {
               case PageIndexIDFlags.General:
                  OnGeneralActivated(this, new EventArgs());
                  break;
               case PageIndexIDFlags.Script:
                  OnScriptActivated(this, new EventArgs());
                  break;
            }
            _bv32PagesActivated[(int)pageIndexIDFlags] = true;
         }
      }
      #endregion

      #region OnLoadDone
      /// <summary>
      /// Detaches itself so it fires once, wires page changes, and then activates the current page
      /// directly, because no page-change event has to follow the load.
      /// </summary>
      private void OnLoadDone(Object oSender, RoutedEventArgs routedEventArgs)
      {
         SqlObject.LoadDone -= new RoutedEventHandler(OnLoadDone);
         ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
         OnActivePageChanged_NotInherited(oSender, routedEventArgs);
      }
      #endregion

      #region CheckForErrors
      /// <summary>
      /// Clears previous error marks and collects every problem in one pass. The problems are a
      /// missing or duplicate name, a missing start address and a missing end address, so up to
      /// three errors can be reported together. Each error points at the General page, the property
      /// grid and the offending property name.
      /// </summary>
      private bool CheckForErrors(ScriptInfo scriptInfo)
      {
         errorProvider.Clear();

         FirewallRuleProperties firewallRuleProperties = SqlObject.PropertiesTarget;

         if (String.IsNullOrEmpty(firewallRuleProperties.RuleName))
         {
            ScriptError scriptError = new ScriptError(
               Global.GetString(GetType(), "Missing Name"),
               Global.GetString(GetType(),
                  "You must specify a firewall rule name"),
                  doePageControlGeneral, firewallRuleEditControl.PropertyGrid, "RuleName");
            scriptInfo.Errors.Add(scriptError);
         }
         else
         {
            // Alter skips the uniqueness lookup, because an unchanged name would match the rule
            // being edited. Other actions fail if AzureFirewallListTrl.GetChildTrl finds a rule
            // with this name on the connection.
            if (EnumActionType.Alter != ActionType)
            {
               var azureFirewallRuleTrl = 
                  AzureFirewallListTrl.GetChildTrl(Connection, firewallRuleProperties.RuleName);
               if(null != azureFirewallRuleTrl)
               {
                  ScriptError scriptError = new ScriptError(
                     Global.GetString(GetType(), "Non unique name"),
                     Global.GetString(GetType(), 
                        "There is a firewall rule with the same name. You must specify an other name of the firewall rule"),
                        doePageControlGeneral, firewallRuleEditControl.PropertyGrid, "RuleName");
                  scriptInfo.Errors.Add(scriptError);
               }
            }
         }

         // An address counts as missing only when it is null or empty. These checks run regardless
         // of the outcome of the name checks.
         if (String.IsNullOrEmpty(firewallRuleProperties.StartIPAddress))
         {
            ScriptError scriptError = new ScriptError(
               Global.GetString(GetType(), "Missing IP Address"),
               Global.GetString(GetType(),
                  "You must specify a start IP address of the firewall rule range"),
                  doePageControlGeneral, firewallRuleEditControl.PropertyGrid, "StartIPAddress");
            scriptInfo.Errors.Add(scriptError);
         }
         
         if (String.IsNullOrEmpty(firewallRuleProperties.EndIPAddress))
         {
            ScriptError scriptError = new ScriptError(
               Global.GetString(GetType(), "Missing IP Address"),
               Global.GetString(GetType(),
                  "You must specify an end IP address of the firewall rule range"),
                  doePageControlGeneral, firewallRuleEditControl.PropertyGrid, "EndIPAddress");
            scriptInfo.Errors.Add(scriptError);
         }
         
         // Returns true only when scriptInfo holds no errors. Because GetScript passes a fresh
         // ScriptInfo, only errors added here count.
         return 0 >= scriptInfo.Errors.Count;
      }
      #endregion

      #region SqlObject
      /// <summary>
      /// Lazily creates an object for the current action when none has been assigned. For
      /// non-Create actions, Initialize assigns a loading object through the setter before any
      /// read.
      /// </summary>
      private FirewallRuleSqlObject SqlObject
      {
         get 
         {
            if(null == _firewallRuleSqlObject)
               _firewallRuleSqlObject = new FirewallRuleSqlObject(Trl.Location, ActionType);
            return _firewallRuleSqlObject; 
         }
         [System.Diagnostics.DebuggerStepThrough]
         set { _firewallRuleSqlObject = value;}
      }
      private FirewallRuleSqlObject _firewallRuleSqlObject = null;
      #endregion

      #region Dispose
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      #endregion

      #region Windows Form Designer generated code
      private System.ComponentModel.IContainer components = null;
      private DoePageControl doePageControlGeneral;
      private FirewallRuleEditControl firewallRuleEditControl;
      /// <summary>
      /// Cleared at the start of every CheckForErrors.
      /// </summary>
      private System.Windows.Forms.ErrorProvider errorProvider;

      /// <summary>
      /// Builds the General page hosting the rule edit control, registers it as the form's only
      /// page, shows the SQL page and hides Refresh.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirewallRuleEditForm));
         this.doePageControlGeneral = new DoePageControl();
         this.firewallRuleEditControl = new FirewallRuleEditControl();
         this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
         this.doePageControlGeneral.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         this.SuspendLayout();
         // 
         // doePageControlGeneral
         // 
         this.doePageControlGeneral.Controls.Add(this.firewallRuleEditControl);
         this.doePageControlGeneral.Description = null;
         this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "Toad.chm");
         this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "Database_Browser\\Navigate_Object_Editors.htm");
         this.doePageControlGeneral.ImageIndex = 44;
         resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
         this.doePageControlGeneral.Name = "doePageControlGeneral";
         this.doePageControlGeneral.ShowLabel = false;
         this.doePageControlGeneral.ShowPage = true;
         this.toolTip.SetSuperTip(this.doePageControlGeneral, null);
         // 
         // firewallRuleEditControl
         // 
         resources.ApplyResources(this.firewallRuleEditControl, "firewallRuleEditControl");
         this.helpTopicProvider.SetHelpFile(this.firewallRuleEditControl, "");
         this.helpTopicProvider.SetHelpTopic(this.firewallRuleEditControl, "");
         this.firewallRuleEditControl.Name = "firewallRuleEditControl";
         this.firewallRuleEditControl.SelectedObject = null;
         this.toolTip.SetSuperTip(this.firewallRuleEditControl, null);
         // 
         // errorProvider
         // 
         this.errorProvider.ContainerControl = this;
         // 
         // FirewallRuleEditForm
         // 
         resources.ApplyResources(this, "$this");
         this.Controls.Add(this.doePageControlGeneral);
         this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
         this.helpTopicProvider.SetHelpTopic(this, "Security\\Firewall_rule_Azure.htm");
         this.Name = "FirewallRuleEditForm";
         this.Pages.AddRange(new DoePageControl[] { this.doePageControlGeneral });
         this.ShowRefresh = false;
         this.ShowSqlPage = true;
         this.toolTip.SetSuperTip(this, null);
         this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
         this.doePageControlGeneral.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
         this.ResumeLayout(false);
      }
      #endregion
   }
}
