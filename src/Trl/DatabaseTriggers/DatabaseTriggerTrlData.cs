/*
 * Holds a CLR flag for a trigger, tied to the connection type captured at construction. For a
 * SqlAzure connection IsCLRType reads false, whatever value was stored.
 */
namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
	using System;
	
	using Quest.Toad.Db;

	[Serializable]
	public sealed class DatabaseTriggerTrlData
	{
		string type;

		public DatabaseTriggerTrlData(IConnection conn)
		{
			type = conn.Type;
		}

		bool isCLRType;
		public bool IsCLRType
		{
			get { return (type == "SqlAzure") ? false : isCLRType; }
			set { isCLRType = value; }
		}
	}
}
