/*
 * Lists tape backup devices for the database named in the Trl parser's Schema field, which is
 * passed to the query as @DatabaseName. Init registers only a version 8.0 statement. Each result
 * row becomes a BackupDeviceTrl, and results are cached in a DBObjectLiveCache.
 */
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.BackupDevice
{
   public sealed class BackupDevicesTapeListTrl : SqlTrl
   {
      #region Constructor and Destructor
      public BackupDevicesTapeListTrl( string uri, IConnection conn )
         : base( uri, conn )
      {
         Sql = sqlStatement;

         Parameters = new object[] {
            new SqlParameter( "@DatabaseName", this.Parser.Schema ) };
      }
      #endregion

      #region Static Methods
      public static void Init()
      {
         sqlStatement.Add( Query.BackupDevice.BackupDevicesTapeList, "SqlServer", "8.0" );
      }
      #endregion

      #region Overrides
      protected override ITrl CreateTrl( Quest.FastData.FastRow row )
      {
         // Copies this Trl's path into a new parser and replaces only the object name, using the
         // row's first column.
         return new BackupDeviceTrl( new TrlParser( this )
         { DatabaseObject = row[ 0 ].ToString() }.Trl, this.Connection );
      }
      #endregion

      #region Properties
      /// <summary>
      /// True when the loaded table has at least one row, false when it has none.
      /// </summary>
      public bool ExistTapes
      {
         get
         {
            if( FastTable.Rows.Count == 0 )
               return false;
            return true;
         }
      }
      #endregion

      #region Data Members
      private static Sql sqlStatement = new Sql( typeof( BackupDevicesTapeListTrl ),
         "LoadTapeList", "Load tape list" );
      #endregion
      protected override object EncapsulateData( object data )
      {
         return new DBObjectLiveCache( this, data );
      }
   }
}
