/*
 * Provides an editor form that builds a script to rebuild the indexes of one or more tables.
 * Initialize sets the form's labels, binds a new options object to the property grid and turns
 * script caching off. GetScript then gathers one script fragment per selected Trl into a single
 * notification, and NotifySuccess reports the success message stored during Initialize.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Tables
{
  public class TableRebuildIndexesEditForm : SqlServerDoeForm
  {
    private TableRebuildIndexesProperties _tableRebuildIndexesProperties;
    private string _text = string.Empty;
    private string _successText = string.Empty;
    private System.ComponentModel.IContainer components;
    private DoePageControl doePageGeneral;
    private BasePropertyGrid basePropertyGridOptions;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The components container is released only on explicit disposal, not when called from a
      // finalizer.
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (TableRebuildIndexesEditForm));
      this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
      this.basePropertyGridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
      this.doePageGeneral.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) (this)).BeginInit();
      this.SuspendLayout();
      // 
      // doePageGeneral
      // 
      this.doePageGeneral.Controls.Add(this.basePropertyGridOptions);
      this.doePageGeneral.Description = null;
      this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
      this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
      this.doePageGeneral.ImageIndex = 44;
      resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
      this.doePageGeneral.Name = "doePageGeneral";
      this.doePageGeneral.ShowLabel = false;
      this.doePageGeneral.ShowPage = true;
      this.toolTip.SetSuperTip(this.doePageGeneral, null);
      // 
      // basePropertyGridOptions
      // 
      resources.ApplyResources(this.basePropertyGridOptions, "basePropertyGridOptions");
      this.helpTopicProvider.SetHelpFile(this.basePropertyGridOptions, "");
      this.helpTopicProvider.SetHelpTopic(this.basePropertyGridOptions, "");
      this.basePropertyGridOptions.Name = "basePropertyGridOptions";
      this.basePropertyGridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
      this.toolTip.SetSuperTip(this.basePropertyGridOptions, null);
      // 
      // TableRebuildIndexesEditForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.doePageGeneral);
      this.helpTopicProvider.SetHelpFile(this, "toad.chm");
      this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
      this.Name = "TableRebuildIndexesEditForm";
      this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
        this.doePageGeneral});
      this.ShowRefresh = false;
      this.ShowSqlPage = true;
      this.toolTip.SetSuperTip(this, null);
      this.Controls.SetChildIndex(this.doePageGeneral, 0);
      this.doePageGeneral.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    public TableRebuildIndexesEditForm()
    {
      InitializeComponent();
    }

    protected override bool HandleType( ITrl trl )
    {
        // Accepts only table Trls on this form's own connection; the object casts make the
        // connection check a reference comparison.
        return (object)trl.Connection == (object)this.Connection && trl is TableTrl;
    }

    protected override void Initialize()
    {
      base.Initialize();

      _tableRebuildIndexesProperties = new TableRebuildIndexesProperties();
      Operation = Global.GetString( typeof(TableRebuildIndexesEditForm), "Rebuild" );
      DatabaseType = Global.GetString( typeof(TableRebuildIndexesEditForm), "Indexes" );
      IsDatabaseObjectNameEmpty = true;

      _successText = Global.GetString( typeof(TableRebuildIndexesEditForm), "Indexes were rebuilt successfully." );
      basePropertyGridOptions.SelectedObject = _tableRebuildIndexesProperties;
      ScriptCashing = false;
    }

    public override ScriptInfo GetScript()
    {
      var scriptInfo = new ScriptInfo();
      var activity = ObjectActivity.NoActivity;
      // All fragments share one NotificationInfo built with NoActivity and the current Trl, so the
      // script holds one entry however many tables are selected.
      var notificationInfo = new NotificationInfo( activity, Trl );
      for( int i = 0; i < Trls.Count; i++ )
      {
        // With no Trls the loop appends nothing, and the single notification is still added,
        // empty.
        notificationInfo.Append( TableRebuildIndexesProperties.GetScript( Trls[ i ] ) );
      }
      scriptInfo.NotificationInfo.Add( notificationInfo );
      return scriptInfo;
    }

    protected override void NotifySuccess()
    {
      // Passes the text loaded in Initialize; before Initialize runs it is the empty string.
      NotifySuccess( _successText );
    }
  }
}
