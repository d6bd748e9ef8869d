/*
 * Holds the settings of a Service Broker queue for a property grid and turns them into a CREATE
 * QUEUE or ALTER QUEUE script. When altering, the constructor copies the existing queue's state
 * from a ServiceBrokerQueueTrl and keeps a memberwise snapshot in _origProperties. That snapshot
 * decides whether GetScript returns nothing, ALTER or CREATE, and whether activation is dropped.
 * CalculateEditable ties the activation fields to UseActivation and ExecuteAs, whose setters call
 * OnPropertiesUpdated when their value changes. Equality is delegated to a property-by-property
 * comparison that skips names AttributesUtils reports as ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Text;
using Microsoft.SqlServer.Server;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
    /// <summary>
    /// Editable model of one queue; the same instance serves as grid object, script generator and,
    /// through Clone, its own baseline for detecting changes.
    /// </summary>
    public class QueueProperties : BaseGlobalizedObject, ICloneable, IEquatable<QueueProperties>
    {
        #region Private Members

        private string _queueName;
        private string _databaseName;
        private string _schemaName;
        private bool _isRetentionEnabled;
        private bool _isActivationEnabled;
        private ITrl _procedure;
        private ITrl _ownerProcedure;
        /// <summary>
        /// These two defaults apply to a new queue; for an existing queue the constructor
        /// overwrites them from the queue's current state.
        /// </summary>
        private bool _isEnqueueEnabled = true;
        private int _maxReaders = 1;
        private string _fileGroup;
        private ITrl _trl;
        private bool _useActivation;
        private ExecuteQueueActivationProcedure _executeAs;
        /// <summary>
        /// Snapshot taken at the end of the alter constructor; null for a new queue, which is what
        /// makes GetScript emit CREATE, the ON filegroup clause and never ACTIVATION (DROP).
        /// </summary>
        private QueueProperties _origProperties;
        #endregion

        #region Interface Methods
        /// <summary>
        /// MaxReaders, Procedure, ExecuteAs and ActivateProcedure are editable only while
        /// UseActivation is true; OwnerProcedure also needs ExecuteAs to be User.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("IsEnqueueEnabled", true);
            SetEditable("IsRetentionEnabled", true);
            SetEditable("UseActivation", true);
            SetEditable("MaxReaders", _useActivation);
            SetEditable("Procedure", _useActivation);
            SetEditable("ExecuteAs", _useActivation);
            SetEditable("ActivateProcedure", _useActivation);
            SetEditable("OwnerProcedure", (_useActivation && _executeAs == ExecuteQueueActivationProcedure.User));
        }

        /// <summary>
        /// Every field stays visible whatever its editability, so switching activation off leaves
        /// the activation fields shown but not editable.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("IsEnqueueEnabled", true);
            SetVisible("IsRetentionEnabled", true);
            SetVisible("UseActivation", true);
            SetVisible("MaxReaders", true);
            SetVisible("Procedure", true);
            SetVisible("OwnerProcedure", true);
            SetVisible("ExecuteAs", true);
            SetVisible("ActivateProcedure", true);
        }
        #endregion
        
        /// <summary>
        /// When isAlter is false, or trl is not a ServiceBrokerQueueTrl, only the database name is
        /// set and _origProperties stays null, so the object scripts a new queue.
        /// </summary>
        public QueueProperties(ITrl trl, bool isAlter)
        {
            _trl = trl;
            // Parser.Schema is taken as the database name, and later lookups and the USE statement
            // rely on it.
            DatabaseName = trl.Parser.Schema;

            if (isAlter)
            {
                var queueTrl = trl as ServiceBrokerQueueTrl;
                if (queueTrl != null)
                {
                    _queueName = queueTrl.Parser.DatabaseObject;
                    // Extra[1] of the parser is used as the queue's schema; ProcedureName reads
                    // the same slot for the procedure.
                    _schemaName = queueTrl.Parser.Extra[1];
                    if (!string.IsNullOrEmpty(queueTrl.OwnerProcedure))
                    {
                        _ownerProcedure = SchemaTrl.GetSchemaTrl(queueTrl.Connection, DatabaseName, queueTrl.OwnerProcedure);
                    }
                    if (!string.IsNullOrEmpty(queueTrl.ProcedureName))
                    {
                        // The procedure is looked up with the queue's owner-procedure string and
                        // procedure name, not with the _ownerProcedure object resolved above.
                        _procedure = StoredProcTrl.GetTrl(queueTrl.Connection, DatabaseName, queueTrl.OwnerProcedure, queueTrl.ProcedureName);
                    }
                    FileGroup = queueTrl.FileGroup;
                    // Activation counts as used only when a procedure was actually found. The
                    // field is set directly, so OnPropertiesUpdated is not raised during
                    // construction.
                    if (_procedure != null)
                    {
                        _useActivation = true;
                    }
                    _isActivationEnabled = queueTrl.IsActivationEnabled;
                    _isEnqueueEnabled = queueTrl.IsEnqueueEnabled;
                    _isRetentionEnabled = queueTrl.IsRetentionEnabled;
                    _maxReaders = queueTrl.MaxReaders;
                    // Cloned last so the snapshot holds every loaded value; because
                    // _origProperties is assigned after cloning, the snapshot's own
                    // _origProperties is null.
                    _origProperties = (QueueProperties)Clone();
                }
            }
        }

        #region Properties

        /// <summary>
        /// The file group in which to create the queue.
        /// </summary>
        [Browsable(false)]
        public string FileGroup
        {
            get { return _fileGroup; }
            set { _fileGroup = value; }
        }

        /// <summary>
        /// Retain the messages of a conversation in the queue until the conversation completes.
        /// </summary>
        [GlobalizedDescription("Retain all messages sent or received in a conversation in the queue until the conversation is complete.")]
        [GlobalizedName("Retention")]
        [PropertyOrder(0)]
        [GlobalizedCategory(" General")]
        public bool IsRetentionEnabled
        {
            get { return _isRetentionEnabled; }
            set { _isRetentionEnabled = value; }
        }

        /// <summary>
        /// Allow enqueuing messages into the queue.
        /// </summary>
        [GlobalizedName("Queue is available")]
        [GlobalizedCategory(" General")]
        [PropertyOrder(10)]
        public bool IsEnqueueEnabled
        {
            get { return _isEnqueueEnabled; }
            set { _isEnqueueEnabled = value; }
        }

        /// <summary>
        /// Indicates whether to activate the stored procedure.
        /// </summary>
        [GlobalizedName("Use activation")]
        [GlobalizedDescription("Associates an activation procedure with the queue.")]
        [GlobalizedCategory("Activation")]
        [PropertyOrder(20)]
        public bool UseActivation
        {
            get { return _useActivation; }
            set
            {
                // The update notification fires only on a real change, so setting the same value
                // again does nothing.
                if (_useActivation != value)
                {
                    _useActivation = value;
                    // not only read only but calculate!
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// The ITrl reference is left out of Equals through CompareIgnore; ProcedureName below
        /// carries no such attribute.
        /// </summary>
        [CompareIgnore]
        [TrlEditor("ListStoredProcedures")]
        [GlobalizedCategory("Activation")]
        [PropertyOrder(30)]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        public ITrl Procedure
        {
            get { return _procedure; }
            set { _procedure = value; }
        }

        [Browsable(false)]
        public string ProcedureName
        {
            get
            {
                // No procedure yields an empty string, not null.
                if (Procedure == null)
                {
                    return string.Empty;
                }
                // Three parts are bracketed together: parser Schema, Extra[1] and DatabaseObject,
                // the same as GetScript builds for PROCEDURE_NAME.
                return DoeUtils.EncloseInSquareBrackets(Procedure.Parser.Schema,
                    Procedure.Parser.Extra[1],
                    Procedure.Parser.DatabaseObject);
            }
        }

        /// <summary>
        /// Maximum number of procedure instances the queue starts concurrently.
        /// </summary>
        [DefaultValue(1)]
        [GlobalizedCategory("Activation")]
        [PropertyOrder(40)]
        public int MaxReaders
        {
            get { return _maxReaders; }
            set
            {
                // Negative input is stored as its magnitude, so -3 becomes 3; Math.Abs throws
                // OverflowException for int.MinValue, and zero is kept as is.
                if (value < 0)
                {
                    value = Math.Abs(value);
                }
                _maxReaders = value;
            }
        }

        /// <summary>
        /// Security context with which to execute the stored procedure.
        /// </summary>
        [GlobalizedName("Execute procedure as")]
        [GlobalizedCategory("Activation")]
        [Editor(typeof(SmartEnumEditor), typeof(UITypeEditor))]
        [PropertyOrder(50)]
        public ExecuteQueueActivationProcedure ExecuteAs
        {
            get { return _executeAs; }
            set
            {
                // As with UseActivation, only a change triggers recalculation, which matters here
                // because OwnerProcedure's editability depends on ExecuteAs.
                if (_executeAs != value)
                {
                    _executeAs = value;
                    // not only read only but calculate!
                    OnPropertiesUpdated();
                }
            }
        }


        /// <summary>
        /// Owner procedure associated with the queue. 
        /// </summary>
        [TrlEditor("ListOwners")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [CompareIgnore]
        [PropertyOrder(60)]
        [GlobalizedCategory("Activation")]
        public ITrl OwnerProcedure
        {
            get { return _ownerProcedure; }
            set { _ownerProcedure = value; }
        }

        /// <summary>
        /// Only the object part is returned, without schema or brackets; GetScript quotes it as the
        /// EXECUTE AS user.
        /// </summary>
        public string OwnerProcedureName
        {
            get
            {
                if (OwnerProcedure == null)
                {
                    return string.Empty;
                }
                return OwnerProcedure.Parser.DatabaseObject;
            }
        }

        /// <summary>
        /// Backed by _isActivationEnabled and scripted as the STATUS inside ACTIVATION, separate
        /// from UseActivation, which decides whether ACTIVATION appears at all.
        /// </summary>
        [GlobalizedCategory("Activation")]
        [GlobalizedName("Activate the stored procedure")]
        [GlobalizedDescription("Enables Service Broker to activate the Stored Procedure associated with the queue.")]
        [PropertyOrder(70)]
        public bool ActivateProcedure
        {
            get { return _isActivationEnabled; }
            set { _isActivationEnabled = value;}
        }

        /// <summary>
        /// Named by the TrlEditor attribute on OwnerProcedure; a new list object is requested on
        /// every read, using the current _databaseName.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        public ITrl ListOwners
        {
            get { return SchemaListTrl.GetSchemaListTrl(_trl.Connection, _databaseName); }
        }

        /// <summary>
        /// Source for the Procedure editor, named by its TrlEditor attribute and likewise fetched
        /// on each read.
        /// </summary>
        [Browsable(false)]
        [CompareIgnore]
        public ITrl ListStoredProcedures
        {
            get { return StoredProcListTrl.GetStoredProcListTrl(_trl.Connection, _databaseName); }
        }

        [Browsable(false)]
        public string QueueName
        {
            get { return _queueName; }
            set { _queueName = value; }
        }

        [Browsable(false)]
        public string DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        [Browsable(false)]
        public string SchemaName
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Shallow copy: the clone shares the ITrl references, so it records which objects were
        /// chosen rather than copies of them.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Builds the script in one pass: USE, then ALTER or CREATE with STATUS and RETENTION, then
        /// the activation clause, then the filegroup for new queues only.
        /// </summary>
        public string GetScript()
        {
            var builder = new StringBuilder();
            // An altered queue whose properties still equal the snapshot produces an empty string,
            // so no statements are emitted.
            if (_origProperties != null && Equals(_origProperties))
            {
                return string.Empty;
            }
            var options = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);
            builder.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
            ScriptUtils.AppendSemicolumnAndGo(builder, options);
            builder.Append(Environment.NewLine);
            // A snapshot exists only for an existing queue, so its presence chooses ALTER over
            // CREATE.
            if (_origProperties != null)
            {
                builder.AppendFormat("ALTER QUEUE {0}", DoeUtils.EncloseInSquareBrackets(_schemaName, _queueName));
            }
            else
            {
                builder.AppendFormat("CREATE QUEUE {0}", DoeUtils.EncloseInSquareBrackets(_schemaName, _queueName));
            }
            // STATUS comes from IsEnqueueEnabled and RETENTION from IsRetentionEnabled; for
            // example, defaults for a new queue give STATUS = ON, RETENTION = OFF.
            builder.AppendFormat("\r\nWITH STATUS = {0}, RETENTION = {1}", 
                (IsEnqueueEnabled ? "ON" : "OFF"),
                (IsRetentionEnabled ? "ON" : "OFF"));
            builder.Append(Environment.NewLine);
            if (UseActivation)
            {
                // A procedure must be chosen whenever UseActivation is true.
                if (Procedure == null)
                {
                    throw new InvalidOperationException("An activation procedure must be selected when activation is used.");
                }
                string procedureName = DoeUtils.EncloseInSquareBrackets(
                    Procedure.Parser.Schema,
                    Procedure.Parser.Extra[1],
                    Procedure.Parser.DatabaseObject);
                // With activation on and MaxReaders 5 this writes STATUS = ON, the bracketed
                // procedure name and MAX_QUEUE_READERS = 5, ending in a comma that EXECUTE AS
                // follows directly.
                builder.AppendFormat(", ACTIVATION \r\n(STATUS = {0},\r\nPROCEDURE_NAME = {1},\r\nMAX_QUEUE_READERS = {2},",
                    (_isActivationEnabled ? "ON" : "OFF"), procedureName, MaxReaders);
                builder.Append("EXECUTE AS ");
                // Any value other than User is written as its enum member name in upper case.
                if (ExecuteAs != ExecuteQueueActivationProcedure.User)
                {
                    builder.Append(ExecuteAs.ToString().ToUpper());
                }
                else
                {
                    // For User, the owner's object name is written as a quoted script string; with
                    // no owner chosen that is an empty string.
                    builder.Append(DoeUtils.EncloseInScriptString(OwnerProcedureName));
                }
                builder.Append(")");
            }
            else
            {
                // Activation is dropped only when an existing queue had a procedure and
                // UseActivation is now off; a new queue without activation gets no clause.
                if (_origProperties != null && _origProperties.UseActivation)
                {
                    builder.Append(", ACTIVATION (DROP)");
                }                
            }
            
            // The storage clause is written only for CREATE; an empty or null FileGroup falls back
            // to [DEFAULT].
            if (_origProperties == null)
            {
                if (!string.IsNullOrEmpty(FileGroup))
                {
                    builder.AppendFormat(" ON {0}", DoeUtils.EncloseInSquareBrackets(FileGroup));
                }
                else
                {
                    builder.Append(" ON [DEFAULT]");
                }                
            }
            return builder.ToString();
        }
        #endregion

        #region IEquatable<QueueProperties> Members

        /// <summary>
        /// Delegates to DoeUtils.EqualsByProperties with the property names AttributesUtils lists
        /// as ignored for this type; GetScript calls it against the snapshot.
        /// </summary>
        public bool Equals(QueueProperties other)
        {
            return DoeUtils.EqualsByProperties(this, other,
                AttributesUtils.GetIgnoredPropertyNames(typeof(QueueProperties)));
        }

        #endregion
    }
}
