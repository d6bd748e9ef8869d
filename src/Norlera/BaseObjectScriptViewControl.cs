/*
 * Shows a read-only, generated SQL script for one database object next to a collapsible panel of
 * check boxes that choose what the script includes. CreateControl builds or reuses the control for
 * an object type and starts loading the object's properties. It then assigns the script source
 * through the Trl setter and decides which boxes are visible for that type, platform and server
 * version. Each box change writes the choice into the per-type script settings, puts a wait
 * message in the editor and regenerates the script through TrlUpdated, which reads the box states
 * back into a ScriptOptions. The aggregate constraints box and its five child boxes keep each
 * other in sync under a re-entrancy flag, and the layout methods size the option panel to
 * whichever groups are visible.
 */
namespace Quest.Toad.SqlServer.Norlera
{
   #region Using directives

   using System;
   using System.ComponentModel;
   using System.Collections.Generic;
   using System.Windows.Forms;
   using DevExpress.XtraBars;
   using DevExpress.XtraEditors;

   using Quest.Toad.Trl;
   using Quest.Toad.Db;
   using Quest.Toad.Editor;
   using Quest.Toad.Map;
   using Quest.Toad.Util;
   using Quest.Toad.SqlServer.Trl;
   using Quest.Toad.SqlServer.Trl.Tables;
   using Quest.Toad.SqlServer.Trl.Uddts;
   using Quest.Toad.SqlServer.Doe.Base;
   using Quest.Toad.SqlServer.Common;
   using Quest.Toad.SqlServer.Trl.Udfs;
   using Quest.Toad.SqlServer.ScriptSettings;
   using Quest.Toad.ActionManagement;
   using Quest.Toad.SqlServer.Common.Base.XtraEditors;
   using Quest.Toad.Controls;
   using System.ServiceModel;
   using System.Drawing;
    #endregion

   /// <summary>
   /// Implements ISimpleExtensible by exposing the script editor as its main control, the current
   /// script source as its data, and a fixed module name and invocation point.
   /// </summary>
   public sealed class BaseObjectScriptViewControl : BaseUserControl, ISimpleExtensible
   {
      #region Declarations

      /// <summary>
      /// Localized once per type and written into the editor before every regeneration, so the user
      /// sees a placeholder while the script is built on the UI thread.
      /// </summary>
      private static readonly string _pleaseWaitString = Global.GetString(typeof(BaseObjectScriptViewControl), "-- Generating script. Please wait...");

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      private System.Windows.Forms.Panel panel;
      private EditorControl editorControl;
      private NJFLib.Controls.CollapsibleSplitter collapsibleSplitter1;
      /// <summary>
      /// Holds the general boxes: collation, extended properties, bindings, batch separator, schema
      /// qualify, permissions, securables, identity, drops, existence and header; initSize stacks
      /// the other groups below it.
      /// </summary>
      private SmartGroupControl groupBoxOptions;
      private BaseCheckEdit cedHeaderOption;
      private BaseCheckEdit cedObjPermissionsOption;
      private BaseCheckEdit cedObjSecurablesOption;
      private BaseCheckEdit cedExtendedPropsOption;
      private BaseCheckEdit cedDropsOption;
      private BaseCheckEdit cedExistenceOption;
      private BaseCheckEdit cedBatchSeparatorOption;
      private BaseCheckEdit cedOwnerQualifyOption;
      private BaseCheckEdit cedBindingsOption;
      /// <summary>
      /// Settings object for this control's object type, taken from SqlServerSettings; every box
      /// handler writes its choice back into it, and SetOptionsCheckedStateByScriptOptions reads it
      /// to seed the boxes.
      /// </summary>
      private BaseScriptSettings scriptSettings;
      /// <summary>
      /// Script source currently shown; it is replaced only through the Trl property, which unhooks
      /// and disposes the previous instance, so this control owns it.
      /// </summary>
      private BaseObjectScriptTrl trl;
      /// <summary>
      /// Holds the dependency boxes: partition scheme, default objects, UDDTs, rules, triggers,
      /// indexes and schemas.
      /// </summary>
      private SmartGroupControl groupBoxDependencies;
      private BaseCheckEdit cedSchemasOption;
      private BaseCheckEdit cedIndexesOption;
      private BaseCheckEdit cedTriggersOption;
      private BaseCheckEdit cedNoIdentityInfoOption;
      private BaseCheckEdit cedConstraintsOption;
      private BaseCheckEdit cedCheckConstraintsOption;
      private BaseCheckEdit cedCheckDefaultConstraintsOption;
      private BaseCheckEdit cedPrimaryKeysOption;
      private BaseCheckEdit cedForeignKeysOption;
      private BaseCheckEdit cedUniqueKeysOption;
      private BaseCheckEdit cedScriptCollationOption;
      private BaseCheckEdit cedDefaultObjectsOption;
      private BaseCheckEdit cedUddtsOption;
      private BaseCheckEdit cedRulesOption;
      /// <summary>
      /// Fixed at construction; CreateControl compares it to decide reuse, and the visibility rules
      /// branch on it.
      /// </summary>
      private ToadObjectType toadObjectType;
     

      /// <summary>
      /// Last settled state of the aggregate constraints box; its CheckStateChanged handler uses it
      /// to decide which way a click that lands on the grayed state should resolve.
      /// </summary>
      private CheckState _lastCheckState = CheckState.Indeterminate;
      private SmartGroupControl groupConstraints;
      /// <summary>
      /// Wraps the aggregate constraints box and groupConstraints; SetPanelsVisibility shows it
      /// only for tables and for table-type UDDTs.
      /// </summary>
      private ScriptGroupControl constrGrControl;
      private BaseCheckEdit cedPartitionSchemeOption;
      /// <summary>
      /// Re-entrancy guard. While a constraints handler pushes states between the aggregate box and
      /// its children, it is false, so the changes that handler makes do not run the other handlers
      /// or trigger extra regenerations.
      /// </summary>
      private bool _allowConstraintsChange = true;

      /// <summary>
      /// Every option box that is seeded from settings and disabled while a script is generated.
      /// cedSchemasOption is not listed, so neither loop touches it. The five child constraint
      /// boxes follow cedConstraintsOption, so during seeding their own handlers recompute the
      /// aggregate state.
      /// </summary>
      private IEnumerable<BaseCheckEdit> OptionsCheckkEdits
      {
         get
         {
            yield return cedBindingsOption;
            yield return cedScriptCollationOption;
            yield return cedDropsOption;
            yield return cedExistenceOption;
            yield return cedHeaderOption;
            yield return cedIndexesOption;
            yield return cedBatchSeparatorOption;
            yield return cedNoIdentityInfoOption;
            yield return cedObjPermissionsOption;
            yield return cedObjSecurablesOption;
            yield return cedOwnerQualifyOption;
            yield return cedTriggersOption;
            yield return cedRulesOption;
            yield return cedDefaultObjectsOption;
            yield return cedUddtsOption;
            yield return cedConstraintsOption;
            yield return cedCheckConstraintsOption;
            yield return cedPrimaryKeysOption;
            yield return cedForeignKeysOption;
            yield return cedUniqueKeysOption;
            yield return cedCheckDefaultConstraintsOption;
            yield return cedExtendedPropsOption;
            yield return cedPartitionSchemeOption;
         }
      }

      /// <summary>
      /// For a UDDT whose parser has at least two Extra entries and type "UDDT", looks up the
      /// type's properties. A table type gets the constraints container and no dependency group, a
      /// CLR type gets neither, and any other UDDT gets the dependency group only. Every other
      /// object type uses the fixed type lists below.
      /// </summary>
      private void SetPanelsVisibility()
      {
         if (toadObjectType == ToadObjectType.UDDT && trl!=null && trl.Parser.Extra != null && trl.Parser.Extra.Length > 1 &&
            trl.Parser.Type == "UDDT")
         {
            // Reads the second Extra entry, which is why the condition above requires more than
            // one entry.
            UddtPropertiesTrl ut = UddtPropertiesTrl.GetUddtPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
            groupBoxDependencies.Visible2 = !ut.TableType && !ut.IsCLRType;
            constrGrControl.Visible2 = ut.TableType;
            // always show constraints for unknown UDDTs (i.e. for MsSql2005 this group status depends from user's option,
            // for MsSql2008 they will be shown always)
            cedConstraintsOption.Visible = true;
            cedCheckConstraintsOption.Visible = true;
            cedPrimaryKeysOption.Visible = true;
            cedUniqueKeysOption.Visible = true;
            cedCheckDefaultConstraintsOption.Visible = true;
         }
         else
         {
            // Tables, views, scalar functions, UDDTs, databases and stored procedures show the
            // dependency group; only tables show the constraints container.
            groupBoxDependencies.Visible2 = toadObjectType == ToadObjectType.Table || toadObjectType == ToadObjectType.View || toadObjectType == ToadObjectType.SqlScalarFunction ||
                                   toadObjectType == ToadObjectType.UDDT || toadObjectType == ToadObjectType.SqlDatabase || toadObjectType == ToadObjectType.SqlStoredProcedure;
            constrGrControl.Visible2 = toadObjectType == ToadObjectType.Table;
         }

         // Runs last so that a dependency group whose boxes were all hidden by
         // SetOptionsVisibility disappears instead of showing empty.
         SetGroupBoxDependenciesVisible();
      }

      /// <summary>
      /// Counts the visible children and hides the group only when there are none and the panel
      /// itself is visible. A WinForms child reports Visible as false whenever its parent is
      /// hidden, so with the panel collapsed every box would count as invisible and the group would
      /// be hidden wrongly.
      /// </summary>
      private void SetGroupBoxDependenciesVisible()
      {
         int visibleControlsCnt = 0;
         foreach (Control ctrl in groupBoxDependencies.Controls)
            if(ctrl.Visible)
               visibleControlsCnt++;

         if(visibleControlsCnt < 1 && panel.Visible)
            groupBoxDependencies.Visible2 = false;

      }
      

