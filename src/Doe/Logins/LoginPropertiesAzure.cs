/*
 * Models the editable properties of a server login for a property grid and turns them into a T-SQL
 * script. LoginPropertiesBase keeps the login name inside ObjectId, fixes the object type to Login
 * and holds the action type. The LoginPropertiesAzure constructor reads the stored name and
 * enabled state through a LoginPropertiesTrl for CreateLike and Alter, and remembers the enabled
 * state and the name as originals. The Password and PasswordConfirm setters mark the password as
 * touched and raise OnPropertiesUpdated. GetScript compares current values with the originals and
 * emits CREATE or ALTER statements, each followed by a batch separator from ScriptUtils.AppendGo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Logins
{
  /// <summary>
  /// Properties base for login
  /// </summary>
  public abstract class LoginPropertiesBase : BaseSqlObjectProperties, IToadObjectTyped, ICloneable
  {
    #region Declaration

    private IEnumerable<string> _ieserverRoles;
    protected EnumActionType _actionType;

    protected bool _isAzure;

    #endregion

    [Browsable(false)]
    public string LoginName
    {
      get { return ObjectId.ObjectName; }
      // Setting the name replaces the whole ObjectId, always with type Login, so ObjectType reads
      // Login afterwards.
      set { ObjectId = new DBObjectIDStruct(){ObjectName = value, ObjectType = ToadObjectType.Login};}
    }

    [Browsable(false)]
    public bool IsAzure
    {
      get { return _isAzure; }
      set { _isAzure = value; }
    }

    [Browsable(false)]
    public EnumActionType ActionType { get { return _actionType; } }

    [Browsable(false)]
    public IEnumerable<string> ServerRoles
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return _ieserverRoles; }
      [System.Diagnostics.DebuggerStepThrough]
      set { _ieserverRoles = value; }
    }

    [Browsable(false)]
    public ToadObjectType ObjectType
    {
      get { return this.ObjectId.ObjectType; }
      // The type is fixed by the LoginName setter, and any attempt to set it throws
      // InvalidOperationException.
      set { throw new InvalidOperationException("Object type of LoginPropertiesXXX can't be changed"); }
    }

 
    #region ICloneable Members

    public abstract object Clone();

    #endregion
  }

  /// <summary>
  /// Represents Properties object for Login
  /// </summary>
  public class LoginPropertiesAzure : LoginPropertiesBase
  {

    #region Fields

    private string _loginNameOriginal = string.Empty;
    private bool _pwdTouched = false;

    private string _password = null;
    private string _passwordConfirm = null;
    private bool _enabled = true;
    private bool _enabledOriginal = true;

    #endregion

    #region Public methods

    /// <summary>
    /// Get current login script
    /// </summary>
    /// <returns></returns>
    public string GetScript()
    {
      var sb = new StringBuilder();

      // Alter emits only what changed: the password statement only once the password was touched,
      // and ENABLE/DISABLE only when Enabled differs from the value loaded in the constructor. If
      // neither changed, the result is an empty string. Every other action type gets a CREATE
      // followed by an explicit ENABLE or DISABLE statement.
      if (ActionType == EnumActionType.Alter)
      {
        if (PwdTouched)
        {
          sb.AppendFormat("ALTER {0}", LoginPasswordScript);
          ScriptUtils.AppendGo(sb, ScriptOptions);
          sb.AppendLine();
        }

        if (_enabledOriginal != _enabled)
        {
          sb.Append(LoginEnableDisable);
          ScriptUtils.AppendGo(sb, ScriptOptions);
        }
      }
      else
      {
        sb.AppendFormat("CREATE {0}", LoginPasswordScript);
        ScriptUtils.AppendGo(sb, ScriptOptions);
        sb.AppendLine();
        sb.Append(LoginEnableDisable);
        ScriptUtils.AppendGo(sb, ScriptOptions);
      }

      return sb.ToString();
    }

    #endregion

    #region Public Properties

    private string LoginPasswordScript
    {
      // Closing brackets are doubled so the name stays inside its bracketed identifier, e.g. a]b
      // becomes [a]]b].
      get { return string.Format("LOGIN [{0}] WITH PASSWORD = {1};", @LoginName.Replace("]", "]]"), PwdForScript); }
    }

    private string LoginEnableDisable
    {
      get
      {
        string status = Enabled ? "ENABLE" : "DISABLE";
        return String.Format("ALTER LOGIN [{0}] {1};", LoginName.Replace("]", "]]"), status);
      }
    }

    /// <summary>
    /// Gets original login name
    /// </summary>
    [Browsable(false)]
    public string LoginNameOriginal
    {
      get { return _loginNameOriginal; }
    }

    /// <summary>
    /// Gets a value indicating whether Password is touched
    /// </summary>
    [Browsable(false)]
    public bool PwdTouched
    {
      get { return _pwdTouched; }
    }

    [Browsable(false)]
    private string PwdForScript
    {
      get
      {
        // The real password is written only when ShowPasswordOpenly is on and the password was
        // touched, as an N literal with single quotes doubled (it's becomes N'it''s'). Otherwise
        // ConstStrings.PWD_FOR_SCRIPT is written, including for a CREATE whose password was never
        // edited.
        if (ScriptOptions.ShowPasswordOpenly && PwdTouched)
          return string.Format("N'{0}'", Password.Replace("'", "''"));
        else
          return ConstStrings.PWD_FOR_SCRIPT;
      }
    }
    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="itrl"></param>
    /// <param name="actionType"></param>
    public LoginPropertiesAzure(ITrl itrl, EnumActionType actionType)
    {
      Trl = itrl;

      IsAzure = itrl.Connection.IsAzure();

      _actionType = actionType;
      // For a plain Create the name stays empty, so LoginNameOriginal is empty too.
      this.LoginName = string.Empty;
      this.DefaultVisible = true;
      this.DefaultEditable = true;

      // CreateLike and Alter load the name and enabled state from the properties trl at
      // Trl.Location + "/PROPERTIES". Enabled is set through its setter, which raises
      // OnPropertiesUpdated when the stored value is false.
      if (this.ActionType == EnumActionType.CreateLike || this.ActionType == EnumActionType.Alter)
      {
        //open the trl
        var prpTrl = new LoginPropertiesTrl(Trl.Location + "/PROPERTIES", Trl.Connection);

        LoginName = prpTrl.LoginName;
        Enabled = prpTrl.Enabled;

        //remember initial values
        _enabledOriginal = this.Enabled;
        
        if (this.ActionType == EnumActionType.Alter)
        {
          //create warning strings instead of placeholders
          _password = "**********";
          // Both fields are assigned directly, so _pwdTouched stays false and no password
          // statement is scripted unless the user edits one of them.
          _passwordConfirm = "**********";
        }
      }

      // Recorded after loading, so for CreateLike and Alter this is the stored name.
      _loginNameOriginal = LoginName;
    }

    #region Properties

    #region Password

    /// <summary>
    /// Gets or sets Password
    /// </summary>
    [GlobalizedName("Password")]
    [PasswordPropertyText(true)]
    [PropertyOrder(20)]
    [GlobalizedCategory("Authentication")]
    public string Password
    {
      get { return _password; }
      set
      {
        // The first edit sets the touched flag before calling the PasswordConfirm setter, which
        // stops that setter from clearing Password in turn. For example, in Alter with asterisks
        // in both fields, typing x here empties the confirmation and stores x.
        if (value != _password)
        {
          if (_pwdTouched == false)
          {
            _pwdTouched = true;
            PasswordConfirm = string.Empty;
          }
          _password = value;
          OnPropertiesUpdated();
        }
      }
    }

    #endregion

    #region PasswordConfirm

    /// <summary>
    /// Gets or sets PasswordConfirm
    /// </summary>
    [PasswordPropertyText(true)]
    [PropertyOrder(30)]
    [GlobalizedCategory("Authentication")]
    [GlobalizedName("Confirm password")]
    public string PasswordConfirm
    {
      get { return _passwordConfirm; }
      set
      {
        // Mirrors Password: the first edit here clears Password, so both must be entered again.
        if (value != _passwordConfirm)
        {
          if (_pwdTouched == false)
          {
            _pwdTouched = true;
            Password = string.Empty;
          }
          _passwordConfirm = value;
          OnPropertiesUpdated();
        }
      }
    }

    #endregion

    #region Enabled

    /// <summary>
    /// Gets or sets a value indicating whether Enabled
    /// </summary>
    [GlobalizedName("Enabled")]
    [Editor(typeof (BoolEditor), typeof (System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof (Common.Converters.BoolConverter))]
    [PropertyOrder(91)]
    [GlobalizedCategory("State")]
    public bool Enabled
    {
      get { return _enabled; }
      set
      {
        // Only an actual change raises OnPropertiesUpdated, which GetScript relies on through the
        // comparison with _enabledOriginal.
        if (_enabled != value)
        {
          _enabled = value;
          OnPropertiesUpdated();
        }
      }
    }
    #endregion

    #endregion

    #region ICloneable Members

    public override object Clone()
    {
      // Relies on CloneDeep from the base class.
      return CloneDeep();
    }

    #endregion
  }
}
