using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Credentials
{
  /// <summary>
  /// One server credential. The credential name is carried in the locator's Schema part; its
  /// pages are the properties and the script.
  /// </summary>
  public sealed class CredentialTrl : LhsObjectTrl, ITrlDrop
  {
    #region constructor
    public CredentialTrl( string trl, IConnection conn )
      : base( trl, conn )
    {
      this.Name = this.Parser.Schema;
    }
    #endregion

    #region overrides
    protected override TrlCollection GetListOfTrls()
    {
      TrlCollection list = new TrlCollection();
      list.Add( new CredentialPropertiesTrl( this.Location + "/PROPERTIES", this.Connection ) );
      list.Add( new CredentialObjectScriptTrl( this.Location + "/SCRIPT", this.Connection ) );
      return list;
    }

    protected override int GetImageIndex()
    {
      // The same image as the credential list.
      return 441;
    }

    /// <summary>
    /// Credentials belong to the server, not to a schema.
    /// </summary>
    public override bool InSchema
    {
      get { return false; }
    }

    public override string Description
    {
      get
      {
        return Strings.GetLocalizedName( "{0} {1}", Strings.GetLocalizedName( "Credential" ), this.Name );
      }
      set { }
    }
    #endregion

    #region ITrlDrop Members
    /// <summary>
    /// Credentials live in master; closing brackets in the name are doubled to keep it inside the
    /// quoted identifier.
    /// </summary>
    string ITrlDrop.GetDropSql( object options )
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine( "USE [master];" );
      sb.AppendFormat( "DROP CREDENTIAL [{0}];", this.Parser.Schema.Replace( "]", "]]" ) );
      sb.AppendLine();
      return sb.ToString();
    }

    public ITrl[] GetDropExtraTrls( object options )
    {
      // Nothing else has to be dropped with a credential.
      return null;
    }
    #endregion

    #region static methods
    /// <summary>
    /// The locator is the connection's TRL with type CREDENTIAL and the credential name in
    /// Schema.
    /// </summary>
    public static string GetTrlLocation( IConnection iconnection, string credentialName )
    {
      return new TrlParser( iconnection.TypeTrl ) { Type = "CREDENTIAL", Schema = credentialName }.Trl;
    }

    public static CredentialTrl GetTrl( IConnection iconnection, string credentialName )
    {
      return new CredentialTrl( GetTrlLocation( iconnection, credentialName ), iconnection );
    }
    #endregion
  }
}
