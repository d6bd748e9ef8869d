// Stand-in for the host's feature security: the items a platform lets administrators restrict, and the SQL of the restriction table.
using System.Collections.Generic;
using Quest.Toad.Db;

namespace Quest.Toad.Security
{
	/// <summary>An item that can be allowed or denied: its kind ("Browser"), its key, description, caption and group.</summary>
	public class SecurityClass
	{
		public SecurityClass(string type, string name, string description, string caption)
			: this(type, name, description, caption, null)
		{
		}

		public SecurityClass(string type, string name, string description, string caption, string group)
		{
			Type = type;
			Name = name;
			Description = description;
			Caption = caption;
			Group = group;
		}

		public string Type { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string Caption { get; private set; }
		public string Group { get; private set; }

		public override string ToString() { return Type + "." + Name; }
	}

	public class SecurityClassCollection : List<SecurityClass>
	{
	}

	/// <summary>A platform's list of restrictable items.</summary>
	public interface ISecurityProvider
	{
		SecurityClassCollection GetSecurityClasses(string type, IConnection connection);
	}

	/// <summary>The statements over the restriction table, filled per platform.</summary>
	public static class SecurityProviders
	{
		public static readonly Sql CreateSecurityTableSql = new Sql(typeof(SecurityProviders), "CreateSecurityTable", "Create the security table");
		public static readonly Sql FetchSecurityTableSql = new Sql(typeof(SecurityProviders), "FetchSecurityTable", "Read a user's restrictions");
		public static readonly Sql DeleteSecurityTableSql = new Sql(typeof(SecurityProviders), "DeleteSecurityTable", "Delete a user's restrictions");
		public static readonly Sql InsertSecurityTableSql = new Sql(typeof(SecurityProviders), "InsertSecurityTable", "Add a restriction");
	}

	/// <summary>The roles restrictions are given to.</summary>
	public static class RoleSecurityClasses
	{
		public static readonly Sql FetchRoleSql = new Sql(typeof(RoleSecurityClasses), "FetchRole", "List roles");
	}
}
