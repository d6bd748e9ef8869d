/*
 * Wraps a ServerPropertiesAdvancedStruct and exposes its fields as localized, categorized and
 * ordered properties for a property grid. Each getter reads the stored struct, and each setter
 * writes into the private field only when the new value differs. DefaultTraceEnabled is the one
 * setter that first passes the change through the ValueValidating pipeline, where OnValidateValue
 * asks for confirmation before the trace is turned off. That handler is attached only after
 * ActivatePropertiesValidator is called, and Dispose detaches it. CalculateVisible hides the newer
 * options according to the server's major version, and Clone/CloneDeep build a fresh instance from
 * the current struct, action type and version.
 */
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using System;
using Quest.Toad.Util;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    public sealed class ServerPropertiesAdvanced : BaseGlobalizedObject, ICloneable
    {
        public const int InitialScriptLength = 1024;

        /// <summary>
        /// These strings are the keys passed to SetVisible and matched in the switch in
        /// OnValidateValue, so each must spell the property name exactly; a rename that leaves a
        /// constant behind silently breaks visibility or validation for that property.
        /// </summary>
        public const string ContainedDbAuthenticationEnabled_PropertyName = "ContainedDbAuthenticationEnabled";
        public const string FileStreamAccessLevel_PropertyName = "FileStreamAccessLevel";
        public const string DefaultTraceEnabled_PropertyName = "DefaultTraceEnabled";

        /// <summary>
        /// Only Major is read here, against the thresholds 9, 10 and 11 in CalculateVisible; the
        /// value is also handed to every clone so copies keep the same visibility rules.
        /// </summary>
        public DatabaseVersion _databaseVersion;

        /// <summary>
        /// The constructor, the only one, always replaces this initial Default value with the
        /// caller's struct.
        /// </summary>
        private ServerPropertiesAdvancedStruct _serverPropertiesAdvancedStruct = ServerPropertiesAdvancedStruct.Default;
        /// <summary>
        /// Not used for any decision in this class; it is exposed read-only through ActionType and
        /// carried into clones.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create;

        /// <summary>
        /// DefaultVisible and DefaultEditable are set before the fields so every property starts
        /// visible and editable; CalculateVisible then narrows visibility for the version-dependent
        /// ones.
        /// </summary>
        public ServerPropertiesAdvanced(ServerPropertiesAdvancedStruct serverPropertiesAdvancedStruct, EnumActionType actionType, DatabaseVersion databaseVersion)
		{
		    DefaultVisible = true;
		    DefaultEditable = true;

            _actionType = actionType;
            _serverPropertiesAdvancedStruct = serverPropertiesAdvancedStruct;
            _databaseVersion = databaseVersion;
		}

        /// <summary>
        /// Hidden from the grid and from designer serialization; the property getters read through
        /// it while the setters write to _serverPropertiesAdvancedStruct directly, so edits land in
        /// the field this returns.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ServerPropertiesAdvancedStruct ServerPropertiesAdvancedStructVal
        {
            get
            {
                return _serverPropertiesAdvancedStruct;
            }
        }
     
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                return _actionType;
            }
        }

        /// <summary>
        /// Shown only when the server major version is 11 or higher, as set in CalculateVisible.
        /// </summary>
        [GlobalizedName("Enable contained database authentication")]
        [PropertyOrder(5)]
        [GlobalizedDescription("Specifies whether contained database authentication is enabled")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Containment")]
        public bool ContainedDbAuthenticationEnabled
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.ContainedDbAuthenticationEnabled;
            }
            set
            {
                 // Same compare-then-assign pattern used by the plain setters below: an equal
                 // value leaves the struct untouched, and no validation or range check is applied.
                 if (ServerPropertiesAdvancedStructVal.ContainedDbAuthenticationEnabled != value)
                     _serverPropertiesAdvancedStruct.ContainedDbAuthenticationEnabled = value;
            }
        }

        /// <summary>
        /// Any Int32, negative or zero included, is stored as given; the setter does not interpret
        /// or limit the threshold.
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Cursor threshold")]
        [GlobalizedDescription(@"Specifies the number of rows in the cursor set at which cursor keysets are generated asynchronously. When cursors generate a keyset for a result set, the query optimizer estimates the number of rows that will be returned for that result set. If the query optimizer estimates that the number of returned rows is greater than this threshold, the cursor is generated asynchronously, allowing the user to fetch rows from the cursor while the cursor continues to be populated. Otherwise, the cursor is generated synchronously, and the query waits until all rows are returned.")]
        public Int32 CursorThreshold
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.CursorThreshold;
            }
            set
            {
                 if (ServerPropertiesAdvancedStructVal.CursorThreshold != value)
                     _serverPropertiesAdvancedStruct.CursorThreshold = value;
            }
        }
        
        /// <summary>
        /// The language is held as a plain integer identifier and stored unchanged; no lookup or
        /// check against known languages happens here.
        /// </summary>
        [GlobalizedName("Default full-text language")]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedDescription("Specifies a default language value for full-text indexed columns. Linguistic analysis is performed on all data that is full-text indexed and is dependent on the language of the data. The default value of this option is the language of the server.")]
        [PropertyOrder(20)]
        public Int32 DefaultFullTestLanguageID
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.DefaultFullTestLanguageID;
            }
            set
            {
                 if (ServerPropertiesAdvancedStructVal.DefaultFullTestLanguageID != value)
                     _serverPropertiesAdvancedStruct.DefaultFullTestLanguageID= value;
            }
        }

        /// <summary>
        /// Stored as a raw byte count; no lower or upper bound is enforced by this class.
        /// </summary>
        [GlobalizedDescription("Specifies the maximum size (in bytes) of text, image, and varchar(max) data that can be added to a replicated column in a single INSERT, UPDATE, WRITETEXT, or UPDATETEXT statement. This option applies to transactional replication only. This option is ignored by snapshot replication and merge replication.")]
        [GlobalizedName("Maximum text replication size (bytes)")]
        [GlobalizedCategory("Miscellaneous")]
        [PropertyOrder(30)]
        public Int32 MaxTextReplicationSize
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.MaxTextReplicationSize;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.MaxTextReplicationSize != value)
                    _serverPropertiesAdvancedStruct.MaxTextReplicationSize = value;
            }
        }
       
        /// <summary>
        /// A value of 0 is stored like any other number; this class gives zero no special handling.
        /// </summary>
        [GlobalizedCategory("Miscellaneous")]
        [PropertyOrder(40)]
        [GlobalizedName("Open objects")]
        [GlobalizedDescription(@"Set the maximum number of database objects that can be open at one time on an instance of Microsoft SQL Server. Database objects are those objects defined in the sysobjects table: tables, views, rules, stored procedures, defaults, and triggers.
When the value is set to 0, SQL Server sets this value depending on the current needs of the system. In most cases, you should not need to change this value.
This option is still present in sp_configure, although its functionality has been disabled in Microsoft SQL Server 2005 (the setting has no effect). In SQL Server 2005, the number of open database objects is managed dynamically and is only limited by the available memory.")]
        public Int32 OpenObjects
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.OpenObjects;
            }
            set
            {
               if (ServerPropertiesAdvancedStructVal.OpenObjects != value)
                    _serverPropertiesAdvancedStruct.OpenObjects = value;
            }
        }

        /// <summary>
        /// Uses the same BoolEditor and BoolConverter pair as the other boolean properties, so it
        /// appears in the grid with that editor.
        /// </summary>
        [PropertyOrder(50)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Scan for startup procedures")]
        [GlobalizedDescription("Scan for automatic execution of stored procedures at Microsoft SQL Server startup time. If this option is set on, SQL Server scans for and runs all automatically run stored procedures defined on the server.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool ScanForStartupProcedures
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.ScanForStartupProcedures;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.ScanForStartupProcedures != value)
                    _serverPropertiesAdvancedStruct.ScanForStartupProcedures = value;
            }
        }
       
        /// <summary>
        /// Not touched by CalculateVisible, so it stays visible for every server version because of
        /// DefaultVisible.
        /// </summary>
        [PropertyOrder(60)]
        [TypeConverter(typeof(BoolConverter))]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Address windowing extensions (AWE) enabled")]
        [GlobalizedDescription("Use the Address Windowing Extensions (AWE) API to provide access to physical memory in excess of the limits set on configured virtual memory. The specific amount of memory you can use depends on hardware configuration and operating system support. The amount of physical memory supported has increased with the introduction of Microsoft Windows Server 2003 operating systems. The physical memory accessible by AWE therefore depends on which operating system you are using.")]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public bool AWEEnabled
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.AWEEnabled;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.AWEEnabled != value)
                    _serverPropertiesAdvancedStruct.AWEEnabled = value;
            }
        }
       
        /// <summary>
        /// PropertyOrder values only need to increase; the jump from 60 to 80 just leaves room and
        /// does not change the sequence.
        /// </summary>
        [PropertyOrder(80)]
        [GlobalizedCategory("Miscellaneous")]
        [GlobalizedName("Index create memory (KB)")]
        [GlobalizedDescription(@"Controls the maximum amount of memory initially allocated for creating indexes. If more memory is later needed for index creation, and the memory is available, the server will use it, thus exceeding the setting of this option. If additional memory is not available, the index creation will continue using the memory already allocated.
This is self-configuring on default (0) and usually works without requiring adjustment. However, if you experience difficulties creating indexes, consider increasing the value of this option from its run value.")]
        public Int32 IndexCreateMemory
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.IndexCreateMemory;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.IndexCreateMemory != value)
                    _serverPropertiesAdvancedStruct.IndexCreateMemory = value;
            }
        }
        
        /// <summary>
        /// Grouped under Network together with RemoteLoginTimeout; the number is stored unchanged,
        /// with no check on packet size.
        /// </summary>
        [PropertyOrder(90)]
        [GlobalizedDescription("Set the packet size (in bytes) used across the entire network. Packets are the fixed-size chunks of data that transfer requests and results between clients and servers. The default packet size set by Microsoft SQL Server is 4,096 bytes. If an application does bulk copy operations, or sends or receives large amounts of text or image data, a packet size larger than the default may improve efficiency because it results in fewer network read and write operations. If an application sends and receives small amounts of information, the packet size can be set to 512 bytes, which is sufficient for most data transfers.")]
        [GlobalizedCategory("Network")]
        [GlobalizedName("Network packet size (bytes)")]
        public Int32 NetPacketSize
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.NetPacketSize;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.NetPacketSize != value)
                    _serverPropertiesAdvancedStruct.NetPacketSize = value;
            }
        }

        /// <summary>
        /// Declared as int rather than Int32, which is the same type, so it behaves like the other
        /// integer properties.
        /// </summary>
        [GlobalizedCategory("Network")]
        [GlobalizedDescription("Specifies the number of seconds to wait before returning from a failed attempt to log in to a remote server. For example, if you are attempting to log in to a remote server and that server is down, remote login timeout ensures that you do not have to wait indefinitely before your computer ceases its attempts to log in.")]
        [PropertyOrder(100)]
        [GlobalizedName("Remote login timeout (sec)")]
        public int RemoteLoginTimeout
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.RemoteLoginTimeout;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.RemoteLoginTimeout != value)
                    _serverPropertiesAdvancedStruct.RemoteLoginTimeout = value;
            }
        }

        /// <summary>
        /// Zero and any other value pass straight through to the struct without validation.
        /// </summary>
        [GlobalizedCategory("Parallelism")]
        [PropertyOrder(110)]
        [GlobalizedName("locks")]
        [GlobalizedDescription(@"Set the maximum number of available locks, thereby limiting the amount of memory the Database Engine uses for them. The default setting is 0, which allows the Database Engine to allocate and deallocate lock structures dynamically, based on changing system requirements.
When the server is started with locks set to 0, the lock manager acquires sufficient memory from the Database Engine for an initial pool of 2,500 lock structures. As the lock pool is exhausted, additional memory is acquired for the pool.
The setting takes effect after the server is restarted.")]
        public Int32 Locks
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.Locks;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.Locks != value)
                    _serverPropertiesAdvancedStruct.Locks = value;
            }
        }

        /// <summary>
        /// A value of -1 is stored like any other number; the setter adds no special case for it.
        /// </summary>
        [PropertyOrder(120)]
        [GlobalizedCategory("Parallelism")]
        [GlobalizedName("Query wait (sec)")]
        [GlobalizedDescription("Specify the time in seconds that a query waits for resources before timing out. If the default value of -1 is used, or if –1 is specified, then the time-out is calculated as 25 times of the estimated query cost.")]
        public Int32 QueryWaitTimeout
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.QueryWaitTimeout;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.QueryWaitTimeout != value)
                    _serverPropertiesAdvancedStruct.QueryWaitTimeout = value;
            }
        }

        /// <summary>
        /// Visible only for major version 10 or higher; unlike the others, the getter reads the
        /// field directly and the setter compares through this property's own getter, which gives
        /// the same result.
        /// </summary>
        [GlobalizedCategory("Filestream")]
        [GlobalizedDescription("Specifies whether to enable or disable filestream support for this instance.")]
        [PropertyOrder(150)]
        [GlobalizedName("Filestream access level")]
        public EnumFileStreamAccessLevel FileStreamAccessLevel
        {
            get
            {
                return _serverPropertiesAdvancedStruct.FileStreamAccessLevel;
            }
            set
            {
                if (FileStreamAccessLevel != value)
                    _serverPropertiesAdvancedStruct.FileStreamAccessLevel = value;
            }
        }

        /// <summary>
        /// The only property whose change goes through ValueValidating; visible from major version
        /// 9 upward.
        /// </summary>
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDescription("Specifies whether the default trace log files are captured by the server")]
        [PropertyOrder(160)]
        [GlobalizedName("Enable default trace")]
        [GlobalizedCategory("Default Trace")]
        [TypeConverter(typeof(BoolConverter))]
        public bool DefaultTraceEnabled
        {
            get
            {
                return ServerPropertiesAdvancedStructVal.DefaultTraceEnabled;
            }
            set
            {
                if (ServerPropertiesAdvancedStructVal.DefaultTraceEnabled != value)
                {
                    // The new value is boxed so a handler receiving it by ref can replace it; the
                    // final cast back to bool means any replacement must still be a bool.
                    object oValueActual = value;

                    // A fresh CancelEventArgs starts with Cancel false, so the change is accepted
                    // unless a handler sets Cancel to true.
                    System.ComponentModel.CancelEventArgs cancelEventArgs = new System.ComponentModel.CancelEventArgs();
                    ((Quest.Toad.SqlServer.Doe.Utils.Interfaces.IValueValidatingInvoker)this).ValueValidatingInvoke(this, DefaultTraceEnabled_PropertyName, ref oValueActual, ServerPropertiesAdvancedStructVal.DefaultTraceEnabled, cancelEventArgs);
                    // On cancel the struct keeps its old value, so the grid shows the previous
                    // setting again.
                    if (!cancelEventArgs.Cancel)
                        _serverPropertiesAdvancedStruct.DefaultTraceEnabled = (bool)oValueActual;
                }
            }
        }

        #region BaseGlobalizedObject
        /// <summary>
        /// Example: with Major 10, default trace and filestream are shown and contained
        /// authentication is hidden; with Major 8 all three are hidden, and other properties keep
        /// the default visibility.
        /// </summary>
        protected override void CalculateVisible()
        {
             bool isVisible = _databaseVersion.Major >= 9;
            SetVisible(DefaultTraceEnabled_PropertyName, isVisible);

            SetVisible(FileStreamAccessLevel_PropertyName, _databaseVersion.Major >= 10);

            SetVisible(ContainedDbAuthenticationEnabled_PropertyName, _databaseVersion.Major >= 11);
        }
        #endregion

        #region Clone
        /// <summary>
        /// ICloneable entry point; it returns the same object CloneDeep builds.
        /// </summary>
        public object Clone()
        {
            return CloneDeep();
        }

        /// <summary>
        /// The copy goes through the constructor, which does not subscribe OnValidateValue, so a
        /// caller that wants confirmation on the clone must call ActivatePropertiesValidator on it.
        /// </summary>
        public override BaseGlobalizedObject CloneDeep()
        {
            ServerPropertiesAdvanced serverPropertiesAdvanced = new ServerPropertiesAdvanced(ServerPropertiesAdvancedStructVal, _actionType, _databaseVersion);
            return serverPropertiesAdvanced;
        }
        #endregion

        #region IDisposible
        /// <summary>
        /// The handler is detached only on explicit disposal, before the base class releases its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                ValueValidating -= OnValidateValue;
            }

            base.Dispose(bDisposing);
        }
        #endregion
        #region IValidatableObject members
        /// <summary>
        /// Removing before adding keeps exactly one subscription: called twice, the handler is
        /// still attached once and the confirmation dialog appears once per change. Removing a
        /// handler that is not attached does nothing in C# events.
        /// </summary>
        public override void ActivatePropertiesValidator()
        {
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        /// <summary>
        /// Static, so it keeps no per-instance state and relies only on its arguments; strResult is
        /// never assigned, so every path returns null and the only effect is through
        /// cancelEventArgs.
        /// </summary>
        private static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            string strResult = null;
            switch (propName)
            {
                // Only DefaultTraceEnabled is handled; any other property name falls through with
                // the value and Cancel left as they were.
                case DefaultTraceEnabled_PropertyName: // require confirmation
                    // Both values are cast to bool, so this case expects boolean boxes; only a
                    // true-to-false change asks the user, and turning the trace on passes without
                    // a dialog.
                    if ((bool)oValueOld && !(bool)oValueActual)
                    {
                        // A Yes/No dialog with an exclamation icon and the application title shows
                        // the confirmation text.
                        var dialogResult = ConfirmationForm.Show(ConfirmationButtons.YesNo, System.Drawing.SystemIcons.Exclamation, Global.ApplicationTitle, Global.GetString(typeof(ServerPropertiesAdvanced), @"Are you sure to turn off server default trace?"), null, null);
                        // Any result other than Yes, including closing the dialog, cancels the
                        // change, so the trace stays enabled.
                        cancelEventArgs.Cancel = dialogResult != System.Windows.Forms.DialogResult.Yes;
                    }
                    break;
            }

            return strResult;
        }
        #endregion
    }
}
