/*
 * Reads one credential's properties through a version-selected query and exposes them as typed
 * properties. Init registers a 9.0 query and a 10.0 query under one Sql object, and the
 * constructor binds it to the credential name from the path's Schema segment. After the query, the
 * handler relabels the returned columns and then defers to the base handler. Each property getter
 * calls getProperties when properties is still null, then casts the named column; ProviderName is
 * read only on major version 10 or later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using System.Data.SqlClient;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Credentials
{
  public sealed class CredentialPropertiesTrl : BaseObjPropertiesTrl
  {
    #region Members
    private static Sql credentialPropertiesSql = null;
    #endregion

    #region constructor
    public CredentialPropertiesTrl( string trl, IConnection conn )
      : base( trl, conn )
    {
      this.HelpFile = "TS20.chm";
      this.HelpTopic = @"Credentials\Define_Credential_Properties.htm";
      this.Name = Strings.GetLocalizedName("Properties");
      this.Sql = credentialPropertiesSql;
      // Only @Name is bound, and its value comes from the path's Schema segment.
      this.Parameters = new object[] { new SqlParameter( "@Name", this.Parser.Schema ) };
    }
    #endregion

    #region protected methods
    override protected void QueryDone_EventHandler( Object sender, EventArgs e )
    {
      // Both the relabeling and the base handler run only when at least one row came back, so an
      // empty result skips both.
      if( this.FastTable != null && 
        this.FastTable.Columns.Count > 0 &&
        this.FastTable.Rows.Count > 0 )
      {
        this.FastTable.BeginLoadData();
        FastUtil.RenameCaption( this.FastTable, "CredentialID", Global.GetString( typeof( CredentialPropertiesTrl ), "ID" ) );
        FastUtil.RenameCaption( this.FastTable, "Name", Global.GetString( typeof( CredentialPropertiesTrl ), "Name" ) );
        FastUtil.RenameCaption( this.FastTable, "CredentialIdentity", Global.GetString( typeof( CredentialPropertiesTrl ), "Identity" ) );
        FastUtil.RenameCaption( this.FastTable, "DateCreated", Global.GetString( typeof( CredentialPropertiesTrl ), "Creation date" ) );
        FastUtil.RenameCaption( this.FastTable, "DateModified", Global.GetString( typeof( CredentialPropertiesTrl ), "Modification date" ) );
        // ProviderName is relabeled only from major version 10 up, the version the second query is
        // registered for in Init; a 9.x server skips it.
        if( this.Connection.Version.Major >= 10 )
        {
          FastUtil.RenameCaption( this.FastTable, "ProviderName", Global.GetString( typeof( CredentialPropertiesTrl ), "Provider name" ) );
        }
        
        this.FastTable.EndLoadData();
        base.QueryDone_EventHandler( sender, e );
      }
    }
    #endregion
    
    #region properties
    public Int32 ID
    {
      get
      {
        // Properties are loaded on first access and reused by later getters; the (Int32) unboxing
        // throws if the cell holds anything but an Int32.
        if( properties == null )
        {
          getProperties();
        }
        return (Int32) properties[ "CredentialID" ];
      }
    }

    public String CredentialName
    {
      get
      {
        if( properties == null )
        {
          getProperties();
        }
        return (String) properties[ "Name" ];
      }
    }

    public String CredentialIdentity
    {
      get
      {
        if( properties == null )
        {
          getProperties();
        }
        return (String) properties[ "CredentialIdentity" ];
      }
    }

    public DateTime DateCreated
    {
      get
      {
        if( properties == null )
        {
          getProperties();
        }
        return (DateTime) properties[ "DateCreated" ];
      }
    }

    public DateTime DateModified
    {
      get
      {
        if( properties == null )
        {
          getProperties();
        }
        return (DateTime) properties[ "DateModified" ];
      }
    }

    public String ProviderName
    {
      get
      {
        // Below major version 10 this returns String.Empty without reading or loading properties.
        if( this.Connection.Version.Major >= 10 )
        {
          if( properties == null )
          {
            getProperties();
          }
          return (String) properties[ "ProviderName" ];
        }
        else
        {
          return String.Empty;
        }
      }
    }
    #endregion
    
    #region static methods
    public static void Init()
    {
      // Registers CredentialProperties2005 for 9.0 and adds CredentialProperties2008 for 10.0 on
      // the same Sql object.
      credentialPropertiesSql = new Sql( typeof( CredentialPropertiesTrl ), "CredentialProperties", "List Credential Properties",
        Query.Credentials.CredentialProperties2005, "SqlServer", "9.0" );
      credentialPropertiesSql.Add( Query.Credentials.CredentialProperties2008, "SqlServer", "10.0" );
    }

    public static string GetTrlLocator( IConnection iconnection, string credentialName )
    {
      // Appends /PROPERTIES to the credential's location, so a location L becomes L/PROPERTIES.
      return CredentialTrl.GetTrlLocation( iconnection, credentialName ) + "/PROPERTIES";
    }

    public static CredentialPropertiesTrl GetTrl( IConnection iconnection, string credentialName )
    {
      string loc = GetTrlLocator( iconnection, credentialName );
      return new CredentialPropertiesTrl( loc, iconnection );
    }
    #endregion
  }
}
