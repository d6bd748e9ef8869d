/*
 * Holds the settings of one SQL Server user-defined message (number, severity, text, language and
 * the event-log flag) for a property grid, and turns them into an sp_addmessage or sp_dropmessage
 * script. The action type given to a constructor decides which properties are visible and
 * editable, and which script GetScript builds. For Modify, the detailed constructor keeps a clone
 * of the starting values, and GetScript emits a REPLACE script when the current values differ from
 * that snapshot under the overloaded ==. Message-number validation is hooked by
 * ActivatePropertiesValidator and unhooked in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    public sealed class SqlServerMessageProperties : BaseGlobalizedObject, ICloneable
    {
        private int _messageNumber;
        private EnumSeverityLevel _severityLevel;
        private string _language;
        private EditorData _langEditor;
        private string _messageText;
        private bool _alwaysWriteToWinLog;

        /// <summary>
        /// Set only in the constructors and never changed afterwards; it drives visibility,
        /// editability and the script branch.
        /// </summary>
        EnumActionType _actionType;
        /// <summary>
        /// Snapshot of the loaded values, taken only by the detailed constructor for Modify, and
        /// null in every other case.
        /// </summary>
        SqlServerMessageProperties _origMsgProperties;

        #region Constructors

        /// <summary>
        /// Sets only the number, action, language and an empty text; the language editor stays
        /// unset and the severity stays at the enum's default value.
        /// </summary>
        public SqlServerMessageProperties(int messageNumber, EnumActionType actionType, string language)
        {
            _language = language;
            _actionType = actionType;
            _messageNumber = messageNumber;
            _messageText = string.Empty;
        }

        /// <summary>
        /// The language string is read from the editor's ToStringValue, so the editor must not be
        /// null here.
        /// </summary>
        public SqlServerMessageProperties(int msgNumber, EditorData langEditor, EnumActionType actionType,
                EnumSeverityLevel seveLevel, string messageText, bool writeToWinLog)
        {
            _actionType = actionType;
            _messageNumber = msgNumber;
            _langEditor = langEditor;
            _language = _langEditor.ToStringValue;
            _severityLevel = seveLevel;
            _messageText = messageText;
            _alwaysWriteToWinLog = writeToWinLog;

            DefaultVisible = true;
            DefaultEditable = true;

            // The clone is taken after every field is assigned, so the snapshot holds the values
            // as loaded and later property edits can be detected against it.
            if (_actionType == EnumActionType.Modify)
                _origMsgProperties = (SqlServerMessageProperties)Clone();
        }

        /// <summary>
        /// CLONE constructor
        /// </summary>
        /// <param name="origMsgProps"></param>
        public SqlServerMessageProperties(SqlServerMessageProperties origMsgProps)
        {
            // Copies the five compared values plus the action type; the snapshot and the default
            // visible/editable flags are not copied, so a clone has a null snapshot.
            _actionType = origMsgProps._actionType;
            _messageNumber = origMsgProps._messageNumber;
            // Gives the copy its own EditorData and its own ArrayList, so adding to or removing
            // from one value list leaves the other unchanged.
            _langEditor = new EditorData(origMsgProps._langEditor.ToStringValue);
            _langEditor.ValuesList = new ArrayList();
            _langEditor.ValuesList.AddRange(origMsgProps._langEditor.ValuesList);
            _severityLevel = origMsgProps._severityLevel;
            _language = origMsgProps._language;
            _messageText = origMsgProps._messageText;
            _alwaysWriteToWinLog = origMsgProps._alwaysWriteToWinLog;
        }
        #endregion

        [GlobalizedCategory("Options"), PropertyOrder(10), GlobalizedName("Error number")]
        [TypeConverter(typeof(Int32ConverterWValidation))]
        public int MessageNumber
        {
            get { return _messageNumber; }
            set
            {
                // Only this setter raises OnPropertiesUpdated, and only when the number actually
                // changes; the other setters assign silently.
                if (value != _messageNumber)
                {
                    _messageNumber = value;
                    OnPropertiesUpdated(this, null);
                }
            }
        }

        [PropertyOrder(20), GlobalizedName("Severity level")]
        [GlobalizedCategory("Options")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        public EnumSeverityLevel SeverityLevel
        {
            get { return _severityLevel; }
            set { _severityLevel = value; }
        }

        [Browsable(false)]
        public byte SeverityLevelNumber
        {
            get
            {
                // The severity's script string is parsed as a byte; text that is not an integer
                // from 0 to 255 leaves the result at 0.
                string enumAttValue = AttributeUtils.GetScriptString(_severityLevel);
                byte numberValue = 0;
                byte.TryParse(enumAttValue, out numberValue);
                return numberValue;
            }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        { get { return _actionType; } }

        #region Language

        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [Quest.Toad.GlobalizedProperties.GlobalizedName("Language"),
        PropertyOrder(30),
        GlobalizedCategory("Options")
        ]
        public EditorData LanguageBrowsable
        {
            get { return _langEditor; }
            // A null value is ignored; otherwise the chosen text is copied into the existing
            // editor and Language is then set from the editor's ToString(), keeping the two
            // properties in step.
            set { if (value != null) { _langEditor.ToStringValue = value.ToString(); Language = _langEditor.ToString(); } }
        }

        [Quest.Toad.GlobalizedProperties.GlobalizedName("Language"),
        PropertyOrder(30),
        GlobalizedCategory("Options")
        ]
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        #endregion

        [Browsable(false)]
        public string MessageText
        {
            get { return _messageText; }
            set { _messageText = value; }
        }

        [GlobalizedCategory("Options")]
        [PropertyOrder(40), GlobalizedName("Always write to windows eventlog")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter))]
        public bool WriteToWindowsEventLogon
        {
            get { return _alwaysWriteToWinLog; }
            set { _alwaysWriteToWinLog = value; }
        }


        protected override void CalculateVisible()
        {
            // Exactly one language property is shown: CreateLike shows the drop-down
            // LanguageBrowsable, and every other action shows the plain Language string.
            SetVisible("Language", (_actionType != EnumActionType.CreateLike));
            SetVisible("LanguageBrowsable", (_actionType == EnumActionType.CreateLike));
        }

        protected override void CalculateEditable()
        {
            // The number can be edited only on Create. Severity can be edited on Create, or on
            // Modify when the language equals DEFAULT_LANGUAGE; the plain Language property is
            // never editable.
            SetEditable("MessageNumber", (_actionType == EnumActionType.Create));
            SetEditable("SeverityLevel", ((_actionType == EnumActionType.Create) ||
                ((_actionType == EnumActionType.Modify) && _language.Equals(ConstStrings.DEFAULT_LANGUAGE))));
            SetEditable("LanguageBrowsable", true);
            SetEditable("Language", false);
        }

        public string GetScript()
        {
            string sResult = string.Empty;

            // Create, and CreateLike with any language other than LANGUAGE_REPLACE, produce a
            // plain add script. Modify with changed values, and CreateLike with LANGUAGE_REPLACE,
            // produce an add script with @replace. Drop produces the drop script, and anything
            // else, including an unchanged Modify, returns an empty string.
            if ((_actionType == EnumActionType.Create) ||
                ((_actionType == EnumActionType.CreateLike) && (!_language.Equals(ConstStrings.LANGUAGE_REPLACE))))
            {
                sResult = GetCreateMessageScript().Append("\nGO").ToString();
            }
            else if (((_actionType == EnumActionType.Modify) && (_origMsgProperties != this)) ||
                    ((_actionType == EnumActionType.CreateLike) && (_language.Equals(ConstStrings.LANGUAGE_REPLACE))))
            {
                sResult = GetCreateMessageScript().Append(", @replace = REPLACE").Append("\nGO").ToString();
            }
            else if (_actionType == EnumActionType.Drop)
            {
                sResult = GetDropMessageScript();
            }

            return sResult;
        }


        private StringBuilder GetCreateMessageScript()
        {
            // For number 50001 this gives "sp_addmessage @msgnum = 50001,\n@severity = " followed
            // by the severity's script string and the quoted text, with @lang and @with_log lines
            // appended when they apply.
            const string ParText = "sp_addmessage @msgnum = {0},\n@severity = {1},\n@msgtext = {2}";
            StringBuilder sbRes = new StringBuilder();
            // USE [master] is written only when the script options enable USE statements; the
            // options also decide whether a GO follows it.
            if (ScriptOptions.UseStatementEnabled)
            {
                sbRes.AppendLine("USE [master];");
            }
            ScriptUtils.AppendGoCommand(sbRes, ScriptOptions);
            sbRes.AppendFormat(ParText, _messageNumber, AttributeUtils.GetScriptString(_severityLevel),
                               DoeUtils.EncloseInScriptString(_messageText));

            // @lang is added only when the language differs from ConstStrings.Default; otherwise
            // the argument is left out of the call.
            if (!_language.Equals(ConstStrings.Default))
            {
                sbRes.AppendFormat(",\n@lang = '{0}'", _language);
            }

            // The @with_log argument is written only when the flag is set; when it is clear the
            // argument is omitted.
            if (_alwaysWriteToWinLog)
            {
                sbRes.AppendFormat(",\n@with_log = '{0}'", "TRUE");
            }

            return sbRes;
        }

        private string GetDropMessageScript()
        {
            StringBuilder script = new StringBuilder();
            if (ScriptOptions.UseStatementEnabled)
            {
                script.AppendLine("USE [master];");
            }
            ScriptUtils.AppendGoCommand(script, ScriptOptions);

            script.AppendFormat("sp_dropmessage @msgnum = {0}", _messageNumber);

            if (!_language.Equals(ConstStrings.Default))
            {
                script.AppendFormat(",\n@lang = '{0}'", _language);
            }
            // The drop script ends with the options-controlled GO, whereas GetScript always
            // appends a literal GO to the add script.
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            return script.ToString();
        }

        public override void ActivatePropertiesValidator()
        {
            // Removing before adding keeps a single subscription, so calling this more than once
            // does not run the validator twice for one change.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        /// <summary>
        /// An empty return means valid and a non-empty string is the error text. Only MessageNumber
        /// is checked, so every other property passes: "abc" fails the parse, and an in-range
        /// integer returns an empty string.
        /// </summary>
        public static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            string sRes = string.Empty;

            int iValueI;
            // Only MessageNumber runs through the integer parse, so a value there that is not an
            // integer gets the message-number error text.
            bool bValueI = true;

            if (propName.Equals("MessageNumber"))
            {
                bValueI = int.TryParse(System.Convert.ToString(oValueActual), out iValueI);
                if (bValueI)
                {
                    // Both bounds from DoeUtils are inclusive.
                    bValueI = (iValueI >= DoeUtils.MinMsgNumber) && (iValueI <= DoeUtils.MaxUserMsgNum);
                }
            }

            if (!bValueI)
            {
                sRes = Quest.Toad.Util.Global.GetString(typeof(SqlServerMessageProperties), "Input value is not a valid message number. Message number must be an integer between 21 and 2,147,483,647");
            }

            return sRes;
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                ValueValidating -= OnValidateValue;
            }
            base.Dispose(bDisposing);
        }

        #region ICloneable Members

        public object Clone()
        {
            // Builds the copy through the copy constructor, so the clone carries no snapshot of
            // its own.
            return new SqlServerMessageProperties(this);
        }

        /// <summary>
        /// Override Object.Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            SqlServerMessageProperties savedProp = obj as SqlServerMessageProperties;
            if (savedProp == null)
                return false;

            // Delegates to the overloaded ==, so equality is by value, not by reference.
            return (savedProp == this);
        }

        /// <summary>
        /// Override Object.GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Overload operator ==.
        /// </summary>
        public static bool operator ==(SqlServerMessageProperties lhs, SqlServerMessageProperties rhs)
        {
            // A null on either side, even on both, yields false, so != with any null operand
            // yields true.
            if ((object)lhs == null || (object)rhs == null)
                return false;
            if (System.Object.ReferenceEquals(lhs, rhs))
                return true;

            // The action type and the language editor are not compared; two objects with the same
            // five values are equal even when their actions differ.
            return ((lhs._messageNumber == rhs._messageNumber)
                    && (lhs._severityLevel == rhs._severityLevel)
                    && (lhs._messageText == rhs._messageText)
                    && (lhs._alwaysWriteToWinLog == rhs._alwaysWriteToWinLog)
                    && (lhs._language == rhs._language));
        }

        /// <summary>
        /// Overload operator !=.
        /// </summary>
        public static bool operator !=(SqlServerMessageProperties lhs, SqlServerMessageProperties rhs)
        {
            return (!(lhs == rhs));
        }
        #endregion
    }
}
