/*
 * Edits an extended stored procedure and turns the edits into a script. Initialize reads the name,
 * DLL path and creation date from the object's trl when editing or creating like, builds the
 * ExtendedSPProperties holder, and on servers with major version 9 or higher adds an extended
 * properties page. GetScript copies the text boxes into that holder, validates it, and builds the
 * schema-qualified name for new objects. It then joins the procedure script with the
 * extended-property script into one notification. Initialize must run before GetScript, because
 * both pl and pageExtended are only assigned there. The static AlterInEditor scripts the selected
 * objects into an editor without opening the form.
 */
#region Using Directives

using System;
using System.Text;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ExtendedStoredProcs;
using Quest.Toad.Trl;
using Quest.Toad.Util;

#endregion

namespace Quest.Toad.SqlServer.Doe.ExtendedStoredProcedure
{
  /// <summary>
  /// 39776 - Show Create script in right order
  /// </summary>
  public sealed partial class ExtendedSPEditForm : SqlServerDoeForm
  {
    #region Fields

    /// <summary>
    /// Created in Initialize; GetScript overwrites its Name and Path from the text boxes before
    /// validating and generating the script.
    /// </summary>
    ExtendedSPProperties pl;

    #endregion

    #region Extended Properties Fields
    /// <summary>
    /// Only assigned when Connection.Version.Major &gt;= 9; GetScript touches it only under the
    /// same test, so it stays null on older servers.
    /// </summary>
    private ExtendedPropertiesPage pageExtended;
    #endregion

    private System.ComponentModel.IContainer components;
    private Toad.Doe.Base.DoePageControl pageGeneral;
    private System.Windows.Forms.Label lblName;
    private DevExpress.XtraEditors.TextEdit textName;
    private System.Windows.Forms.Label lblPath;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.Label lblCreationDate;
    private System.Windows.Forms.Label splitter2;
    private System.Windows.Forms.Label split1;
    private System.Windows.Forms.Label lblDate;
    private DevExpress.XtraEditors.SimpleButton btnSelectPath;
    private DevExpress.XtraEditors.TextEdit textPath;

    #region Extended Properties Private Variables

    /// <summary>
    /// None means not looked up yet, so Initialize queries the database comparison style only while
    /// it still holds None.
    /// </summary>
    private EnumCollationComparisonStyle _enumCollationComparisonStyle =
      EnumCollationComparisonStyle.None;

    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ExtendedSPEditForm"/> class.
    /// </summary>
    public ExtendedSPEditForm()
    {
      InitializeComponent();
      helpTopicProvider.SetHelpFile(base.SqlPageControl, "Toad.chm");
      helpTopicProvider.SetHelpTopic(base.SqlPageControl,
                                     "Database_Browser/SQL_Script.htm");
    }

    #endregion

    #region Overrides

    protected override void Initialize()
    {
      base.Initialize();

      // For an existing object (NotSet) or CreateLike, the fields are loaded from the source trl;
      // for Create they start empty.
      base.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.ExtendedStoredProcedure);
      string extSpName = string.Empty;
      string extSpSchemaName = string.Empty;

      if ((ActionType == EnumActionType.NotSet)
          || (ActionType == EnumActionType.CreateLike))
      {
        // Only CreateLike lets the name be edited, since an existing procedure is altered in
        // place.
        textName.Enabled = (ActionType == EnumActionType.CreateLike);

        extSpName = Trl.Parser.DatabaseObject;
        extSpSchemaName = Trl.Parser.Extra[1];

        // The box shows the schema and name joined, e.g. schema "dbo" and object "xp_a" give
        // "dbo.xp_a"; GetScript later splits this text again.
        textName.Text = extSpSchemaName + "." + extSpName;
        ExtendedStoredProcPropertiesTrl xxxpTrl =
          new ExtendedStoredProcPropertiesTrl(Trl + "/PROPERTIES", Connection);

        textPath.Text = xxxpTrl.DllLocation;
        if (ActionType == EnumActionType.NotSet)
        {
          // Shouldn't appear when creating a new sproc
          lblDate.Text = xxxpTrl.DateCreated.ToString();
        }

        // For Create the else branch uses only the action type, so extSpName and extSpSchemaName
        // remain empty strings.
        pl = new ExtendedSPProperties((ExtendedStoredProcTrl)Trl, ActionType);
      }
      else
      {
        pl = new ExtendedSPProperties(ActionType);
      }

      //39664 - Add Extended Properties Page to procedure dialog - only sql2005+
      if (Connection.Version.Major >= 9)
      {
        pageExtended = new ExtendedPropertiesPage();
        helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
        helpTopicProvider.SetHelpTopic(pageExtended,
                                       "Define_Extended_Properties.htm");
        this.Controls.Add(pageExtended);
        Pages.Add(pageExtended);

        //view parser level a user can use, OPTIONAL CONFIGURABLE
        if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
        {
          _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, Connection);
        }
        pageExtended.ComparisonStyle = _enumCollationComparisonStyle;

