/*
 * Browser node for one system data type, named from the location's object part, with a single
 * properties child and a description of the form System Data Type schema.name.
 */
namespace Quest.Toad.SqlServer.Trl.SystemDataTypes
{
	using Quest.Toad.Db;
	using Quest.Toad.Trl;

	using Quest.Toad.SqlServer.LiveCache;

	/// <since>4.0</since>
	public sealed class SysDatatypeTrl : LhsObjectTrl
	{
		public SysDatatypeTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.Name = this.Parser.DatabaseObject;
		}

		protected override TrlCollection GetListOfTrls()
		{
			return new TrlCollection(new ITrl[] { new SysDatatypePropertiesTrl(this.Location + "/PROPERTIES", this.Connection) });
		}

		protected override int GetImageIndex()
		{
			return 93;
		}

		#region ITrl Members

		/// <since>4.0</since>
		public override string Description
		{
			get
			{
				return Common.Strings.GetLocalizedName("{0} {1}.{2}", Common.Strings.GetLocalizedName("System Data Type"), this.Parser.Schema, this.Parser.DatabaseObject);
			}
			// The setter ignores its value, so the description always follows the location.
			set
			{
			}
		}
		#endregion
	}
}
