/*
 * Represents a single symmetric key in a database. It supplies the key's child views, its
 * description, its script source and its drop statement. Static helpers build the trl locator
 * string for a key and construct an instance from it. The database master key is recognised by
 * name so that dropping it gives a different statement.
 */
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
	/// <summary>
	/// Summary description for SymmetricKeyTrl.
	/// </summary>
	internal sealed class SymmetricKeyTrl : LhsObjectTrl, ITrlDrop, ITrlSource
	{
		/// <summary>
		/// This name marks the database master key, which GetDropSql drops with DROP MASTER KEY
		/// instead of DROP SYMMETRIC KEY.
		/// </summary>
		private readonly string databaseMasterKeyName = "##MS_DatabaseMasterKey##";

		public SymmetricKeyTrl( string trl, IConnection conn ) : base( trl, conn )
		{
			Name = Parser.DatabaseObject;
		}

		protected override TrlCollection GetListOfTrls()
		{
			// The child trls are addressed by appending a fixed suffix to this key's Location, for
			// example Location + "/GRANTS".
			TrlCollection list = new TrlCollection();

			list.Add( new SymmetricKeyPropsTrl( Location + "/PROPERTIES", this.Connection ) );
			list.Add( new SymmetricKeyEncryptTrl( Location + "/ENCRYPTIONS", this.Connection ) );
			list.Add( new SymmetricKeyGrantsTrl( Location + "/GRANTS", this.Connection ) );
			list.Add( new SymmetricKeyObjectScriptTrl( Location + "/SCRIPT", this.Connection ) );

			return ( list );
		}

		protected override int GetImageIndex()
		{
			return ( 439 );
		}

		#region PROPERTIES
		
		#region Description
		public override string Description
		{
			get
			{
				return 	Strings.GetLocalizedName("{0} {1}.{2}", Strings.GetLocalizedName("Symmetric Key"), Parser.Schema, Parser.DatabaseObject);
			}
			// The setter is empty, so assignments are ignored and the description is always built
			// from the parser.
			set
			{}
		}
		#endregion

		#region Source
		public string Source
		{
			get
			{
				// Source and RecreateSource get their scripts from the same script trl, but with
				// different script options.
				return SymmetricKeyObjectScriptTrl.GetSymmetricKeyObjectScriptTrl( Location, Connection).GetScript( ScriptOptions.GetScriptOptionsForSource(this) );
			}
		}
		#endregion

		#region Recreate Source
		public string RecreateSource
		{
			get { return SymmetricKeyObjectScriptTrl.GetSymmetricKeyObjectScriptTrl( Location, Connection).GetScript(ScriptOptions.ScriptOptionsForRecreateSource); }
		}
		#endregion

		#endregion

		#region ITrlDrop Members

		string ITrlDrop.GetDropSql( object options )
		{
			// The name is compared with CompareTo, and a result of 0 counts as a match.
			if (this.Name.CompareTo(databaseMasterKeyName) == 0)
			{
				return "DROP MASTER KEY;";
			}

			// Any ']' in the name is doubled before the name is wrapped in brackets. For example,
			// a key named a]b gives DROP SYMMETRIC KEY [a]]b];
			return "DROP SYMMETRIC KEY [" + this.Name.Replace("]", "]]") + "];";
		}

		public ITrl[] GetDropExtraTrls( object options )
		{
			return null;
		}

		#endregion

		public static string GetTrlLocator

			( IConnection iconnection, string databaseName, string symmetricKeyName )
		{
			TrlParser parser = TrlHelper.GetParser( iconnection,
				databaseName, symmetricKeyName );

			// Setting Type is what makes the parser produce a symmetric-key locator.
			parser.Type = "SYMMETRICKEY";

		    return parser.Trl;
		}


		public static SymmetricKeyTrl GetTrl( IConnection iconnection,
			string databaseName, string symmetricKeyName )
		{
			string defaultTrl = GetTrlLocator( iconnection,
				databaseName, symmetricKeyName );
			SymmetricKeyTrl symmetricKeyTrl = new SymmetricKeyTrl(defaultTrl, iconnection);
			return symmetricKeyTrl;
		}
	}
}
