/*
 * Shows the server roles of one login in a grid. The constructor binds the static query from Init
 * to the login name in the path's Schema segment, and it subscribes to QueryDone. The handler adds
 * a leading image column, hides IsFixedRole, and picks each row's image from that flag.
 * ServerRoles collects the Name column of the loaded rows. GetTrlLocation builds the path from
 * which this type reads its login name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.Logins
{
  public sealed class LoginServerRolesTrl : ShowTrl
  {
    #region Members
    private static Sql loginServerRolesSql = null;
    #endregion


    #region constructor
    public LoginServerRolesTrl( string trl, IConnection conn )
      : base( trl, conn, new ShowTrlCallback( CreateControl ) )
    {
      this.HelpFile = "TS20.chm";
      this.HelpTopic = @"Logins\Define_Login_Properties.htm";
      this.Name = Strings.GetLocalizedName("Server Roles");
      this.Sql = loginServerRolesSql;
      this.Parameters = new object[] { new SqlParameter( "@LoginName", this.Parser.Schema ) };
      QueryDone += new EventHandler( QueryDone_EventHandler );
    }
    #endregion
    
    #region EventHandlers
    private void QueryDone_EventHandler( Object sender, EventArgs e )
    {
      if( this.FastTable != null && this.FastTable.Columns.Count > 0 )
      {
        this.FastTable.BeginLoadData();
        // The image column is inserted at index 0 so it comes first, and its caption is a single
        // space.
        this.FastTable.Columns.Insert( 0, new FastColumn( "SpecialImageIndexColumn", typeof( Int32 ) ) );
        FastUtil.RenameCaption( this.FastTable, "SpecialImageIndexColumn", " " );
        FastUtil.HideColumn( this.FastTable, "IsFixedRole" );
        FastUtil.RenameCaption( this.FastTable, ConstStrings.SqlTrlColumnName_Name, Global.GetString( typeof( LoginServerRolesTrl ), "Role" ) );
        
        foreach( FastRow Row in this.FastTable.Rows )
        {
          // A null flag counts as 0; otherwise the cell's text is parsed, so a non-integer value
          // throws. A flag of 1 picks image 104, and any other value, such as 0 or 2, picks 775.
          int isFixedRole = Row[ "IsFixedRole" ] == null ? 0 : Int32.Parse( Row[ "IsFixedRole" ].ToString() );
          Row[ "SpecialImageIndexColumn" ] = ( isFixedRole == 1 ) ? 104 : 775;
        }

        this.FastTable.EndLoadData();
      }
    }
    #endregion

    #region properties
    public List<string> ServerRoles
    {
      get
      {
        List<string> serverRoles = new List<string>();
        // This reads FastTable directly, so the query must have run first; a null table throws.
        foreach( FastRow row in FastTable.Rows )
        {
          serverRoles.Add( (string) row[ ConstStrings.SqlTrlColumnName_Name ] );
        }
        return serverRoles;
      }
    }
    #endregion
    
    #region Internal methods
    public static Control CreateControl( ShowTrl trl, Control oldControl )
    {
      BaseGridViewControl c = BaseGridViewControl.CheckControl( trl, oldControl, null );
      c.Trl = trl;
      return c;
    }

    public static void Init()
    {
      // Three versions are registered on one Sql object: the 2K query for 8.0, 2005 for 9.0 and
      // 2012 for 11.0.
      loginServerRolesSql = new Sql( typeof( LoginServerRolesTrl ), "LoginServerRoles", "List Login Server Roles",
        Query.Logins.LoginServerRoles2K, "SqlServer", "8.0" );
      loginServerRolesSql.Add( Query.Logins.LoginServerRoles2005, "SqlServer", "9.0" );
      loginServerRolesSql.Add( Query.Logins.LoginServerRoles2012, "SqlServer", "11.0" );
    }

    public static LoginServerRolesTrl GetTrl( IConnection iconnection, string loginName )
    {
      string loc = GetTrlLocation( iconnection, loginName );
      return new LoginServerRolesTrl( loc, iconnection );
    }

    /// <summary>
    /// Type is set to LOGIN, Schema holds the login name and DatabaseObject holds SERVERROLES; the
    /// constructor later reads the login name back from Schema.
    /// </summary>
    public static string GetTrlLocation( IConnection iconnection, string loginName )
    {
      TrlParser tp = new TrlParser( iconnection.TypeTrl );
      tp.Type = "LOGIN";
      tp.Schema = loginName;
      tp.DatabaseObject = "SERVERROLES";
      return tp.Trl;
    }
    #endregion
  }
}