      #endregion

      /// <summary>
      /// Initialize runs before the panel and splitter events are hooked, so the splitter toggle
      /// inside it does not run the layout handlers; Initialize sizes the panel itself.
      /// </summary>
      public BaseObjectScriptViewControl(ToadObjectType type)
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();

         Initialize(type);
         panel.SizeChanged += new EventHandler(panel_SizeChanged);
         panel.VisibleChanged += new EventHandler(panel_VisibleChanged);

         collapsibleSplitter1.SplitterStateToggled += new EventHandler(collapsibleSplitter1_SplitterStateToggled);
      }

      /// <summary>
      /// Set once the user expands the options panel; after that InitSplitter no longer collapses
      /// it automatically, and nothing in this class clears it.
      /// </summary>
      private bool scriptOptionsTurnedON;
      /// <summary>
      /// Expanding the panel changes which children count as visible, so group visibility is
      /// recomputed before the groups are rearranged and resized.
      /// </summary>
      private void collapsibleSplitter1_SplitterStateToggled(object sender, EventArgs e)
      {
         if(!collapsibleSplitter1.IsCollapsed)
            scriptOptionsTurnedON = true;
         SetPanelsVisibility();
         arrangeControls();
         initSize();
      }

      

      /// <summary>
      /// Group contents re-wrap to the new width, which changes group heights, so the panel height
      /// is recomputed after arranging.
      /// </summary>
      private void panel_SizeChanged(object sender, EventArgs e)
      {
         arrangeControls();
         initSize();
      }
      

      /// <summary>
      /// Visibility changes also change which groups count as visible, so the layout is redone.
      /// </summary>
      private void panel_VisibleChanged(object sender, EventArgs e)
      {
         arrangeControls();
         initSize();
      }

      /// <summary>
      /// Stacks the visible groups under groupBoxOptions with a one-pixel gap and sets the panel
      /// height to their sum plus a small margin. Example: options 100, dependencies 60 and inner
      /// constraints group 40 give a container of 40 + 28 = 68 and a panel of 100 + 60 + 68 + 5 =
      /// 233.
      /// </summary>
      private void initSize()
      {
         if (!groupBoxDependencies.Visible2)
         {
            if (constrGrControl.Visible2)
            {
               constrGrControl.Location = new System.Drawing.Point(groupBoxOptions.Location.X, groupBoxOptions.Location.Y + groupBoxOptions.Height + 1);
               // The container is sized from the inner group plus 28 pixels rather than from its
               // own contents, so arrangeControls must have sized groupConstraints first.
               constrGrControl.Height = groupConstraints.Height + 28;
               panel.Height = groupBoxOptions.Height + constrGrControl.Height + 5;
            }
            else
               panel.Height = groupBoxOptions.Height + 4;
         }
         else
         {
            groupBoxDependencies.Location = new System.Drawing.Point(groupBoxOptions.Location.X, groupBoxOptions.Location.Y + groupBoxOptions.Height + 1);
            if (!constrGrControl.Visible2)
               panel.Height = groupBoxOptions.Height + groupBoxDependencies.Height + 5;
            else
            {
               constrGrControl.Location = new System.Drawing.Point(groupBoxOptions.Location.X, groupBoxDependencies.Location.Y + groupBoxDependencies.Height + 1);
               constrGrControl.Width = groupBoxOptions.Width;
               constrGrControl.Height = groupConstraints.Height + 28;
               panel.Height = groupBoxOptions.Height + groupBoxDependencies.Height + constrGrControl.Height + 5;
            }
         }
      }

      /// <summary>
      /// The splitter check is repeated at load because FindForm can return the hosting form only
      /// once the control is parented; before that InitSplitter does nothing.
      /// </summary>
      protected override void OnLoad( EventArgs e )
      {
         base.OnLoad( e );

         InitSplitter();
      }

      /// <summary>
      /// Order matters: the type must be stored before its settings are fetched, and the boxes are
      /// seeded from those settings before initSize measures the groups.
      /// </summary>
      private void Initialize(ToadObjectType type)
      {

         editorControl.Editor.Document.ReadOnly = true;

         // The handler adds the Open in Editor item the first time the editor's popup menu is
         // requested and then unsubscribes itself.
         editorControl.BarManager.QueryShowPopupMenu +=new QueryShowPopupMenuEventHandler(BarManager_QueryShowPopupMenu);

         toadObjectType = type;

         scriptSettings = SqlServerSettings.Instance.GetScriptSettings(toadObjectType);


         SetPanelsVisibility();

         SetOptionsCheckedStateByScriptOptions();

         initSize();

         collapsibleSplitter1.SuspendLayout();
         // ToggleState flips rather than sets, so it is called only when the current state differs
         // from the stored preference.
         if (collapsibleSplitter1.IsCollapsed != SqlServerSettings.Instance.IsSplitterCollapsed)
            collapsibleSplitter1.ToggleState();
         collapsibleSplitter1.ResumeLayout();
      }

      /// <summary>
      /// Copies each stored setting into its box by matching the box reference. A box whose value
      /// changes fires its handler, which writes the value back and regenerates the script.
      /// </summary>
      private void SetOptionsCheckedStateByScriptOptions()
      {
         bool? isSet;
         foreach (BaseCheckEdit ctrl in OptionsCheckkEdits)
         {
            isSet = null;
            if (object.ReferenceEquals(ctrl, cedBindingsOption))
            {
               isSet = scriptSettings.ScriptBindings;
            }
            else if (object.ReferenceEquals(ctrl, cedScriptCollationOption))
            {
               isSet = scriptSettings.ScriptCollations;
            }
            else if (object.ReferenceEquals(ctrl, cedDropsOption))
            {
               isSet = scriptSettings.ScriptDrops;
            }
            else if (object.ReferenceEquals(ctrl, cedExistenceOption))
            {
               isSet = scriptSettings.ScriptExistence;
            
            }
            else if (object.ReferenceEquals(ctrl, cedHeaderOption))
            {
               isSet = scriptSettings.ScriptHeaders;
            }
            else if (object.ReferenceEquals(ctrl, cedIndexesOption))
            {
               isSet = scriptSettings.ScriptIndexes;
            }
            else if (object.ReferenceEquals(ctrl, cedBatchSeparatorOption))
            {
               isSet = scriptSettings.ScriptBatchSeparator;
            }
            else if (object.ReferenceEquals(ctrl, cedNoIdentityInfoOption))
            {
               isSet = scriptSettings.ScriptNoIdentity;
            }
            else if (object.ReferenceEquals(ctrl, cedObjPermissionsOption))
            {
               isSet = scriptSettings.ScriptObjPermissions;
            }
            else if (object.ReferenceEquals(ctrl, cedObjSecurablesOption))
            {
               isSet = scriptSettings.ScriptObjSecurables;
            }
            else if (object.ReferenceEquals(ctrl, cedOwnerQualifyOption))
            {
               isSet = scriptSettings.ScriptOwnerQualify;
            }
            else if (object.ReferenceEquals(ctrl, cedTriggersOption))
            {
               isSet = scriptSettings.ScriptTriggers;
            }
            else if (object.ReferenceEquals(ctrl, cedRulesOption))
            {
               isSet = scriptSettings.ScriptRuleObjects;
            }
            else if (object.ReferenceEquals(ctrl, cedDefaultObjectsOption))
            {
               isSet = scriptSettings.ScriptDefaultObjects;
            }
            else if (object.ReferenceEquals(ctrl, cedUddtsOption))
            {
               isSet = scriptSettings.ScriptUddtObjects;
            }
            else if (object.ReferenceEquals(ctrl, cedCheckConstraintsOption))
            {
               isSet = scriptSettings.ScriptCheckConstraints;
            }
            else if (object.ReferenceEquals(ctrl, cedPrimaryKeysOption))
            {
               isSet = scriptSettings.ScriptPrimaryKeys;
            }
            else if (object.ReferenceEquals(ctrl, cedForeignKeysOption))
            {
               isSet = scriptSettings.ScriptForeignKeys;
            }
            else if (object.ReferenceEquals(ctrl, cedUniqueKeysOption))
            {
               isSet = scriptSettings.ScriptUniqueKeys;
            }
            else if (object.ReferenceEquals(ctrl, cedCheckDefaultConstraintsOption))
            {
               isSet = scriptSettings.ScriptDefaults;
            }
            else if(object.ReferenceEquals(ctrl, cedExtendedPropsOption))
            {
               isSet = scriptSettings.ScriptExtendedProps;
            }
            else if (object.ReferenceEquals(ctrl, cedPartitionSchemeOption))
            {
               isSet = scriptSettings.ScriptPartitionSchemeObjects;
            }
            else if (object.ReferenceEquals(ctrl, cedConstraintsOption))
            {
               // do nothing
            }

            // isSet stays null only for the aggregate constraints box, which has no setting of its
            // own; its state follows from the children's handlers.
            if (isSet != null)
            SetEditorCheckedState(ctrl, (bool)isSet);
         }

         // Recorded so the first click on the aggregate box resolves from the state the children
         // produced.
         _lastCheckState = cedConstraintsOption.CheckState;
      }

      /// <summary>
      /// A disabled box is forced unchecked whatever the setting says. If it was checked, its
      /// handler runs and stores false in the settings.
      /// </summary>
      private static void SetEditorCheckedState(DevExpress.XtraEditors.CheckEdit checkEdit, bool isSet)
      {
         if (checkEdit.Enabled)
            checkEdit.Checked = isSet;
         else
            checkEdit.Checked = false;
      }

