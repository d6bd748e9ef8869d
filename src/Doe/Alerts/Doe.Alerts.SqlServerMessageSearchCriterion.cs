using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
/// <summary>
    /// Defines the search criteria holder to find messages according to specific criteria
    /// </summary>
    public sealed class SqlServerMessageSearchCriterion : BaseGlobalizedObject
    {
        #region private fields

        /// <summary>
        /// Text to search in message text
        /// </summary>
        private string _msgTextContains;

        /// <summary>
        /// Message error number
        /// </summary>
        private string _messageNumber;

        /// <summary>
        /// Message severity level
        /// </summary>
        private EnumSeverityLevel _severityLevel;

        /// <summary>
        /// Flag indicating whether to include only logged messages
        /// </summary>
        private bool _includeLoggedMsgOnly;

        /// <summary>
        /// Flag indicating  whether to search only user defined messages
        /// </summary>
        private bool _includeUserDefindedMsgOnly;
        #endregion


        #region constructor(s)


        /// <summary>
        /// Criterion starts empty: no text or number filter, severity Information2, and both "only"
        /// flags off.
        /// </summary>
        public SqlServerMessageSearchCriterion()
        {

            DefaultVisible = true;
            DefaultEditable = true;

            _msgTextContains = string.Empty;
            _messageNumber = string.Empty;
            _severityLevel = EnumSeverityLevel.Information2;
            _includeLoggedMsgOnly = false;
            _includeUserDefindedMsgOnly = false;

        }


        #endregion

        #region properties

        /// <summary>
        /// Gets or sets text to search in message text ('Message text contains').
        /// </summary>
        [GlobalizedCategory("Find Messages that Meet the Following Criteria")]
        [PropertyOrder(10), GlobalizedName("Message text contains")]
        public string MessageTextContains
        {
            get { return _msgTextContains; }
            set { _msgTextContains = value; }
        }


        /// <summary>
        /// Gets or sets message error number ('Message Number').
        /// </summary>
        [GlobalizedCategory("Find Messages that Meet the Following Criteria")]
        [PropertyOrder(20), GlobalizedName("Error number")]
        public string MessageNumber
        {
            get { return _messageNumber; }
            set { _messageNumber = value; }
        }


        /// <summary>
        /// Gets or sets message severity level ('Severity').
        /// </summary>
        [GlobalizedCategory("Find Messages that Meet the Following Criteria")]
        [PropertyOrder(30), GlobalizedName("Severity")]
        public EnumSeverityLevel SeverityLevel
        {
            get { return _severityLevel; }
            set { _severityLevel = value; }
        }


        /// <summary>
        /// Gets or sets flag indicating whether to include only logged messages
        /// ('Include logged messages only')
        /// </summary>
        [GlobalizedCategory("Find Messages that Meet the Following Criteria")]
        [PropertyOrder(40), GlobalizedName("Include logged messages only")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool IncludeLoggedMessagesOnly
        {
            get { return _includeLoggedMsgOnly; }
            set { _includeLoggedMsgOnly = value; }
        }


        /// <summary>
        /// Gets or sets flag indicating whether to search only user defined messages
        /// ('Include user defined messages only')
        /// </summary>
        [GlobalizedCategory("Find Messages that Meet the Following Criteria")]
        [PropertyOrder(50), GlobalizedName("Include user defined messages only")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool IncludeUserDefinedMessagesOnly
        {
            get { return _includeUserDefindedMsgOnly; }
            set { _includeUserDefindedMsgOnly = value; }
        }

        /// <summary>
        /// Gets the text to search in message text, prepared for script populating.
        /// </summary>
        /// <returns>Text to search in message text</returns>
        [Browsable(false)]
        public string MessageTextForScript
        {
            get
            {
                // A null MessageTextContains throws here, because Length is read without a null
                // check.
                if (MessageTextContains.Length > 0)
                    return string.Format("%{0}%", MessageTextContains);
                else
                    return string.Empty;
            }
        }

        #endregion
    }
}
