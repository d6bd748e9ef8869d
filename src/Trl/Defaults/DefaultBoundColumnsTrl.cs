/*
 * Lists the columns bound to defaults in one database, passing the database name from the parser's
 * Schema field as @DatabaseName. Init registers separate statements for versions 8.0 and 9.0. Both
 * the filter type and the fallback system-object filter are chosen by the connection's major
 * version. Results live in a SqlServerListCache, so a change to the show-system-objects setting
 * invalidates the list, and the next load goes through CreateAdapter with the new setting.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Data;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
   public sealed class DefaultBoundColumnsTrl : Quest.Toad.SqlServer.Trl.LhsListInSchemaSqlTrl
   {
      #region Constructor and Destructor
      public DefaultBoundColumnsTrl( string trl, IConnection conn )
         : base( trl, conn )
      {
         this.Sql = SqlStatementsList;

         Parameters = new object[] {
            new SqlParameter( "@DatabaseName", this.Parser.Schema ) };

      }
      #endregion

      #region Properties
      public override string Name
      {
         get
         {
            return Global.GetString( typeof( DefaultBoundColumnsTrl ), "Database Objects" );
         }
      }
      #endregion

      #region Overridables
      protected override object EncapsulateData( object data )
      {
         return new SqlServerListCache( this, data );
      }

      /// <summary>
      /// A filter that actually filters is passed through unchanged. A fixed filter that excludes
      /// system objects is substituted only when there is no filter, or it is unfiltered, and
      /// system objects are hidden.
      /// </summary>
      protected override Quest.Toad.Db.ToadDataAdapter CreateAdapter( IDbConnection connection, FilterInfo filterInfo, bool countOnly )
      {
         if( filterInfo == null || filterInfo.Unfiltered )
         {
            if( !SqlServerSettings.Instance.ShowSystemObjects )
            {
               SimpleFilterInfo actualFilerInfo = null;

               // Major version 9 or higher uses the 2005 system-object filter and lower versions
               // use the 2K one; for example, a version 10 server gets SysObject2005FilterInfo.
               if( this.Connection.Version.Major >= 9 )
                  actualFilerInfo = new SysObject2005FilterInfo() { ShowSystemObjects = false };
               else
                  actualFilerInfo = new SysObject2KFilterInfo() { ShowSystemObjects = false };

               actualFilerInfo.CriteriaType =
                  Quest.Toad.Filter.FilterCriteriaType.None | Quest.Toad.Filter.FilterCriteriaType.Equals;
               filterInfo = new FixedFilterInfo(
                  actualFilerInfo );
            }
         }
         return base.CreateAdapter( connection, filterInfo, countOnly );
      }
      #endregion

      #region Static Methods
      public static ITrl CreateTrl( ITrl itrl )
      {
         // The new location is the given Trl's location plus /DefaultBoundColumnsTrl, on the same
         // connection.
         return new DefaultBoundColumnsTrl( itrl.Location + "/" + typeof( DefaultBoundColumnsTrl ).Name, itrl.Connection );
      }

      public override Type FilterInfoType
      {
         get
         {
            if( this.Connection.Version.Major >= 9 )
               return typeof( DBObjectName2005FilterInfo );
            else
               return typeof( DBObjectName2KFilterInfo );
         }
      }

      public static void Init()
      {
         SqlStatementsList.Add( Query.Defaults.DefaultBoundColumns2K, "SqlServer", "8.0" );
         SqlStatementsList.Add( Query.Defaults.DefaultBoundColumns2005, "SqlServer", "9.0" );
      }

      public static DefaultBoundColumnsTrl GetDefaultBoundColumnsTrl( IConnection connection, string databaseName )
      {
         TrlParser parser = TrlHelper.GetParser( connection, databaseName );

         // Type and object are both set to DEFAULT before the class name is appended to the
         // location.
         parser.Type = "DEFAULT";
         parser.DatabaseObject = "DEFAULT";
         DefaultBoundColumnsTrl trl = new DefaultBoundColumnsTrl( parser.Trl + "/" + typeof( DefaultBoundColumnsTrl ).Name, connection );

         return trl;
      }
      #endregion

      #region Data Members
      private static Sql SqlStatementsList = new Sql( typeof( DefaultBoundColumnsTrl ),
         "DefaultBoundColumnsTrl", "List of columns bound to default." );
      #endregion
   }
}
