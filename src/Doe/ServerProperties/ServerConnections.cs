/*
 * Exposes a server's connection settings as properties for a property grid. The properties read
 * and write one held options value, alongside an action type. Each bool in the Default User
 * Options category maps to one bit of the UserOptions mask: it decodes the bit with BitVector32
 * and writes the whole mask back through the UserOptions setter, which stores it in the held
 * value. The other properties pass straight through to fields of that value. Arithmetic abort and
 * Arithmetic ignore are kept apart when either is turned on. Clone and CloneDeep build a new
 * instance from the current options value and action type.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.GlobalizedProperties;
using System.Collections.Specialized;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// ICloneable is met by handing Clone to CloneDeep, so both cloning paths give the same kind of
    /// result.
    /// </summary>
    public sealed class ServerConnections : BaseGlobalizedObject, System.ICloneable
    {

        public const int InitialScriptLength = 1024;

        #region Fields
        /// <summary>
        /// Holds every setting this object shows. The only constructor replaces the default given
        /// here. All setters write into this field rather than through ServerConnectionsStructVal,
        /// so each change lands in the value this object keeps.
        /// </summary>
        private ServerConnectionsStruct _serverConnectionsStruct = ServerConnectionsStruct.Default;
        /// <summary>
        /// Fixed at construction; in this class it is read only by ActionType and CloneDeep. The
        /// default here is always replaced by the constructor.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create;
        #endregion


        #region Constructors

        /// <summary>
        /// Sets the inherited DefaultVisible and DefaultEditable flags to true. It then keeps the
        /// action type and the options value that every property below reads and writes.
        /// </summary>
        public ServerConnections(ServerConnectionsStruct serverConnectionsStruct, EnumActionType actionType)
        {
            DefaultVisible = true;
            DefaultEditable = true;

            _actionType = actionType;
            _serverConnectionsStruct = serverConnectionsStruct;
        }

        #endregion


        #region Properties
        /// <summary>
        /// Read-only view of the whole options value as it stands after any edits. It is hidden
        /// from the grid and from designer serialization, so only the single settings below appear
        /// there.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerConnectionsStruct ServerConnectionsStructVal
        {
            get { return _serverConnectionsStruct; }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
        }

        /// <summary>
        /// Raw flag mask behind all Default User Options properties. It is hidden from the grid,
        /// which shows each bit as its own True/False property. Every bit setter reads this,
        /// changes its bit in a local copy and assigns the full mask back here. The value is cast
        /// to int and back, so bits outside the ones handled here pass through unchanged.
        /// </summary>
        [Browsable(false)]
        public EnumUserOptions UserOptions
        {
            get { return ServerConnectionsStructVal.UserOptions; }
            set
            {
                if (ServerConnectionsStructVal.UserOptions != value)
                {
                    _serverConnectionsStruct.UserOptions = value;
                }
            }
        }

        #region options

        [GlobalizedName("Maximum concurrent user connections")]
        [GlobalizedCategory(" General")]
        [GlobalizedDescription("Enter the number of concurrent connections allowed on the database. The default is 0, which supports unlimited connections. Note: The number of concurrent connections will also vary based on your SQL Server version, software limitations, and hardware limitations.")]
        [PropertyOrder(10)]
        public int UserConnectionsMaxNumber
        {
            get { return ServerConnectionsStructVal.UserConnectionsMaxNumber; }
            set
            {
                if (ServerConnectionsStructVal.UserConnectionsMaxNumber != value)
                {
                    _serverConnectionsStruct.UserConnectionsMaxNumber = value;
                }
            }
        }


        [GlobalizedName("Disable deferred constraint checking")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Specifies whether constraints with violations can be deferred and later rechecked once all rows are updated.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(20)]
        public bool DisableDeferredConstraintChecking
        {
            // BitVector32's int indexer treats its argument as a mask. Reading it returns true
            // only when every masked bit is set, and writing it turns those bits on or off. With a
            // one-bit mask such as 0x1 it reads one flag: a mask of 0x5 gives true here, and 0x4
            // gives false.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x1];
            }
            // Works on a local copy of the mask and writes back through UserOptions only when the
            // bit really changes. For example, starting from 0x4, setting true gives 0x5, and
            // setting false leaves 0x4 untouched with no write.
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x1] != value)
                {
                    bitVal[0x1] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Implicit transactions")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to automatically start a transaction when a statement executes for dblib network library connections. This option does not affect ODBC or OLEDB connections.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(30)]
        public bool ImplicitTransactions
        {
            // Same pattern with mask 0x2. Each property in this category owns its own single bit,
            // from 0x1 up to 0x4000, so setting one leaves every other bit as it was.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x2];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x2] != value)
                {
                    bitVal[0x2] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Close cursor on commit")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to close any open cursors when you commit a transaction.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(40)]
        public bool CursorCloseOnCommit
        {
            // Mask 0x4. For example, UserOptions 0x6 reads true here and also reads true for
            // ImplicitTransactions.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x4];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x4] != value)
                {
                    bitVal[0x4] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("ANSI warning")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to generate a warning message if an aggregate function contains a null value or to rollback a statement if it contains divide-by zero or arithmetic overflow errors.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(50)]
        public bool AnsiWarnings
        {
            // Mask 0x8. For example, starting from 0x20, setting this true gives 0x28, and
            // AnsiNulls still reads true afterwards.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x8];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x8] != value)
                {
                    bitVal[0x8] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("ANSI padding")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Specifies padding options for columns that contain fixed-length variables. Note: This option applies to new columns only.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(60)]
        public bool AnsiPadding
        {
            // Mask 0x10; reading and writing work as in the properties above.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x10];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x10] != value)
                {
                    bitVal[0x10] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("ANSI NULLs")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Specifies handling options when using null values with equality operators.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(70)]
        public bool AnsiNulls
        {
            // Mask 0x20; for example, 0x28 & 0x20 equals 0x20, so this reads true.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x20];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x20] != value)
                {
                    bitVal[0x20] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Arithmetic abort")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Cancels a query if an overflow or divide-by-zero error is encountered.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(80)]
        public bool ArithmeticAbort
        {
            // Mask 0x40, which the ArithmeticIgnore setter can clear.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x40];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                // Compares with the current property value instead of the local copy. Both come
                // from the same UserOptions, so the outcome is the same.
                if (ArithmeticAbort != value)
                {
                    // Turning abort on clears the ignore bit 0x80 in the same local mask before
                    // the single write-back, so this setter never leaves both on. For example,
                    // 0x80 becomes 0x40. Turning abort off leaves the ignore bit alone, so 0x40
                    // becomes 0x0.
                    if (value == true && ArithmeticIgnore == true) bitVal[0x80] = false;
                    bitVal[0x40] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Arithmetic ignore")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Returns an error message during query execution if an overflow or divide-by-zero error is encountered.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(90)]
        public bool ArithmeticIgnore
        {
            // Mask 0x80, which the ArithmeticAbort setter can clear.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x80];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (ArithmeticIgnore != value)
                {
                    // Mirror of the ArithmeticAbort rule: turning ignore on clears 0x40 first. For
                    // example, 0x40 becomes 0x80, while turning ignore off leaves the abort bit
                    // alone.
                    if (value == true && ArithmeticAbort == true) bitVal[0x40] = false;
                    bitVal[0x80] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Quoted identifier")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Supports double quotation marks for identifiers and requires single quotation marks for literals.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(100)]
        public bool QuotedIdentifier
        {
            // Mask 0x100; reading and writing work as in the properties above.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x100];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x100] != value)
                {
                    bitVal[0x100] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Dispaly how many rows were affected")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Specifies whether a message displays with the number of rows affected at the end of each executed statement.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(110)]        
        public bool DisplayHowManyRowsAffected
        {
            // Inverts NoCount, so True in the grid means bit 0x200 is clear. For example, a mask
            // of 0x200 reads False here, and setting True clears it back to 0x0.
            get { return !NoCount;}
            set { NoCount = !value; }
        }


        /// <summary>
        /// Hidden from the grid. The raw 0x200 bit is shown only through the inverted
        /// DisplayHowManyRowsAffected, so both names act on one stored bit.
        /// </summary>
        [Browsable(false)] public bool NoCount
        {
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x200];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x200] != value)
                {
                    bitVal[0x200] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("ANSI NULL defined on default")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to allow any newly created columns to accept null values if nullability is not explicitly set.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(120)]        
        public bool AnsiNullOnDefault
        {
            // Mask 0x400; it is kept as a separate bit from AnsiNotNullOnDefault's 0x800, and
            // neither setter touches the other.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x400];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x400] != value)
                {
                    bitVal[0x400] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("ANSI not NULL defined on default")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to disallow null values in newly created columns if nullability is not explicitly set.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(130)]        
        public bool AnsiNotNullOnDefault
        {
            // Mask 0x800; for example, 0xC00 reads true here and for AnsiNullOnDefault.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x800];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x800] != value)
                {
                    bitVal[0x800] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("NULL when concatenating NULL with string")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to return a null value when concatenating a null value with a string.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(140)]        
        public bool ConcatingNullYieldsNull
        {
            // Mask 0x1000; reading and writing work as in the properties above.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x1000];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x1000] != value)
                {
                    bitVal[0x1000] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Numeric rounding abort")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Select True to generate an error message and cancel execution if an expression experiences a loss of precision occurs. If False is selected, an error message is not generated and the result is rounded to the level of precision of the column or variable.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(150)]        
        public bool NumericRoundAbort
        {
            // Mask 0x2000; for example, starting from 0x0, setting this true gives 0x2000.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x2000];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x2000] != value)
                {
                    bitVal[0x2000] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }


        [GlobalizedName("Rollback if run-time error")]
        [GlobalizedCategory("Default User Options")]
        [GlobalizedDescription("Rolls back a transaction if a run-time error occurs during T-SQL statement execution.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(160)]        
        public bool XactAbort
        {
            // Mask 0x4000, the highest bit these properties use. Setting it on 0x7FFF leaves it
            // unchanged with no write, and clearing it gives 0x3FFF.
            get
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                return bitVal[0x4000];
            }
            set
            {
                BitVector32 bitVal = new BitVector32((int)(UserOptions));
                if (bitVal[0x4000] != value)
                {
                    bitVal[0x4000] = value;
                    UserOptions = (EnumUserOptions)bitVal.Data;
                }
            }
        }
        #endregion


        #region remote server connections

        [GlobalizedName("Grant the execution of stored procedures from local or remote servers")]
        [GlobalizedCategory("Remote Server Connections")]
        [GlobalizedDescription("Select True (default) to execute a stored procedure on a remote server or a remote stored procedure on a local server. For remote servers, this option only applies if the server was added using sp_addserver. Note: You must restart the server to apply this setting.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(170)]        
        public bool RemoteAccessOn
        {
            // Passed straight to the held value, outside the UserOptions mask.
            get { return ServerConnectionsStructVal.RemoteAccessOn; }
            set
            {
                if (ServerConnectionsStructVal.RemoteAccessOn != value)
                {
                    _serverConnectionsStruct.RemoteAccessOn = value;
                }
            }
        }


        [GlobalizedName("Remote query timeout (sec)")]
        [GlobalizedCategory("Remote Server Connections")]
        [GlobalizedDescription("Specifies the amount of time a remote query can run before it times out. The default is 600 seconds(10-minutes). This option only applies to outgoing connections executed as remote queries. \r\nMicrosoft plans to drop support for this feature in a future SQL Server release. Do not use this feature for any new development.")]
        [PropertyOrder(180)]        
        public int RemoteQueryTimeout
        {
            // Stored as given in seconds. No range check is done here, so 0 or a negative number
            // is kept unchanged.
            get { return ServerConnectionsStructVal.RemoteQueryTimeout; }
            set
            {
                if (ServerConnectionsStructVal.RemoteQueryTimeout != value)
                {
                    _serverConnectionsStruct.RemoteQueryTimeout = value;
                }
            }
        }


        [GlobalizedName("Protect the actions of a server-to-server procedure through a MS DTC")]
        [GlobalizedCategory("Remote Server Connections")]
        [GlobalizedDescription("Uses a Microsoft Distributed Transaction Coordinator (MS DTC) transaction to protect atomic, consistent, isolated, and durable transaction properties. Any sessions started after applying this setting will inherit it as their default.Microsoft plans to drop support for this feature in a future SQL Server release. Do not use this feature for any new development.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(190)]
        public bool RemoteProcedureThroughDTC
        {
            // Passed straight to the held value, outside the UserOptions mask.
            get { return ServerConnectionsStructVal.RemoteProcedureThroughDTC; }
            set
            {
                if (ServerConnectionsStructVal.RemoteProcedureThroughDTC != value)
                {
                    _serverConnectionsStruct.RemoteProcedureThroughDTC = value;
                }
            }
        }
        #endregion
        #endregion


        #region object implementation

        /// <summary>
        /// Clones current item
        /// </summary>
        public object Clone()
        {
            // Returns the same object CloneDeep builds, typed as object for ICloneable callers.
            return CloneDeep();
        }


        /// <summary>
        /// Does real deep clone of ServerConnections
        /// </summary>
        /// <returns>BaseGlobalizedObject Object</returns>
        public override BaseGlobalizedObject CloneDeep()
        {
            // Goes through the constructor with the current options value and action type, so the
            // new instance also gets DefaultVisible and DefaultEditable set to true. Edits made on
            // the copy go into the copy's own field.
            ServerConnections temp = new ServerConnections(ServerConnectionsStructVal, _actionType);

            return temp;
        }

        #endregion
    }
}
