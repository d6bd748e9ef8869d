/*
 * Backs a property-grid editor for a SQL Server synonym and builds its CREATE script, or DROP then
 * CREATE when altering. Construction reads the synonym through its parser and, when altering or
 * creating like, its stored PROPERTIES. It then fills the target server, database, object type,
 * schema and object fields along with the pick lists paired with them. A change high in that chain
 * rebuilds the lists below it: a server switch resets the target and reloads databases, a new
 * database reloads types, schemas and objects, and a new schema or type reloads objects. Two
 * copies of the property struct are kept, the live one and a snapshot taken after loading for
 * existing synonyms. Scripting compares the two to decide whether any script is emitted, and reads
 * the DROP name from the snapshot.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Doe;
using Quest.Toad.Util;
using Quest.Toad.Notification;
using Quest.Toad.ConnectionManager;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Synonyms
{
	/// <summary>
	/// This class stores properties of Synonym.
	/// </summary>
	[
	RelatedPropertiesPair( SynonymProperties.ObjectTypeBrowsable_PropertyName, SynonymProperties.ObjectTypeItems_PropertyName ),
	RelatedPropertiesPair( SynonymProperties.ObjectServerName_PropertyName,SynonymProperties.ObjectServerNameItems_PropertyName ),
	RelatedPropertiesPair( SynonymProperties.ObjectDatabaseName_PropertyName, SynonymProperties.ObjectDatabaseNameItems_PropertyName ),
	RelatedPropertiesPair( SynonymProperties.ObjectName_PropertyName, SynonymProperties.ObjectNameItems_PropertyName ),
	RelatedPropertiesPair( SynonymProperties.ObjectSchemaName_PropertyName, SynonymProperties.ObjectSchemaNameItems_PropertyName )
	]
	internal sealed class SynonymProperties : BaseSqlObjectProperties
	{
		#region Constants
		/// <summary>
		/// Starting StringBuilder capacity for generated scripts; a longer script simply grows the
		/// builder.
		/// </summary>
		private const int c_nInitialScriptLength = 1024;
		/// <summary>
		/// Each string equals the name of the property it stands for; the pair attributes on the
		/// class and SetVisible refer to properties by these strings.
		/// </summary>
		public const string IsProcessedServer_PropertyName = "IsProcessedServer";
		public const string ObjectServerName_PropertyName = "ObjectServerName";
		public const string ObjectServerNameItems_PropertyName = "ObjectServerNameItems";
        public const string ObjectDatabaseName_PropertyName = "ObjectDatabaseName";
		public const string ObjectDatabaseNameItems_PropertyName = "ObjectDatabaseNameItems";
        public const string ObjectTypeBrowsable_PropertyName = "ObjectTypeBrowsable";
        public const string ObjectTypeItems_PropertyName = "ObjectTypeItems";
        public const string ObjectSchemaName_PropertyName = "ObjectSchemaName";
        public const string ObjectSchemaNameItems_PropertyName = "ObjectSchemaNameItems";
        public const string ObjectName_PropertyName = "ObjectName";
        public const string ObjectNameItems_PropertyName = "ObjectNameItems";
		#endregion Constants

		#region Fields

        /// <summary>
        /// Live values edited through the grid; most setters below write into this struct and raise
        /// an update only when the value differs.
        /// </summary>
        private SynonymPropertiesStruct _synonymPropertiesStruct = SynonymPropertiesStruct.Default;
		/// <summary>
		/// Snapshot of the loaded values, taken only for non-create actions; the *Changed checks,
		/// GetScript's no-change test and GetScriptDrop read it.
		/// </summary>
		private SynonymPropertiesStruct _synonymPropertiesStructOriginal = SynonymPropertiesStruct.Default;

        /// <summary>
        /// Held outside the struct, so it plays no part in the struct comparison GetScript uses to
        /// detect changes.
        /// </summary>
        private ToadObjectType _objectType;

        private IConnection _connection;

        private IList _ilstObjectTypeItems;
        /// <summary>
        /// Starts true, so when LoadProperties assigns true nothing changes and LoadServers does
        /// not run; only a false result triggers it.
        /// </summary>
        private bool _bIsProcessedServer = true;
        /// <summary>
        /// Lazy cache for linked server names; null means not fetched yet (see
        /// ObjectServerNameItems).
        /// </summary>
        private List<string> _lstObjectServerNameItems;
		private IList _ilstObjectDatabaseNameItems;
		private IList _ilstObjectSchemaNameItems;
        private IList _ilstObjectNameItems;
		private EnumActionType _actionType = EnumActionType.Create;

		#endregion Fields

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SynonymProperties class.
		/// </summary>
		public SynonymProperties(ITrl trl, EnumActionType actionType)
		{
			this.DefaultVisible = true;
			this.DefaultEditable = true;

			this.Trl = trl;
			
			// Stored before LoadProperties because every list loader queries through this
			// connection.
			_connection = trl.Connection;
			_actionType = actionType;
			// Goes through the property setters, so update notifications and list reloads already
			// fire during construction.
			LoadProperties();
			
			// For Create the original stays at Default, and the Create branch of
			// IsSynonymNameChanged reads that Default name.
			if( _actionType != EnumActionType.Create ) 
				SynonymPropertiesStructOriginal = this.SynonymPropertiesStructVal;
			
            // LoadDBObjectTypes can leave the list null; this guarantees ObjectTypeItems is
            // non-null once construction ends.
            if( this.ObjectTypeItems == null )
                this.ObjectTypeItems = new List<ToadObjectType>( 0 );
		}
		#endregion Constructors

		#region Properties
		[Browsable( false )]
		public EnumActionType ActionType
		{
			get{ return _actionType; }
		}

		[Browsable( false )]
		public SynonymPropertiesStruct SynonymPropertiesStructVal
		{
			get 
			{
				return _synonymPropertiesStruct;
			}
			set 
			{
				_synonymPropertiesStruct = value;
			}
		}

		[Browsable( false )]
		public SynonymPropertiesStruct SynonymPropertiesStructOriginal
		{
			get 
			{
				return _synonymPropertiesStructOriginal;
			}
			set 
			{
				_synonymPropertiesStructOriginal = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the synonym.
		/// </summary>
		/// <value>String</value>
		[Browsable( false )]
		public string SynonymName
		{
			get{ return _synonymPropertiesStruct.SynonymName; }
			set
			{
				// Assigns and raises OnPropertiesUpdated only on a real change, so assigning an
				// identical value stays silent.
				if( _synonymPropertiesStruct.SynonymName != value )
				{
					_synonymPropertiesStruct.SynonymName = value;
					OnPropertiesUpdated();
				}
			}
		}

		/// <summary>
		/// Gets value indicates, if the value of the synonym database  changed.
		/// </summary>
		[Browsable( false )]
		public bool IsSynonymDatabaseNameChanged
		{
			get
			{
				// Ordinal string equality against the snapshot, which for Create is still Default.
				return !_synonymPropertiesStruct.SynonymDatabaseName.Equals( _synonymPropertiesStructOriginal.SynonymDatabaseName );
			}
		}

		/// <summary>
		/// Gets value indicates, if the value of the synonym owner changed.
		/// </summary>
		[Browsable( false )]
		public bool IsSynonymOwnerChanged
		{
			get
			{
				return !_synonymPropertiesStruct.SynonymSchemaName.Equals( _synonymPropertiesStructOriginal.SynonymSchemaName );
			}
		}

		/// <summary>
		/// Gets value indicates, if the value of the synonym name changed.
		/// </summary>
		[Browsable( false )]
		public bool IsSynonymNameChanged
		{
			get
			{
				// An existing synonym compares against its loaded name; for Create there is no
				// loaded name, so the result depends only on whether the original struct holds a
				// non-empty name.
				if( _actionType != EnumActionType.Create )
					return !_synonymPropertiesStruct.SynonymName.Equals( _synonymPropertiesStructOriginal.SynonymName );
				return _synonymPropertiesStructOriginal.SynonymName.Length > 0;
			}
		}

		/// <summary>
		/// Gets or sets the schema name of the synonym.
		/// </summary>
		/// <value>String</value>
		[Browsable( false )]
		public string SynonymSchemaName
		{
			get{ return _synonymPropertiesStruct.SynonymSchemaName; }
			set
			{
				if( _synonymPropertiesStruct.SynonymSchemaName != value )
				{
					_synonymPropertiesStruct.SynonymSchemaName = value;
					OnPropertiesUpdated();
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		/// <value>String</value>
		[Browsable( false )]
		public string SynonymDatabaseName
		{
			get{ return _synonymPropertiesStruct.SynonymDatabaseName; }
			set
			{
				if( _synonymPropertiesStruct.SynonymDatabaseName != value )
				{
					_synonymPropertiesStruct.SynonymDatabaseName = value;
					OnPropertiesUpdated();
				}
			}
		}

        /// <summary>
        /// Gets or sets the synonym object type.
        /// </summary>
        /// <value>ToadObjectType</value>
        [Browsable(false)]
		public ToadObjectType ObjectType
		{
			get 
			{ 
				return _objectType; 
			}

			set
			{ 
				if (_objectType != value)
				{
					_objectType = value;
            
					// A different type changes which objects exist, so the object list is rebuilt;
					// without force it becomes null unless both schema and type are valid.
					LoadObjects(false);
                
					OnPropertiesUpdated();
				}
			}
		}

        /// <summary>
        /// Gets or sets the possible operations with the type of sampled object.
        /// </summary>
        /// <value>IList</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList ObjectTypeItems
        {
			get {  return _ilstObjectTypeItems; }
            set
            {
                // Reference comparison only: a new list with equal contents still replaces the old
                // one.
                if (!ReferenceEquals(_ilstObjectTypeItems,value)) 
                {
                    _ilstObjectTypeItems = value;
                
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of determining value for IS_PROCESSED_SERVER property.
        /// </summary>
        /// <value>Boolean</value>
		[GlobalizedCategory( " Server" )]
		[RefreshProperties( RefreshProperties.All )]
		[GlobalizedName( "Use Current Server" )]
		[PropertyOrder( 8 )]        
        public bool IsProcessedServer
        {
            [DebuggerStepThrough]
            get{ return _bIsProcessedServer; }
            set
            {
                if (_bIsProcessedServer != value) 
                {
                    _bIsProcessedServer = value;
                                        
                    // Switching between current and linked server rebuilds the dependent target
                    // and lists before listeners are told.
                    LoadServers();
                    OnPropertiesUpdated();
                }
            }
        }

		/// <summary>
		/// Gets or sets the name of the server.
		/// </summary>
		/// <value>String</value>
		[RefreshProperties( RefreshProperties.All )]
		[GlobalizedCategory( " Server" )]
		[TypeConverter(  typeof( EditCollectionStringConverter ) )]
		[PropertyOrder( 10 )]
		[GlobalizedName( "Server" )]
		public string ObjectServerName
		{
			[DebuggerStepThrough]
			get{ return _synonymPropertiesStruct.ObjectServerName; }
			set
			{
				if( _synonymPropertiesStruct.ObjectServerName != value )
				{
					_synonymPropertiesStruct.ObjectServerName = value;
					OnPropertiesUpdated();
				
				}
			}
		}

        /// <summary>
        /// Gets or sets the possible operations with the server.
        /// </summary>
        /// <value>List of String</value>
        [Browsable(false)]
        public List<string> ObjectServerNameItems
		{
			get 
			{
                // When the current server is used no server list is offered, so null is returned
                // whatever the cache holds.
                if( IsProcessedServer ) 
                    return null;
                // The first read for a linked server fetches linked server names through the
                // connection and caches them; setting null clears the cache so the next read
                // fetches again.
                return _lstObjectServerNameItems ?? ( _lstObjectServerNameItems = LinkedServersListTrl.GetLinkedServersListTrl( _connection ).LinkedServers ); 
			}
			[DebuggerStepThrough]
			set
			{
                _lstObjectServerNameItems = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		[PropertyOrder( 20 )]
		[TypeConverter( typeof( EditCollectionStringConverter ) )]
		[GlobalizedCategory( "Object" )]
		[GlobalizedName( "Database" )]
		public string ObjectDatabaseName
		{
			get { return _synonymPropertiesStruct.ObjectDatabaseName; }
			set
			{
				if( _synonymPropertiesStruct.ObjectDatabaseName != value )
				{
					_synonymPropertiesStruct.ObjectDatabaseName = value;

					// A new database invalidates types, schemas and objects, so all three lists
					// are rebuilt before OnPropertiesUpdated.
					LoadObjectDatabaseData( false );
					OnPropertiesUpdated();
				}
			}
		}

        /// <summary>
        /// Gets or sets the possible operations with the Database.
        /// </summary>
        /// <value>IList</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public IList ObjectDatabaseNameItems
		{
			get {  return _ilstObjectDatabaseNameItems; }
			set
			{
				if (!ReferenceEquals(_ilstObjectDatabaseNameItems,value)) 
				{
					_ilstObjectDatabaseNameItems = value;
                
				}
			}
		}

		/// <summary>
		/// Gets or sets the synonym object type.
		/// </summary>
		/// <value>Integer</value>
		// Internal property, visible for browsing. Shows object type.
		[TypeConverter( typeof( EnumThrowIntConverter<ToadObjectType> ) )]
		[RefreshProperties( RefreshProperties.All )]
		[PropertyOrder( 30 )]
		[GlobalizedCategory( "Object" )]
		[GlobalizedName( "Object Type" )]
		public int ObjectTypeBrowsable
		{
			get { return ( int )ObjectType; }
			set
			{
				// Integers that are not ToadObjectType members are ignored, leaving the current
				// type unchanged.
				if( Enum.IsDefined( typeof( ToadObjectType ), value ) )
				{
					ToadObjectType newValue = ( ToadObjectType )value;
					if( ObjectType != newValue )
					{
						ObjectType = newValue;
						OnPropertiesUpdated();
					}
				}
			}
		}
        
		/// <summary>
		/// Gets or sets the name of object's schema.
		/// </summary>
		/// <value>String</value>
		[PropertyOrder( 40 )]
		[TypeConverter(  typeof( EditCollectionStringConverter ) )]
		[GlobalizedCategory( "Object" )]
		[GlobalizedName( "Schema" )]
		public string ObjectSchemaName
		{
			get{ return _synonymPropertiesStruct.ObjectSchemaName; }
			set
			{
				if( _synonymPropertiesStruct.ObjectSchemaName != value )
				{
					_synonymPropertiesStruct.ObjectSchemaName = value;

					// Objects are listed per schema, so a schema change rebuilds the object list.
					LoadObjects( false );
					OnPropertiesUpdated();
				}
			}
		}

        /// <summary>
        /// Gets or sets the possible operations with the Schema.
        /// </summary>
        /// <value>IList</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public IList ObjectSchemaNameItems
		{
			get {  return _ilstObjectSchemaNameItems; }
			set
			{
				if (!ReferenceEquals(_ilstObjectSchemaNameItems,value)) 
				{
					_ilstObjectSchemaNameItems = value;
                
				}
			}
		}

        /// <summary>
        /// Gets or sets the name of object.
        /// </summary>
        /// <value>String</value>
		[TypeConverter(  typeof( EditCollectionStringConverter ) )]
		[GlobalizedName( "Object" )]
		[PropertyOrder( 50 )]
        [GlobalizedCategory( "Object" )]
        public string ObjectName
        {
			get{ return _synonymPropertiesStruct.ObjectName; }
            set
            {
				if( _synonymPropertiesStruct.ObjectName != value )
                {
					_synonymPropertiesStruct.ObjectName = value;
					OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the possible operations with the Sampled Object.
        /// </summary>
        /// <value>IList</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public IList ObjectNameItems
		{
			get { return _ilstObjectNameItems; }
			set
			{
				if( !ReferenceEquals( _ilstObjectNameItems, value ) )
				{
					_ilstObjectNameItems = value;
				}
			}
		}

		#endregion Properties

     	#region Methods
        /// <summary>
        /// Return the synonym information.
        /// </summary>
        /// <returns>String</returns>
		public override string ToString()
		{
			// Joins non-empty parts with dots; the second check tests the accumulated string, so
			// database "D", empty schema and name "N" gives "D..N", while empty database, schema
			// "S" and name "N" gives "S.N".
			string s = this.SynonymDatabaseName;
			if( s != String.Empty )
				s += ".";

			s += this.SynonymSchemaName;
			if( s != String.Empty )
				s += ".";

            s += this.SynonymName;

            return s;
        }
		#endregion Methods

		#region SQL Synonym Server visibility and enable
		protected override void CalculateVisible()
		{
			// On Azure the server and database rows are hidden; the server-name row also needs a
			// linked server selected.
			bool isAzure = SSPlatforms.IsAzure;
			SetVisible( IsProcessedServer_PropertyName, !isAzure );
			SetVisible( ObjectServerName_PropertyName, !isAzure && !IsProcessedServer );
			SetVisible( ObjectServerNameItems_PropertyName, !isAzure );
			SetVisible( ObjectDatabaseName_PropertyName, !isAzure );
			SetVisible( ObjectDatabaseNameItems_PropertyName, !isAzure );
		}
		#endregion

		#region Events

		/// <summary>
		/// Order matters: synonym names first, then the server choice, then target names, and only
		/// then the lists that are checked against those names.
		/// </summary>
		private void LoadProperties()
		{
			TrlParser parser = new TrlParser( Trl );
			SynonymTrlParser synonymParser = new SynonymTrlParser( Trl, _actionType );

			SynonymName = synonymParser.ObjectName;
			SynonymSchemaName = synonymParser.SchemaName;
			SynonymDatabaseName = synonymParser.DatabaseName;

			SynonymPropertiesTrl propertiesTrl = null;
			string serverName = null;
			if( _actionType == EnumActionType.Alter || 
				_actionType == EnumActionType.CreateLike )
			{
				// An existing synonym keeps its target server, database, schema and object in a
				// PROPERTIES child under its location.
				propertiesTrl = new SynonymPropertiesTrl( Trl.Location + "/PROPERTIES", _connection );

				serverName = propertiesTrl.Server;

                // A ConnectOptions of any other type makes this cast throw.
                string currentServer = ( ( SqlServerConnectMediator )_connection.ConnectOptions ).FullInstanceName;

				// The synonym counts as pointing at the current server when it stores no server name,
				// or one that compares equal to the connection's instance name.
				IsProcessedServer = String.IsNullOrEmpty( serverName ) || ( 0 == DoeUtils.CompareServerNames( serverName, currentServer ) );
			}
			else
			{
				serverName = synonymParser.ServerName;
				IsProcessedServer = true;
			}

			// Set after IsProcessedServer so it overrides the empty name LoadServers writes for a
			// linked server; for the current server it takes the stored name, which may be null or
			// empty.
			ObjectServerName = serverName;

			// Create writes straight into the struct, bypassing the setters so no reload cascade
			// runs before the type list is loaded below.
			if( _actionType == EnumActionType.Create )
			{
				_synonymPropertiesStruct.ObjectDatabaseName = synonymParser.DatabaseName;
				_synonymPropertiesStruct.ObjectSchemaName = synonymParser.SchemaName;
			}
			else
			{
				// Stored names have "]]" collapsed to "]", the escaped form of a closing bracket
				// inside a bracketed identifier, so "a]]b" becomes "a]b"; on Azure the synonym's
				// own database is used instead.
				_synonymPropertiesStruct.ObjectDatabaseName = ( SSPlatforms.IsAzure ? synonymParser.DatabaseName : propertiesTrl.ObjectDatabase.Replace( "]]", "]" ) );
                _synonymPropertiesStruct.ObjectSchemaName = propertiesTrl.ObjectSchema.Replace("]]", "]");
                _synonymPropertiesStruct.ObjectName = propertiesTrl.Object.Replace("]]", "]");
			}
			// Forced, so the type list is loaded without checking the database against the
			// database list.
			LoadDBObjectTypes( true );
			// A new synonym gets schemas and objects loaded without checks; an existing one loads
			// schemas only when a target database is known, and its object list is not loaded
			// here.
			if( _actionType == EnumActionType.Create )
			{
				LoadObjectSchemas(true);
				LoadObjects( true );
			}
			else
			{
				if ( _synonymPropertiesStruct.ObjectDatabaseName.Length > 0 )
				{
					
					LoadObjectSchemas( true );
				}
			}
		}

		private void LoadServers()
		{
			// For the current server the target server is its instance name and no server list is
			// kept.
			if( IsProcessedServer )
			{
                ObjectServerName = ( ( SqlServerConnectMediator )_connection.ConnectOptions ).FullInstanceName;
				ObjectServerNameItems = null;
			}
			else
			{
				// Switching to a linked server clears the whole target; each setter fires its own
				// reload, and ObjectType Invalid rebuilds the object list.
				this.ObjectName = String.Empty;	
				this.ObjectSchemaName = String.Empty;
				this.ObjectType = ToadObjectType.Invalid;
				this.ObjectDatabaseName = String.Empty;
				this.ObjectServerName = String.Empty;
			}
			// Runs in both branches, so the database list always matches the new server choice.
			LoadObjectDatabases();
		}

        private void LoadObjectDatabases()
        {
            // Database names are listed only for the current server; for a linked server the list
            // is null.
            ObjectDatabaseNameItems = IsProcessedServer ? DatabaseListTrl.GetDatabaseListTrl(_connection).DatabasesList : null;
			LoadObjectDatabaseData( false );
		}

		private void LoadObjectSchemas( bool bForceToLoad )
		{
			bool bExistentDatabase = IsExistentDatabase();
			if( bExistentDatabase )
			{
                IList<string> lstObjectSchemas = SchemaListTrl.GetSchemaNameList(_connection, ObjectDatabaseName);
                // Wrapped in a new List<string>, so the grid holds its own list rather than the
                // one SchemaListTrl returned.
                ObjectSchemaNameItems = new List<string>(lstObjectSchemas);
			}
			else
			{
				this.ObjectSchemaNameItems = null;
			}
		}

		private void LoadObjects( bool bForceToLoad )
		{
			// Without force, objects are listed only when database, schema and type all exist; for
			// example, a blank schema leaves ObjectNameItems null.
			bool isAllPartExists = bForceToLoad || (IsExistentSchema() && IsExistentType());
            IList objectlist = null;
			if( isAllPartExists )
			{
                IList<DBObjectIDStruct> data = DatabaseObjectsLoader.GetDatabaseObjects(_connection, ObjectDatabaseName, ObjectType, ObjectSchemaName, false);
				if( data != null )
				{
					objectlist = new List<string>(data.Count);
					foreach( DBObjectIDStruct objectData in data )
					{
						objectlist.Add(objectData.ObjectName);
					}
				}
			}
			ObjectNameItems = objectlist;
		}

		private void LoadDBObjectTypes( bool inCtor  )
		{
			
			// The constructor skips the existence check; later calls need the database to be in
			// the current server's list.
			var bExistentDatabase = inCtor || IsExistentDatabase();
			if( bExistentDatabase )
			{
                IList<DBObjectIDStruct> lstObjTypes = DoeUtils.LoadDBObjectTypes_Synonym(_connection, ObjectDatabaseName);
                ObjectTypeItems = new List<ToadObjectType>(lstObjTypes.Count);
                foreach (DBObjectIDStruct data in lstObjTypes)
                {
                    ObjectTypeItems.Add(data.Tag);
                }
                // If the new database does not offer the current type it resets to Invalid, which
                // through the ObjectType setter also rebuilds the object list.
                if (!ObjectTypeItems.Contains(ObjectType))
                {
                    ObjectType = ToadObjectType.Invalid;
                }
			}
			else
			{
				ObjectTypeItems = null;
			}
		}

		private void LoadObjectDatabaseData( bool bForceToLoad )
		{
			// Types and schemas must be loaded first, because LoadObjects checks the current type
			// and schema against those lists.
			LoadDBObjectTypes( bForceToLoad );
			LoadObjectSchemas( bForceToLoad );
			LoadObjects( bForceToLoad );
		}
		
		private bool IsExistentDatabase()
		{
			// False for a linked server or a blank name; otherwise the database list is fetched on
			// first need.
			if( !IsProcessedServer || DoeUtils.IsBlankOrEmptyString( this.ObjectDatabaseName ) )
			{
				return false;
			}

			if( ObjectDatabaseNameItems == null )
			{
                ObjectDatabaseNameItems = DatabaseListTrl.GetDatabaseListTrl(_connection).DatabasesList;
			}

			return ObjectDatabaseNameItems.Contains( this.ObjectDatabaseName );
		}	

		private bool IsExistentSchema()
		{
			// The schema must be non-blank, its database must exist, and the schema list must be
			// loaded.
			if( !( this.IsExistentDatabase()
				&& !( DoeUtils.IsBlankOrEmptyString( this.ObjectSchemaName ) ) && ( this.ObjectSchemaNameItems != null ) ) )
			{
				return false;
			}
			return ObjectSchemaNameItems.Contains( this.ObjectSchemaName );
		}

		private bool IsExistentType()
		{
			// Invalid is treated as no type chosen.
			if( !this.IsExistentDatabase() || this.ObjectType == ToadObjectType.Invalid || ObjectTypeItems == null )
			{
				return false;
			}

			return ObjectTypeItems.Contains( ObjectType );
		}
		#endregion Events

		#region GetScript
		private static readonly string s_sBodyScriptParseError = Global.GetString( typeof( SynonymProperties ), "-- Synonym body loading error." );
		public string GetScript()
		{
            string strScript = string.Empty;
			try
			{
				// An existing synonym whose struct equals the snapshot yields no script; changing
				// only ObjectType does not count as a change.
				if( ActionType != EnumActionType.Create && SynonymPropertiesStructVal == SynonymPropertiesStructOriginal )
				{
					strScript = String.Empty;
				}
				else
				{
				strScript = GetScript( this );
			}
			}
			catch( Exception ex )
			{
				// Errors go to the notification manager, and the method returns the empty string
				// because strScript is assigned only after scripting succeeds.
				NotificationManager.Exception( this, ex, true );
			}
			return strScript;
		}

		public static string GetScript( SynonymProperties synonymProperties )
		{

			StringBuilder sbScript = new StringBuilder( c_nInitialScriptLength );

			// Alter emits a DROP of the loaded identity and then a CREATE, because T-SQL has no
			// ALTER SYNONYM.
			if( synonymProperties.ActionType == EnumActionType.Alter )
			{
                GetScriptDrop(synonymProperties, sbScript).AppendLine();
            }

			GetScriptCreate( synonymProperties, sbScript );

			string strScript = sbScript.ToString();
			return strScript;
		}

		public static StringBuilder GetScriptCreate( SynonymProperties synonymProperties, StringBuilder sbScript )
		{
            var scriptOptions = synonymProperties.ScriptOptions;
            var serverPlatform = scriptOptions.SSPlatforms;

            // USE for the synonym's database is written only off Azure and when the option is on.
            if (!serverPlatform.IsAzure 
                && scriptOptions.UseStatementEnabled)
            {
                ScriptUtils.GetScriptChangeDB(synonymProperties.SynonymDatabaseName, sbScript, scriptOptions); 
			}

			if( synonymProperties.ScriptOptions.CheckForExistenceEnabled )
			{
                // The existence check uses the synonym's TRL, or the connection's type TRL when
                // Trl is null.
                sbScript.AppendLine("IF NOT EXISTS " + ScriptUtils.GetIfExistsClause(synonymProperties.Trl ??
                   synonymProperties._connection.TypeTrl));
			}

            sbScript.Append("CREATE SYNONYM ");

			// The synonym's schema is written only when present and schema qualification is
			// enabled.
			if( !String.IsNullOrEmpty( synonymProperties.SynonymSchemaName ) && synonymProperties.ScriptOptions.SchemaQualifyEnabled )
                sbScript.AppendFormat( "{0}.", DoeUtils.EncloseInSquareBrackets( synonymProperties.SynonymSchemaName ) );

			sbScript.AppendFormat( "{0} FOR ", DoeUtils.EncloseInSquareBrackets( synonymProperties.SynonymName ) );

			// On Azure the target has only schema and object; elsewhere the server part is added
			// only for a linked server, and the database part only when non-blank.
			if( !scriptOptions.SSPlatforms.IsAzure )
			{
                if (synonymProperties.IsServerUsedForScript())
                    sbScript.AppendFormat("{0}.", DoeUtils.EncloseInSquareBrackets(synonymProperties.ObjectServerName));
                if (!DoeUtils.IsBlankOrEmptyString(synonymProperties.ObjectDatabaseName))
                    sbScript.AppendFormat("{0}.", DoeUtils.EncloseInSquareBrackets(synonymProperties.ObjectDatabaseName));
			}

            if (!string.IsNullOrEmpty(synonymProperties.ObjectSchemaName))
                sbScript.AppendFormat("{0}.", DoeUtils.EncloseInSquareBrackets(synonymProperties.ObjectSchemaName));

      		// For example, synonym dbo.Syn on the current server targeting Sales, dbo and Orders
      		// gives "CREATE SYNONYM dbo.Syn FOR Sales.dbo.Orders", with each part passed through
      		// EncloseInSquareBrackets.
      		sbScript.Append( DoeUtils.EncloseInSquareBrackets( synonymProperties.ObjectName ) );
			
			ScriptUtils.AppendSemicolumnAndGo( sbScript, scriptOptions );

			return sbScript;
		}

		public static StringBuilder GetScriptDrop( SynonymProperties synonymProperties, StringBuilder sbScript )
		{
            var scriptOptions = synonymProperties.ScriptOptions;

            // Drop uses the names captured at load, so a synonym renamed or moved in the grid
            // drops its old identity.
            SynonymPropertiesStruct currentspStruct = synonymProperties.SynonymPropertiesStructOriginal;

			if( !scriptOptions.SSPlatforms.IsAzure && scriptOptions.UseStatementEnabled )
			{
				ScriptUtils.GetScriptChangeDB( currentspStruct.SynonymDatabaseName, sbScript, scriptOptions ); 
			}
            sbScript.Append("DROP SYNONYM ");

            // The schema is written whenever present, without the SchemaQualifyEnabled check
            // GetScriptCreate applies.
            if (!string.IsNullOrEmpty(currentspStruct.SynonymSchemaName))
                sbScript.AppendFormat("{0}.", DoeUtils.EncloseInSquareBrackets(currentspStruct.SynonymSchemaName));

            sbScript.Append(DoeUtils.EncloseInSquareBrackets(currentspStruct.SynonymName));

			ScriptUtils.AppendSemicolumnAndGo( sbScript, synonymProperties.ScriptOptions );

			return sbScript;
		}

		public bool IsServerUsedForScript()
		{
			// The server is scripted only when a linked server is chosen and its name is not
			// blank.
			var used = !DoeUtils.IsBlankOrEmptyString( this.ObjectServerName ) && !this.IsProcessedServer;
			return used;
		}
		#endregion

		#region RefreshData
        /// <summary>
        /// Refreshes data
        /// </summary>
        public void RefreshData()
        {
            // Clears the cached linked-server and database lists so the reloads below fetch fresh
            // data.
            LinkedServersListTrl.GetLinkedServersListTrl(_connection).InvalidateCache();
            DatabaseListTrl.GetDatabaseListTrl(_connection).InvalidateCache();
            if (!string.IsNullOrEmpty(ObjectDatabaseName))
            {
                DoeUtils.RefreshSchemaListTrl(_connection, ObjectDatabaseName);
            }
			// Rebuilds the database list and, through it, the type, schema and object lists.
			LoadObjectDatabases();
			// Clearing the field makes the next ObjectServerNameItems read fetch linked servers
			// again.
			ObjectServerNameItems = null;
			
            OnPropertiesUpdated();
        }
        #endregion
    }
}
