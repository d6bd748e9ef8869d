/*
 * Implements an editor form for an Azure SQL database, with name, size and edition fields, plus
 * collation when not editing. Initialize builds the header controls and loads a
 * DatabasePropertiesAzure object. For Edit and CreateLike it fills the fields from that object,
 * and only then hooks the change handlers, which copy each field back into it. GetScript validates
 * the name and, if the name is valid, wraps the object's generated script in a create
 * notification.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Doe.Base;
using Quest.Toad.Util;
using System.IO;
using Quest.Toad.Doe;
using Quest.Toad.Exceptions;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Databases
{
  public partial class DatabaseEditFormAzure : SqlServerDoeForm
  {
    #region Fields

    /// <summary>
    /// Every change handler writes to this model object and GetScript reads it; it is created in
    /// Initialize, so the handlers must not run before that.
    /// </summary>
    DatabasePropertiesAzure _databaseProp;
    #endregion (Fields) ----------------------------------------------

    #region Constructors

    public DatabaseEditFormAzure()
    {     
      InitializeComponent();
      ContextDatabaseForAzure = "master";
      comboBoxEdition.Properties.ReadOnly = true;
      // Size choices in GB, matching the "Size (GB):" label; the items are boxed ints, so
      // SelectedItem only matches an int.
      comboBoxDBSize.Properties.Items.Add(1);
      comboBoxDBSize.Properties.Items.Add(5);
      comboBoxDBSize.Properties.Items.Add(10);
      comboBoxDBSize.Properties.Items.Add(20);
      comboBoxDBSize.Properties.Items.Add(30);
      comboBoxDBSize.Properties.Items.Add(40);
      comboBoxDBSize.Properties.Items.Add(50);
      comboBoxDBSize.Properties.Items.Add(100);
      comboBoxDBSize.Properties.Items.Add(150);
    }
    #endregion //Constructors ----------------------------------------------

    #region Methods

    protected override void Initialize()
    {
      DatabaseType = DoeUtils.GetGlobalizedName(Toad.Db.ToadObjectType.Database);

      doeObjectNameControl.ObjectNameChanged += new EventHandler(doeObjectNameControl_ObjectNameChanged);
      doeObjectNameControl.ActivateControl("", Trl, ActionType);
      doeObjectNameControl.AddControlToHeader(Global.GetString(typeof(DatabaseEditFormAzure), "Size (GB):"),comboBoxDBSize);

      // Collation is only offered outside Edit; in Edit the combo is hidden.
      if (ActionType != EnumActionType.Edit)
      {
        doeObjectNameControl.AddControlToHeader(Global.GetString(typeof(DatabaseEditFormAzure), "Collation:"), trlCmbCollation);
      }
      else
      {
        trlCmbCollation.Visible = false;
      }


      TrlCollection coll = new TrlCollection();

      // The list starts with a not-specified entry, ahead of the server's collations read through
      // master.
      coll.Add(new VirtualListTrl(Connection, new object[] { ConstStrings.NotSpecified }));
      coll.Add(CollationListTrl.GetTrl(Connection,"master"));
      trlCmbCollation.Trls = coll;

      ScriptOptions scriptOption = ScriptOptions.GetScriptOptionsForDOE(Connection);
      _databaseProp = new DatabasePropertiesAzure(Trl, ActionType, scriptOption);

      if (ActionType == EnumActionType.Edit)
      {
        doeObjectNameControl.AddControlToHeader(Global.GetString(typeof(DatabaseEditFormAzure), "Used (MB):"),m_textEdit_UsedSpace);
        m_textEdit_UsedSpace.Text = _databaseProp.UsedSpace.ToString();
      }
      else
      {
        m_textEdit_UsedSpace.Visible = false;
      }
      doeObjectNameControl.AddControlToHeader(Global.GetString(typeof(DatabaseEditFormAzure), "Edition:"), comboBoxEdition);
      // The defaults are 1 GB and the first edition; Edit and CreateLike then overwrite them from
      // the loaded properties.
      comboBoxDBSize.SelectedIndex = 0;
      comboBoxEdition.SelectedIndex = 0;
      if (ActionType == EnumActionType.Edit || ActionType == EnumActionType.CreateLike)
      {

        // The edition enum value is used directly as the combo index, so the item order must match
        // the enum.
        comboBoxEdition.SelectedIndex =(int) _databaseProp.Edition;
        doeObjectNameControl.ObjectName = _databaseProp.Name;
        comboBoxDBSize.SelectedItem = _databaseProp.Size;

        if (_databaseProp.Collation as Toad.Trl.BaseTrl != null)
        {
          trlCmbCollation.SelectedTrl = _databaseProp.Collation;
        }
      }
      // The handlers are hooked after loading, so the assignments above do not write back into
      // _databaseProp; otherwise setting a loaded size would let the size handler override the
      // loaded edition.
      trlCmbCollation.TextChanged += new EventHandler(trlCmbCollation_TextChanged);
      comboBoxDBSize.SelectedIndexChanged += new EventHandler(comboBoxDBSize_SelectedIndexChanged);
      comboBoxEdition.SelectedIndexChanged += new EventHandler(comboBoxEdition_SelectedIndexChanged);
      base.Initialize();
    }

    void trlCmbCollation_TextChanged(object sender, EventArgs e)
    {
      // Only a selected BaseTrl is stored; otherwise the previous Collation is kept.
      if (trlCmbCollation.SelectedTrl as Toad.Trl.BaseTrl != null)
      {
        _databaseProp.Collation = trlCmbCollation.SelectedTrl;
      }
    }

    void comboBoxEdition_SelectedIndexChanged(object sender, EventArgs e)
    {
       // The combo index is cast straight to the enum, mirroring the load in Initialize.
       _databaseProp.Edition =(EnumAzureDBEdition) comboBoxEdition.SelectedIndex;
    }


    /// <summary>
    /// Handles the ObjectNameChanged event of the doeObjectNameControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    void doeObjectNameControl_ObjectNameChanged(object sender, EventArgs e)
    {
      _databaseProp.Name = doeObjectNameControl.ObjectName;
      // Also updates the base form's DatabaseObject so it follows the typed name.
      base.DatabaseObject = doeObjectNameControl.ObjectName;
    }

    void comboBoxDBSize_SelectedIndexChanged(object sender, EventArgs e)
    {
        _databaseProp .Size = int.Parse(comboBoxDBSize.SelectedItem.ToString());
        // Sizes of 1 or 5 GB select the first edition and any other size the second; e.g. picking
        // 20 sets index 1, which fires the edition handler and updates _databaseProp.Edition as
        // well.
        if (_databaseProp.Size==1||_databaseProp.Size==5)
        {
            comboBoxEdition.SelectedIndex = 0;
        }
        else
        {
            comboBoxEdition.SelectedIndex = 1;
        }
    }

    public override ScriptInfo GetScript()
    {
      ScriptInfo scriptInfo = new ScriptInfo();
      // On a validation failure the ScriptInfo carries only the errors and no script.
      if (!CheckForErrors(scriptInfo)) return scriptInfo;

      NotificationInfo ntfInfo = new NotificationInfo(Toad.Notification.ObjectActivity.Create, Trl);
      string strScript = _databaseProp.GetScript();
      ntfInfo.Append(strScript);
      scriptInfo.NotificationInfo.Add(ntfInfo);

      return scriptInfo;
    }

    protected override Quest.Toad.SqlServer.Trl.BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, Toad.Db.IConnection connection)
    {
      return new DatabasePropertiesTrl(propertiesTrlLocation, connection);
    }

    bool CheckForErrors(ScriptInfo scriptInfo)
    {
      ScriptError error = null;
      errorProvider.Clear();


      if (string.IsNullOrEmpty(doeObjectNameControl.ObjectName))
      {
        error = new ScriptError(Global.GetString(typeof(DatabaseEditFormAzure), "Missing Name"), Global.GetString(typeof(DatabaseEditFormAzure), "You must specify an database name"),
          doePageGeneral, doeObjectNameControl.MissingNameExceptionPlace, null);
        errorProvider.SetError(doeObjectNameControl.MissingNameExceptionPlace, error.Description);
        scriptInfo.Errors.Add(error);
      }

      // scriptInfo is new in GetScript, so the count reflects only the name check above.
      return (scriptInfo.Errors.Count <= 0);
    }

    protected override bool HandleType(ITrl trl)
    {
      // Reacts only to database Trls on this form's own connection.
      return ((trl.Connection == Connection) && (trl is DatabaseTrl));
    }
    #endregion //Methods
  }
}
