/*
 * Shows the permissions granted on one assembly in a grid. The constructor binds the static query
 * from Init to the database and assembly names in its path, and it subscribes to QueryDone. When
 * the query finishes, the handler hides the raw code columns and inserts readable text and
 * checkbox columns beside them. It then fills those columns row by row and starts live-cache
 * listening. EncapsulateData wraps the loaded data in a DBObjectLiveCacheWithListener, which is
 * the type the handler later looks for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Common;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
  internal sealed class AssemblyGrantsTrl : ShowTrl
  {
    #region Members
    private static Sql assemblyGrantsSql = null;
    #endregion

    #region constructor
    public AssemblyGrantsTrl( string trl, IConnection conn )
      : base( trl, conn, new ShowTrlCallback( CreateControl ) )
    {
      this.HelpFile = "TS20.chm";
      this.HelpTopic = @"Assemblies\Assemblies.htm";
      this.Name = Strings.GetLocalizedName("Permissions");
      this.Sql = assemblyGrantsSql;
      // The Schema segment supplies @DatabaseName and DatabaseObject supplies @Name.
      this.Parameters = new object[] { 
        new SqlParameter( "@DatabaseName", this.Parser.Schema ),
        new SqlParameter( "@Name", this.Parser.DatabaseObject ) };
      QueryDone += new EventHandler( QueryDone_EventHandler );
    }
    #endregion

    #region protected methods
    private void QueryDone_EventHandler( Object sender, EventArgs e )
    {
      // All reshaping is skipped when no table or no columns came back, so the column lookups
      // below only run on a real result.
      if( this.FastTable != null && this.FastTable.Columns.Count > 0 )
      {
        FastUtil.RenameCaption( this.FastTable, "Grantor", Global.GetString( typeof( AssemblyGrantsTrl ), "Grantor" ) );
        FastUtil.RenameCaption( this.FastTable, "Grantee", Global.GetString( typeof( AssemblyGrantsTrl ), "Grantee" ) );
        FastUtil.HideColumn( this.FastTable, "GranteeType" );
        FastUtil.HideColumn( this.FastTable, "Privilege" );
        // Inserting at ++idx places the new column right after the hidden source column; for
        // example, if Privilege is at index 3, PrivilegeStr lands at 4.
        int idx = this.FastTable.Columns.IndexOf( "Privilege" );
        this.FastTable.Columns.Insert( ++idx, new FastColumn( "PrivilegeStr", typeof( String ) ) );
        FastUtil.RenameCaption( this.FastTable, "PrivilegeStr", Global.GetString( typeof( AssemblyGrantsTrl ), "Privilege" ) );
        FastUtil.HideColumn( this.FastTable, "PermissionState" );
        // Grant, With Grant and Deny each go in at the next index, so they follow PermissionState
        // in that order; if PermissionState is at 5, they land at 6, 7 and 8.
        idx = this.FastTable.Columns.IndexOf( "PermissionState" );
        this.FastTable.Columns.Insert( ++idx, new FastColumn( "Grant", typeof( Boolean ) ) );
        FastUtil.RenameCaption( this.FastTable, "Grant", Global.GetString( typeof( AssemblyGrantsTrl ), "Grant" ) );
        this.FastTable.Columns.Insert( ++idx, new FastColumn( "With Grant", typeof( Boolean ) ) );
        FastUtil.RenameCaption( this.FastTable, "With Grant", Global.GetString( typeof( AssemblyGrantsTrl ), "With Grant" ) );
        this.FastTable.Columns.Insert( ++idx, new FastColumn( "Deny", typeof( Boolean ) ) );
        FastUtil.RenameCaption( this.FastTable, "Deny", Global.GetString( typeof( AssemblyGrantsTrl ), "Deny" ) );

        // Each derived cell is computed from a hidden raw column; the string casts throw if
        // Privilege or PermissionState holds another type.
        foreach( FastRow row in this.FastTable.Rows )
        {
          row[ "PrivilegeStr" ] = Quest.Toad.SqlServer.Common.Utils.GetPermissionName( (string) row[ "Privilege" ], this );
          row[ "Grant" ] = Quest.Toad.SqlServer.Common.Utils.GetGrantState( (string) row[ "PermissionState" ] );
          row[ "With Grant" ] = Quest.Toad.SqlServer.Common.Utils.GetWithGrantState( (string) row[ "PermissionState" ] );
          row[ "Deny" ] = Quest.Toad.SqlServer.Common.Utils.GetDenyState( (string) row[ "PermissionState" ] );
        }

        //Live Cache support
        DBObjectLiveCacheWithListener cache = GetLiveCache() as DBObjectLiveCacheWithListener;
        // Listening starts only when the live cache is the listener type that EncapsulateData
        // creates; any other cache is left as it is.
        if( cache != null )
        {
          List<string> paths = Quest.Toad.SqlServer.Common.Utils.CommonListenPaths( this.Connection );
          cache.StartListen(paths.ToArray(), this.Location);
        }
      }
    }
    
    protected override object EncapsulateData(object data)
    {
      return new DBObjectLiveCacheWithListener( this, data );
    }
    #endregion

    #region Internal methods
    public static Control CreateControl( ShowTrl trl, Control oldControl )
    {
      // Gets the grid from BaseGridViewControl.CheckControl, given the previous control, and then
      // binds it to this trl.
      BaseGridViewControl c = BaseGridViewControl.CheckControl( trl, oldControl, null );
      c.Trl = trl;
      return c;
    }

    public static void Init()
    {
      // Registers the AssemblyGrants query for SqlServer 9.0 only; constructors copy whatever this
      // field holds, so Init must run first.
      assemblyGrantsSql = new Sql( typeof( AssemblyGrantsTrl ), "AssemblyGrants", "List Assembly Grants", 
        Query.Assemblies.AssemblyGrants2005, "SqlServer", "9.0" );
    }
    #endregion
  }
}
