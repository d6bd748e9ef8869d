/*
 * Represents one linked server, named by the schema part of its location. Its children are a
 * properties node, the server's database list and a script node. The script Trl also supplies
 * Source and RecreateSource, using different script options. Dropping it produces an sp_dropserver
 * call that also removes the server's logins.
 */
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
	public sealed class LinkedServerTrl : LhsObjectTrl, ITrlSource, ITrlDrop
	{
		public LinkedServerTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// The schema component of the location holds the linked server's name.
			this.Name = Parser.Schema;
		}

		protected override TrlCollection GetListOfTrls()
		{
			TrlCollection trls = new TrlCollection();

			trls.Add(new LinkedServerPropertiesTrl(this.Location + "/PROPERTIES", this.Connection));
			trls.Add(LinkedServerDatabaseListTrl.GetLinkedServerDatabaseListTrl(Parser.Schema, this.Connection));
			trls.Add(new LinkedServerObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));

			return trls;
		}

		protected override int GetImageIndex()
		{
			return 716;
		}

		#region IRunTrl

		public override string Description
		{
			get { return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Linked Server"), Parser.Schema); }
			// Assigned values are discarded.
			set { return; }
		}

		public override bool InSchema
		{
			get
			{
				return false;
			}
		}

		#endregion IRunTrl

		#region ITrlSource

		public string Source
		{
			get
			{
				return LinkedServerObjectScriptTrl.GetLinkedServerObjectScriptTrl(
					this.Location, this.Connection).GetScript(Doe.Base.ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				return LinkedServerObjectScriptTrl.GetLinkedServerObjectScriptTrl(this.Location, this.Connection).GetScript(Doe.Base.ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}
		#endregion

		#region ITrlDrop

		string ITrlDrop.GetDropSql(object options)
		{
			// Single quotes are doubled so the name stays inside the N'...' literal; for example,
			// a'b becomes a''b.
			return
				"EXEC master.dbo.sp_dropserver @server = N'" + Parser.Schema.Replace("'", "''") + "', @droplogins = 'droplogins';";
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			// Nothing else needs dropping along with the server.
			return null;
		}
		#endregion
	}
}
