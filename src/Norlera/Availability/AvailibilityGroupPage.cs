/*
 * Shows one availability group as a header panel above a vertical grid. Each grid record is one
 * replica, and each row below the first is one database. Callers set RepositoryGenerator and call
 * InitExternal before UpdateData, because UpdateData uses both the replica state editor and the
 * generator. UpdateData adds the rows, and each database row carries a per-replica lookup in its
 * Tag; OnCustomUnboundData reads that lookup to fill the unbound cells. OnResize spreads the panel
 * width across the record columns, and Dispose clears every row Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using Quest.Toad.Controls;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Properties;

namespace Quest.Toad.SqlServer.Norlera.Availability
{
   public sealed class AvailibilityGroupPage : BaseUserControl
   {
       /// <summary>
       /// Default width in pixels of one record column, and of the row header column.
       /// </summary>
       private const int RecordDefaultWidth = 240;
       private VGridControl _vgridCtrl;
       private PanelControl panVGrid;
       private PanelControl _panGroupHeader;
       private PictureEdit _picEditGroupState;
       private LabelControl _labNameHeader;
       private LabelControl _labProperties;
       private LabelControl _labPropertyValues;
       private LabelControl _labDescription;
       /// <summary>
       /// Starts at Int32.MinValue so the first resize after data is loaded always recomputes
       /// widths.
       /// </summary>
       private int _nGridWidthPrevious = Int32.MinValue;

       private RepositoryGenerator _repositoryGenerator;
       private RepositoryItemImageComboBox _repositoryItemImage_ReplicaSynchState;
       private TrlCollection _trlColReplicas;
       /// <summary>
       /// Only KnownColor.Window is supported; any other value throws NotImplementedException. With
       /// the skin look-and-feel the colour comes from the current skin's "Window" entry, otherwise
       /// from the system Window colour.
       /// </summary>
       public static new Color GetSettingColorBack(KnownColor knownColor)
       {
           String skinColorKey = null;
           Color retColor;

           switch (knownColor)
           {
               case KnownColor.Window:
                   skinColorKey = "Window";
                   break;
               default:
                   throw new NotImplementedException(String.Format("Color: '{0}' is not supported yet", knownColor));
           }
          
           if (Global.Settings.LookAndFeel == Settings.ToadSettings.LookAndFeelEnum.Skin)
           {
               var cs = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
               retColor = cs.Colors[skinColorKey];
           }
           else
           {
               retColor = Color.FromKnownColor(KnownColor.Window);
           }

           return retColor;
       }

       protected override void Dispose(bool disposing)
       {
           if (disposing)
           {
               this._trlColReplicas = null;
               this._repositoryGenerator = null;
               // Each row's Tag is set to null so the per-replica database lookups stored there by
               // AddDatabaseRows are released with the control.
               var operation = new DataClearOperation();
               _vgridCtrl.RowsIterator.DoOperation(operation);
           }
           base.Dispose(disposing);
       }

       private void InitializeComponent()
       {
           System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvailibilityGroupPage));    
           this.panVGrid = new DevExpress.XtraEditors.PanelControl();
           this._vgridCtrl = new DevExpress.XtraVerticalGrid.VGridControl();
           this._panGroupHeader = new DevExpress.XtraEditors.PanelControl();
           this._labDescription = new DevExpress.XtraEditors.LabelControl();
           this._labProperties = new DevExpress.XtraEditors.LabelControl();
           this._labPropertyValues = new DevExpress.XtraEditors.LabelControl();
           this._labNameHeader = new DevExpress.XtraEditors.LabelControl();
           this._picEditGroupState = new DevExpress.XtraEditors.PictureEdit();
           ((System.ComponentModel.ISupportInitialize)(this.panVGrid)).BeginInit();
           this.panVGrid.SuspendLayout();
           ((System.ComponentModel.ISupportInitialize)(this._vgridCtrl)).BeginInit();
           ((System.ComponentModel.ISupportInitialize)(this._panGroupHeader)).BeginInit();
           this._panGroupHeader.SuspendLayout();
           ((System.ComponentModel.ISupportInitialize)(this._picEditGroupState.Properties)).BeginInit();
           this.SuspendLayout();
           // 
           // panVGrid
           // 
           this.panVGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
           this.panVGrid.Controls.Add(this._vgridCtrl);
           resources.ApplyResources(this.panVGrid, "panVGrid");
           this.helpTopicProvider.SetHelpFile(this.panVGrid, "");
           this.helpTopicProvider.SetHelpTopic(this.panVGrid, "");
           this.panVGrid.Name = "panVGrid";
           // 
           // _vgridCtrl
           // 
           resources.ApplyResources(this._vgridCtrl, "_vgridCtrl");
           this.helpTopicProvider.SetHelpFile(this._vgridCtrl, "");
           this.helpTopicProvider.SetHelpTopic(this._vgridCtrl, "");
           this._vgridCtrl.Name = "_vgridCtrl";
           this._vgridCtrl.OptionsBehavior.AutoSelectAllInEditor = false;
           // 
           // _panGroupHeader
           // 
           this._panGroupHeader.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("_panGroupHeader.Appearance.BackColor")));
           this._panGroupHeader.Appearance.Options.UseBackColor = true;
           this._panGroupHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
           this._panGroupHeader.Controls.Add(this._labDescription);
           this._panGroupHeader.Controls.Add(this._labProperties);
           this._panGroupHeader.Controls.Add(this._labPropertyValues);
           this._panGroupHeader.Controls.Add(this._labNameHeader);
           this._panGroupHeader.Controls.Add(this._picEditGroupState);
           resources.ApplyResources(this._panGroupHeader, "_panGroupHeader");
           this.helpTopicProvider.SetHelpFile(this._panGroupHeader, "");
           this.helpTopicProvider.SetHelpTopic(this._panGroupHeader, "");
           this._panGroupHeader.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
           this._panGroupHeader.LookAndFeel.UseDefaultLookAndFeel = false;
           this._panGroupHeader.Name = "_panGroupHeader";
           // 
           // _labDescription
           // 
           resources.ApplyResources(this._labDescription, "_labDescription");
           this._labDescription.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("_labDescription.Appearance.Font")));
           this.helpTopicProvider.SetHelpFile(this._labDescription, "");
           this.helpTopicProvider.SetHelpTopic(this._labDescription, "");
           this._labDescription.Name = "_labDescription";
           // 
           // _labProperties
           // 
           this._labProperties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("_labProperties.Appearance.Font")));
           resources.ApplyResources(this._labProperties, "_labProperties");
           this.helpTopicProvider.SetHelpFile(this._labProperties, "");
           this.helpTopicProvider.SetHelpTopic(this._labProperties, "");
           this._labProperties.Name = "_labProperties";
           // 
           // _labPropertyValues
           // 
           resources.ApplyResources(this._labPropertyValues, "_labPropertyValues");
           this._labPropertyValues.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("_labPropertyValues.Appearance.Font")));
           this.helpTopicProvider.SetHelpFile(this._labPropertyValues, "");
           this.helpTopicProvider.SetHelpTopic(this._labPropertyValues, "");
           this._labPropertyValues.Name = "_labPropertyValues";
           // 
           // _labNameHeader
           // 
           this._labNameHeader.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("_labNameHeader.Appearance.Font")));
           this.helpTopicProvider.SetHelpFile(this._labNameHeader, "");
           this.helpTopicProvider.SetHelpTopic(this._labNameHeader, "");
           resources.ApplyResources(this._labNameHeader, "_labNameHeader");
           this._labNameHeader.Name = "_labNameHeader";
           // 
           // _picEditGroupState
           // 
           this._picEditGroupState.CausesValidation = false;
           this._picEditGroupState.EditValue = global::Quest.Toad.Properties.Resources.AvailabilityGroup101;
           this.helpTopicProvider.SetHelpFile(this._picEditGroupState, "");
           this.helpTopicProvider.SetHelpTopic(this._picEditGroupState, "");
           resources.ApplyResources(this._picEditGroupState, "_picEditGroupState");
           this._picEditGroupState.Name = "_picEditGroupState";
           this._picEditGroupState.Properties.AllowFocused = false;
           this._picEditGroupState.Properties.AllowScrollViaMouseDrag = false;
           this._picEditGroupState.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
           this._picEditGroupState.Properties.ReadOnly = true;
           this._picEditGroupState.Properties.ShowMenu = false;
           // 
           // AvailibilityGroupPage
           // 
           this.Controls.Add(this.panVGrid);
           this.Controls.Add(this._panGroupHeader);
           this.helpTopicProvider.SetHelpFile(this, "");
           this.helpTopicProvider.SetHelpTopic(this, "");
           this.Name = "AvailibilityGroupPage";
           resources.ApplyResources(this, "$this");
           ((System.ComponentModel.ISupportInitialize)(this.panVGrid)).EndInit();
           this.panVGrid.ResumeLayout(false);
           ((System.ComponentModel.ISupportInitialize)(this._vgridCtrl)).EndInit();
           ((System.ComponentModel.ISupportInitialize)(this._panGroupHeader)).EndInit();
           this._panGroupHeader.ResumeLayout(false);
           this._panGroupHeader.PerformLayout();
           ((System.ComponentModel.ISupportInitialize)(this._picEditGroupState.Properties)).EndInit();
           this.ResumeLayout(false);
       }

       public AvailibilityGroupPage()
       {
           InitializeComponent();
           InitializeComponentOwn();
       }

       public RepositoryGenerator RepositoryGenerator
       {
           get { return _repositoryGenerator; }
           set { _repositoryGenerator = value; }
       }   

       private void InitializeComponentOwn()
       {
       }

       /// <summary>
       /// Must run before UpdateData, which assigns the stored editor to the header row's
       /// SynchState cell.
       /// </summary>
       public void InitExternal(RepositoryItemImageComboBox repItemImageComboReplicas)
       {
           InitHeaderStyle();
           _repositoryItemImage_ReplicaSynchState = repItemImageComboReplicas;
       }

       /// <summary>
       /// The two label texts are joined line by line, so each caption in _labProperties lines up
       /// with its value in _labPropertyValues.
       /// </summary>
       public void UpdateHeaderData
       (
           AvailabilityGroupTrl availabilityGroupTrl,
           AvailabilityReplicaTrl availabilityReplicaTrlLocal
       )
       {
           _labNameHeader.Text = availabilityGroupTrl.Name;
           string strPropertyText = String.Join
           (Environment.NewLine,
               new string[]
               {
                   Global.GetString(typeof (AvailibilityGroupPage), "Health state:"),
                   Global.GetString(typeof (AvailibilityGroupPage), "Primary replica:")
               }
           );
           _labProperties.Text = strPropertyText;

           string strPropertyValue = String.Join
           (Environment.NewLine,
               new string[]
               {
                   availabilityGroupTrl.SynchState.GlobalizedName(),
                   availabilityGroupTrl.PrimaryReplicaServerName
               }
           );
           _labPropertyValues.Text = strPropertyValue;

           // A Healthy group leaves the icon and description unchanged. A state of None sets the
           // explanatory text and switches to the attention icon only when the local replica is
           // also not Healthy. Any other unhealthy state switches the icon and leaves the
           // description empty.
           if (availabilityGroupTrl.SynchState != EnumAvailabilityHealthState.Healthy)
           {
               bool bOptimistic = false;
               string strDescription = String.Empty;
               if (availabilityGroupTrl.SynchState == EnumAvailabilityHealthState.None)
               {
                   strDescription = Global.GetString
                   (
                       typeof (AvailibilityGroupPage),
                       "Some properties is unavailable for connection to secondary instance"
                   );
                   if (availabilityReplicaTrlLocal.SynchState != EnumAvailabilityHealthState.Healthy)
                   {
                       bOptimistic = true;
                   }
               }
               else
               {
                   bOptimistic = true;
               }
               if (bOptimistic)
               {
                   _picEditGroupState.EditValue = Resources.AvailabilityGroup_Attention101;
               }
               _labDescription.Text = strDescription;
           }
                      
       }

       /// <summary>
       /// Builds the grid for the given replicas. It adds a header row bound to each replica's
       /// SynchState and DescriptionMemo, then one unbound row per database. The replica list
       /// becomes the data source, so each replica is one record.
       /// </summary>
       public void UpdateData(AvailabilityReplicaListTrl availabilityReplicaListTrl)
       {
           var repositoryItemMemoContent = new RepositoryItemMemoEdit();
           ((System.ComponentModel.ISupportInitialize)(repositoryItemMemoContent)).BeginInit();           
           repositoryItemMemoContent.AllowFocused = false;
           repositoryItemMemoContent.ScrollBars = ScrollBars.None;
           repositoryItemMemoContent.AutoHeight = false;
           repositoryItemMemoContent.WordWrap = false;
           repositoryItemMemoContent.Name = "repositoryItemDB";

           _trlColReplicas = availabilityReplicaListTrl.GetTrls();

           var multiRowParameters = new MultiEditorRowProperties();
           var multiRowParameterFirstRow = new MultiEditorRowProperties();
           var multiRow = new MultiEditorRow();
           multiRow.OptionsRow.BeginUpdate();
           multiRow.OptionsRow.AllowMove = false;
           multiRow.OptionsRow.AllowMoveToCustomizationForm = false;
           multiRow.OptionsRow.AllowSize = false;
           multiRowParameters.Caption = String.Empty;
           multiRowParameters.FieldName = "SynchState";
           multiRowParameters.RowEdit = _repositoryItemImage_ReplicaSynchState;           
           multiRowParameters.CellWidth = 54;
           multiRowParameters.Width = 54;
           multiRowParameterFirstRow.Caption = Global.GetString(typeof (AvailibilityGroupPage), "Databases");
           multiRowParameterFirstRow.FieldName = "DescriptionMemo";
           multiRowParameterFirstRow.RowEdit = repositoryItemMemoContent;
           // The header row splits the 240-pixel record into the 54-pixel state cell and a
           // 186-pixel text cell.
           multiRowParameterFirstRow.CellWidth = RecordDefaultWidth - multiRowParameters.CellWidth;
           multiRowParameterFirstRow.Width = RecordDefaultWidth - multiRowParameters.Width;
           multiRow.PropertiesCollection.AddRange(new []{multiRowParameters, multiRowParameterFirstRow});
           multiRow.OptionsRow.EndUpdate();

           // The database rows must exist before DataSource is assigned and the unbound-data
           // handler is attached, because that handler depends on the Tag each row carries.
           BaseRow[] databaseRows = AddDatabaseRows(_trlColReplicas, repositoryItemMemoContent);
           SetRecordsWidth(RecordDefaultWidth);

           _vgridCtrl.ImageList = Global.ImageList;
           _vgridCtrl.OptionsBehavior.Editable = false;
           _vgridCtrl.OptionsBehavior.ResizeHeaderPanel = false;
           _vgridCtrl.OptionsBehavior.ResizeRowHeaders = false;
           _vgridCtrl.OptionsBehavior.ResizeRowValues = false;
           _vgridCtrl.OptionsView.ShowFocusedFrame = false; 
           _vgridCtrl.Rows.Add(multiRow);
           _vgridCtrl.Rows.AddRange(databaseRows);
           ((System.ComponentModel.ISupportInitialize)(repositoryItemMemoContent)).EndInit();

           var availabilityObjectTrls = _trlColReplicas.AsEnumerable().Cast<AvailabilityObjectTrl>();
           BindingList<AvailabilityObjectTrl> availibilityObjectBindingList = AvailabilityObjectTrl.GetAvailabilityObjecs(availabilityObjectTrls);
           _vgridCtrl.DataSource = availibilityObjectBindingList;

           _vgridCtrl.CustomUnboundData += OnCustomUnboundData;
           // Marking the separator draw as handled stops the grid from painting row separators.
           _vgridCtrl.CustomDrawSeparator += (sender, args) => args.Handled = true;           
       }

       protected override void OnResize(EventArgs e)
       {
           base.OnResize(e);

           // Nothing is sized until UpdateData has loaded replicas, and work is repeated only when
           // the grid width actually changes.
           if (_trlColReplicas != null)
           {
               if (_nGridWidthPrevious != _vgridCtrl.Width)
               {
                   _nGridWidthPrevious = _vgridCtrl.Width;

                   // Adds one for the row header column, which SetRecordsWidth keeps as wide as a
                   // record. Example: 3 replicas give 4 columns, a preferred width of 960 and 4
                   // pixels kept back.
                   int nColumnsTotal = _trlColReplicas.Count + 1;
                   int nWidthTotalPreferable = nColumnsTotal*RecordDefaultWidth;

                   int nLost = Math.Max(nColumnsTotal, 4);
                   int nAvailableWidth = panVGrid.ClientSize.Width - nLost;

                   int nCurrentWidth = nColumnsTotal*_vgridCtrl.RecordWidth;

                   // Continuing the example: a panel 1204 wide gives 1200 available, more than the
                   // current 960, so records become 300. A panel 804 wide gives 800, which is
                   // below 960, so the width stays at the 960 minimum and records stay 240. An
                   // equal width yields int.MinValue, and the width is left as is.
                   int nFinalWidth = nAvailableWidth < nCurrentWidth
                       ? Math.Max(nAvailableWidth, nWidthTotalPreferable)
                       : nAvailableWidth > nCurrentWidth
                           ? nAvailableWidth
                           : int.MinValue;

                   if(nFinalWidth > 0)
                   {
                       int nRecordsWidth = nFinalWidth/nColumnsTotal;
                       if (nRecordsWidth != _vgridCtrl.RecordWidth)
                       {
                           SetRecordsWidth(nRecordsWidth);
                       }
                   }
               }
           }
       }

       private int SetRecordsWidth(int nRecordsWidth)
       {
         // Record width and row header width are always set together, which keeps the column count
         // used in OnResize consistent.
         return  _vgridCtrl.RecordWidth = _vgridCtrl.RowHeaderWidth = nRecordsWidth;
       }

       /// <summary>
       /// The first replica's database list decides which rows exist and in what order, so at least
       /// one replica is needed. Each row's Tag maps every replica's read-only parser to its
       /// database of the same name.
       /// </summary>
       private BaseRow[] AddDatabaseRows(TrlCollection trlColReplicas, RepositoryItem repositoryItemDB)
       {
           var replicaDatabaseDictList = new Dictionary<TrlReadOnlyParser, Trl.Availability.AvailabilityDatabaseTrl[]>(trlColReplicas.Count);
           Trl.Availability.AvailabilityDatabaseTrl[] firstReplicaDbTrls = null;
           for (int i = 0; i < trlColReplicas.Count; i++)
           {
               Trl.Availability.AvailabilityReplicaTrl replicaTrl = (Trl.Availability.AvailabilityReplicaTrl)trlColReplicas[i];
               var dbTrls = replicaTrl.GetAvailabilityDatabases().ToArray();
               if (i == 0)
               {
                   firstReplicaDbTrls = dbTrls;
               }
               replicaDatabaseDictList.Add(replicaTrl.Parser.AsReadOnly(), dbTrls);
           }
           var dbRows = new BaseRow[firstReplicaDbTrls.Length];
           for (int i = 0; i < firstReplicaDbTrls.Length; i++)
           {
               var dictList = new Dictionary<TrlReadOnlyParser, Trl.Availability.AvailabilityDatabaseTrl>(replicaDatabaseDictList.Count);

               foreach (var kvp in replicaDatabaseDictList)
               {
                   // Databases are matched across replicas by name. A replica lacking this
                   // database gets null here, and its cell stays blank.
                   dictList.Add(kvp.Key, kvp.Value.FirstOrDefault(db => db != null && db.Name == firstReplicaDbTrls[i].Name));
               }
               var multiRowParameters = new MultiEditorRowProperties();
               var multiRowParameterFirstRow = new MultiEditorRowProperties();

               var dbRow = new MultiEditorRow
               {
                   Name = "miltiEditorRowDB" + i
               };
               dbRow.OptionsRow.BeginUpdate();
               dbRow.OptionsRow.AllowMove = false;
               dbRow.OptionsRow.AllowMoveToCustomizationForm = false;
               dbRow.OptionsRow.AllowSize = false;
               multiRowParameters.Caption = String.Empty;
               // The field names are indexed per row and are not properties of the record objects.
               // They are unbound, and OnCustomUnboundData supplies their values.
               multiRowParameters.FieldName = "SynchState_" + i;
               multiRowParameters.RowEdit = _repositoryGenerator.RepositoryItem(typeof(EnumAvailabilityHealthState), false, null);
               multiRowParameters.CellWidth = 54;
               multiRowParameters.Width = 54;
               // The Object unbound type is how OnCustomUnboundData recognises the state cell; the
               // String type on the memo cell selects the description text.
               multiRowParameters.UnboundType = DevExpress.Data.UnboundColumnType.Object;
               multiRowParameters.ImageIndex = 206;
               multiRowParameterFirstRow.Caption = firstReplicaDbTrls[i].Name;
               multiRowParameterFirstRow.FieldName = "Memo_" + i;
               multiRowParameterFirstRow.RowEdit = repositoryItemDB;
               multiRowParameterFirstRow.CellWidth = 196;
               multiRowParameterFirstRow.Width = 196;
               multiRowParameterFirstRow.UnboundType = DevExpress.Data.UnboundColumnType.String;

               dbRow.PropertiesCollection.AddRange(new[] { multiRowParameters, multiRowParameterFirstRow });
               
               dbRow.Tag = dictList;
               dbRow.OptionsRow.EndUpdate();

               dbRows[i] = dbRow;
           }

           return dbRows;
       }

       private void OnCustomUnboundData
       (
           object sender,
           CustomDataEventArgs customDataEventArgs
       )
       {
           // Only get requests are answered. The header row has no dictionary Tag and keeps its
           // bound values.
           if (customDataEventArgs.IsGetData)
           {
               var replicaDatabaseTrlDict =
                   customDataEventArgs.Row.Tag as
                       IDictionary<TrlReadOnlyParser, Trl.Availability.AvailabilityDatabaseTrl>;

               if (replicaDatabaseTrlDict != null)
               {
                   var grid = (VGridControl)sender;
                   // The record at this list index is a replica, and its read-only parser is the
                   // key into the row's lookup.
                   var replicaTrl = (Trl.Availability.AvailabilityReplicaTrl)grid.GetRecordObject(customDataEventArgs.ListSourceRowIndex);
                   Trl.Availability.AvailabilityDatabaseTrl availabilityDatabaseTrl =
                       replicaDatabaseTrlDict[replicaTrl.Parser.AsReadOnly()];
                   
                   // A null entry means this replica has no database with this name, so the cell
                   // gets no value.
                   if (availabilityDatabaseTrl != null)
                   {
                       if (customDataEventArgs.RowProperties.UnboundType == DevExpress.Data.UnboundColumnType.Object)
                       {
                           customDataEventArgs.Value = availabilityDatabaseTrl.SynchState;
                       }
                       else
                       {
                           // The description lines are joined with newlines for the multi-line
                           // memo editor, which has word wrap turned off.
                           customDataEventArgs.Value = String.Join(Environment.NewLine, availabilityDatabaseTrl.DescriptionMemoLines);
                       }
                   }
               }

           }
       }

       public void OnSettingChanged()
       {
           InitHeaderStyle();
       }

       /// <summary>
       /// Clears the gradient's second colour so the header is filled with one window colour that
       /// matches the Enabled state. OnSettingChanged calls this again to reapply it after settings
       /// change.
       /// </summary>
       private void InitHeaderStyle()
       {
           _panGroupHeader.Appearance.BackColor2 = Color.Empty;
           _panGroupHeader.Appearance.BackColor = GraphicsUtils.GetWindowColor(Enabled);
       }

       private class DataClearOperation : RowOperation
       {
           public override void Execute(BaseRow row)
           {
               row.Tag = null;
           }
       }
   }
}
