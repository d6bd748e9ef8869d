/*
 * Wraps one symbol reported by the SQL debugger client library as a variable the debugger UI can
 * show and edit. The constructor copies the name, value and symbol type from a SymInfoWrapper and
 * turns the symbol type into a T-SQL style type name, adding the byte length or the precision and
 * scale where the type carries one. Writes to Value are trimmed, passed back through the wrapper
 * and then handed to the debugger object given through DebuggerPL, so that property must be set
 * before any edit. GlobalVariable is a subclass that reports itself read-only for every type.
 */
using System;
using SDICLNTLib;

namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
    public class Variable
    {
        private string m_name = string.Empty;
        /// <summary>
        /// Stays -1 until a caller assigns NestingLevel; the constructor never sets it.
        /// </summary>
        private int m_NestingLevel = -1;
        /// <summary>
        /// Only assigned through the write-only DebuggerPL property; SetValue reads it first thing,
        /// so an edit before it is set fails on a null reference.
        /// </summary>
        private SQLDebuggerPL m_PL;
        private VariableType m_VariableType;
        private string m_TypeName;
        private string m_Value = string.Empty;
        /// <summary>
        /// Copy of the symbol type kept after construction so IsReadOnly can test it without going
        /// back to Data.
        /// </summary>
        private __MIDL___MIDL_itf_sdiclnt_0000_0002 m_Type;
        private SymInfoWrapper m_Data;

        internal int NestingLevel
        {
            get { return m_NestingLevel; }
            set { m_NestingLevel = value; }
        }
        public VariableType VariableType
        {
            get { return m_VariableType; }
        }
        internal SQLDebuggerPL DebuggerPL
        {
            set { this.m_PL = value; }
        }
        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }
        public string TypeName
        {
            get { return this.m_TypeName; }
        }
        public string Value
        {
            get { return this.m_Value; }
            set { SetValue(value); }
        }

        /// <summary>
        /// The VariableType argument is stored as given; the type name is derived only from
        /// Data.Info, so both must describe the same symbol.
        /// </summary>
        internal Variable(SymInfoWrapper Data, VariableType VariableType)
        {
            this.m_name = Data.Info.bstrName;
            this.m_Data     = Data;
            this.m_Value    = Data.Value;
            this.m_Type     = Data.Info.st;


            m_VariableType = VariableType;

            // Sized types take their size from Data.Info: cb for binary, char and varchar lengths,
            // cbPrec and cbScale for decimal and numeric; several symbol kinds share one name,
            // such as both DATETIME2 kinds giving "datetime".
            switch (Data.Info.st)
            {
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_BINARY:
                    m_TypeName = String.Format("binary({0})", Data.Info.cb ); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_BIT:
                    m_TypeName = "bit"; break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_CHAR:
                    m_TypeName = String.Format("char({0})", Data.Info.cb); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_DATETIME1:
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_DATETIME1LTZ:
                    m_TypeName = "smalldatetime"; break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_DATETIME2:
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_DATETIME2LTZ:
                    m_TypeName = "datetime"; break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_DECIMAL:
                    // With cbPrec 18 and cbScale 2 this yields "decimal(18,2)".
                    m_TypeName = String.Format("decimal({0},{1})", Data.Info.cbPrec, Data.Info.cbScale); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_NUMERIC:
                    m_TypeName = String.Format("numeric({0},{1})", Data.Info.cbPrec, Data.Info.cbScale); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_FLT8:
                    m_TypeName = String.Format("float"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_FLT4:
                    m_TypeName = String.Format("real"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_GUID:
                    m_TypeName = String.Format("uniqueidentifier"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_IMAGE:
                    m_TypeName = String.Format("image"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_INT4:
                    m_TypeName = String.Format("int"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_INT8:
                    m_TypeName = String.Format("bigint"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_MONEY:
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_MONEY4:
                    m_TypeName = String.Format("money"); break;   
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_NCHAR:
                    // The byte count is halved to get a character count, so cb 20 gives
                    // "nchar(10)"; an odd cb is truncated by integer division.
                    m_TypeName = String.Format("nchar({0})", Data.Info.cb/2); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_NTEXT:
                    m_TypeName = String.Format("ntext"); break;  
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_NVARCHAR:
                    m_TypeName = String.Format("nvarchar({0})", Data.Info.cb / 2); break;            
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_INT2:
                    m_TypeName = String.Format("smallint"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_MONEY8:
                    m_TypeName = String.Format("smallmoney"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_VARIANT :
                    m_TypeName = String.Format("variant"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_TEXT:
                    m_TypeName = String.Format("text"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_TIMESTAMP:
                    m_TypeName = String.Format("timestamp"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_VARBINARY:
                    m_TypeName = String.Format("varbinary({0})", Data.Info.cb); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_INT1:
                    m_TypeName = String.Format("tinyint"); break;
                case __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_VARCHAR:
                    m_TypeName = String.Format("varchar({0})", Data.Info.cb); break;
                default:
                    // Any unlisted symbol type falls back to its enum member name with the first
                    // two characters removed.
                    m_TypeName = ((__MIDL___MIDL_itf_sdiclnt_0000_0002)Data.Info.st).ToString().Substring(2);
                    break;

            }
        }
        internal SymInfoWrapper Data
        {
            get { return this.m_Data; }
        }

        /// <summary>
        /// Edits are accepted only while the debugger waits for a command; in any other state an
        /// exception is thrown and nothing changes.
        /// </summary>
        private void SetValue(string Value)
        {
            
            
            if (this.m_PL.DebuggerState == DebuggerState.WaitingForCommand)
            {
                //we have to make sure value property in the variable window 
                //always present a value that is acceptable by 
                //SDI APIs
                try
                {
                    // Surrounding whitespace is removed before the wrapper sees the text, and the
                    // trimmed text is what gets cached on success.
                    Value = Value.Trim();

                    // m_Value is updated only after the wrapper accepts the text and the debugger
                    // has taken the variable, so a rejected value leaves the previous one in
                    // place.
                    if (this.Data.SetValue(Value))
                    {
                        this.m_PL.SetVariable(this);
                        m_Value = Value;
                    }
                   
                }
                catch
                {
                }
            }
            else
            {
                // Raised instead of ignored so the caller learns the edit was refused because of
                // debugger state.
                throw new Exception(Settings.EceptionOnlyAfterStepComplete);
            }
        }

        /// <summary>
        /// Variant, text, image and ntext symbols cannot be edited; every other type is reported as
        /// editable here.
        /// </summary>
        virtual public bool IsReadOnly
        {
            get
            {
                return (m_Type == __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_VARIANT ||
                        m_Type == __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_TEXT ||
                        m_Type == __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_IMAGE ||
                        m_Type == __MIDL___MIDL_itf_sdiclnt_0000_0002.SDIT_NTEXT
                        );
            }
        }
    }

    /// <summary>
    /// Same construction and type naming as Variable, but every instance reports read-only.
    /// </summary>
    public sealed class GlobalVariable : Variable
    {
        internal GlobalVariable(SymInfoWrapper data, VariableType variableType) : base(data, variableType)
        {
        }

        override public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
    }
}