        // On Create the page gets no object info here; GetScript supplies it through SetObjectInfo
        // once the new name is known.
        if (ActionType != EnumActionType.Create)
        {
          pageExtended.Initialize(
            ActionType,
            ExtendedPropsObjectInfo.GetExProcedureInfo(Connection, "master", extSpSchemaName, extSpName),
            new ExtendedStoredProcExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));
        }
        FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
      }
      //39664 - Add Extended Properties Page to procedure dialog

      //39558 
      if (ActionType != EnumActionType.NotSet)
      {
        // The creation date label is only active when an existing procedure is edited.
        lblCreationDate.Enabled = false;
      }
      //39558 
    }

    /// <summary>
    /// Accepts a trl only when it is an extended stored procedure trl on this form's own
    /// connection.
    /// </summary>
    protected override bool HandleType(ITrl trl)
    {

      return
        ((trl.Connection == Connection) &&
        (trl is ExtendedStoredProcTrl));
    }

    /// <summary>
    /// The two name checks exclude each other, but the path check is separate, so one call can add
    /// up to two errors. errorProvider is cleared first so marks from an earlier attempt do not
    /// linger. Returns true only when the script has no errors at all.
    /// </summary>
    private bool CheckForErrors(ScriptInfo script)
    {
      errorProvider.Clear();

      if (String.IsNullOrEmpty(pl.Name))
      {
        ScriptError error;
        error = new ScriptError(Global.GetString(typeof (ExtendedSPEditForm), "Missing Name"),
          Global.GetString(typeof (ExtendedSPEditForm), "You must specify a procedure name"), pageGeneral, textName);
        errorProvider.SetError(textName, error.Description);
        script.Errors.Add(error);
      }
      else if ((ActionType == EnumActionType.CreateLike) &&
         (!pl.IsNameChanged()))
      {
        ScriptError error;
        error = new ScriptError(Global.GetString(typeof(ExtendedSPEditForm), "Invalid Name"),
          Global.GetString(typeof(ExtendedSPEditForm), "This procedure already exists. Please specify a different procedure name."),
          pageGeneral, textName);
        errorProvider.SetError(textName, error.Description);
        script.Errors.Add(error);
      }

      if (String.IsNullOrEmpty(pl.Path))
      {
        ScriptError error;
        error = new ScriptError(Global.GetString(typeof (ExtendedSPEditForm), "Missing Extended Procedure Dll Path"),
          Global.GetString(typeof (ExtendedSPEditForm), "You must specify a dll path"), pageGeneral, btnSelectPath);
        errorProvider.SetError(btnSelectPath, error.Description);
        script.Errors.Add(error);
      } 

      return (script.Errors.Count == 0);
    }


    /// <summary>
    /// An empty result with errors is returned early, and no notification is added when validation
    /// fails.
    /// </summary>
    public override ScriptInfo GetScript()
    {
      pl.Name = textName.Text.Trim();
      pl.Path = textPath.Text.Trim();
      ScriptInfo result = new ScriptInfo();

      if (CheckForErrors(result) == false)
      {
        return result;
      }

      //39398 - Schema-qualify existing stored procs and functions
      ObjectActivity activity;
      TrlParser parser;
      ExtendedStoredProcTrl edittedXXXP;
      string procedureName, schemaName;

      if (IsCreate || IsCreateLike)
      {
        parser = new TrlParser(Trl);
        parser.Type = "EXTENDEDSTOREDPROCEDURE";

        //ensure that user doesn't set the Name with the schema name included
        if (pl.Name.Contains("."))
        {
          // The last dot splits name from schema. "master.dbo.xp_a" gives procedureName "xp_a" and
          // schemaName "master.dbo", and the next step trims that to "dbo".
          procedureName = pl.Name.Substring(pl.Name.LastIndexOf('.') + 1);
          schemaName = pl.Name.Substring(0, pl.Name.LastIndexOf('.'));
          if (schemaName.LastIndexOf('.') > 0)
          {
            schemaName = schemaName.Substring(schemaName.LastIndexOf('.') + 1);
          }
        }
        else
        {
          procedureName = pl.Name;
          // An unqualified name is placed in the dbo schema.
          schemaName = "dbo";
        }

        parser.DatabaseObject = procedureName;
        // The schema goes in Extra[1], the same slot Initialize reads it from.
        parser.Extra = new string[] { string.Empty, schemaName };

        edittedXXXP = new ExtendedStoredProcTrl(parser.ToString(), Connection);
        activity = ObjectActivity.Create;

        //Extended Properties Populate data for create like (67898)
        if (Connection.Version.Major >= 9)
        {
          // The extended properties are bound to the new name in the master database, so a
          // create-like copy does not point at its source.
          pageExtended.SetObjectInfo(
            ExtendedPropsObjectInfo.GetExProcedureInfo(Connection, "master", schemaName, procedureName));
        }
      }
      else
      {
        activity = ObjectActivity.Modify;
        // Modify uses the form's own trl, so the notification refers to the object being edited.
        edittedXXXP = this.Trl as ExtendedStoredProcTrl;
      }
      //39398

      NotificationInfo notificationInfo = new NotificationInfo(activity, edittedXXXP);

      string script;
      string extendedPropertyscript = string.Empty;
      script = pl.GenerateScript();
      if (Connection.Version.Major >= 9)
      {
        extendedPropertyscript = pageExtended.GenerateScript(pl.IsRecreateScriptGenerated);
      }

      // Gets its content only in one of the two branches below.
      StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

      //xxxp properties alone should actually start in master
      if (string.IsNullOrEmpty(script)
        && (!string.IsNullOrEmpty(extendedPropertyscript)))
      {
        // When only extended properties changed, the script is prefixed with USE [master] and a
        // batch separator, so the property statements run in master.
        sb.Append("USE [master];");

        ScriptUtils.AppendGo(sb, new ScriptOptions());
        notificationInfo.Append(sb.ToString());
      }
      else if (!string.IsNullOrEmpty(script))
      {
        sb.Append(script);
        notificationInfo.Append(sb.ToString());
      }
      
      if (!string.IsNullOrEmpty(extendedPropertyscript))
      {
        // A newline is added only when procedure or USE text was already appended, which avoids a
        // leading blank line.
        if (sb.Length > 0)
        {
          notificationInfo.Append(Environment.NewLine);
        }
        notificationInfo.Append(extendedPropertyscript);
      }
      result.NotificationInfo.Add(notificationInfo);

      return result;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Keeps the base form's DatabaseObject in step with every edit of the name.
    /// </summary>
    private void textName_TextChanged(object sender, EventArgs e)
    {
      DatabaseObject = textName.Text;
    }

    #endregion

    /// <summary>
    /// The current path, if any, preselects the dialog, and the box changes only on OK. The finally
    /// block disposes the dialog even if ShowDialog throws.
    /// </summary>
    private void btnSelectPath_Click(object sender, EventArgs e)
    {
      FileBrowserDialog dlg = null;
      try
      {
        dlg = new FileBrowserDialog(base.Connection);
        dlg.SetHint(Global.GetString(typeof(ExtendedSPEditForm), "&Select an extended stored procedure .DLL"));
        if (!string.IsNullOrEmpty(textPath.Text))
        {
          dlg.SelectedPath = textPath.Text;
        }
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          textPath.Text = dlg.SelectedPath;
        }
      }
      finally
      {
        if (dlg != null)
          dlg.Dispose();
      }
    }

    private void ExtendedSPEditForm_Shown(object sender, EventArgs e)
    {
      // CheckForErrors rejects an unchanged CreateLike name, so the whole name is selected and
      // typing replaces it at once.
      if (ActionType == EnumActionType.CreateLike)
      {
        textName.Focus();
        textName.SelectionStart = 0;
        textName.SelectionLength = textName.Text.Length;
      }
    }

    #region Action Handlers

    /// <summary>
    /// Returns without action on a null or empty selection. Options come from the first trl's
    /// connection, and headers are enabled only when more than one object is scripted. Each object
    /// is scripted on its own connection and the parts are joined in selection order into one
    /// editor opened with the first trl.
    /// </summary>
    public static void AlterInEditor(object sender, ItemClickEventArgs e)
    {
      UIActionEntry uiae = UIActionEntry.GetUIActionEntry(e.Item);
      ITrl[] invocationTrls = uiae.UIInvocationPoint.GetDataTrls();
      if (invocationTrls == null)
      {
        return;
      }
      if (invocationTrls.Length > 0)
      {
        ITrl firstTrl = invocationTrls[0];

        ScriptOptions opts = ScriptOptions.GetScriptOptionsAlterInEditor(firstTrl.Connection);
        opts.DropsEnabled = true;
        opts.ExtendedPropertiesEnabled = true;
        opts.HeadersEnabled = invocationTrls.Length > 1;


        StringBuilder sb = new StringBuilder();

        foreach (ITrl trl in invocationTrls)
        {

            ExtendedStoredProcObjectScriptTrl xxxpScriptTrl =
              new ExtendedStoredProcObjectScriptTrl(trl.Location + "/SCRIPT", trl.Connection);
            sb.Append(xxxpScriptTrl.GetScript(opts));
        }

        ScriptUtils.OpenScriptInEditor(sb, opts, firstTrl);
      }
    }

    #endregion
  }
}
