/*
 * Rename-style dialog that changes the server login mapped to each selected database user.
 * Initialize fills the inherited grid table with one row per Trl and records each row in trlToRow.
 * GetScript turns the included rows into ALTER USER ... with LOGIN statements, each wrapped in an
 * Alter NotificationInfo for that user. HandleType restricts the form to user Trls on its own
 * connection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Users
{
  public class UserChangeLoginForm : RenameEditForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Text = "UserChangeLoginForm";
    }



    #endregion

    public UserChangeLoginForm()
      : base()
    {
      InitializeComponent();
      Operation = Global.GetString(typeof(UserChangeLoginForm), "Change Login for");
      DatabaseType = Global.GetString(typeof(UserChangeLoginForm), "User");
      DatabaseObject = string.Empty;
      this.pageLabel.Text = "Enter a new login for the user.";
    }

    protected override bool HandleType(ITrl trl)
    {
      return trl.Connection == Connection && trl is UserTrl;
    }

    protected override void NotifySuccess()
    {
      ConfirmationForm.Show(Confirmations.RepositoryObjectsSuccessfullyChanged, ConfirmationButtons.OK, Global.ApplicationTitle, Global.GetString(typeof(UserChangeLoginForm), "Objects were successfully changed"));
    }

    /// <summary>
    /// Relabels the grid columns, adds the rows, and puts the caret in the New Login cell of the
    /// first row so typing can start at once.
    /// </summary>
    protected override void Initialize()
    {
      Operation = Global.GetString(typeof(UserChangeLoginForm), "Change Login for");
      DatabaseType = Global.GetString(typeof(UserChangeLoginForm), "User");
      DatabaseObject = string.Empty;
      this.includeColumn.VisibleIndex = 0;
      this.oldNameColumn.Caption = "User (Login option)";
      this.newNameColumn.Caption = "New Login";

      UserProperties userProps;
      string loginName;
      bool enabled;
      foreach (ITrl trl in Trls)
      {
        userProps = new UserProperties(trl, SqlServer.Doe.Common.Enums.EnumActionType.Alter);
        loginName = userProps.LoginName;
        // Rows start enabled. Users bound to a certificate, an asymmetric key, a password, a
        // Windows principal or no login get enabled = false, and that kind is shown in place of a
        // login name.
        enabled = true;
        if (userProps.For == EnumUseLogin.WithoutLogin)
        {
          enabled = false;
          loginName = "WITHOUT LOGIN";
        }
        if (userProps.For == EnumUseLogin.Certificate)
        {
          enabled = false;
          loginName = "CERTIFICATE";
        }
        if (userProps.For == EnumUseLogin.AsymmetricKey)
        {
          enabled = false;
          loginName = "ASYMMETRIC KEY";
        }
        if (userProps.For == EnumUseLogin.WithPassword)
        {
          enabled = false;
          loginName = "WITH PASSWORD";
        }
        if (userProps.For == EnumUseLogin.FromWinPrincipal)
        {
          enabled = false;
          loginName = "FROM LOGIN";
        }
        // An ordinary user with an empty login name stays enabled but is labelled LOGIN LOST; e.g.
        // user 'sales' shows as 'sales (LOGIN LOST)', while one mapped to 'sales_login' shows as
        // 'sales (sales_login)'.
        if (string.IsNullOrEmpty(loginName))
          loginName = "LOGIN LOST";
        var row = table.Rows.Add(
          new object[] {
            string.Format("{0} ({1})", userProps.UserName, loginName),
            userProps.LoginName,
            userProps.LoginName,
            enabled, enabled,
            trl.Location
            });
        // Keeps the Trl-to-row link in the inherited trlToRow map, overwriting any earlier row
        // stored for the same Trl.
        trlToRow[trl] = row;
      }
      gridControl.Focus();
      gridView.FocusedRowHandle = 0;
      gridView.FocusedColumn = this.newNameColumn;
      gridView.ShowEditor();
      if (gridView.ActiveEditor != null)
        gridView.ActiveEditor.Focus();
    }

    public override ScriptInfo GetScript()
    {
      ScriptInfo info = new ScriptInfo();
      foreach (DataRow row in table.Rows)
      {
        if (row["INCLUDE"] != null && ((bool)row["INCLUDE"]) == true)
        {
          string oldName = (string)row["DESCRIPTION"];
          string newName = (string)row["NEWNAME"];
          // Only included rows whose DESCRIPTION and NEWNAME differ under a current-culture
          // comparison produce a statement; the user name comes from a UserTrl built on the row's
          // OBJECT value.
          if (!newName.Equals(oldName, StringComparison.CurrentCulture))
          {
            UserTrl userTrl = new UserTrl((string)row["OBJECT"], Connection);
            NotificationInfo oInfo = new NotificationInfo(ObjectActivity.Alter, userTrl);
            info.NotificationInfo.Add(oInfo);
            // Closing brackets are doubled so that names stay valid inside [ ]: user a]b with
            // login x]y gives ALTER USER [a]]b] with LOGIN = [x]]y];.
            oInfo.Append(string.Format("ALTER USER [{0}] with LOGIN = [{1}];", userTrl.Parser.DatabaseObject.Replace("]", "]]"), row["NEWNAME"].ToString().Replace("]", "]]")));
            oInfo.Append("\n");
          }
        }
      }
      return info;
    }

  }
}
