/*
 * Holds the settings of a Service Broker dialog and turns them into a T-SQL script. The
 * constructor takes the database name from the ITrl parser. When editing an existing conversation,
 * it also copies the values from a ServiceBrokerConversationTrl and keeps a clone of them as the
 * original state. Callers then change the public properties and call GetScript, which compares the
 * current values with that snapshot. With no snapshot it writes a BEGIN DIALOG statement;
 * otherwise it writes nothing when nothing changed, or a MOVE CONVERSATION when the related group
 * id changed.
 */
using System;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    /// <summary>
    /// Clone and Equals together give the change detection that GetScript relies on: a snapshot is
    /// cloned at load time and later compared with the live object.
    /// </summary>
    public class ConversationProperties : ICloneable, IEquatable<ConversationProperties>
    {
        /// <summary>
        /// isAlter only has an effect when trl is a ServiceBrokerConversationTrl. In every other
        /// case _origProperties stays null and the object scripts a new dialog.
        /// </summary>
        public ConversationProperties( ITrl trl, bool isAlter )
        {
            _trl = trl;
            _databaseName = trl.Parser.Schema;
            if ( isAlter )
            {
                ServiceBrokerConversationTrl conversationTrl = trl as ServiceBrokerConversationTrl;
                if ( conversationTrl != null )
                {  
                    _initiatorServiceName = conversationTrl.InitiatorServiceName;
                    _targetServiceName = conversationTrl.TargetServiceName;
                    _serviceBrokerInstance = conversationTrl.ServiceBrokerInstance;
                    _contractName = conversationTrl.ContractName;
                    _contractOwner = conversationTrl.ContractOwner;
                    _relatedConversationHandle = conversationTrl.RelatedConversationHandle;
                    _relatedConversationGroupId = conversationTrl.RelatedConversationGroupId;
                    _lifeTime = conversationTrl.LifeTime;
                    _encryption = conversationTrl.Encryption;
                    // The clone is taken after every field is copied and while _origProperties is
                    // still null, so the snapshot holds the loaded values and no snapshot of its
                    // own. MemberwiseClone is shallow, but the fields are strings, a DateTime and
                    // a bool, so later setter calls on this object replace values without touching
                    // the snapshot.
                    _origProperties = (ConversationProperties)Clone();
                }
            }
        }
        private string _databaseName;
        private string _initiatorServiceName;
        private string _targetServiceName;
        private string _serviceBrokerInstance;
        private string _contractName;
        private string _contractOwner;
        private string _relatedConversationHandle;
        private string _relatedConversationGroupId;
        /// <summary>
        /// DateTime.MaxValue means no lifetime was given. NeedWith and GetScript test for this
        /// exact value before writing a LIFETIME option.
        /// </summary>
        private DateTime _lifeTime = DateTime.MaxValue;
        private bool _encryption;

        /// <summary>
        /// Null for a new dialog and set only by the alter path of the constructor. GetScript uses
        /// it to choose between the create script and the change script.
        /// </summary>
        private ConversationProperties _origProperties;
        private ITrl _trl;

        public string ContractName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _contractName;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _contractName = value;
            }
        }
        
        public string ContractOwner
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _contractOwner;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _contractOwner = value;
            }
        }
        
        public string DatabaseName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _databaseName;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _databaseName = value;
            }
        }
        
        public bool Encryption
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _encryption;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _encryption = value;
            }
        }
        
        public string InitiatorServiceName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _initiatorServiceName;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _initiatorServiceName = value;
            }
        }
        
        public DateTime LifeTime
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _lifeTime;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _lifeTime = value;
            }
        }
        
        public string RelatedConversationGroupId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _relatedConversationGroupId;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _relatedConversationGroupId = value;
            }
        }
        
        public string RelatedConversationHandle
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _relatedConversationHandle;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _relatedConversationHandle = value;
            }
        }

        public string ServiceBrokerInstance
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _serviceBrokerInstance;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _serviceBrokerInstance = value;
            }
        }

        public string TargetServiceName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _targetServiceName;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _targetServiceName = value;
            }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool Equals( ConversationProperties other )
        {
            // The comparison is delegated to DoeUtils.EqualsByProperties, skipping whatever
            // property names AttributesUtils reports as ignored for this type.
            return DoeUtils.EqualsByProperties<ConversationProperties>( this, other, AttributesUtils.GetIgnoredPropertyNames( typeof ( ConversationProperties ) ) );
        }

        public string GetScript()
        {
            StringBuilder queryForDB = new StringBuilder();
            
            // An alter with no property changes yields an empty string, so the caller gets no
            // statement at all, not even the USE line.
            if ( _origProperties != null && Equals( _origProperties ) )
            {
                return string.Empty;
            }

            // Options are read from the trl connection and passed to
            // ScriptUtils.AppendSemicolumnAndGo, which decides how the USE statement is
            // terminated.
            ScriptOptions scriptSetting = ScriptOptions.GetScriptOptionsForDOE( _trl.Connection );

            queryForDB.AppendFormat( "USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName) );
            ScriptUtils.AppendSemicolumnAndGo( queryForDB, scriptSetting );
            queryForDB.Append( Environment.NewLine );

            if ( _origProperties == null ) // create
            {
                // BEGIN DIALOG needs an output variable for the new handle, so it is declared in
                // the same script just before the statement.
                queryForDB.AppendLine( "DECLARE @dialog_handle UNIQUEIDENTIFIER;" );
                queryForDB.AppendLine( "BEGIN DIALOG @dialog_handle " );
                queryForDB.AppendFormat( "FROM SERVICE {0}", DoeUtils.EncloseInSquareBrackets(InitiatorServiceName) );queryForDB.AppendLine();
                // The target service is written as a quoted string literal, not a bracketed name,
                // so EscapeLiteral doubles any quotes in it.
                queryForDB.AppendFormat( "TO SERVICE '{0}'", EscapeLiteral( TargetServiceName ) );queryForDB.AppendLine();

                if ( !string.IsNullOrEmpty( ServiceBrokerInstance ) )
                {
                    // The broker instance is appended after the target service with a leading
                    // comma, and is left out when null or empty.
                    queryForDB.AppendFormat( ", '{0}'", EscapeLiteral( ServiceBrokerInstance ) );queryForDB.AppendLine();
                }

                if ( !string.IsNullOrEmpty(ContractName) )
                {
                    queryForDB.AppendFormat( "ON CONTRACT {0}", DoeUtils.EncloseInSquareBrackets( ContractName ) );queryForDB.AppendLine();
                }

                // The whole WITH clause is skipped when every option would match the defaults,
                // which keeps the statement minimal.
                if ( NeedWith() )
                {
                    queryForDB.AppendLine( "WITH" );

                    // Only one related option is written. When both are set, the handle wins and
                    // the group id is dropped.
                    if ( !string.IsNullOrEmpty( RelatedConversationHandle ) )
                    {
                        queryForDB.AppendFormat( "RELATED_CONVERSATION = '{0}',", EscapeLiteral( RelatedConversationHandle ) );queryForDB.AppendLine();    
                    }
                    else if ( !string.IsNullOrEmpty( RelatedConversationGroupId ) )
                    {
                        queryForDB.AppendFormat( "RELATED_CONVERSATION_GROUP = '{0}',", EscapeLiteral( RelatedConversationGroupId ) );queryForDB.AppendLine();    
                    }
                    
                    if ( LifeTime != DateTime.MaxValue )
                    {
                        // The lifetime is turned into whole seconds from now. For example, a
                        // LifeTime one hour ahead gives 36,000,000,000 ticks / 10,000,000 = 3600.
                        // The result depends on when GetScript is called.
                        queryForDB.AppendFormat( "LIFETIME = {0},", (LifeTime.Ticks - DateTime.Now.Ticks) / 10000000 );queryForDB.AppendLine();
                    }
                    // ENCRYPTION is always written last, so the trailing commas after the earlier
                    // options never end the clause.
                    queryForDB.AppendFormat( "ENCRYPTION = {0}", ( Encryption ) ? "ON" : "OFF" );
                    queryForDB.Append( ";" );
                }
            }
            else if ( _origProperties.RelatedConversationGroupId != RelatedConversationGroupId )
            {
                // Only a change of the related group id produces an alter statement; changes to
                // any other property leave just the USE line. The conversation being moved is
                // named by RelatedConversationHandle, and the new group by
                // RelatedConversationGroupId.
                queryForDB.AppendFormat( "MOVE CONVERSATION '{0}' TO '{1}'", EscapeLiteral( RelatedConversationHandle ), EscapeLiteral( RelatedConversationGroupId ) );
            }

            return queryForDB.ToString();
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a T-SQL string literal; for example,
        /// it's becomes it''s. A null value passes through and formats as empty text in
        /// AppendFormat.
        /// </summary>
        private static string EscapeLiteral( string value )
        {
            if ( value == null )
            {
                return null;
            }

            return value.Replace( "'", "''" );
        }

        /// <summary>
        /// Returns false only when there is no related handle or group, no lifetime, and encryption
        /// is on. That combination matches the T-SQL defaults for BEGIN DIALOG, so a WITH clause
        /// would add nothing.
        /// </summary>
        private bool NeedWith()
        {
            if ( string.IsNullOrEmpty( RelatedConversationGroupId )
                && string.IsNullOrEmpty( RelatedConversationHandle )
                && LifeTime == DateTime.MaxValue
                && Encryption )
            {
                return false;
            }

            return true;
        }
    }
}