      /// <summary>
      /// Outside freeware mode, adds an Open in Editor item to the editor's popup menu; either way
      /// the handler then unsubscribes.
      /// </summary>
      private void BarManager_QueryShowPopupMenu(object sender, QueryShowPopupMenuEventArgs e)
      {
         if (!MapValidation.IsAppFreeware())
         {
            BarButtonItem openInEditorBarItem =
               new BarButtonItem
                  (editorControl.BarManager, Global.GetString(typeof(BaseObjectScriptViewControl), "Open in Editor"),
                   278);
            openInEditorBarItem.ItemClick += new ItemClickEventHandler(itemSend_ItemClick);
            openInEditorBarItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            openInEditorBarItem.Category = editorControl.BarManager.Categories["Edit"];
            openInEditorBarItem.Visibility = BarItemVisibility.OnlyInRuntime;

            BarItemLink link = editorControl.PopupMenu.AddItem(openInEditorBarItem);
            link.BeginGroup = true;
         }

         // Removing with a new delegate works because delegate equality compares target and
         // method. Because of this, later popups reuse the item instead of adding another copy.
         editorControl.BarManager.QueryShowPopupMenu -= new QueryShowPopupMenuEventHandler(BarManager_QueryShowPopupMenu);
      }

      /// <summary>
      /// Copies every box's Checked value into the options, visible or not, so a hidden box still
      /// contributes whatever state it holds. The aggregate constraints box is not read; its five
      /// children carry the choice.
      /// </summary>
      private void LoadCurrentValues(ScriptOptions scriptOptions)
      {
         scriptOptions.HeadersEnabled = cedHeaderOption.Checked;
         scriptOptions.CheckForExistenceEnabled = cedExistenceOption.Checked;
         scriptOptions.DropsEnabled = cedDropsOption.Checked;
         scriptOptions.SchemaQualifyEnabled = cedOwnerQualifyOption.Checked;
         scriptOptions.ObjectPermissionsEnabled = cedObjPermissionsOption.Checked;
         scriptOptions.ObjectSecurablesEnabled = cedObjSecurablesOption.Checked;
         scriptOptions.ScriptSchemasEnabled = cedSchemasOption.Checked;
         scriptOptions.ScriptIndexesEnabled = cedIndexesOption.Checked;
         scriptOptions.ScriptTriggersEnabled = cedTriggersOption.Checked;
         scriptOptions.ScriptRulesEnabled = cedRulesOption.Checked;
         scriptOptions.ScriptDefaultsEnabled = cedDefaultObjectsOption.Checked;
         scriptOptions.ScriptUddtsEnabled = cedUddtsOption.Checked;
         scriptOptions.NoIdentityInfoEnabled = cedNoIdentityInfoOption.Checked;
         scriptOptions.BindingsEnabled = cedBindingsOption.Checked;
         scriptOptions.ScriptCollationEnabled = cedScriptCollationOption.Checked;
         scriptOptions.ScriptPartitionSchemeEnabled = cedPartitionSchemeOption.Checked;
         scriptOptions.BatchSeparatorEnabled = cedBatchSeparatorOption.Checked;
         scriptOptions.ExtendedPropertiesEnabled = cedExtendedPropsOption.Checked;
         scriptOptions.ChecksEnabled = cedCheckConstraintsOption.Checked;
         scriptOptions.DefaultsEnabled = cedCheckDefaultConstraintsOption.Checked;
         scriptOptions.ForeignKeysEnabled = cedForeignKeysOption.Checked;
         scriptOptions.PrimaryKeysEnabled = cedPrimaryKeysOption.Checked;
         scriptOptions.UniqueKeysEnabled = cedUniqueKeysOption.Checked;


      }


      /// <summary>
      /// Opens whatever the editor's SendSql returns in a separate editor, together with the
      /// current script source.
      /// </summary>
      private void itemSend_ItemClick(object sender, ItemClickEventArgs e)
      { 
         ScriptUtils.OpenScriptInEditor(editorControl.SendSql(), trl); 
      }

