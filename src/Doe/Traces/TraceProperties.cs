/*
 * Holds the editable settings of a SQL Server trace for a property grid: the output file, the
 * rollover file count, the size limit, the stop time, process filters, and an optional SQL
 * Profiler launch with its connection credentials. The rollover count and the authentication type
 * each pair a shown value with a list of choices. The setters of UseSqlProfiler, the
 * authentication type, the password and the confirmation call OnPropertiesUpdated. The
 * CalculateVisible and CalculateEditable overrides read those same values to show or lock the
 * profiler fields. ActivatePropertiesValidator hooks a static validator that normalises the
 * rollover count, and CheckPasswordAndConfirmation reports a password mismatch on both password
 * fields at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Quest.Toad.Exceptions;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Doe.Traces
{
  /// <summary>
  /// Each pair links a value property to the property that supplies its list of choices, by the
  /// name constants declared below.
  /// </summary>
  [RelatedPropertiesPair(TraceProperties.NumberRolloverFiles_PropertyName,
    TraceProperties.NumberRolloverFilesItems_PropertyName)]
  [RelatedPropertiesPair(TraceProperties.AuthenticationTypeSqlProfiler_PropertyName,
    TraceProperties.AuthenticationTypeSqlProfilerItems_PropertyName)]
  public sealed class TraceProperties : BaseSqlObjectProperties, IValueEditing
  {
    public TraceProperties()
      : base()
    {
      // Sets both base defaults to true; only the Calculate overrides below turn properties off,
      // by name.
      DefaultEditable = DefaultVisible = true;
    }

    #region Own members

    /// <summary>
    /// Stays null until IsEditableValueDelegate is first read, which builds it and caches it here.
    /// </summary>
    private IsEditableValue _bIsEditableValueDelegate = null;
    public const string ProcessApplicationName_PropertyName = "ProcessApplicationName";
    private string _sProcessApplicationName = null;
    public const string FileName_PropertyName = "FileName";
    private string _sFileNameSqlProfiler = null;
    public const string NumberRolloverFiles_PropertyName = "NumberRolloverFiles";
    public const string NumberRolloverFilesItems_PropertyName = "NumberRolloverFilesItems";
    private IList<string> _ilstNumberRolloverFilesItems = null;
    /// <summary>
    /// Starts as the default entry, which is also the first item of NumberRolloverFilesItems and
    /// passes OnValidateValue unchanged.
    /// </summary>
    private string _sNumberRolloverFiles = ConstStrings.Default;
    private string _sWhereClauseText = null;
    public const string ProcessHostName_PropertyName = "ProcessHostName";
    private string _sProcessHostName = null;
    public const string UseSqlProfiler_PropertyName = "UseSqlProfiler";
    private bool _bUseSqlProfiler = false;
    public const string AuthenticationTypeSqlProfiler_PropertyName = "AuthenticationTypeSqlProfiler";
    public const string AuthenticationTypeSqlProfilerItems_PropertyName = "AuthenticationTypeSqlProfilerItems";
    private IList<EnumAuthenticationType> _ilstAuthenticationTypeSqlProfilerItems = null;
    public const string ServerNameSqlProfiler_PropertyName = "ServerNameSqlProfiler";
    private string _sServerNameSqlProfiler = null;
    public const string LoginNameSqlProfiler_PropertyName = "LoginNameSqlProfiler";
    private string _sLoginNameSqlProfiler = null;
    public const string PasswordSqlProfiler_PropertyName = "PasswordSqlProfiler";
    private string _sPasswordSqlProfiler = null;
    public const string PasswordConfirmationSqlProfiler_PropertyName = "PasswordConfirmationSqlProfiler";
    private string _sPasswordConfirmationSqlProfiler = null;
    /// <summary>
    /// Stays true until either password field first changes. That first change empties the other
    /// field, so a confirmation can't be left over from an earlier password.
    /// </summary>
    private bool _bIsFirstTimePwdChangingSqlProfiler = true;
    public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

    [Browsable(false)]
    public EnumActionType ActionType
    {
      get { return _enumActionType; }
      set { _enumActionType = value; }
    }
    /// <summary>
    /// Starts as CreateLike until a caller sets ActionType.
    /// </summary>
    private EnumActionType _enumActionType = EnumActionType.CreateLike;

    [Browsable(false)]
    public string TraceId_ScriptString
    {
      get
      {
        string sTraceId = ObjectId.ObjectName;
        // With a null or empty object name, the literal script variable @NewTraceId is returned,
        // so the result is never empty.
        if (string.IsNullOrEmpty(sTraceId))
        {
          sTraceId = "@NewTraceId";
        }
        return sTraceId;
      }
    }

    #region NSC Group
    [GlobalizedCategory(" General")]
    [GlobalizedName("Trace file")]
    [PropertyOrder(10)]
    [ReadOnly(true)]
    public string FileName
    {
      get { return _sFileNameSqlProfiler; }
      set { _sFileNameSqlProfiler = value; }
    }

    /// <summary>
    /// Kept as a string so that it can hold either the default entry or digits; OnValidateValue
    /// turns numeric input into canonical digits.
    /// </summary>
    [GlobalizedCategory(" General")]
    [GlobalizedName("Number of files")]
    [PropertyOrder(20)]
    [TypeConverter(typeof(EditCollectionStringConverterWDefault))]
    public string NumberRolloverFiles
    {
      get { return _sNumberRolloverFiles; }
      set { _sNumberRolloverFiles = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<string> NumberRolloverFilesItems
    {
      get
      {
        // Built on first read as the default entry followed by "1" to "4". Assigning null makes
        // the next read build this list again.
        if (null == _ilstNumberRolloverFilesItems)
        {
          _ilstNumberRolloverFilesItems =
            new List<string>(new string[] { ConstStrings.Default, "1", "2", "3", "4" });
        }

        return _ilstNumberRolloverFilesItems;
      }
      set { _ilstNumberRolloverFilesItems = value; }
    }

    [GlobalizedCategory(" General")]
    [GlobalizedName("Maximum file size")]
    [PropertyOrder(30)]
    public int MaxFileSizeLimit
    {
      get { return _nMaxFileSizeLimit; }
      set { _nMaxFileSizeLimit = value; }
    }
    private int _nMaxFileSizeLimit = 5;

    [GlobalizedCategory(" General")]
    [GlobalizedName("Time the trace will be stopped")]
    [PropertyOrder(40)]
    public DateTime? StopTime
    {
      get { return _dtnStopTime; }
      set { _dtnStopTime = value; }
    }
    private DateTime? _dtnStopTime = null;
    #endregion // NSC Group

    #region PROCESS Group
    [GlobalizedCategory(" Process")]
    [GlobalizedName("Host name")]
    [PropertyOrder(60)]
    public string ProcessHostName
    {
      get { return _sProcessHostName; }
      set { _sProcessHostName = value; }
    }

    [GlobalizedCategory(" Process")]
    [GlobalizedName("Application name")]
    [PropertyOrder(70)]
    public string ProcessApplicationName
    {
      get { return _sProcessApplicationName; }
      set { _sProcessApplicationName = value; }
    }
    #endregion // PROCESS Group

    #region SQL Profiler Group
    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Launch SQL Profiler on the table")]
    [PropertyOrder(100)]
    public bool UseSqlProfiler
    {
      get { return _bUseSqlProfiler; }
      set
      {
        _bUseSqlProfiler = value;
        // Notifies on every assignment, even when the value is the same. CalculateVisible reads
        // this flag to show or hide all five profiler fields.
        OnPropertiesUpdated();
      }
    }

    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Server name")]
    [PropertyOrder(110)]
    public string ServerNameSqlProfiler
    {
      get { return _sServerNameSqlProfiler; }
      set { _sServerNameSqlProfiler = value; }
    }

    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Authentication type")]
    [PropertyOrder(120)]
    [TypeConverter(typeof(EnumCustomConverter))]
    public EnumAuthenticationType AuthenticationTypeSqlProfiler
    {
      get { return _enumAuthenticationTypeSqlProfiler; }
      set
      {
        // Notifies only when the value really changes. CalculateEditable reads this value to lock
        // or unlock the login and both password fields.
        if (_enumAuthenticationTypeSqlProfiler != value)
        {
          _enumAuthenticationTypeSqlProfiler = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }
    private EnumAuthenticationType _enumAuthenticationTypeSqlProfiler =
      EnumAuthenticationType.WinAuthType;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<EnumAuthenticationType> AuthenticationTypeSqlProfilerItems
    {
      get
      {
        if (null == _ilstAuthenticationTypeSqlProfilerItems)
        {
          // An array is returned through IList, so the list has a fixed size: Add or Remove on it
          // throw NotSupportedException.
          _ilstAuthenticationTypeSqlProfilerItems =
              new EnumAuthenticationType[]
            {
              EnumAuthenticationType.WinAuthType,
              EnumAuthenticationType.SqlServerAuthType
            };
        }

        return _ilstAuthenticationTypeSqlProfilerItems;
      }
    }

    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Login name")]
    [PropertyOrder(130)]
    public string LoginNameSqlProfiler
    {
      get { return _sLoginNameSqlProfiler; }
      set { _sLoginNameSqlProfiler = value; }
    }

    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Password")]
    [PropertyOrder(140)]
    [PasswordPropertyText(true)]
    public string PasswordSqlProfiler
    {
      get { return _sPasswordSqlProfiler; }
      set
      {
        if (_sPasswordSqlProfiler != value)
        {
          // The flag is cleared before the other setter runs, so that setter doesn't turn around
          // and clear this field. Example: with both fields null, setting "abc" first sets the
          // confirmation to "" and then stores "abc".
          if (_bIsFirstTimePwdChangingSqlProfiler)
          {
            _bIsFirstTimePwdChangingSqlProfiler = false;
            PasswordConfirmationSqlProfiler = string.Empty;
          }

          _sPasswordSqlProfiler = value;
          // Runs only after the value is stored, so listeners read the new password.
          OnPropertiesUpdated(this, null);
        }
      }
    }

    [GlobalizedCategory("SQL Profiler")]
    [GlobalizedName("Password confirmation")]
    [PropertyOrder(150)]
    [PasswordPropertyText(true)]
    public string PasswordConfirmationSqlProfiler
    {
      get { return _sPasswordConfirmationSqlProfiler; }
      set
      {
        if (_sPasswordConfirmationSqlProfiler != value)
        {
          // Mirrors the password setter: the first change of either field empties the other one,
          // and the flag stops the two setters from calling each other again.
          if (_bIsFirstTimePwdChangingSqlProfiler)
          {
            _bIsFirstTimePwdChangingSqlProfiler = false;
            PasswordSqlProfiler = string.Empty;
          }

          _sPasswordConfirmationSqlProfiler = value;
          OnPropertiesUpdated(this, null);
        }
      }
    }
    #endregion // SQL Profiler Group

    /// <summary>
    /// Not shown in the grid; it only carries text for the code that uses these properties.
    /// </summary>
    [Browsable(false)]
    public string WhereClauseText
    {
      get { return _sWhereClauseText; }
      set { _sWhereClauseText = value; }
    }
    #endregion // Own members

    #region Overridden members

    public bool CheckPasswordAndConfirmation(bool bForceCheck)
    {
      string[] asPropNames = new string[] { PasswordSqlProfiler_PropertyName,  PasswordConfirmationSqlProfiler_PropertyName};
      // The comparison is ordinal, so case and culture count. Two nulls match, but a null and an
      // empty string do not.
      bool bSuccess = (0 == string.CompareOrdinal(PasswordSqlProfiler, PasswordConfirmationSqlProfiler));

      // A non-forced check lets an empty confirmation pass. Example: password "abc" with
      // confirmation "" gives true here, but false when bForceCheck is true.
      if (!bForceCheck)
      {
        // Ingore an empty value
        bSuccess |= string.IsNullOrEmpty(PasswordConfirmationSqlProfiler);
      }

      IgnoredException ignoredExc = bSuccess ? null : new IgnoredException(
        Global.GetString(typeof (TraceProperties), "The password and confirm password fields do not match."));

      // Both fields get the same state: null on success, which passes no error, or the same
      // mismatch exception on failure.
      foreach (string name in asPropNames)
      {
        InvalidValue(name, ignoredExc);
      }

      return bSuccess;
    }

    #region Calculate properties' main attributes
    protected override void CalculateEditable()
    {
      // The login and both password fields can be edited only under SQL Server authentication;
      // under Windows authentication they stay read-only.
      bool bIsServerSqlAuthentication =
        AuthenticationTypeSqlProfiler == EnumAuthenticationType.SqlServerAuthType;

      SetEditable(LoginNameSqlProfiler_PropertyName, bIsServerSqlAuthentication);
      SetEditable(PasswordSqlProfiler_PropertyName, bIsServerSqlAuthentication);
      SetEditable(PasswordConfirmationSqlProfiler_PropertyName, bIsServerSqlAuthentication);
    }

    protected override void CalculateVisible()
    {
      // All five profiler connection fields are shown only when UseSqlProfiler is true.
      SetVisible(ServerNameSqlProfiler_PropertyName, UseSqlProfiler);
      SetVisible(AuthenticationTypeSqlProfiler_PropertyName, UseSqlProfiler);
      SetVisible(LoginNameSqlProfiler_PropertyName, UseSqlProfiler);
      SetVisible(PasswordSqlProfiler_PropertyName, UseSqlProfiler);
      SetVisible(PasswordConfirmationSqlProfiler_PropertyName, UseSqlProfiler);
    }
    #endregion // Calculate properties' main attributes

    public override void ActivatePropertiesValidator()
    {
      // Unsubscribe first
      ValueValidating -= OnValidateValue;
      // Subscribe
      ValueValidating += OnValidateValue;
    }

    /// <summary>
    /// Makes the rollover count canonical: a non-negative integer is stored as its own digits, a
    /// negative one becomes the default entry, and non-numeric text returns an error message. Null
    /// or empty input, the default entry, and every other property, pass without change. Example: "-3" becomes the
    /// default, "02" becomes "2", "abc" is rejected.
    /// </summary>
    private static string OnValidateValue(
      object oSender, string propName, ref object oValueActual,
      object oValueOld, CancelEventArgs cancelEventArgs)
    {
      // A null result accepts the value, and a non-null string is the error message. A normalised
      // value goes back through the ref parameter oValueActual.
      string sResult = null;
      TraceProperties tp = (TraceProperties)oSender;
      int nValue;

      switch (propName)
      {
        case NumberRolloverFiles_PropertyName:
          string sValue = (string)oValueActual;
          if (!string.IsNullOrEmpty(sValue) && sValue != ConstStrings.Default)
          {
            // TryParse also accepts surrounding whitespace and a leading sign, so " +7 " is stored
            // as "7". Text beyond the Int32 range, such as "99999999999", fails and gets the
            // error.
            if (Int32.TryParse(sValue, out nValue))
            {
              oValueActual = (nValue >= 0) ? nValue.ToString() : ConstStrings.Default;
            }
            else
            {
              // The message ends with the default entry, quoted through
              // EncloseInScriptStringWithoutN.
              sResult = Global.GetString(typeof(TraceProperties),
                "Value must be non negative value or ") + DoeUtils.EncloseInScriptStringWithoutN(ConstStrings.Default);
            }
          }
          break;
      }

      return sResult;
    }

    #endregion // Overridden members

    #region IValueEditing Members

    [Browsable(false)]
    public IsEditableValue IsEditableValueDelegate
    {
      get
      {
        // Built once and cached in _bIsEditableValueDelegate. It returns false only for
        // AuthenticationTypeSqlProfiler and true for every other property name.
        if (null == _bIsEditableValueDelegate)
        {
          // Initialize the IsEditableValue delegate
          _bIsEditableValueDelegate = delegate(string propName)
          {
            bool result = true;
            switch(propName)
            {
              case AuthenticationTypeSqlProfiler_PropertyName:
                result = false;
                break;
            }
            return result;
          };
        }

        return _bIsEditableValueDelegate;
      }
    }
    #endregion // IValueEditing Members
  }
}
