/*
 * Holds the SQL Server Agent alert system settings (mail session, pager address formatting and
 * fail-safe operator) as properties with display, editor and ordering attributes, and turns edits
 * into T-SQL. The constructor calls RereadValues. RereadValues loads values through the agent,
 * alert-info, mail-profile and operator Trl objects plus the owner's registry properties, or
 * resets everything when the agent service is not running. Most setters store the value and raise
 * the base class update event, and CalculateEditable and CalculateVisible decide which properties
 * can be changed or seen. GetScript compares each value with the copy held by the owner's
 * OriginalAgentPropertiesMain and emits statements only for what changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.Trl;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    /// <summary>
    /// class wrap the MSAlertInfoTrl and returns the parameters. Also, allows to change the parameters
    /// using GetScript method 
    /// </summary>
    public sealed class AlertSystemProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Starting value of the SQL Mail profile name, kept until RereadValues reads a non-empty
        /// default profile from the server.
        /// </summary>
        private static readonly String _outlookDefaultProfile = "Outlook default profile";

        /// <summary>
        /// Owner object supplying the connection, service state, registry values and the baseline
        /// copy used by GetScript; CalculateEditable, GetScript, RereadValues and TestMailSystem
        /// dereference it without a null check, while Connection tolerates null.
        /// </summary>
        private AgentPropertiesMain _agentPropertiesMain;

        private bool _enableMailProfile;
        private EnumMailSystem _mailSystem;
        /// <summary>
        /// Each mail system keeps its own profile name, so switching MailSystem back and forth
        /// preserves both; MailProfile reads and writes whichever one matches the current
        /// MailSystem.
        /// </summary>
        private String _dbMailProfile = String.Empty;
        private String _sqlMailProfile = _outlookDefaultProfile;
        /// <summary>
        /// Reused editor object whose value list is cleared and refilled on every MailProfile read.
        /// </summary>
        private EditorData _mailProfile;
        private bool _saveCopiesInSentFolder;

        private String _toLinePrefix;
        private String _ccLinePrefix;
        private bool _toLinePager;
        private bool _ccLinePager;
        private String _toLineSuffix;
        private String _ccLineSuffix;


        private String _subjectPrefix;
        private String _subjectSuffix;

        private bool _includeEmailBody;


        private bool _enableFailSafeOperator;
        /// <summary>
        /// Chosen fail-safe operator; null means none, and OperatorName then returns null.
        /// </summary>
        private ITrl _operatorTrl;

        private bool _notifyUsingEmail;
        private bool _notifyUsingPager;

        private bool _notifyUsingNetSend;

        /// <summary>
        /// Outcome of the last TestMailSystem call; MailProfileTestResult shows text only for
        /// Success or Fail.
        /// </summary>
        private EnumResultTest _resultTestMailSystem;
        

        #region ctor
        /// <summary>
        /// constructor 
        /// </summary>
        public AlertSystemProperties(AgentPropertiesMain agentPropertiesMain)
        {
            // RereadValues dereferences this at once, so the argument must not be null.
            _agentPropertiesMain = agentPropertiesMain;
            RereadValues();
        }

        #endregion

        #region instance properties
        [Browsable(false)]
        public IConnection Connection
        {
            get
            {
                // Null when there is no owner; MailSystem then forces SQL Mail and MailProfile
                // skips the server profile lookup.
                return _agentPropertiesMain != null ? _agentPropertiesMain.IConnection : null;
            }
        }

        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Enable mail profile")]
        [PropertyOrder(10)]
        public bool EnableMailProfile
        {
            get { return _enableMailProfile; }
            set
            {
                _enableMailProfile = value;
                notifyAboutChanges();
            }
        }



        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Mail system")]
        [PropertyOrder(20)]
        public EnumMailSystem MailSystem
        {
            get
            {
                // A missing connection or a major version below 9 only offers SQL Mail, so the
                // getter overwrites the stored field; a version 8 connection yields SQLMail even
                // after the setter stored DatabaseMail.
                if (Connection == null || Connection.Version.Major < 9)
                {
                    _mailSystem = EnumMailSystem.SQLMail;
                }
               
                return _mailSystem;
            }
            set
            {
                _mailSystem = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Mail profile")]
        [Editor(typeof (DropDownEditorSimple), typeof (UITypeEditor))]
        [PropertyOrder(25)]
        public EditorData MailProfile
        {
            get
            {
                if (_mailProfile == null)
                {
                    _mailProfile = new EditorData();
                }

                // The list is rebuilt on every read, so the drop-down reflects the server each
                // time, at the cost of a server query per read.
                if (_mailProfile.ValuesList == null)
                {
                    _mailProfile.ValuesList = new ArrayList();
                }
                else
                {
                    _mailProfile.ValuesList.Clear();
                }

                // The stored name for the active mail system is set before the list is fetched, so
                // a failed fetch still leaves the current value in place.
                if (MailSystem == EnumMailSystem.SQLMail)
                {
                    _mailProfile.ToStringValue = _sqlMailProfile;
                    _mailProfile.ObjectValue = _sqlMailProfile;
                }
                else
                {
                    _mailProfile.ToStringValue = _dbMailProfile;
                    _mailProfile.ObjectValue = _dbMailProfile;
                }

                if (Connection != null)
                {
                    // Any failure while reading profiles is swallowed, leaving the list without
                    // server entries.
                    try
                    {
                        if (MailSystem == EnumMailSystem.SQLMail)
                        {
                            SqlMailProfilesTrl mailProfilesTrl = SqlMailProfilesTrl.GetSqlMailProfilesTrl(Connection);

                            _mailProfile.ValuesList.AddRange(mailProfilesTrl.ListProfiles);
                        }
                        else
                        {
                            Toad.SqlServer.Trl.DBMail.DBMailProfilesAccountsTrl mailProfilesTrl =
                                Toad.SqlServer.Trl.DBMail.DBMailProfilesAccountsTrl.GetDBMailProfilesAccountsTrl(Connection);

                            _mailProfile.ValuesList.AddRange(mailProfilesTrl.MailProfilesList);
                        }
                    }
                    catch
                    {
                    }
                }

                // With Database Mail and no profile chosen, the first listed profile becomes the
                // value and is stored in _dbMailProfile; an empty name with list ["A","B"] becomes
                // "A". Reading this property can therefore change state that GetScript later
                // compares.
                if (MailSystem == EnumMailSystem.DatabaseMail 
                    && String.IsNullOrEmpty(_mailProfile.ToString())
                    && _mailProfile.ValuesList != null
                    && _mailProfile.ValuesList.Count > 0)
                {
                    _dbMailProfile = _mailProfile.ValuesList[0].ToString();
                    _mailProfile.ToStringValue = _dbMailProfile;
                    _mailProfile.ObjectValue = _dbMailProfile;
                }

                return _mailProfile;
            }
            set
            {
                // Stores the string form of the value into the profile field of the current mail
                // system only; the other system's name is untouched.
                if (MailSystem == EnumMailSystem.SQLMail)
                {
                    _sqlMailProfile = value.ToString();
                }
                else
                {
                    _dbMailProfile = value.ToString();
                }

                notifyAboutChanges();
            }
        }


        /// <summary>
        /// Placeholder row with an empty value; CalculateVisible shows it instead of the
        /// interactive test row when that row does not apply.
        /// </summary>
        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Test")]
        [PropertyOrder(30)]
        public EditorData MailProfileTestResultReadonly
        {
            get
            {
                return new EditorData(String.Empty);
            }
        }

        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Test")]
        [PropertyOrder(30)]
        [Editor(typeof(TestMailSystemEditor), typeof(UITypeEditor))]
        public EditorData MailProfileTestResult
        {
            get
            {
                // A result other than Success or Fail, including a test that has not run, shows an
                // empty value.
                if (_resultTestMailSystem == EnumResultTest.Success || _resultTestMailSystem == EnumResultTest.Fail)
                {
                    return new EditorData(DoeUtils.GetGlobalizedName(_resultTestMailSystem));
                }

                return new EditorData();
            }
            // The assigned value is discarded; setting only raises the update notification so
            // listeners re-read the latest test result.
            set
            {
                notifyAboutChanges();
            }
        }

        #endregion

        #region instance properties(Address formatting for pager messages only)

        [GlobalizedCategory(" Mail Session")]
        [GlobalizedName("Save copies of the sent messages in the sent items folder")]
        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [PropertyOrder(40)]
        public bool SaveCopiesInSentFolder
        {
            get
            {
                // Database Mail always reports true here, whatever the field holds; the field only
                // matters under SQL Mail.
                if (MailSystem == EnumMailSystem.DatabaseMail)
                {
                    return true;
                }

                return _saveCopiesInSentFolder;
            }
            set
            {
                _saveCopiesInSentFolder = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("To line prefix")]
        [PropertyOrder(50)]
        public string ToLinePrefix
        {
            get { return _toLinePrefix; }
            set
            {
                _toLinePrefix = value;
                notifyAboutChanges();
            }
        }


        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("To line pager")]
        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [PropertyOrder(60)]
        public bool ToLinePager
        {
            get { return _toLinePager; }
            set
            {
                _toLinePager = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("To line suffix")]
        [PropertyOrder(70)]
        public string ToLineSuffix
        {
            get { return _toLineSuffix; }
            set
            {
                _toLineSuffix = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("To line example")]
        [PropertyOrder(75)]
        public EditorData ToLineExample
        {
            get
            {
                // The suffix appears only with the pager flag: prefix "pg-", suffix "@x" and pager
                // true give "To: pg-<Pager Address>@x", while pager false gives "To: pg-".
                String example = String.Format("To: {0}", ToLinePrefix);

                if (ToLinePager)
                {
                    example = String.Format("{0}<Pager Address>{1}", example, ToLineSuffix);
                }

                return new EditorData(example);
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Cc line prefix")]
        [PropertyOrder(80)]
        public string CcLinePrefix
        {
            get { return _ccLinePrefix; }
            set
            {
                _ccLinePrefix = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Cc line pager")]
        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [PropertyOrder(90)]
        public bool CcLinePager
        {
            get { return _ccLinePager; }
            set
            {
                _ccLinePager = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Cc line suffix")]
        [PropertyOrder(100)]
        public string CcLineSuffix
        {
            get { return _ccLineSuffix; }
            set
            {
                _ccLineSuffix = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Cc line example")]
        [PropertyOrder(105)]
        public EditorData CcLineExample
        {
            get
            {
                // Same rule as the To line: the suffix and address marker appear only when
                // CcLinePager is set.
                String example = String.Format("Cc: {0}", CcLinePrefix);

                if (CcLinePager)
                {
                    example = String.Format("{0}<Pager Address>{1}", example, CcLineSuffix);
                }

                return new EditorData(example);
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Subject prefix")]
        [PropertyOrder(110)]
        public string SubjectPrefix
        {
            get { return _subjectPrefix; }
            set
            {
                _subjectPrefix = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Subject suffix")]
        [PropertyOrder(120)]
        public string SubjectSuffix
        {
            get { return _subjectSuffix; }
            set
            {
                _subjectSuffix = value;
                notifyAboutChanges();
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Subject example")]
        [PropertyOrder(125)]
        public EditorData SubjectExample
        {
            get
            {
                // Prefix and suffix wrap the subject marker, so prefix "[" and suffix "]" give
                // "Subject: [<Subject>]".
                String example = String.Format("Subject: {0}<Subject>{1}", SubjectPrefix, SubjectSuffix);

                return new EditorData(example);
            }
        }

        [GlobalizedCategory("Address Formatting for Pager Emails")]
        [GlobalizedName("Include body of email in notification message")]
        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [PropertyOrder(130)]
        public bool IncludeEmailBody
        {
            get { return _includeEmailBody; }
            set
            {
                _includeEmailBody = value;
                notifyAboutChanges();
            }
        }
        #endregion

        #region instance properties(Fail-Safe Operator only)

        [GlobalizedName("Enable fail-safe operator")]
        [GlobalizedCategory("Fail-Safe Operator")]
        [Editor(typeof (BoolEditor), typeof (UITypeEditor))]
        [TypeConverter(typeof (BoolConverter))]
        [PropertyOrder(140)]
        public bool EnableFailSafeOperator
        {
            get { return _enableFailSafeOperator; }
            set
            {
                _enableFailSafeOperator = value;
                notifyAboutChanges();
            }
        }

        /// <summary>
        /// The TrlEditor attribute names OperatorList as the source of choices; unlike most setters
        /// here, this one raises no update notification.
        /// </summary>
        [GlobalizedCategory("Fail-Safe Operator")]
        [GlobalizedName("Operator")]
        [Editor(typeof (TrlEditor), typeof (UITypeEditor))]
        [TrlEditor("OperatorList", TrlDisplayType.Name)]
        [PropertyOrder(150)]
        public ITrl OperatorBrowsable
        {
            get { return _operatorTrl; }
            set { _operatorTrl = value; }
        }

        [Browsable(false)]
        public ITrl OperatorList
        {
            // Fetched through the current connection on every read.
            get { return OperatorListTrl.GetOperatorListTrl(Connection); }
        }


        [Browsable(false)]
        public String OperatorName
        {
            get
            {
                if (_operatorTrl == null)
                {
                    return null;
                }

                return _operatorTrl.Name;
            }
        }
        

        /// <summary>
        /// These three flags raise no update notification when set; GetScript combines them through
        /// NotifyMulti.
        /// </summary>
        [GlobalizedCategory("Fail-Safe Operator")]
        [GlobalizedName("Notify using Email")]
        [PropertyOrder(160)]
        public bool NotifyUsingEmail
        {
            get { return _notifyUsingEmail; }
            set { _notifyUsingEmail = value; }
        }

        [GlobalizedCategory("Fail-Safe Operator")]
        [GlobalizedName("Notify using Pager")]
        [PropertyOrder(170)]
        public bool NotifyUsingPager
        {
            get { return _notifyUsingPager; }
            set { _notifyUsingPager = value; }
        }

        [GlobalizedCategory("Fail-Safe Operator")]
        [GlobalizedName("Notify using net send")]
        [PropertyOrder(180)]
        public bool NotifyUsingNetSend
        {
            get { return _notifyUsingNetSend; }
            set { _notifyUsingNetSend = value; }
        }

        [Browsable(false)]
        public int NotifyMulti
        {
            // Bit sum of the chosen methods: email 1, pager 2, net send 4, so email plus net send
            // gives 5 and none gives 0.
            get
            {
                int ret = 0;
                int ret2 = 0;
                int ret3 = 0;
                if (NotifyUsingEmail)
                {
                    ret = 1;
                }

                if (NotifyUsingPager)
                {
                    ret2 = 2;
                }

                if (NotifyUsingNetSend)
                {
                    ret3 = 4;
                }

                return ret + ret2 + ret3;
            }
        }
        #endregion

        #region instance methods

        /// <summary>
        /// calculate: is property editable or not
        /// </summary>
        protected override void CalculateEditable()
        {
            // While the agent service is not running, every property is made read-only.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                // True only for a connection with major version 9 or later; only then can the mail
                // system be chosen.
                bool isSqlMailEnabled = (Connection != null) && (Connection.Version.Major >= 9);

                // Names passed to SetEditable must match the property names exactly, so renaming a
                // property means updating these strings too.
                SetEditable("EnableMailProfile", true);
                SetEditable("MailSystem", EnableMailProfile && isSqlMailEnabled);
                SetEditable("MailProfile", EnableMailProfile);

                // Save-copies is editable only under SQL Mail, matching the getter that forces
                // true for Database Mail.
                SetEditable("SaveCopiesInSentFolder", EnableMailProfile && MailSystem == EnumMailSystem.SQLMail);

                SetEditable("ToLinePrefix", true);
                SetEditable("ToLinePager", true);
                // Suffix fields only take effect when the pager address is included, as the
                // example properties and GetScript show.
                SetEditable("ToLineSuffix", ToLinePager);
                
                SetEditable("CcLinePrefix", true);
                SetEditable("CcLinePager", true);
                SetEditable("CcLineSuffix", CcLinePager);
                
                SetEditable("SubjectPrefix", true);
                SetEditable("SubjectSuffix", true);
                
                SetEditable("IncludeEmailBody", true);

                SetEditable("EnableFailSafeOperator", true);
                // Operator and notification methods are editable only while the fail-safe operator
                // is enabled.
                SetEditable("OperatorBrowsable", EnableFailSafeOperator);
                SetEditable("NotifyUsingEmail", EnableFailSafeOperator);
                SetEditable("NotifyUsingPager", EnableFailSafeOperator);
                SetEditable("NotifyUsingNetSend", EnableFailSafeOperator);

                SetEditable("ToLineExample", true);
                SetEditable("CcLineExample", true);
                SetEditable("SubjectExample", true);


                SetEditable("MailProfileTestResult", true);

                SetEditable("MailProfileTestResultReadonly", true);

            }
            else
            {
                SetEditableAll(false);
            }
        }

        /// <summary>
        /// calculate: is property visible or not
        /// </summary>
        protected override void CalculateVisible()
        {
            //general

            SetVisible("EnableMailProfile", true);

            SetVisible("MailSystem", true);
            SetVisible("MailProfile", true);

            SetVisible("SaveCopiesInSentFolder", true);

            SetVisible("ToLinePrefix", true);
            SetVisible("ToLinePager", true);
            SetVisible("ToLineSuffix", true);

            SetVisible("CcLinePrefix", true);
            SetVisible("CcLinePager", true);
            SetVisible("CcLineSuffix", true);

            SetVisible("SubjectPrefix", true);
            SetVisible("SubjectSuffix", true);

            SetVisible("IncludeEmailBody", true);

            SetVisible("EnableFailSafeOperator", true);
            SetVisible("OperatorBrowsable", true);
            SetVisible("NotifyUsingEmail", true);
            SetVisible("NotifyUsingPager", true);
            SetVisible("NotifyUsingNetSend", true);

            SetVisible("ToLineExample", true);
            SetVisible("CcLineExample", true);
            SetVisible("SubjectExample", true);

            SetVisible("MailProfileTestResult", true);

            // Exactly one of the two Test rows ends up visible: the interactive one when mail is
            // enabled under SQL Mail, otherwise the read-only placeholder; this later call
            // overrides the earlier true for MailProfileTestResult.
            bool isVisible = EnableMailProfile && MailSystem == EnumMailSystem.SQLMail;
            
            SetVisible("MailProfileTestResult", isVisible);
            SetVisible("MailProfileTestResultReadonly", !isVisible);

            
        }

        /// <summary>
        /// retrieve list of possible values for specified property
        /// </summary>
        /// <param name="propertyName">name of property</param>
        /// <returns>list of values</returns>
        public override EditorData GetEditValuesList(String propertyName)
        {
            // Only the name CpuPercentBrowsable gets a list, holding the single value "10"; any
            // other name returns null.
            EditorData data = new EditorData();
            data.ValuesList = new ArrayList();

            if (propertyName == "CpuPercentBrowsable")
            {
                data.ValuesList.Add("10");
                return data;
            }

            return null;
        }

        private void notifyAboutChanges()
        {
            // Raises the base class update event with no event arguments so listeners re-read this
            // object after a change.
            OnPropertiesUpdated(this, null);
        }

        private string getStoredProcedureOwner()
        {
            // Selects the schema for sp_MSsetalertinfo: sys on major version 9 or later, dbo
            // before; Connection must not be null here.
            if (Connection.Version.Major >= 9)
            {
                return "sys";
            }

            return "dbo";
        }

        private static String boolToIntegerStr(bool val)
        {
            if (val)
            {
                return "1";
            }

            return "0";
        }

        private static String escapeQuotes(String val)
        {
            // Doubles single quotes so the value can sit inside an N'...' literal, so it's becomes
            // it''s; null stays null, which String.Format writes as nothing.
            if (val == null)
            {
                return null;
            }

            return val.Replace("'", "''");
        }

        /// <summary>
        /// Builds a T-SQL batch of only the changes against the baseline copy, one statement per
        /// line, grouped as mail session, pager formatting and fail-safe operator.
        /// </summary>
        public string GetScript()
        {
            // Baseline copy held by the owner; only settings that differ from it produce
            // statements.
            AlertSystemProperties original = _agentPropertiesMain.OriginalAgentPropertiesMain.AlertSystemProperties;
            StringBuilder retVal = new StringBuilder();
            StringBuilder buffer = new StringBuilder();
            bool inValid = false;

            if (EnableMailProfile != original.EnableMailProfile)
            {
                // Turning mail off clears the agent email profile and the registry profile name,
                // then inValid skips the mail session block so no profile is written back.
                if (!EnableMailProfile)
                {
                    retVal.AppendLine("EXEC msdb.dbo.sp_set_sqlagent_properties @email_profile=N''");

                    retVal.AppendLine("EXEC master.dbo.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'DatabaseMailProfile', N'REG_SZ', N''");

                    inValid = true;
                }
            }

            if (!inValid)
            {
                // Any change in the mail session settings rewrites the whole group for the current
                // system; MailProfile is read on both objects here, and each read queries the
                // server.
                if (EnableMailProfile != original.EnableMailProfile
                    || MailSystem != original.MailSystem
                    || MailProfile.ToString() != original.MailProfile.ToString()
                    || SaveCopiesInSentFolder != original.SaveCopiesInSentFolder)
                {
                    // Database Mail is configured only through the registry: the use flag set to 1
                    // and the profile name with quotes doubled.
                    if (MailSystem == EnumMailSystem.DatabaseMail)
                    {
                        retVal.AppendLine("EXEC master.dbo.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'UseDatabaseMail', N'REG_DWORD', 1");

                        retVal.AppendFormat("EXEC master.dbo.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'DatabaseMailProfile', N'REG_SZ', N'{0}'", MailProfile.ToString().Replace("'", "''"));
                        retVal.AppendLine();
                    }
                    else
                    {
                        // SQL Mail writes the profile chosen in the list, with quotes doubled.
                        retVal.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties @email_profile=N'{0}'", escapeQuotes(MailProfile.ToString()));
                        retVal.AppendLine();

                        retVal.AppendLine("EXEC master.dbo.xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'SOFTWARE\\Microsoft\\MSSQLServer\\SQLServerAgent', N'UseDatabaseMail', N'REG_DWORD', 0");

                        // SQL Mail also writes the save-in-sent-folder flag as 1 or 0.
                        string val = "";
                        if (SaveCopiesInSentFolder)
                            val = "1";
                        else
                            val = "0";
                        retVal.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties @email_save_in_sent_folder = {0}", val);
                        retVal.AppendLine();
                    }
                }

                if (buffer.Length > 0)
                {
                    retVal.AppendFormat("EXEC msdb.dbo.sp_set_sqlagent_properties {0}", buffer.ToString());
                    retVal.AppendLine();

                    buffer.Length = 0;
                }
            }

            //pager messages

            if (ToLinePrefix != original.ToLinePrefix
                || ToLinePager != original.ToLinePager
                || ToLineSuffix != original.ToLineSuffix)
            {
                // The <#A#> marker stands where the pager address goes, so prefix "a" and suffix
                // "b" give N'a<#A#>b'; without the pager flag only the prefix is written and the
                // suffix is dropped.
                if (ToLinePager)
                {
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@pagertotemplate = N'{0}{1}{2}'", escapeQuotes(ToLinePrefix), "<#A#>", escapeQuotes(ToLineSuffix)));
                }
                else
                {
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@pagertotemplate = N'{0}'", escapeQuotes(ToLinePrefix)));
                }
            }

            if (CcLinePrefix != original.CcLinePrefix
                || CcLinePager != original.CcLinePager
                || CcLineSuffix != original.CcLineSuffix)
            {
                if (CcLinePager)
                {
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@pagercctemplate = N'{0}{1}{2}'", escapeQuotes(CcLinePrefix), "<#A#>", escapeQuotes(CcLineSuffix)));
                }
                else
                {
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@pagercctemplate = N'{0}'", escapeQuotes(CcLinePrefix)));
                }
            }

            if (SubjectPrefix != original.SubjectPrefix
                || SubjectSuffix != original.SubjectSuffix)
            {
                // <#S#> marks where the subject goes; both parts are written whenever either one
                // changed.
                DoeUtils.AppendToSBuilder(buffer, string.Format("@pagersubjecttemplate = N'{0}{1}{2}'", escapeQuotes(SubjectPrefix), "<#S#>", escapeQuotes(SubjectSuffix)));
            }

            if (IncludeEmailBody != original.IncludeEmailBody)
            {
                // The procedure flag is the inverse of the property: including the body sends 0
                // for subject-only, excluding it sends 1.
                string st = (IncludeEmailBody) ? "0" : "1";
                DoeUtils.AppendToSBuilder(buffer, string.Format("@pagersendsubjectonly = {0}", st));
            }

            if (buffer.Length > 0)
            {
                // All pager parameters go into one sp_MSsetalertinfo call; clearing the buffer
                // afterwards keeps them out of the fail-safe call below.
                retVal.AppendFormat("EXEC master.{0}.sp_MSsetalertinfo {1}", getStoredProcedureOwner(), buffer.ToString());
                retVal.AppendLine();

                buffer.Length = 0;
            }

            //fail-safe operator
            if (EnableFailSafeOperator != original.EnableFailSafeOperator && !EnableFailSafeOperator)
            {
                // Disabling the fail-safe operator clears the operator name and all three
                // addresses.
                DoeUtils.AppendToSBuilder(buffer, string.Format("@failsafeoperator = '', @failsafeemailaddress='', @failsafepageraddress='', @failsafenetsendaddress=''", getStoredProcedureOwner()));
            }
            else if (EnableFailSafeOperator)
            {
                // Newly enabling the operator, or switching operators, writes the operator name
                // and clears the addresses; a null OperatorName becomes an empty name through
                // escapeQuotes.
                if (OperatorName != original.OperatorName || EnableFailSafeOperator != original.EnableFailSafeOperator)
                {
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@failsafeoperator = N'{0}', @failsafeemailaddress='', @failsafepageraddress='', @failsafenetsendaddress=''", escapeQuotes(OperatorName)));
                }

                if (NotifyMulti != original.NotifyMulti)
                {
                    // The notification method is the NotifyMulti bit sum, so email plus pager
                    // sends 3; it is sent only when it differs from the baseline.
                    DoeUtils.AppendToSBuilder(buffer, string.Format("@notificationmethod = {0}", NotifyMulti.ToString()));
                }
            }

            if (buffer.Length > 0)
            {
                // Fail-safe parameters form a second, separate sp_MSsetalertinfo call.
                retVal.AppendFormat("EXEC master.{0}.sp_MSsetalertinfo {1}", getStoredProcedureOwner(), buffer.ToString());
                retVal.AppendLine();

                buffer.Length = 0;
            }


            // An empty string means nothing changed.
            return retVal.ToString();
        }


        public void Refresh()
        {
        }

        public void RereadValues()
        {
            // Values come from the server only while the agent service is running; otherwise every
            // setting is reset to an empty or false default.
            if (_agentPropertiesMain.ServiceStartupAccountProperties.ServiceState == EnumServiceState.Running)
            {
                // These three objects are fetched up front; only the SQL Mail default profile read
                // below is wrapped in try/catch.
                MSAlertInfoTrl msAlertInfoTrl = MSAlertInfoTrl.GetMSAlertInfoTrl(Connection);
                SqlAgentPropertiesTrl sqlAgentPropertiesTrl = SqlAgentPropertiesTrl.GetSqlAgentPropertiesTrl(Connection);
                SqlMailProfilesTrl sqlMailProfilesTrl = SqlMailProfilesTrl.GetSqlMailProfilesTrl(Connection);

                string dbMailProfile = _agentPropertiesMain.RegistryProperties.MailDatabaseMailProfile;
                
                // Mail counts as enabled if the registry holds a Database Mail profile name or the
                // agent properties report it enabled; each assignment here goes through a setter
                // and raises an update notification.
                EnableMailProfile = !String.IsNullOrEmpty(dbMailProfile) || sqlAgentPropertiesTrl.EnableMailProfile;

                // Assigning through the property still lets the getter force SQLMail on servers
                // older than version 9, so the check below sees the effective system.
                MailSystem = _agentPropertiesMain.RegistryProperties.MailUseDatabaseMail ? EnumMailSystem.DatabaseMail : EnumMailSystem.SQLMail;
                
                if (MailSystem == EnumMailSystem.SQLMail)
                {
                    try
                    {
                        // An empty or unreadable default profile leaves the previous SQL Mail
                        // name, initially the Outlook default text.
                        if (!String.IsNullOrEmpty(sqlMailProfilesTrl.DefultProfile))
                        {
                            _sqlMailProfile = sqlMailProfilesTrl.DefultProfile;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    _dbMailProfile = _agentPropertiesMain.RegistryProperties.MailDatabaseMailProfile;
                }
                
                SaveCopiesInSentFolder = sqlAgentPropertiesTrl.SaveCopiesInSentFolder;

                ToLinePrefix = msAlertInfoTrl.ToLinePrefix;
                ToLinePager = msAlertInfoTrl.ToLinePager;
                ToLineSuffix = msAlertInfoTrl.ToLineSuffix;

                CcLinePrefix = msAlertInfoTrl.CcLinePrefix;
                CcLinePager = msAlertInfoTrl.CcLinePager;
                CcLineSuffix = msAlertInfoTrl.CcLineSuffix;

                SubjectPrefix = msAlertInfoTrl.SubjectPrefix;
                SubjectSuffix = msAlertInfoTrl.SubjectSuffix;

                IncludeEmailBody = msAlertInfoTrl.IncludeEmailBody;

                EnableFailSafeOperator = msAlertInfoTrl.EnableFailSafeOperator;

                NotifyUsingEmail = msAlertInfoTrl.NotifyUsingEmail;
                NotifyUsingPager = msAlertInfoTrl.NotifyUsingPager;
                NotifyUsingNetSend = msAlertInfoTrl.NotifyUsingNetSend;

                // An empty operator name means no fail-safe operator; otherwise the operator
                // object is looked up by name on the server.
                if (String.IsNullOrEmpty(msAlertInfoTrl.Operator))
                {
                    _operatorTrl = null;
                }
                else
                {
                    _operatorTrl = OperatorTrl.GetOperatorTrl(Connection, msAlertInfoTrl.Operator);
                }
            }
            else
            {
                EnableMailProfile = false;
                // The setter stores the string form of this empty EditorData into the profile
                // field of the current mail system.
                MailProfile = new EditorData();
                SaveCopiesInSentFolder = false;

                ToLinePrefix = String.Empty;
                ToLinePager = false;
                ToLineSuffix = String.Empty;

                CcLinePrefix = String.Empty;
                CcLinePager = false;
                CcLineSuffix = String.Empty;

                SubjectPrefix = String.Empty;
                SubjectSuffix = String.Empty;

                IncludeEmailBody = false;

                EnableFailSafeOperator = false;
                NotifyUsingEmail = false;
                NotifyUsingPager = false;
                NotifyUsingNetSend = false;
                _operatorTrl = null;
            }
        }

        public void TestMailSystem()
        {
            // Tests the currently shown profile through the owner's connection and stores the
            // result for MailProfileTestResult; reading MailProfile here also refreshes its list
            // from the server.
            _resultTestMailSystem = TestSqlMailAgentTrl.TestMailProfile(_agentPropertiesMain.IConnection, MailProfile.ToString());

            notifyAboutChanges();
        }
        #endregion
    }
}
