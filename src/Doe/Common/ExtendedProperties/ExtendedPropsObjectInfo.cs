using System;
using System.ComponentModel;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
   /// <summary>
   /// Used to identify the path of an object in the DB (similar to xpath in xml files)
   /// </summary>
   public sealed class ExtendedPropsObjectInfo
   {
      /// <summary>
      /// Flag for identifying extended stored procedures. These are handled by the same code as regular stored procedurs
      /// </summary>
      private bool _isExProc;

      /// <summary>
      /// Extended properties are manipulated with stored procedures. All such stored procedures accept objects hierarchy names
      /// (such as schema/user name, object type name, object name, and so on). The <see cref="ExtendedPropsObjectInfo"/> class
      /// facilitates easy handling of this objects hierarchy by adhering to the <see cref="ExtendedPropsObjectInfo"/> delegate,
      /// which can create complete hierarchies when passed the appropriate set of objects names. Objects name passed thru the 
      /// delegate are identified by numerical values, which identify their place in the object hierarchy.
      /// </summary>
      public delegate ExtendedPropsObjectInfo GetObjectInfoLevel2Handler( DatabaseVersion databaseVersion, string sDatabaseName, string sSchemaName, string sObjectLevel1Name, string sObjectLevel2Name );
      
      /// <summary>
      /// Indicates whether the object is an extended stored procedure
      /// </summary>
      public bool IsExProc
      {
         get
         {
            return _isExProc;
         }
      }

      /// <summary>
      /// Controls various options of the scripting against the hierachy
      /// </summary>
      public ScriptOptions ScriptOptions
      {
         get
         {
            return _scriptOptions;
         }
         set
         {
            _scriptOptions = value;
         }
      }

      private ScriptOptions _scriptOptions = new ScriptOptions();

      /// <summary>
      /// The database the object belongs to
      /// </summary>
      private string databaseName;

      /// <summary>
      /// Used for exposing the database name
      /// </summary>
      public string DatabaseName
      {
         get
         {
            return databaseName;
         }
      }

      #region Level0
      /// <summary>
      /// The second level in the objects hierarchy. May be null
      /// </summary>
      private string level0type;

      /// <summary>
      /// Exposes the second level in the objects hierarchy
      /// </summary>
      public string Level0type
      {
         get
         {
            return level0type;
         }
      }

      /// <summary>
      /// The second level in the objects hierarchy. May be null
      /// </summary>
      private string level0name;

      /// <summary>
      /// Exposes the second level in the objects hierarchy
      /// </summary>
      public string Level0name
      {
         get
         {
            return level0name;
         }
      }

      #endregion

      #region Level1
      /// <summary>
      /// The third level in the objects hierarchy. May be null
      /// </summary>
      private string level1type;

      /// <summary>
      /// Exposes the third level in the objects hierarchy
      /// </summary>
      public string Level1type
      {
         get
         {
            return level1type;
         }
      }

      /// <summary>
      /// The third level in the objects hierarchy.  May be null
      /// </summary>
      private string level1name;

      /// <summary>
      /// Exposes the third level in the objects hierarchy
      /// </summary>
      public string Level1name
      {
         get
         {
            return level1name;
         }
      }
      #endregion

      #region Level2
      /// <summary>
      /// The fourth level in the objects hierarchy. May be null
      /// </summary>
      private string level2type;

      /// <summary>
      /// Exposes the fourth level in the objects hierarchy
      /// </summary>
      public string Level2type
      {
         get
         {
            return level2type;
         }
      }

      /// <summary>
      /// The fourth level in the objects hierarchy. May be null
      /// </summary>
      private string level2name;

      /// <summary>
      /// Exposes the fourth level in the objects hierarchy
      /// </summary>
      public string Level2name
      {
         get
         {
            return level2name;
         }
      }
      #endregion

      #region hierarchies for the various objects
      /// <summary>
      /// Get's level 0 information for a database
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetDatabaseInfo( string databaseName )
      {
         // The private constructor forces creation through these factories. Here all levels stay
         // null, so both path builders produce a database-level path.
         return new ExtendedPropsObjectInfo{ databaseName = databaseName };
      }

      /// <summary>
      /// Returns infromation about a schema/user name hierarchy
      /// </summary>
      /// <param name="ssSqlPlatforms"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <returns></returns>
      private static ExtendedPropsObjectInfo GetSchemaOrUserObjectInfo( SSSqlPlatforms ssSqlPlatforms, string databaseName, string schemaOrUser )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         // Version 2005 or later addresses level 0 as SCHEMA, and earlier versions as USER. The
         // name passed in is used unchanged either way.
         info.level0type = ssSqlPlatforms.Is2005OrLater ? ConstStrings.SqlKeyWord_SCHEMA : ConstStrings.SqlKeyWord_USER;
         info.level0name = schemaOrUser;
         return info;
      }

      /// <summary>
      /// Returns infromation about a schema/user name hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <returns></returns>
      [DoNotUse( "Use GetSchemaOrUserObjectInfo(SSSqlPlatforms, string, string) instead" )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      private static ExtendedPropsObjectInfo GetSchemaOrUserObjectInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         // Same SCHEMA/USER choice as the SSSqlPlatforms overload, but decided from
         // DatabaseVersion.Major.
         info.level0type = ( databaseVersion.Major >= 9 ) ? // 9 -> 2005
            ConstStrings.SqlKeyWord_SCHEMA : ConstStrings.SqlKeyWord_USER;
         info.level0name = schemaOrUser;
         return info;
      }

      /// <summary>
      /// Returns information about a schema
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaName">The schema</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetSchemaObjectInfo( string databaseName, string schemaName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_SCHEMA;
         info.level0name = schemaName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a user name hierarchy
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="userName">The user</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetUserObjectInfo( string databaseName, string userName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_USER;
         info.level0name = userName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a database trigger
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="triggerName">The trigger</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetDatabaseTriggerObjectInfo( string databaseName, string triggerName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_TRIGGER;
         info.level0name = triggerName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a role name hierarchy
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="roleName">The role</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetRoleObjectInfo( string databaseName, string roleName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_USER;
         info.level0name = roleName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a default object name hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="defaultName">The default object</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetDefaultInfo( IConnection connection, string databaseName, string schemaOrUser, string defaultName )
      {
         // Level 0 follows the connection's version; the default object sits at level 1.
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_DEFAULT;
         info.level1name = defaultName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a filegroup name hierarchy
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="filegroupName">The filegroup</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetFilegroupInfo( string databaseName, string filegroupName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_FILEGROUP;
         info.level0name = filegroupName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a function name hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="functionName">The function</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetFunctionInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string functionName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( databaseVersion, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_FUNCTION;
         info.level1name = functionName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a function column hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="functionName">The function</param>
      /// <param name="columnName">The column</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetFunctionColumnInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string functionName, string columnName )
      {
         ExtendedPropsObjectInfo info = GetFunctionInfo( databaseVersion, databaseName, schemaOrUser, functionName );
         info.level2type = ConstStrings.SqlKeyWord_COLUMN;
         info.level2name = columnName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a function parameter hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="functionName">The function</param>
      /// <param name="parameterName">The parameter</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetFunctionParameterInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string functionName, string parameterName )
      {
         ExtendedPropsObjectInfo info = GetFunctionInfo( databaseVersion, databaseName, schemaOrUser, functionName );
         info.level2type = ConstStrings.SqlKeyWord_PARAMETER;
         info.level2name = parameterName;
         return info;
      }

      /// <summary>
      /// Returns infromation about an aggregate name hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="aggregateName">The aggregate</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetAggregateInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string aggregateName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( databaseVersion, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_AGGREGATE;
         info.level1name = aggregateName;
         return info;
      }

      /// <summary>
      /// Returns infromation about an aggregate parameter hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="aggregateName">The aggregate</param>
      /// <param name="parameterName">The parameter</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetAggregateParameterInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string aggregateName, string parameterName )
      {
         ExtendedPropsObjectInfo info = GetAggregateInfo( databaseVersion, databaseName, schemaOrUser, aggregateName );
         info.level2type = ConstStrings.SqlKeyWord_PARAMETER;
         info.level2name = parameterName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a stored procedure hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="procedureName">The stored procedure</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetProcedureInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string procedureName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( databaseVersion, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_PROCEDURE;
         info.level1name = procedureName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a procedure parameter hierarchy
      /// </summary>
      /// <param name="databaseVersion">The database version</param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="procedureName">The procedure</param>
      /// <param name="parameterName">The parameter</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetProcedureParameterInfo( DatabaseVersion databaseVersion, string databaseName, string schemaOrUser, string procedureName, string parameterName )
      {
         ExtendedPropsObjectInfo info = GetProcedureInfo( databaseVersion, databaseName, schemaOrUser, procedureName );
         info.level2type = ConstStrings.SqlKeyWord_PARAMETER;
         info.level2name = parameterName;
         return info;
      }

      /// <summary>
      /// Returns infromation about an extended  procedure hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="procedureName">The extended procedure</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetExProcedureInfo( IConnection connection, string databaseName, string schemaOrUser, string procedureName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );

         // This is the only factory that sets the flag. The hierarchy is otherwise identical to a
         // regular procedure's.
         info._isExProc = true;
         info.level1type = ConstStrings.SqlKeyWord_PROCEDURE;
         info.level1name = procedureName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a rule hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="ruleName">The rule</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetRuleInfo( IConnection connection, string databaseName, string schemaOrUser, string ruleName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_RULE;
         info.level1name = ruleName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a role hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="roleName">The role</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetRoleInfo( IConnection connection, string databaseName, string roleName )
      {
         // Builds a USER level-0 entry and then sets the same type and name again. The result is
         // the same as GetUserObjectInfo alone.
         ExtendedPropsObjectInfo info = GetUserObjectInfo( databaseName, roleName );
         info.level0type = ConstStrings.SqlKeyWord_USER;
         info.level0name = roleName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a synonym hierarchy
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaName">The schema</param>
      /// <param name="synonymName">The synonym</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetSynonymInfo( string databaseName, string schemaName, string synonymName )
      {
         // The schema name is placed at level 0 with the SCHEMA type.
         ExtendedPropsObjectInfo info = GetSchemaObjectInfo( databaseName, schemaName );
         info.level1type = ConstStrings.SqlKeyWord_SYNONYM;
         info.level1name = synonymName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a table hierarchy
      /// </summary>
      /// <param name="ssSqlPlatforms"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableInfo( SSSqlPlatforms ssSqlPlatforms, string databaseName, string schemaOrUser, string tableName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( ssSqlPlatforms, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_TABLE;
         info.level1name = tableName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a table hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <returns></returns>
      [DoNotUse( "Use GetTableInfo(SSSqlPlatforms, string, string) instead" )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public static ExtendedPropsObjectInfo GetTableInfo( IConnection connection, string databaseName, string schemaOrUser, string tableName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_TABLE;
         info.level1name = tableName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a user defined table  type hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableTypeName">The table</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableTypeInfo( IConnection connection, string databaseName, string schemaOrUser, string tableTypeName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         // Uses the literal "TYPE" at level 1. Column entries for table types are added at level 2
         // by GetTableTypeColumnInfo.
         info.level1type = "TYPE";
         info.level1name = tableTypeName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a constraint hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <param name="constraintName">The constraint</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableConstraintInfo( IConnection connection, string databaseName, string schemaOrUser, string tableName, string constraintName )
      {
         // Goes through the IConnection overload of GetTableInfo, so the SCHEMA/USER choice comes
         // from connection.Version.
         ExtendedPropsObjectInfo info = GetTableInfo( connection, databaseName, schemaOrUser, tableName );
         info.level2type = ConstStrings.SqlKeyWord_CONSTRAINT;
         info.level2name = constraintName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a column hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <param name="columnName">The column</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableColumnInfo( IConnection connection, string databaseName, string schemaOrUser, string tableName, string columnName )
      {
         ExtendedPropsObjectInfo info = GetTableInfo( connection, databaseName, schemaOrUser, tableName );
         info.level2type = ConstStrings.SqlKeyWord_COLUMN;
         info.level2name = columnName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a column in a table type hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="typeName">The type</param>
      /// <param name="columnName">The column</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableTypeColumnInfo( IConnection connection, string databaseName, string schemaOrUser, string typeName, string columnName )
      {
         ExtendedPropsObjectInfo info = GetTableTypeInfo( connection, databaseName, schemaOrUser, typeName );
         info.level2type = ConstStrings.SqlKeyWord_COLUMN;
         info.level2name = columnName;
         return info;
      }

      /// <summary>
      /// Returns infromation about an index hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <param name="indexName">The index</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableIndexInfo( IConnection connection, string databaseName, string schemaOrUser, string tableName, string indexName )
      {
         ExtendedPropsObjectInfo info = GetTableInfo( connection, databaseName, schemaOrUser, tableName );
         info.level2type = ConstStrings.SqlKeyWord_INDEX;
         info.level2name = indexName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a trigger hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="tableName">The table</param>
      /// <param name="triggerName">The trigger</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetTableTriggerInfo( IConnection connection, string databaseName, string schemaOrUser, string tableName, string triggerName )
      {
         ExtendedPropsObjectInfo info = GetTableInfo( connection, databaseName, schemaOrUser, tableName );
         info.level2type = ConstStrings.SqlKeyWord_TRIGGER;
         info.level2name = triggerName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a UDDT hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schema">The schema</param>
      /// <param name="typeName">The type</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetUDDTInfo( IConnection connection, string databaseName, string schema, string typeName )
      {
         ExtendedPropsObjectInfo info;
         // From major version 9 on, a type sits under a schema at level 1. Before that, the type
         // itself is level 0 and the schema argument is not used.
         if( connection.Version.Major >= 9 ) // 9 -> 2005
         {
            info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schema );
            info.level1type = ConstStrings.SqlKeyWord_TYPE;
            info.level1name = typeName;
         }
         else
         {
            info = GetDatabaseInfo( databaseName );
            info.level0type = ConstStrings.SqlKeyWord_TYPE;
            info.level0name = typeName;
         }
         return info;
      }

      /// <summary>
      /// Returns infromation about a view hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="viewName">The base view</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetViewInfo( IConnection connection, string databaseName, string schemaOrUser, string viewName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_VIEW;
         info.level1name = viewName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a view column hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="viewName">The base view</param>
      /// <param name="columnName">The derived view column</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetViewColumnInfo( IConnection connection, string databaseName, string schemaOrUser, string viewName, string columnName )
      {
         ExtendedPropsObjectInfo info = GetViewInfo( connection, databaseName, schemaOrUser, viewName );
         info.level2type = ConstStrings.SqlKeyWord_COLUMN;
         info.level2name = columnName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a view index hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="viewName">The base view</param>
      /// <param name="indexName">The derived view index</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetViewIndexInfo( IConnection connection, string databaseName, string schemaOrUser, string viewName, string indexName )
      {
         ExtendedPropsObjectInfo info = GetViewInfo( connection, databaseName, schemaOrUser, viewName );
         info.level2type = ConstStrings.SqlKeyWord_INDEX;
         info.level2name = indexName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a view trigger hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="viewName">The base view</param>
      /// <param name="triggerName">The derived view trigger</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetViewTriggerInfo( IConnection connection, string databaseName, string schemaOrUser, string viewName, string triggerName )
      {
         ExtendedPropsObjectInfo info = GetViewInfo( connection, databaseName, schemaOrUser, viewName );
         info.level2type = ConstStrings.SqlKeyWord_TRIGGER;
         info.level2name = triggerName;
         return info;
      }

      /// <summary>
      /// Returns infromation about an assembly hierarchy
      /// </summary>
      /// <param name="databaseName">The database</param>
      /// <param name="assemblyName">The assembly</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetAssemblyInfo( string databaseName, string assemblyName )
      {
         ExtendedPropsObjectInfo info = GetDatabaseInfo( databaseName );
         info.level0type = ConstStrings.SqlKeyWord_ASSEMBLY;
         info.level0name = assemblyName;
         return info;
      }

      /// <summary>
      /// Returns infromation about a XML schema hierarchy
      /// </summary>
      /// <param name="connection"></param>
      /// <param name="databaseName">The database</param>
      /// <param name="schemaOrUser">The schema/user</param>
      /// <param name="xmlSchemaName">The XML schema</param>
      /// <returns></returns>
      public static ExtendedPropsObjectInfo GetXMLSchemaInfo( IConnection connection, string databaseName, string schemaOrUser, string xmlSchemaName )
      {
         ExtendedPropsObjectInfo info = GetSchemaOrUserObjectInfo( connection.Version, databaseName, schemaOrUser );
         info.level1type = ConstStrings.SqlKeyWord_XML_SCHEMA_COLLECTION;
         info.level1name = xmlSchemaName;
         return info;
      }
      #endregion

      /// <summary>
      /// Instances are created through the static factory methods of the class
      /// </summary>
      private ExtendedPropsObjectInfo()
      {
      }

      /// <summary>
      /// Generates the hierarchy string with named level params
      /// </summary>
      /// <returns></returns>
      internal string GetObjectPath()
      {
         StringBuilder sb = new StringBuilder();
         if( !string.IsNullOrEmpty( level0type ) )
         {
            // Each level is emitted only if every level above it has a type. If level0type is
            // empty, lower levels are dropped even when set. Example for a table column: ",
            // @level0type = N'SCHEMA', @level0name = N'dbo', @level1type = N'TABLE', @level1name =
            // N'T', @level2type = N'COLUMN', @level2name = N'C'".
            sb.Append( string.Format( ", @level0type = N'{0}', @level0name = N'{1}'", DoeUtils.DuplicateQuotas( level0type ), DoeUtils.DuplicateQuotas( level0name ) ) );
            if( !string.IsNullOrEmpty( level1type ) )
            {
               sb.Append( string.Format( ", @level1type = N'{0}', @level1name = N'{1}'", DoeUtils.DuplicateQuotas( level1type ), DoeUtils.DuplicateQuotas( level1name ) ) );
               if( !string.IsNullOrEmpty( level2type ) )
               {
                  sb.Append( string.Format( ", @level2type = N'{0}', @level2name = N'{1}'", DoeUtils.DuplicateQuotas( level2type ), DoeUtils.DuplicateQuotas( level2name ) ) );
               }
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Generates the hierarchy string as positional values, padded with NULLs
      /// </summary>
      /// <returns></returns>
      internal string GetObjectPathWithoutParams()
      {
         // The output always has exactly six comma-prefixed values after the property name. Unset
         // levels become NULL, so the positional argument count stays fixed. Example for a table:
         // ", N'SCHEMA', N'dbo', N'TABLE', N'T', NULL, NULL". For a database-level object it is
         // six NULLs.
         StringBuilder sb = new StringBuilder();
         if( !string.IsNullOrEmpty( level0type ) )
         {
            // Each type and name goes through DoeUtils.DuplicateQuotas before it is placed inside
            // an N'...' literal. The same holds for every literal built in this class.
            sb.Append( string.Format( ", N'{0}', N'{1}'", DoeUtils.DuplicateQuotas( level0type ), DoeUtils.DuplicateQuotas( level0name ) ) );
            if( !string.IsNullOrEmpty( level1type ) )
            {
               sb.Append( string.Format( ", N'{0}', N'{1}'", DoeUtils.DuplicateQuotas( level1type ), DoeUtils.DuplicateQuotas( level1name ) ) );
               if( !string.IsNullOrEmpty( level2type ) )
               {
                  sb.Append( string.Format( ", N'{0}', N'{1}'", DoeUtils.DuplicateQuotas( level2type ), DoeUtils.DuplicateQuotas( level2name ) ) );
               }
               else
               {
                  sb.Append( ", NULL, NULL" );
               }
            }
            else
            {
               sb.Append( ", NULL, NULL, NULL, NULL" );
            }
         }
         else
         {
            // No level0type means the property belongs to the database itself.
            sb.Append( ", NULL, NULL, NULL, NULL, NULL, NULL" );
         }
         return sb.ToString();
      }

      #region scripting
      /// <summary>
      /// Generates add extended props script
      /// </summary>
      /// <param name="PropertyName">The extended property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <param name="scriptOptions">The script options</param>
      /// <returns>The string of the generated script</returns>
      public string AddScript( string PropertyName, string PropertyValue, ScriptOptions scriptOptions )
      {
         StringBuilder sb = new StringBuilder();
         // The IF NOT EXISTS guard is controlled by this instance's ScriptOptions. The [sys]/[dbo]
         // prefix, however, comes from the scriptOptions argument.
         if( _scriptOptions.CheckForExistenceEnabled )
         {
            // Uses the positional path because the listing function takes its levels as plain
            // arguments, not as named @level parameters.
            sb.AppendFormat( "IF NOT EXISTS (SELECT * FROM ::fn_listextendedproperty(N'{0}'{1}))", DoeUtils.DuplicateQuotas( PropertyName ), GetObjectPathWithoutParams() );
            // An IF guards only the single statement that follows, so the EXEC must stay one
            // statement directly after this line.
            sb.AppendLine();
         }
         sb.AppendFormat( "EXEC [{0}].[sp_addextendedproperty] @name = N'{1}', @value = N'{2}'{3}", ScriptUtils.SysOrDbo( scriptOptions ), DoeUtils.DuplicateQuotas( PropertyName ), DoeUtils.DuplicateQuotas( PropertyValue ), GetObjectPath() );
         // The terminator and batch separator come after the guarded EXEC, which keeps the IF and
         // its statement in one batch.
         ScriptUtils.AppendSemicolumnAndGo( sb, _scriptOptions );
         return sb.ToString();
      }

      /// <summary>
      /// Generates add extended props script
      /// </summary>
      /// <param name="PropertyName">The extended property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <param name="conn">The database connection</param>
      /// <returns>The string of the generated script</returns>
      /// <seealso cref="ExtendedPropsObjectInfo.AddScript(string, string, ScriptOptions)"/>
      [DoNotUse( "Use AddScript(string, string, ScriptOptions) instead" )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      public string AddScript( string PropertyName, string PropertyValue, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         if( _scriptOptions.CheckForExistenceEnabled )
         {
            sb.AppendFormat( "IF NOT EXISTS (SELECT * FROM ::fn_listextendedproperty(N'{0}'{1}))", DoeUtils.DuplicateQuotas( PropertyName ), GetObjectPathWithoutParams() );
            sb.AppendLine();
         }
         // Same output as the ScriptOptions overload, except the procedure prefix is chosen from
         // the connection.
         sb.Append( GenerateAddStatement( PropertyName, PropertyValue, conn ) );
         ScriptUtils.AppendSemicolumnAndGo( sb, _scriptOptions );
         return sb.ToString();
      }

      /// <summary>
      /// Generates the script for the add extended props sp call
      /// </summary>
      /// <param name="conn">The database connection</param>
      /// <param name="Property">Extended props param value</param>
      /// <returns>Generated script</returns>
      /// <remarks>The generated script includes Create statements, Comment statements</remarks>
      public string AddScript( ExtendedProperty Property, IConnection conn )
      {
         // Uses the IConnection overload, so the existence guard still depends on this instance's
         // ScriptOptions.
         return this.AddScript( Property.Name, Property.Value, conn );

      }

      /// <summary>
      /// Genrates update extended props script
      /// </summary>
      /// <param name="conn">The database connection</param>
      /// <param name="PropertyName">The extended property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <returns>The string of the generated script</returns>
      public string UpdateScript( string PropertyName, string PropertyValue, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         // No existence guard is added. The update call expects the property to exist already.
         sb.Append( GenerateUpdateStatement( PropertyName, PropertyValue, conn ) );
         ScriptUtils.AppendSemicolumnAndGo( sb, _scriptOptions );
         return sb.ToString();
      }

      /// <summary>
      /// Generates the script for the update extended props sp call
      /// </summary>
      /// <param name="conn">The database connection</param>
      /// <param name="Property">Extended props param value</param>
      /// <returns>Generated script</returns>
      public string UpdateScript( ExtendedProperty Property, IConnection conn )
      {
         return this.UpdateScript( Property.Name, Property.Value, conn );
      }

      /// <summary>
      /// Genrates drop extended props script
      /// </summary>
      /// <param name="conn">The database connection</param>
      /// <param name="PropertyName">The extended property name</param>
      /// <returns>The string of the generated script</returns>
      public string DropScript( string PropertyName, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         // No existence guard is added. The drop call expects the property to exist already.
         sb.Append( GenerateDropStatement( PropertyName, conn ) );
         ScriptUtils.AppendSemicolumnAndGo( sb, _scriptOptions );
         return sb.ToString();
      }

      /// <summary>
      /// Generates the script for the drop extended props sp call
      /// </summary>
      /// <param name="conn">The database connection</param>
      /// <param name="Property">Extended props param value</param>
      /// <returns>Generated script</returns>
      public string DropScript( ExtendedProperty Property, IConnection conn )
      {
         // Drops by InitialName rather than Name.
         return this.DropScript( Property.InitialName, conn );
      }

      /// <summary>
      /// Generate script for the update extended props sp call
      /// </summary>
      /// <param name="PropertyName">The extendend property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <param name="conn">The database connection</param>
      /// <returns>The string of the generated script</returns>
      private string GenerateUpdateStatement( string PropertyName, string PropertyValue, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         // The procedure prefix comes from ScriptUtils.SysOrDbo for this connection. Values are
         // quote-duplicated before being embedded.
         sb.AppendFormat( "EXEC [{0}].[sp_updateextendedproperty] @name = N'{1}', @value = N'{2}'{3}", ScriptUtils.SysOrDbo( conn ), DoeUtils.DuplicateQuotas( PropertyName ), DoeUtils.DuplicateQuotas( PropertyValue ), GetObjectPath() );

         return sb.ToString();
      }

      /// <summary>
      /// Generate script for the drop extended props sp call
      /// </summary>
      /// <param name="PropertyName">The extendend property name</param>
      /// <param name="conn">The database connection</param>
      /// <returns>The string of the generated script</returns>
      private string GenerateDropStatement( string PropertyName, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         sb.AppendFormat( "EXEC [{0}].[sp_dropextendedproperty] @name = N'{1}'{2}", ScriptUtils.SysOrDbo( conn ), DoeUtils.DuplicateQuotas( PropertyName ), GetObjectPath() );

         return sb.ToString();
      }

      /// <summary>
      /// Generate script for the add extended props sp call
      /// </summary>
      /// <param name="PropertyName">The extendend property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <param name="conn">The database connection</param>
      /// <returns>The string of the generated script</returns>
      private string GenerateAddStatement( string PropertyName, string PropertyValue, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         sb.AppendFormat( "EXEC [{0}].[sp_addextendedproperty] @name = N'{1}', @value = N'{2}'{3}", ScriptUtils.SysOrDbo( conn ), DoeUtils.DuplicateQuotas( PropertyName ), DoeUtils.DuplicateQuotas( PropertyValue ), GetObjectPath() );

         return sb.ToString();
      }

      /// <summary>
      /// Generates the script for the drop/create extended props sp call
      /// </summary>
      /// <param name="PropertyName">The extendend property name</param>
      /// <param name="PropertyValue">The extended property value</param>
      /// <param name="conn">The database connection</param>
      /// <returns>The string of the generated script</returns>
      /// <remarks>The generated script includes Create statements, Comment statements</remarks>
      public string DropCreateScript( string PropertyName, string PropertyValue, IConnection conn )
      {
         StringBuilder sb = new StringBuilder();
         // Updates the property if it exists and adds it otherwise. The EXISTS check and both
         // calls use the same name and path, so they refer to the same property.
         sb.AppendFormat( "IF EXISTS (SELECT * FROM ::fn_listextendedproperty(N'{0}'{1}))", DoeUtils.DuplicateQuotas( PropertyName ), GetObjectPathWithoutParams() );
         sb.AppendLine();
         sb.Append( GenerateUpdateStatement( PropertyName, PropertyValue, conn ) );
         // Only AppendSemicolumn is used here, never the GO variant. A batch separator between IF
         // and ELSE would split the statement. Any GO must be added after this script by the
         // caller.
         ScriptUtils.AppendSemicolumn( sb, _scriptOptions );
         sb.AppendLine( "ELSE" );
         sb.Append( GenerateAddStatement( PropertyName, PropertyValue, conn ) );
         // The script ends without a batch separator even when the options request one.
         ScriptUtils.AppendSemicolumn( sb, _scriptOptions );
         return sb.ToString();
      }
      #endregion
   }
}
