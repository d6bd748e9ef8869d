using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Cache;
using Quest.FastData;
using Quest.Toad.Exceptions;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Utils;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Alerts;

namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
    /// <summary>
    /// This TRL gets a list of alert related information.
    /// It retrieves the following information
    /// fail-safe operator,
    /// forwarding server
    /// </summary>
    public sealed class MSAlertInfoTrl : SqlTrl
    {
        /// <summary>
        /// The statement is registered under "SqlServer" version 8.0 by Init, so Init must run
        /// before any instance executes the query.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(MSAlertInfoTrl), "AlertInformation", "List Alert Information");
        private static string queryText = "exec msdb.dbo.sp_MSgetalertinfo";

        public static void Init()
        {
            sqlStatement.Add(queryText, "SqlServer", "8.0");
        }

        public MSAlertInfoTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;
            // The procedure takes no arguments, so the parameter list is empty rather than null.
            Parameters = new object[] { };
        }

        #region Overridden properties
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Read Integer field
        /// </summary>
        /// <param name="fieldName">Field Name</param>
        /// <returns>Requested field as an integer</returns>
        private int readIntField(string fieldName)
        {
            // With no result set or no rows every integer property reads -1, which matches none of
            // the checked values, so flags come out false or fall to their defaults.
            int result = -1;
            if (FastTable != null && FastTable.Rows.Count > 0)
            {
                // Only the first row is read; the procedure is expected to return a single row of
                // settings.
                result = DoeUtils.ReadIntField(FastTable.Rows[0], fieldName, -1);
            }
            return result;
        }

        /// <summary>
        /// Read string field
        /// </summary>
        /// <param name="fieldName">Field Name</param>
        /// <returns>Requested field as a string</returns>
        private string readStringField(string fieldName)
        {
            // Missing data yields an empty string rather than null, so callers can call Contains
            // on the result without a null check.
            string result = string.Empty;
            if (FastTable != null && FastTable.Rows.Count > 0)
            {
                result = DoeUtils.ReadField(FastTable.Rows[0], fieldName, string.Empty).ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns the text associated with prefix.
        /// </summary>
        /// <param name="strAddressTemplate">This will a string containing prefix, delimiter and suffix.</param>
        /// <param name="sKey">string containing a delimiter</param>
        /// <returns>returns text preceding the delimiter string</returns>
        private string getAddressPrefix(string strAddressTemplate, string sKey)
        {
            if (string.IsNullOrEmpty(strAddressTemplate))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(sKey))
            {
                return strAddressTemplate;
            }
            // Only the first occurrence of the key splits the template. For "x<#A#>y<#A#>" the
            // prefix is "x" and the suffix is "y<#A#>".
            int iPosition = strAddressTemplate.IndexOf(sKey);
            if (iPosition < 0)
            {
                // Without the key the whole template counts as prefix, while getAddressSuffix
                // returns empty, so prefix plus suffix never duplicates text.
                return strAddressTemplate;
            }
            return strAddressTemplate.Substring(0, iPosition);
        }

        /// <summary>
        /// Returns the text associated with suffix.
        /// </summary>
        /// <param name="strAddressTemplate">This will a string containing prefix, delimiter and suffix.</param>
        /// <param name="sKey">string containing a delimiter</param>
        /// <returns>returns text following the delimiter string</returns>
        private string getAddressSuffix(string strAddressTemplate, string sKey)
        {
            if (string.IsNullOrEmpty(strAddressTemplate))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(sKey))
            {
                // An empty key returns the whole template here as well as in getAddressPrefix, so
                // both halves would hold the full text; callers always pass a non-empty key.
                return strAddressTemplate;
            }
            int iPosition = strAddressTemplate.IndexOf(sKey);
            if (iPosition < 0)
            {
                return string.Empty;
            }
            // For "pager<#A#>@host" with key "<#A#>" this returns "@host".
            return strAddressTemplate.Substring(iPosition + sKey.Length);
        }

        #endregion


        #region Public Accessors

        /// <summary>
        /// Gets a value indicating whether this is a
        /// instance that should be forwarding events or not.
        /// </summary>
        public bool ForwardEvents
        {
            get
            {
                // Forwarding is inferred from a non-empty server name; there is no separate flag
                // column.
                return !string.IsNullOrEmpty(readStringField("AlertForwardingServer"));
            }

        }

        /// <summary>
        /// Gets the Name of the event forwarding server.
        /// </summary>
        public string ForwardServerName
        {
            get
            {
                return readStringField("AlertForwardingServer");
            }
        }

        /// <summary>
        /// Gets the event type this server is set to forward.
        /// </summary>
        public EnumEventType EventType
        {
            get
            {
                // Any value other than 1, including the -1 for missing data, is reported as
                // unhandled events only.
                int intResult = readIntField("AlertForwardAlways");
                if (intResult == 1)
                {
                    return EnumEventType.AllEvents;
                }
                return EnumEventType.UnhandledEvents;
            }
        }

        /// <summary>
        /// Gets the severity level needed to forward an event.
        /// </summary>
        public EnumSeverityLevel SeverityLevel
        {
            get
            {

                int iSeverity = readIntField("AlertForwardingSeverity");
                // Each enum member carries its numeric severity as a script string attribute;
                // members whose attribute does not parse convert to -1 and match only when the
                // field is also missing.
                foreach (EnumSeverityLevel level in Enum.GetValues(typeof(EnumSeverityLevel)))
                {
                    //This is the severity values.  This was validated by looking at 
                    // the script generated by the MS GUI.
                    int value = DoeUtils.ConvertToInt(AttributeUtils.GetScriptString(level), -1);
                    if (value == iSeverity)
                    {
                        return level;
                    }
                }
                // FatalError is the fallback when no member matches, which includes the case of no
                // data.
                return EnumSeverityLevel.FatalError;
            }
        }

        /// <summary>
        /// Gets what the pager email "To" prefix is set to.
        /// </summary>
        public string ToLinePrefix
        {
            get
            {
                string strRawData = readStringField("AlertPagerToTemplate");
                return getAddressPrefix(strRawData, "<#A#>");
            }
        }

        /// <summary>
        /// Gets the value indicating if the pager email address
        /// is set to the operator's pager email.
        /// </summary>
        public bool ToLinePager
        {
            get
            {
                string strRawData = readStringField("AlertPagerToTemplate");
                // "<#A#>" marks where the operator's pager address is substituted into the
                // template.
                return strRawData.Contains("<#A#>");
            }
        }

        /// <summary>
        /// Gets what the pager email address "To" suffix.
        /// </summary>
        public string ToLineSuffix
        {
            get
            {
                string strRawData = readStringField("AlertPagerToTemplate");
                return getAddressSuffix(strRawData, "<#A#>");
            }
        }

        /// <summary>
        /// Gets what the pager email "CC" prefix is set to
        /// </summary>
        public string CcLinePrefix
        {
            get
            {
                string strRawData = readStringField("AlertPagerCCTemplate");
                return getAddressPrefix(strRawData, "<#A#>");
            }
        }

        /// <summary>
        /// Gets the value indicating if the pager email CC address
        /// is set to the operator's cc email address.
        /// </summary>
        public bool CcLinePager
        {
            get
            {
                string strRawData = readStringField("AlertPagerCCTemplate");
                return strRawData.Contains("<#A#>");
            }
        }

        /// <summary>
        /// Gets what the pager email "CC" suffix is set to
        /// </summary>
        public string CcLineSuffix
        {
            get
            {
                string strRawData = readStringField("AlertPagerCCTemplate");
                return getAddressSuffix(strRawData, "<#A#>");
            }
        }


        /// <summary>
        /// Gets what the pager email "Subject" prefix is set to.
        /// </summary>
        public string SubjectPrefix
        {
            get
            {
                string strRawData = readStringField("AlertPagerSubjectTemplate");
                // Subject templates use "<#S#>" as the placeholder instead of "<#A#>".
                return getAddressPrefix(strRawData, "<#S#>");
            }
        }

        /// <summary>
        /// Gets what the subject line of the pager email is set to.
        /// </summary>
        public string SubjectSuffix
        {
            get
            {
                string strRawData = readStringField("AlertPagerSubjectTemplate");
                return getAddressSuffix(strRawData, "<#S#>");
            }
        }

        /// <summary>
        /// Gets the setting where the pager email includes the body of the email message
        /// </summary>
        public bool IncludeEmailBody
        {
            get
            {
                int intResult = readIntField("AlertPagerSendSubjectOnly");
                // Only an explicit 1 suppresses the body, so missing data (-1) reports the body as
                // included.
                return (intResult != 1);
            }
        }

        /// <summary>
        /// Gets when a fail safe operator is set
        /// </summary>
        public bool EnableFailSafeOperator
        {
            get
            {
                return !string.IsNullOrEmpty(readStringField("AlertFailSafeOperator"));
            }
        }

        /// <summary>
        /// Gets the name of the operator to notify if the agent is
        /// not able to notifiy the selected operator.
        /// </summary>
        public string Operator
        {
            get
            {
                return readStringField("AlertFailSafeOperator");
            }
        }

        /// <summary>
        /// Gets the indicator whether we have anyone
        /// set to be notified via email
        /// </summary>
        public bool NotifyUsingEmail
        {
            get
            {
                // The method value is a bit mask: 1 email, 2 pager, 4 net send. For example 6
                // means pager and net send, so only the pager and net send flags are true.
                int intResult = readIntField("AlertNotificationMethod");
                switch (intResult)
                {
                    case 1: return true;  //email only
                    case 3: return true;  //email & pager
                    case 5: return true;  //email & net send
                    case 7: return true;  //all methods
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the indicator whether we have anyone
        /// set to be notified via pager
        /// </summary>
        public bool NotifyUsingPager
        {
            get
            {
                int intResult = readIntField("AlertNotificationMethod");
                return (intResult == 2 || intResult == 3 || intResult == 6 || intResult == 7);
            }
        }

        /// <summary>
        /// Gets the indicator whether we have anyone
        /// set to be notified via net send.
        /// </summary>
        public bool NotifyUsingNetSend
        {

            get
            {
                int intResult = readIntField("AlertNotificationMethod");
                return (intResult == 4 || intResult == 5 || intResult == 6 || intResult == 7);
            }
        }

        #endregion


        #region Static methods

        /// <summary>
        /// Find xml file where trl files are stored
        /// Create MsAlertInfo trl instance
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static MSAlertInfoTrl GetMSAlertInfoTrl(IConnection connection)
        {
            // Get location 
            string location = GetMSAlertInfoTrlLocation(connection);

            // Construct actual trl
            MSAlertInfoTrl msAlertInfoTrl = null;
            // Returns null when no location is configured or the connection is null; callers must
            // check for null.
            if (!string.IsNullOrEmpty(location) && connection != null)
            {
                msAlertInfoTrl = new MSAlertInfoTrl(location, connection);
            }

            return msAlertInfoTrl;
        }

        /// <summary>
        /// Find xml file where trl's are stored.
        /// </summary>
        /// <returns>location of MSAlertInfo trl</returns>
        public static string GetMSAlertInfoTrlLocation(IConnection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            // The parser maps the type key to the configured location for this connection.
            TrlParser parser = TrlHelper.GetParser(connection);           
            parser.Type = "MSALERTINFO";
            return parser.Trl;
        }

        #endregion

    }
}