      /// <summary>
      /// Stores the collapsed state when the user releases the mouse on the splitter; Initialize
      /// applies it to the next control it builds.
      /// </summary>
      private void collapsibleSplitter1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         SqlServerSettings.Instance.IsSplitterCollapsed = collapsibleSplitter1.IsCollapsed;
      }

      /// <summary>
      /// Every simple option handler follows this pattern. Refresh repaints the placeholder at
      /// once, because the regeneration that follows blocks the UI thread; then the setting is
      /// stored and the script rebuilt.
      /// </summary>
      private void cedRulesOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptRuleObjects = cedRulesOption.Checked;
         RefreshScript();
      }

      private void cedDefaultObjectsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptDefaultObjects = cedDefaultObjectsOption.Checked;
         RefreshScript();
      }

      private void cedUddtsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptUddtObjects = cedUddtsOption.Checked;
         RefreshScript();
      }

      private void cedScriptCollationOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptCollations = cedScriptCollationOption.Checked;
         RefreshScript();
      }

      private void cedBindingsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptBindings = cedBindingsOption.Checked;
         RefreshScript();
      }

      private void cedDropsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptDrops = cedDropsOption.Checked;
         RefreshScript();
      }

      private void cedExistenceOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptExistence = cedExistenceOption.Checked;
         RefreshScript();
      }

      private void cedHeaderOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptHeaders = cedHeaderOption.Checked;
         RefreshScript();
      }

      private void cedIndexesOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptIndexes = cedIndexesOption.Checked;
         RefreshScript();
      }

      /// <summary>
      /// This box is not in OptionsCheckkEdits, so it is never seeded from settings or disabled
      /// during generation. It writes ScriptSchemasForDatabase, and LoadCurrentValues reads it into
      /// ScriptSchemasEnabled.
      /// </summary>
      private void cedSchemasOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptSchemasForDatabase = cedSchemasOption.Checked;
         RefreshScript();
      }

      /// <summary>
      /// Wired to cedBatchSeparatorOption in InitializeComponent despite its name.
      /// </summary>
      private void cedNoCommandTermOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptBatchSeparator = cedBatchSeparatorOption.Checked;
         RefreshScript();
      }

      private void cedNoIdentityInfoOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptNoIdentity = cedNoIdentityInfoOption.Checked;
         RefreshScript();
      }

      private void cedObjPermissionsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptObjPermissions = cedObjPermissionsOption.Checked;
         RefreshScript();
      }

      private void cedObjSecurablesOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptObjSecurables = cedObjSecurablesOption.Checked;
         RefreshScript();
      }

     

      private void cedOwnerQualifyOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptOwnerQualify = cedOwnerQualifyOption.Checked;
         RefreshScript();
      }

      private void cedTriggersOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptTriggers = cedTriggersOption.Checked;
         RefreshScript();
      }

      private void cedExtendedPropsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptExtendedProps = cedExtendedPropsOption.Checked;
         RefreshScript();
      }

      private void cedPartitionSchemeOption_CheckedChanged(object sender, System.EventArgs e)
      {
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         scriptSettings.ScriptPartitionSchemeObjects = cedPartitionSchemeOption.Checked;
         RefreshScript();
      }

      /// <summary>
      /// The box allows a grayed state, but user clicks only ever resolve to Checked or Unchecked.
      /// Landing on Indeterminate flips away from the last state, and leaving Indeterminate always
      /// gives Checked. Example: mixed children show gray; a click produces Checked, and all five
      /// children become checked. Setting CheckState here re-enters this handler, where the false
      /// guard makes the inner call record the state only.
      /// </summary>
      private void cedConstraintsOption_CheckStateChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            _allowConstraintsChange = false;
            editorControl.Editor.Text = _pleaseWaitString;
            editorControl.Editor.Refresh();

            if(cedConstraintsOption.CheckState == CheckState.Indeterminate)
            {
               if(_lastCheckState == CheckState.Checked)
                  cedConstraintsOption.CheckState = CheckState.Unchecked;
               else
                  cedConstraintsOption.CheckState = CheckState.Checked;
            }
            else if(_lastCheckState == CheckState.Indeterminate)
               cedConstraintsOption.CheckState = CheckState.Checked;


            // The children receive the resolved state while the guard is false, so their own
            // handlers skip, and their settings are written here directly before a single
            // regeneration.
            if(cedConstraintsOption.CheckState != CheckState.Indeterminate)
            {
               cedPrimaryKeysOption.CheckState = cedConstraintsOption.CheckState;
               cedUniqueKeysOption.CheckState = cedConstraintsOption.CheckState;
               cedForeignKeysOption.CheckState = cedConstraintsOption.CheckState;
               cedCheckConstraintsOption.CheckState = cedConstraintsOption.CheckState;
               cedCheckDefaultConstraintsOption.CheckState = cedConstraintsOption.CheckState;

               scriptSettings.ScriptPrimaryKeys = cedConstraintsOption.Checked;
               scriptSettings.ScriptUniqueKeys = cedConstraintsOption.Checked;
               scriptSettings.ScriptForeignKeys = cedConstraintsOption.Checked;
               scriptSettings.ScriptCheckConstraints = cedConstraintsOption.Checked;
               scriptSettings.ScriptDefaults = cedConstraintsOption.Checked;
            }

            RefreshScript();

            _allowConstraintsChange = true;
         }

         // Runs on every state change, including re-entrant ones and those made by
         // SetParentConstraintsCheckedState, so it always holds the latest state.
         _lastCheckState = cedConstraintsOption.CheckState;
      }

      /// <summary>
      /// The five child handlers store their own setting, recompute the aggregate box and
      /// regenerate once. The guard makes them skip when the aggregate handler is the one changing
      /// them.
      /// </summary>
      private void cedUniqueKeysOption_CheckedChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            ConstraintsCheckedBegin();
            scriptSettings.ScriptUniqueKeys = cedUniqueKeysOption.Checked;
            ConstraintsCheckedEnd();
         }
      }

      private void cedPrimaryKeysOption_CheckedChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            ConstraintsCheckedBegin();
            scriptSettings.ScriptPrimaryKeys = cedPrimaryKeysOption.Checked;
            ConstraintsCheckedEnd();
         }
      }

      private void cedForeignKeysOption_CheckedChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            ConstraintsCheckedBegin();
            scriptSettings.ScriptForeignKeys = cedForeignKeysOption.Checked;
            ConstraintsCheckedEnd();
         }
      }

      private void cedCheckDefaultsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            ConstraintsCheckedBegin();
            scriptSettings.ScriptDefaults = cedCheckDefaultConstraintsOption.Checked;
            ConstraintsCheckedEnd();
         }
      }

      private void cedCheckConstraintsOption_CheckedChanged(object sender, System.EventArgs e)
      {
         if(_allowConstraintsChange)
         {
            ConstraintsCheckedBegin();
            scriptSettings.ScriptCheckConstraints = cedCheckConstraintsOption.Checked;
            ConstraintsCheckedEnd();
         }
      }

      /// <summary>
      /// The guard is dropped before the parent is updated, so the parent's handler only records
      /// the new state instead of overriding the children or regenerating.
      /// </summary>
      private void ConstraintsCheckedBegin()
      {
         _allowConstraintsChange = false;
         editorControl.Editor.Text = _pleaseWaitString;
         editorControl.Editor.Refresh();
         SetParentConstraintsCheckedState();
      }

      /// <summary>
      /// The script is rebuilt before the guard is restored, so any box change made while
      /// regenerating does not start another round.
      /// </summary>
      private void ConstraintsCheckedEnd()
      {
         RefreshScript();
         _allowConstraintsChange = true;
      }

      /// <summary>
      /// Gives Checked when all five children are checked, Unchecked when none are, and gray
      /// otherwise. Example: primary and foreign keys checked, the rest not, gives all false and
      /// any true, so the box turns gray. Hidden children count as well.
      /// </summary>
      private void SetParentConstraintsCheckedState()
      {
         bool checkAll = cedCheckConstraintsOption.Checked && cedCheckDefaultConstraintsOption.Checked && cedPrimaryKeysOption.Checked && cedForeignKeysOption.Checked && cedUniqueKeysOption.Checked;
         bool checkAny = cedCheckConstraintsOption.Checked || cedCheckDefaultConstraintsOption.Checked || cedPrimaryKeysOption.Checked || cedForeignKeysOption.Checked || cedUniqueKeysOption.Checked;

         if(checkAll == checkAny)
            cedConstraintsOption.Checked = checkAll;
         else
            cedConstraintsOption.CheckState = CheckState.Indeterminate;
      }


      /// <summary>
      /// Returns without changes while no script source is set. Otherwise it resets the
      /// type-specific boxes and shows those that apply to the object type, then applies the rules
      /// for bindings, collation, permissions, securables, extended properties, schema qualify,
      /// Azure, partitioning and server version. A later rule overrides an earlier one, so the
      /// order of the blocks matters. It ends by recomputing the layout.
      /// </summary>
      private void SetOptionsVisibility()
      {
         if (trl == null)
            return;

         SSSqlPlatforms platform = trl.SSPlatforms;
         // True for server major version 9 and above; the permissions rule below hides the box for
         // several types when it is false.
         bool isPkPlatform = trl.Connection.Version.Major >= 9;
         bool isAzurePlatform = Utils.IsAzure(trl.Connection); 

         // hide everything at once
         cedPartitionSchemeOption.Visible = false;
         cedDefaultObjectsOption.Visible = false;
         cedRulesOption.Visible = false;
         cedUddtsOption.Visible = false;
         cedConstraintsOption.Visible = false;
         cedCheckConstraintsOption.Visible = false;
         cedPrimaryKeysOption.Visible = false;
         cedForeignKeysOption.Visible = false;
         cedUniqueKeysOption.Visible = false;
         cedCheckDefaultConstraintsOption.Visible = false;
         cedNoIdentityInfoOption.Visible = false;
         cedSchemasOption.Visible = false;
         cedIndexesOption.Visible = false;
         cedTriggersOption.Visible = false;

         // DB
         if (toadObjectType == ToadObjectType.Database || toadObjectType == ToadObjectType.SqlDatabase) 
         {
            // Database types show the existence check except on Azure connections.
            cedExistenceOption.Visible = !isAzurePlatform;
         }

         // Table
         if (toadObjectType == ToadObjectType.Table)
         {
            if (!isAzurePlatform) cedDefaultObjectsOption.Visible = true;
            if (!isAzurePlatform) cedRulesOption.Visible = true;
            
            cedUddtsOption.Visible = true;
            cedConstraintsOption.Visible = true;
            cedCheckConstraintsOption.Visible = true;
            cedPrimaryKeysOption.Visible = true;
            cedForeignKeysOption.Visible = true;
            cedUniqueKeysOption.Visible = true;
            cedCheckDefaultConstraintsOption.Visible = true;
            cedNoIdentityInfoOption.Visible = true;
            cedIndexesOption.Visible = true;
            cedTriggersOption.Visible = true;
         }
         else if(toadObjectType == ToadObjectType.SqlScalarFunction)
         {
            cedDefaultObjectsOption.Visible = false;
            cedRulesOption.Visible = false;
            cedUddtsOption.Visible = true;
            cedConstraintsOption.Visible = false;
            cedCheckConstraintsOption.Visible = false;
            cedPrimaryKeysOption.Visible = false;
            cedForeignKeysOption.Visible = false;
            cedUniqueKeysOption.Visible = false;
            cedCheckDefaultConstraintsOption.Visible = false;
            cedNoIdentityInfoOption.Visible = false;
            cedIndexesOption.Visible = false;
            cedTriggersOption.Visible = false;
         }
         else if (toadObjectType == ToadObjectType.UDDT)
         {
            bool isCLRType = false;
            bool isTableType = false;
            if (trl != null && trl.Parser.Extra != null && trl.Parser.Extra.Length > 1 &&
               trl.Parser.Type == "UDDT")
            {
               UddtPropertiesTrl ut = UddtPropertiesTrl.GetUddtPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
               isCLRType = ut.IsCLRType;
               isTableType = ut.TableType;
            }
            // Bindings apply only to UDDTs that are neither CLR nor table types and not on Azure;
            // constraint and collation boxes appear only for table types.
            cedBindingsOption.Visible = !isCLRType && !isTableType && !isAzurePlatform;
            cedDefaultObjectsOption.Visible = !isTableType;
            cedRulesOption.Visible = !isTableType;
            cedUddtsOption.Visible = false;
            cedScriptCollationOption.Visible = isTableType;
            cedConstraintsOption.Visible = isTableType;
            cedCheckConstraintsOption.Visible = isTableType;
            cedPrimaryKeysOption.Visible = isTableType;
            cedUniqueKeysOption.Visible = isTableType;
            cedCheckDefaultConstraintsOption.Visible = isTableType;
         }
         else if (toadObjectType == ToadObjectType.MsSql2005QueuesFolder)
         {
            cedExtendedPropsOption.Visible = false;
         }
         else if (toadObjectType == ToadObjectType.SqlStoredProcedure)
         {
            cedDefaultObjectsOption.Visible = false;
            cedRulesOption.Visible = false;
            cedUddtsOption.Visible = true;
         }
         else if (toadObjectType == ToadObjectType.View)
         {
            cedConstraintsOption.Visible = false;
            cedCheckConstraintsOption.Visible = false;
            cedPrimaryKeysOption.Visible = false;
            cedForeignKeysOption.Visible = false;
            cedUniqueKeysOption.Visible = false;
            cedCheckDefaultConstraintsOption.Visible = false;
            cedNoIdentityInfoOption.Visible = false;
            cedIndexesOption.Visible = true;
            cedTriggersOption.Visible = true;
         }
         else if (toadObjectType == ToadObjectType.SqlAssembly)
         {
            cedConstraintsOption.Visible = false;
            cedCheckConstraintsOption.Visible = false;
            cedPrimaryKeysOption.Visible = false;
            cedForeignKeysOption.Visible = false;
            cedUniqueKeysOption.Visible = false;
            cedCheckDefaultConstraintsOption.Visible = false;
            cedNoIdentityInfoOption.Visible = false;
            cedIndexesOption.Visible = false;
            cedTriggersOption.Visible = false;
            cedExistenceOption.Visible = true;
            cedExtendedPropsOption.Visible = false;
            cedObjPermissionsOption.Visible = false;
            cedOwnerQualifyOption.Visible = false;
         }
         else if (toadObjectType == ToadObjectType.Extend)
         {
            cedExtendedPropsOption.Visible = true;
         }
         else if (toadObjectType == ToadObjectType.MsSql2005Service || toadObjectType == ToadObjectType.SqlQueue)
         {
            cedOwnerQualifyOption.Visible = false;
            // the EXTENED PROPERTIES section is completely commented in the script
            // and if this checkbox is checked, we don't see any other options at all
            cedExtendedPropsOption.Visible = false;
            cedObjPermissionsOption.Visible = false;
         }

         // Bindings for UDDTs were decided in the branch above; every other type shows them only
         // when listed here and not on Azure.
         if (toadObjectType != ToadObjectType.UDDT)
         {
            if (toadObjectType == ToadObjectType.Table || toadObjectType == ToadObjectType.SqlScalarFunction || toadObjectType == ToadObjectType.UDDT || toadObjectType == ToadObjectType.Rule || toadObjectType == ToadObjectType.Default)
               cedBindingsOption.Visible = !isAzurePlatform;
            else
               cedBindingsOption.Visible = false;
         }

         // Collation is shown for tables, for databases off Azure, for table-type UDDTs through
         // the branch above, and hidden for everything else.
         if (toadObjectType == ToadObjectType.Table)
         {
            cedScriptCollationOption.Visible = true;
         }
         else if (toadObjectType == ToadObjectType.SqlDatabase)
         {
            cedScriptCollationOption.Visible = !isAzurePlatform;
         }
         else if (toadObjectType == ToadObjectType.SqlScalarFunction)
         {
            UdfTrl udfTrl = UdfTrl.GetTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
            
            cedScriptCollationOption.Visible = false;
         }
         else if(toadObjectType == ToadObjectType.XmlSchaemaCollection)
         {
            cedExtendedPropsOption.Visible = false;
            cedOwnerQualifyOption.Visible = false;
            cedScriptCollationOption.Visible = false;
         }
         else if (toadObjectType != ToadObjectType.UDDT)
         {
            cedScriptCollationOption.Visible = false;
         }

         // Unchecking before hiding matters because LoadCurrentValues reads Checked even from
         // hidden boxes. The change also runs the permissions handler, which stores false and
         // regenerates the script.
         if (toadObjectType == ToadObjectType.Rule ||
             toadObjectType == ToadObjectType.Default ||
             toadObjectType == ToadObjectType.Synonym ||
             toadObjectType == ToadObjectType.SqlInlineTableValuedFunction ||
             toadObjectType == ToadObjectType.SqlTableValuedFunction ||
             toadObjectType == ToadObjectType.SqlATypeFunction ||
             toadObjectType == ToadObjectType.LinkedServer ||
             (toadObjectType == ToadObjectType.SQLServerDatabaseRole && !isPkPlatform) ||
             (toadObjectType == ToadObjectType.User && !isPkPlatform) ||
             (toadObjectType == ToadObjectType.UDDT && !isPkPlatform) ||
             (toadObjectType == ToadObjectType.Database && !isPkPlatform) ||
             (toadObjectType == ToadObjectType.MsSql2005Assembly) ||
             (toadObjectType == ToadObjectType.Schema) ||
             (toadObjectType == ToadObjectType.MsSql2005XmlSchemaCollection) ||
             (toadObjectType == ToadObjectType.Login && !isPkPlatform))
         {
            cedObjPermissionsOption.Checked = false;
            cedObjPermissionsOption.Visible = false;
         }

         // Securables apply only to databases, database roles, users and application roles; a
         // later rule hides the box again for databases on major version 8 or below.
         if (toadObjectType == ToadObjectType.Database || toadObjectType == ToadObjectType.SQLServerDatabaseRole ||
             toadObjectType == ToadObjectType.User || toadObjectType == ToadObjectType.ApplicationRole)
            cedObjSecurablesOption.Visible = true;
         else
            cedObjSecurablesOption.Visible = false;

         // Extended properties are hidden on any Azure connection, for the listed types, and for
         // users only on major version 8 or below.
         if (isAzurePlatform || toadObjectType == ToadObjectType.Database || toadObjectType == ToadObjectType.Login ||
             toadObjectType == ToadObjectType.LinkedServer || toadObjectType == ToadObjectType.Trigger ||
             toadObjectType == ToadObjectType.Certificate || toadObjectType == ToadObjectType.Index ||
             toadObjectType == ToadObjectType.Synonym || toadObjectType == ToadObjectType.SqlInlineTableValuedFunction
             || toadObjectType == ToadObjectType.SqlTableValuedFunction ||
             toadObjectType == ToadObjectType.SqlATypeFunction || toadObjectType == ToadObjectType.MsSql2005Assembly ||
             toadObjectType == ToadObjectType.MsSql2005XmlSchemaCollection ||
             (toadObjectType == ToadObjectType.User && trl.Connection.Version.Major <= 8))
         {
            cedExtendedPropsOption.Visible = false;
         }

         // Schema qualification is hidden for the listed types, and per-type branches above hide
         // it for a few more.
         if (toadObjectType == ToadObjectType.Database || toadObjectType == ToadObjectType.Login ||
             toadObjectType == ToadObjectType.SqlDatabase || toadObjectType == ToadObjectType.LinkedServer || 
             toadObjectType == ToadObjectType.MsSql2005Queue || toadObjectType == ToadObjectType.SQLServerDatabaseRole ||
             toadObjectType == ToadObjectType.Trigger ||
             toadObjectType == ToadObjectType.Certificate || toadObjectType == ToadObjectType.Index ||
             toadObjectType == ToadObjectType.User || toadObjectType == ToadObjectType.Synonym ||
             toadObjectType == ToadObjectType.SqlInlineTableValuedFunction || toadObjectType == ToadObjectType.SqlTableValuedFunction ||
             toadObjectType == ToadObjectType.SqlATypeFunction ||
             toadObjectType == ToadObjectType.MsSql2005Assembly || toadObjectType == ToadObjectType.Schema ||
             toadObjectType == ToadObjectType.MsSql2005XmlSchemaCollection)
         {
            cedOwnerQualifyOption.Visible = false;
         }

         // Applied after the per-type rules so that Azure overrides any earlier decision for
         // bindings, rules and default objects.
         if (isAzurePlatform)
         {
            cedBindingsOption.Visible = false;         
            cedRulesOption.Visible = false;
            cedDefaultObjectsOption.Visible = false;
            if (toadObjectType == ToadObjectType.Database)
               cedObjPermissionsOption.Visible = false;
         }

         // Visibility only; SetOptionsAccessibility separately keeps the box disabled unless the
         // loaded table is actually partitioned.
         if (toadObjectType == ToadObjectType.Table && platform.IsPossiblePartitioning)
            cedPartitionSchemeOption.Visible = true;

         if (toadObjectType == ToadObjectType.Database && trl.Connection.Version.Major <= 8)
            cedObjSecurablesOption.Visible = false;

         if (toadObjectType == ToadObjectType.ServerDatabase)
            cedObjPermissionsOption.Visible = false;

         // Changing box visibility changes which groups have content, so group visibility is
         // recomputed before arranging and sizing.
         SetPanelsVisibility();
         arrangeControls();
         initSize();
      }

      /// <summary>
      /// Layout is suspended on all four groups so that enabling or disabling each box does not
      /// trigger a relayout per box.
      /// </summary>
      private void SetOptionsCurrentAccessibility(bool bEnabled, BaseObjPropertiesTrl baseObjPropertiesTrl = null)
      {
         groupBoxOptions.SuspendLayout();
         groupBoxDependencies.SuspendLayout();
         constrGrControl.SuspendLayout();
         groupConstraints.SuspendLayout();

         foreach (BaseCheckEdit ctrl in OptionsCheckkEdits)
            SetOptionsAccessibility(ctrl, bEnabled, baseObjPropertiesTrl);
         
         groupBoxOptions.ResumeLayout();
         groupBoxDependencies.ResumeLayout();
         groupConstraints.ResumeLayout();
         constrGrControl.ResumeLayout();
      }

      /// <summary>
      /// The partition box is enabled only when properties are loaded, the object is a table, the
      /// platform allows partitioning and the table is partitioned. With no properties it stays
      /// disabled even when bEnabled is true; every other box follows bEnabled. Short-circuiting
      /// means the cast is reached only for tables, and then the properties must be a
      /// TablePropertiesTrl or the cast throws.
      /// </summary>
      private void SetOptionsAccessibility(BaseCheckEdit baseCheckEdit, bool bEnabled, BaseObjPropertiesTrl baseObjPropertiesTrl)
      {
         bool val = false;
         if(object.ReferenceEquals(baseCheckEdit,cedPartitionSchemeOption))
         {
            if (baseObjPropertiesTrl != null)
               val = toadObjectType == ToadObjectType.Table && trl != null && trl.SSPlatforms.IsPossiblePartitioning && ((TablePropertiesTrl)(baseObjPropertiesTrl)).Partitioned  ;
         }
         else
            val = bEnabled;

         baseCheckEdit.Enabled = val;
      }

      /// <summary>
      /// Does nothing for the same reference. Otherwise it unhooks and disposes the old source,
      /// stores the new one and, unless the control is being torn down, binds the editor to its
      /// connection and database, subscribes to its updates and generates the script at once.
      /// </summary>
      private BaseObjectScriptTrl Trl
      {
         set 
         { 
            if (trl != value)
            {
               if (trl != null)
               {
                  trl.Updated -= new EventHandler(TrlUpdated);
                  trl.Dispose();
                  trl = null;
               }

               trl = value;
               if(this.IsNotDisposingOrDisposed())
               {
                  if (trl != null)
                  {
                     editorControl.Editor.Document.Text = _pleaseWaitString;
                     editorControl.Connection = trl.Connection;
                     editorControl.SelectedDatabase = trl.Parser.Schema;
                     trl.Updated += new EventHandler(TrlUpdated);
                     // Generates immediately instead of waiting for the source's first Updated
                     // event.
                     TrlUpdated(null, null);
                  }
                  else
                  {
                     editorControl.Editor.Document.Text = null;
                  }
                  // Resized here because a null source leaves the editor empty and group
                  // visibility may have changed.
                  initSize();
               }
            }
         }
      }

      /// <summary>
      /// LoadControlData runs before the source is assigned, so the properties handler is
      /// registered before the first generation. SetOptionsVisibility runs after the assignment,
      /// because it returns early while no source is set.
      /// </summary>
      public static Control CreateControl(BaseObjectScriptTrl trl, Control oldControl)
      {
         BaseObjectScriptViewControl control = null;
         // The object type comes from parsing the source's location string, not from the source's
         // runtime class.
         TrlParser pr = new TrlParser(trl.Location);
         ToadObjectType type = Utils.TrlTypeNameToToadObjectType(pr.Type);
         // A control is reused only for the object type it was made for, whose saved settings it
         // holds; another type's control is rebuilt.
         if (oldControl is BaseObjectScriptViewControl && ((BaseObjectScriptViewControl)oldControl).toadObjectType == type)
         {
            control = (BaseObjectScriptViewControl)oldControl;
         }
         else
         {
            control = new BaseObjectScriptViewControl(type);
         }
         control.LoadControlData(trl, oldControl);
         control.Trl = trl;
         control.SetOptionsVisibility();
         return control;
      }

      /// <summary>
      /// Entry point that needs no control: it acts only on exactly one BaseObjectScriptTrl and
      /// takes options from GetScriptOptionsForSource rather than from any box states.
      /// </summary>
      public static void SendScriptToEditor(object sender, ITrl[] trls)
      {
         if (trls != null && trls.Length == 1 && trls[0] != null && trls[0] is BaseObjectScriptTrl)
         {
            BaseObjectScriptTrl baseObjectScriptTrl = trls[0] as BaseObjectScriptTrl;
            if(baseObjectScriptTrl != null)
            {
               ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForSource(baseObjectScriptTrl);

               String script = baseObjectScriptTrl.GetScript(scriptOptions); 

               ScriptUtils.OpenScriptInEditor(script, trls[0]);
            }
         }
      }

      /// <summary>
      /// Each group re-wraps its visible boxes; initSize relies on the group heights this produces.
      /// </summary>
      private void arrangeControls()
      {
         groupBoxOptions.ArrangeControls();
         groupBoxDependencies.ArrangeControls();
         groupConstraints.ArrangeControls();
      }



      #region Component Designer generated code

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Assigning through the setter unhooks TrlUpdated and disposes the current source before
         // the components are released.
         Trl = null;
          
         if (disposing)
         {
            if (trl != null)
            {
               trl.Updated -= new EventHandler(TrlUpdated);
               trl.Dispose();
               trl = null;
            }

            if (components != null)
               components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseObjectScriptViewControl));
         this.panel = new System.Windows.Forms.Panel();
         this.groupBoxOptions = new SmartGroupControl();
         this.cedScriptCollationOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedExtendedPropsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedBindingsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedBatchSeparatorOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedOwnerQualifyOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedObjPermissionsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedObjSecurablesOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedNoIdentityInfoOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedDropsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedExistenceOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedHeaderOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.constrGrControl = new ScriptGroupControl();
         this.groupConstraints = new SmartGroupControl();
         this.cedCheckDefaultConstraintsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedPrimaryKeysOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedUniqueKeysOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedCheckConstraintsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedForeignKeysOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedConstraintsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.groupBoxDependencies = new SmartGroupControl();
         this.cedPartitionSchemeOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedDefaultObjectsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedUddtsOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedRulesOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedTriggersOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedIndexesOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.cedSchemasOption = new Quest.Toad.SqlServer.Common.Base.XtraEditors.BaseCheckEdit();
         this.editorControl = new Quest.Toad.Editor.EditorControl();
         this.collapsibleSplitter1 = new NJFLib.Controls.CollapsibleSplitter();
         this.panel.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.groupBoxOptions)).BeginInit();
         this.groupBoxOptions.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.cedScriptCollationOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedExtendedPropsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedBindingsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedBatchSeparatorOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedOwnerQualifyOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedObjPermissionsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedObjSecurablesOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedNoIdentityInfoOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedDropsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedExistenceOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedHeaderOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.constrGrControl)).BeginInit();
         this.constrGrControl.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.groupConstraints)).BeginInit();
         this.groupConstraints.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.cedCheckDefaultConstraintsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedPrimaryKeysOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedUniqueKeysOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedCheckConstraintsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedForeignKeysOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedConstraintsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.groupBoxDependencies)).BeginInit();
         this.groupBoxDependencies.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.cedPartitionSchemeOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedDefaultObjectsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedUddtsOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedRulesOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedTriggersOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedIndexesOption.Properties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedSchemasOption.Properties)).BeginInit();
         this.SuspendLayout();
         // 
         // panel
         // 
         this.panel.Controls.Add(this.groupBoxOptions);
         this.panel.Controls.Add(this.constrGrControl);
         this.panel.Controls.Add(this.groupBoxDependencies);
         resources.ApplyResources(this.panel, "panel");
         this.helpTopicProvider.SetHelpFile(this.panel, "");
         this.helpTopicProvider.SetHelpTopic(this.panel, "");
         this.panel.Name = "panel";
         // 
         // groupBoxOptions
         // 
         this.groupBoxOptions.Align = true;
         resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
         this.groupBoxOptions.Controls.Add(this.cedScriptCollationOption);
         this.groupBoxOptions.Controls.Add(this.cedExtendedPropsOption);
         this.groupBoxOptions.Controls.Add(this.cedBindingsOption);
         this.groupBoxOptions.Controls.Add(this.cedBatchSeparatorOption);
         this.groupBoxOptions.Controls.Add(this.cedOwnerQualifyOption);
         this.groupBoxOptions.Controls.Add(this.cedObjPermissionsOption);
         this.groupBoxOptions.Controls.Add(this.cedObjSecurablesOption);
         this.groupBoxOptions.Controls.Add(this.cedNoIdentityInfoOption);
         this.groupBoxOptions.Controls.Add(this.cedDropsOption);
         this.groupBoxOptions.Controls.Add(this.cedExistenceOption);
         this.groupBoxOptions.Controls.Add(this.cedHeaderOption);
         this.groupBoxOptions.FirstControlLocation = new System.Drawing.Point(8, 21);
         this.helpTopicProvider.SetHelpFile(this.groupBoxOptions, "");
         this.helpTopicProvider.SetHelpTopic(this.groupBoxOptions, "");
         this.groupBoxOptions.IntervalX = 4;
         this.groupBoxOptions.IntervalY = 21;
         this.groupBoxOptions.Name = "groupBoxOptions";
         this.groupBoxOptions.Visible2 = true;
         // 
         // cedScriptCollationOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedScriptCollationOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedScriptCollationOption, "");
         resources.ApplyResources(this.cedScriptCollationOption, "cedScriptCollationOption");
         this.cedScriptCollationOption.Name = "cedScriptCollationOption";
         this.cedScriptCollationOption.Properties.Caption = resources.GetString("cedScriptCollationOption.Properties.Caption");
         this.cedScriptCollationOption.CheckedChanged += new System.EventHandler(this.cedScriptCollationOption_CheckedChanged);
         // 
         // cedExtendedPropsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedExtendedPropsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedExtendedPropsOption, "");
         resources.ApplyResources(this.cedExtendedPropsOption, "cedExtendedPropsOption");
         this.cedExtendedPropsOption.Name = "cedExtendedPropsOption";
         this.cedExtendedPropsOption.Properties.Caption = resources.GetString("cedExtendedPropsOption.Properties.Caption");
         this.cedExtendedPropsOption.CheckedChanged += new System.EventHandler(this.cedExtendedPropsOption_CheckedChanged);
         // 
         // cedBindingsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedBindingsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedBindingsOption, "");
         resources.ApplyResources(this.cedBindingsOption, "cedBindingsOption");
         this.cedBindingsOption.Name = "cedBindingsOption";
         this.cedBindingsOption.Properties.Caption = resources.GetString("cedBindingsOption.Properties.Caption");
         this.cedBindingsOption.CheckedChanged += new System.EventHandler(this.cedBindingsOption_CheckedChanged);
         // 
         // cedBatchSeparatorOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedBatchSeparatorOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedBatchSeparatorOption, "");
         resources.ApplyResources(this.cedBatchSeparatorOption, "cedBatchSeparatorOption");
         this.cedBatchSeparatorOption.Name = "cedBatchSeparatorOption";
         this.cedBatchSeparatorOption.Properties.Caption = resources.GetString("cedBatchSeparatorOption.Properties.Caption");
         this.cedBatchSeparatorOption.CheckedChanged += new System.EventHandler(this.cedNoCommandTermOption_CheckedChanged);
         // 
         // cedOwnerQualifyOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedOwnerQualifyOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedOwnerQualifyOption, "");
         resources.ApplyResources(this.cedOwnerQualifyOption, "cedOwnerQualifyOption");
         this.cedOwnerQualifyOption.Name = "cedOwnerQualifyOption";
         this.cedOwnerQualifyOption.Properties.Caption = resources.GetString("cedOwnerQualifyOption.Properties.Caption");
         this.cedOwnerQualifyOption.CheckedChanged += new System.EventHandler(this.cedOwnerQualifyOption_CheckedChanged);
         // 
         // cedObjPermissionsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedObjPermissionsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedObjPermissionsOption, "");
         resources.ApplyResources(this.cedObjPermissionsOption, "cedObjPermissionsOption");
         this.cedObjPermissionsOption.Name = "cedObjPermissionsOption";
         this.cedObjPermissionsOption.Properties.Caption = resources.GetString("cedObjPermissionsOption.Properties.Caption");
         this.cedObjPermissionsOption.CheckedChanged += new System.EventHandler(this.cedObjPermissionsOption_CheckedChanged);
         // 
         // cedObjSecurablesOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedObjSecurablesOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedObjSecurablesOption, "");
         resources.ApplyResources(this.cedObjSecurablesOption, "cedObjSecurablesOption");
         this.cedObjSecurablesOption.Name = "cedObjSecurablesOption";
         this.cedObjSecurablesOption.Properties.Caption = resources.GetString("cedObjSecurablesOption.Properties.Caption");
         this.cedObjSecurablesOption.CheckedChanged += new System.EventHandler(this.cedObjSecurablesOption_CheckedChanged);
         // 
         // cedNoIdentityInfoOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedNoIdentityInfoOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedNoIdentityInfoOption, "");
         resources.ApplyResources(this.cedNoIdentityInfoOption, "cedNoIdentityInfoOption");
         this.cedNoIdentityInfoOption.Name = "cedNoIdentityInfoOption";
         this.cedNoIdentityInfoOption.Properties.Caption = resources.GetString("cedNoIdentityInfoOption.Properties.Caption");
         this.cedNoIdentityInfoOption.CheckedChanged += new System.EventHandler(this.cedNoIdentityInfoOption_CheckedChanged);
         // 
         // cedDropsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedDropsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedDropsOption, "");
         resources.ApplyResources(this.cedDropsOption, "cedDropsOption");
         this.cedDropsOption.Name = "cedDropsOption";
         this.cedDropsOption.Properties.Caption = resources.GetString("cedDropsOption.Properties.Caption");
         this.cedDropsOption.CheckedChanged += new System.EventHandler(this.cedDropsOption_CheckedChanged);
         // 
         // cedExistenceOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedExistenceOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedExistenceOption, "");
         resources.ApplyResources(this.cedExistenceOption, "cedExistenceOption");
         this.cedExistenceOption.Name = "cedExistenceOption";
         this.cedExistenceOption.Properties.Caption = resources.GetString("cedExistenceOption.Properties.Caption");
         this.cedExistenceOption.CheckedChanged += new System.EventHandler(this.cedExistenceOption_CheckedChanged);
         // 
         // cedHeaderOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedHeaderOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedHeaderOption, "");
         resources.ApplyResources(this.cedHeaderOption, "cedHeaderOption");
         this.cedHeaderOption.Name = "cedHeaderOption";
         this.cedHeaderOption.Properties.Caption = resources.GetString("cedHeaderOption.Properties.Caption");
         this.cedHeaderOption.CheckedChanged += new System.EventHandler(this.cedHeaderOption_CheckedChanged);
         // 
         // constrGrControl
         // 
         resources.ApplyResources(this.constrGrControl, "constrGrControl");
         this.constrGrControl.Controls.Add(this.groupConstraints);
         this.constrGrControl.Controls.Add(this.cedConstraintsOption);
         this.helpTopicProvider.SetHelpFile(this.constrGrControl, "");
         this.helpTopicProvider.SetHelpTopic(this.constrGrControl, "");
         this.constrGrControl.Name = "constrGrControl";
         this.constrGrControl.Visible2 = true;
         // 
         // groupConstraints
         // 
         this.groupConstraints.Align = true;
         resources.ApplyResources(this.groupConstraints, "groupConstraints");
         this.groupConstraints.Controls.Add(this.cedCheckDefaultConstraintsOption);
         this.groupConstraints.Controls.Add(this.cedPrimaryKeysOption);
         this.groupConstraints.Controls.Add(this.cedUniqueKeysOption);
         this.groupConstraints.Controls.Add(this.cedCheckConstraintsOption);
         this.groupConstraints.Controls.Add(this.cedForeignKeysOption);
         this.groupConstraints.FirstControlLocation = new System.Drawing.Point(8, 2);
         this.helpTopicProvider.SetHelpFile(this.groupConstraints, "");
         this.helpTopicProvider.SetHelpTopic(this.groupConstraints, "");
         this.groupConstraints.IntervalX = 4;
         this.groupConstraints.IntervalY = 21;
         this.groupConstraints.Name = "groupConstraints";
         this.groupConstraints.ShowCaption = false;
         this.groupConstraints.Visible2 = true;
         // 
         // cedCheckDefaultConstraintsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedCheckDefaultConstraintsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedCheckDefaultConstraintsOption, "");
         resources.ApplyResources(this.cedCheckDefaultConstraintsOption, "cedCheckDefaultConstraintsOption");
         this.cedCheckDefaultConstraintsOption.Name = "cedCheckDefaultConstraintsOption";
         this.cedCheckDefaultConstraintsOption.Properties.Caption = resources.GetString("cedCheckDefaultConstraintsOption.Properties.Caption");
         this.cedCheckDefaultConstraintsOption.CheckedChanged += new System.EventHandler(this.cedCheckDefaultsOption_CheckedChanged);
         // 
         // cedPrimaryKeysOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedPrimaryKeysOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedPrimaryKeysOption, "");
         resources.ApplyResources(this.cedPrimaryKeysOption, "cedPrimaryKeysOption");
         this.cedPrimaryKeysOption.Name = "cedPrimaryKeysOption";
         this.cedPrimaryKeysOption.Properties.Caption = resources.GetString("cedPrimaryKeysOption.Properties.Caption");
         this.cedPrimaryKeysOption.CheckedChanged += new System.EventHandler(this.cedPrimaryKeysOption_CheckedChanged);
         // 
         // cedUniqueKeysOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedUniqueKeysOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedUniqueKeysOption, "");
         resources.ApplyResources(this.cedUniqueKeysOption, "cedUniqueKeysOption");
         this.cedUniqueKeysOption.Name = "cedUniqueKeysOption";
         this.cedUniqueKeysOption.Properties.Caption = resources.GetString("cedUniqueKeysOption.Properties.Caption");
         this.cedUniqueKeysOption.CheckedChanged += new System.EventHandler(this.cedUniqueKeysOption_CheckedChanged);
         // 
         // cedCheckConstraintsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedCheckConstraintsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedCheckConstraintsOption, "");
         resources.ApplyResources(this.cedCheckConstraintsOption, "cedCheckConstraintsOption");
         this.cedCheckConstraintsOption.Name = "cedCheckConstraintsOption";
         this.cedCheckConstraintsOption.Properties.Caption = resources.GetString("cedCheckConstraintsOption.Properties.Caption");
         this.cedCheckConstraintsOption.CheckedChanged += new System.EventHandler(this.cedCheckConstraintsOption_CheckedChanged);
         // 
         // cedForeignKeysOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedForeignKeysOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedForeignKeysOption, "");
         resources.ApplyResources(this.cedForeignKeysOption, "cedForeignKeysOption");
         this.cedForeignKeysOption.Name = "cedForeignKeysOption";
         this.cedForeignKeysOption.Properties.Caption = resources.GetString("cedForeignKeysOption.Properties.Caption");
         this.cedForeignKeysOption.CheckedChanged += new System.EventHandler(this.cedForeignKeysOption_CheckedChanged);
         // 
         // cedConstraintsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedConstraintsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedConstraintsOption, "");
         resources.ApplyResources(this.cedConstraintsOption, "cedConstraintsOption");
         this.cedConstraintsOption.Name = "cedConstraintsOption";
         this.cedConstraintsOption.Properties.AllowGrayed = true;
         this.cedConstraintsOption.Properties.Caption = resources.GetString("cedConstraintsOption.Properties.Caption");
         this.cedConstraintsOption.Properties.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Unchecked;
         this.cedConstraintsOption.CheckStateChanged += new System.EventHandler(this.cedConstraintsOption_CheckStateChanged);
         // 
         // groupBoxDependencies
         // 
         this.groupBoxDependencies.Align = true;
         resources.ApplyResources(this.groupBoxDependencies, "groupBoxDependencies");
         this.groupBoxDependencies.Controls.Add(this.cedPartitionSchemeOption);
         this.groupBoxDependencies.Controls.Add(this.cedDefaultObjectsOption);
         this.groupBoxDependencies.Controls.Add(this.cedUddtsOption);
         this.groupBoxDependencies.Controls.Add(this.cedRulesOption);
         this.groupBoxDependencies.Controls.Add(this.cedTriggersOption);
         this.groupBoxDependencies.Controls.Add(this.cedIndexesOption);
         this.groupBoxDependencies.Controls.Add(this.cedSchemasOption);
         this.groupBoxDependencies.FirstControlLocation = new System.Drawing.Point(8, 21);
         this.helpTopicProvider.SetHelpFile(this.groupBoxDependencies, "");
         this.helpTopicProvider.SetHelpTopic(this.groupBoxDependencies, "");
         this.groupBoxDependencies.IntervalX = 4;
         this.groupBoxDependencies.IntervalY = 21;
         this.groupBoxDependencies.Name = "groupBoxDependencies";
         this.groupBoxDependencies.Visible2 = true;
         // 
         // cedPartitionSchemeOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedPartitionSchemeOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedPartitionSchemeOption, "");
         resources.ApplyResources(this.cedPartitionSchemeOption, "cedPartitionSchemeOption");
         this.cedPartitionSchemeOption.Name = "cedPartitionSchemeOption";
         this.cedPartitionSchemeOption.Properties.Caption = resources.GetString("cedPartitionSchemeOption.Properties.Caption");
         this.cedPartitionSchemeOption.CheckedChanged += new System.EventHandler(this.cedPartitionSchemeOption_CheckedChanged);
         // 
         // cedDefaultObjectsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedDefaultObjectsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedDefaultObjectsOption, "");
         resources.ApplyResources(this.cedDefaultObjectsOption, "cedDefaultObjectsOption");
         this.cedDefaultObjectsOption.Name = "cedDefaultObjectsOption";
         this.cedDefaultObjectsOption.Properties.Caption = resources.GetString("cedDefaultObjectsOption.Properties.Caption");
         this.cedDefaultObjectsOption.CheckedChanged += new System.EventHandler(this.cedDefaultObjectsOption_CheckedChanged);
         // 
         // cedUddtsOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedUddtsOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedUddtsOption, "");
         resources.ApplyResources(this.cedUddtsOption, "cedUddtsOption");
         this.cedUddtsOption.Name = "cedUddtsOption";
         this.cedUddtsOption.Properties.Caption = resources.GetString("cedUddtsOption.Properties.Caption");
         this.cedUddtsOption.CheckedChanged += new System.EventHandler(this.cedUddtsOption_CheckedChanged);
         // 
         // cedRulesOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedRulesOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedRulesOption, "");
         resources.ApplyResources(this.cedRulesOption, "cedRulesOption");
         this.cedRulesOption.Name = "cedRulesOption";
         this.cedRulesOption.Properties.Caption = resources.GetString("cedRulesOption.Properties.Caption");
         this.cedRulesOption.CheckedChanged += new System.EventHandler(this.cedRulesOption_CheckedChanged);
         // 
         // cedTriggersOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedTriggersOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedTriggersOption, "");
         resources.ApplyResources(this.cedTriggersOption, "cedTriggersOption");
         this.cedTriggersOption.Name = "cedTriggersOption";
         this.cedTriggersOption.Properties.Caption = resources.GetString("cedTriggersOption.Properties.Caption");
         this.cedTriggersOption.CheckedChanged += new System.EventHandler(this.cedTriggersOption_CheckedChanged);
         // 
         // cedIndexesOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedIndexesOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedIndexesOption, "");
         resources.ApplyResources(this.cedIndexesOption, "cedIndexesOption");
         this.cedIndexesOption.Name = "cedIndexesOption";
         this.cedIndexesOption.Properties.Caption = resources.GetString("cedIndexesOption.Properties.Caption");
         this.cedIndexesOption.CheckedChanged += new System.EventHandler(this.cedIndexesOption_CheckedChanged);
         // 
         // cedSchemasOption
         // 
         this.helpTopicProvider.SetHelpFile(this.cedSchemasOption, "");
         this.helpTopicProvider.SetHelpTopic(this.cedSchemasOption, "");
         resources.ApplyResources(this.cedSchemasOption, "cedSchemasOption");
         this.cedSchemasOption.Name = "cedSchemasOption";
         this.cedSchemasOption.Properties.Caption = resources.GetString("cedSchemasOption.Properties.Caption");
         this.cedSchemasOption.CheckedChanged += new System.EventHandler(this.cedSchemasOption_CheckedChanged);
         // 
         // editorControl
         // 
         this.editorControl.AllowDrop = true;
         this.editorControl.AutoList = true;
         resources.ApplyResources(this.editorControl, "editorControl");
         this.editorControl.EditorForm = null;
         this.editorControl.Encoding = null;
         this.helpTopicProvider.SetHelpFile(this.editorControl, "");
         this.helpTopicProvider.SetHelpTopic(this.editorControl, "");
         this.editorControl.HighlightDateRangeLabels = false;
         this.editorControl.HighPerformanceMode = false;
         this.editorControl.Name = "editorControl";
         this.editorControl.ReadOnly = true;
         // 
         // collapsibleSplitter1
         // 
         this.collapsibleSplitter1.AnimationDelay = 20;
         this.collapsibleSplitter1.AnimationStep = 20;
         this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
         this.collapsibleSplitter1.ControlToHide = this.panel;
         resources.ApplyResources(this.collapsibleSplitter1, "collapsibleSplitter1");
         this.collapsibleSplitter1.ExpandParentForm = false;
         this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter1, "");
         this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter1, "");
         this.collapsibleSplitter1.HotColor = System.Drawing.Color.Lavender;
         this.collapsibleSplitter1.Name = "collapsibleSplitter1";
         this.collapsibleSplitter1.SplitterResizeable = false;
         this.collapsibleSplitter1.TabStop = false;
         this.collapsibleSplitter1.UseAnimations = false;
         this.collapsibleSplitter1.VisualStyle = NJFLib.Controls.VisualStyles.XP;
         this.collapsibleSplitter1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.collapsibleSplitter1_MouseUp);
         // 
         // BaseObjectScriptViewControl
         // 
         this.Controls.Add(this.editorControl);
         this.Controls.Add(this.collapsibleSplitter1);
         this.Controls.Add(this.panel);
         this.helpTopicProvider.SetHelpFile(this, "");
         this.helpTopicProvider.SetHelpTopic(this, "");
         this.Name = "BaseObjectScriptViewControl";
         resources.ApplyResources(this, "$this");
         this.panel.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.groupBoxOptions)).EndInit();
         this.groupBoxOptions.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.cedScriptCollationOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedExtendedPropsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedBindingsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedBatchSeparatorOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedOwnerQualifyOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedObjPermissionsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedObjSecurablesOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedNoIdentityInfoOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedDropsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedExistenceOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedHeaderOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.constrGrControl)).EndInit();
         this.constrGrControl.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.groupConstraints)).EndInit();
         this.groupConstraints.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.cedCheckDefaultConstraintsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedPrimaryKeysOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedUniqueKeysOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedCheckConstraintsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedForeignKeysOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedConstraintsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.groupBoxDependencies)).EndInit();
         this.groupBoxDependencies.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.cedPartitionSchemeOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedDefaultObjectsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedUddtsOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedRulesOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedTriggersOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedIndexesOption.Properties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.cedSchemasOption.Properties)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion

      public ITrl[] GetDataTrls()
      {
         // Always a one-element array, even when no source is set, in which case the element is
         // null.
         return new ITrl[] { trl };
      }

      public string ModuleName
      {
         get { return "DatabaseBrowser";}
      }

      public int GetSelCount()
      {
         // Reports the Length of whatever the editor's SendSql returns.
         return editorControl.SendSql().Length;
      }

      public Control MainControl
      {
         get { return editorControl; }
      }

      public string InvocationPoint
      {
         get { return "SQLSERVER.OBJECTSCRIPT"; }
      }

      /// <summary>
      /// Rebuilds the script from the current box states by the same path as an Updated event from
      /// the source.
      /// </summary>
      private void RefreshScript()
      {
         TrlUpdated(null, null);
      }

      /// <summary>
      /// Also subscribed to the source's Updated event. While the script is built, every listed box
      /// is disabled and scriptProcessing is set, so OnPropertiesLoaded cannot re-enable them
      /// midway. A null script means it is still being fetched in the background: a placeholder is
      /// shown and the boxes stay disabled until a later update delivers a script.
      /// </summary>
      private void TrlUpdated(object sender, EventArgs args)
      {
         if(this.IsNotDisposingOrDisposed())
         {
            InitSplitter();

            string script = null;
            try
            {
               scriptProcessing = true;
               SetOptionsCurrentAccessibility(false);
               script = GetScript();
               
               if (script != null)
               {
                  editorControl.Editor.Text = script;
               }
               else
               {
                  editorControl.Editor.Text = Global.GetString(typeof(BaseObjectScriptViewControl), "-- Fetching script in the background...");
               }
            }
            finally
            {
               scriptProcessing = false;
               if (script != null)
               {
                  // Runs in finally, so a failed generation still clears the flag; the boxes are
                  // re-enabled only when a script arrived. The stored properties may still be
                  // null, which keeps the partition box disabled.
                  SetOptionsCurrentAccessibility(true, baseObjPropertiesTrl);
               }
            }
         }
      }

      public string GetScript()
      {
         if (trl == null)
            return string.Empty;

         // An empty string without a source; otherwise options are built fresh from the boxes on
         // each call.
         return trl.GetScript(GetScriptOptions(trl), true);
      }

      private ScriptOptions GetScriptOptions( ITrl itrl)
      {
         ScriptOptions scriptOptions = new ScriptOptions(itrl.Connection);
         LoadCurrentValues(scriptOptions);
         // A new ScriptOptions on every call, so no option state carries over between generations;
         // it is marked as being for the script page.
         scriptOptions.ScriptForScriptPage = true;
         return scriptOptions;
      }

      private void LoadControlData(BaseObjectScriptTrl baseObjectScriptTrl, Control oldControl)
      {
         // Removing before adding keeps a reused control from being subscribed twice to the same
         // source.
         baseObjectScriptTrl.PropertiesLoaded -= OnPropertiesLoaded;
         baseObjectScriptTrl.PropertiesLoaded += OnPropertiesLoaded;
         baseObjectScriptTrl.StartLoadIfNeedObjectProperties();
      }

      private bool scriptProcessing = false;
      private BaseObjPropertiesTrl baseObjPropertiesTrl = null;
      /// <summary>
      /// Handles the event once and unsubscribes. It keeps the loaded properties for later enabling
      /// and re-enables the boxes itself only when no generation is running; otherwise TrlUpdated's
      /// finally uses the stored value.
      /// </summary>
      private void OnPropertiesLoaded(object sender, TrlDataEventArgs<BaseObjPropertiesTrl> trlDataEventArgs)
      {
         ((BaseObjectScriptTrl) sender).PropertiesLoaded -= OnPropertiesLoaded;
         if (this.IsNotDisposingOrDisposed())
         {
            baseObjPropertiesTrl = (BaseObjPropertiesTrl)(trlDataEventArgs.Data.Trl);
            if (!scriptProcessing)
                SetOptionsCurrentAccessibility(true, baseObjPropertiesTrl);
         }
      }

      /// <summary>
      /// Collapses the options panel when it is taller than a third of the form and the user has
      /// not expanded it. Example: form 600 high, panel 250 &gt; 200, so it collapses; a panel of
      /// 180 stays open. Nothing happens while the control has no form.
      /// </summary>
      private void InitSplitter()
      {
         int currentFormHeight = 0;
         Form thisForm = this.FindForm();
         if (thisForm != null)
         {
            currentFormHeight = thisForm.Height;
            if(panel.Height > currentFormHeight/3 && !scriptOptionsTurnedON)
               collapsibleSplitter1.Collapse();
         }
      }

   }
}
