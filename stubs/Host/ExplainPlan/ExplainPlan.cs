// Stand-in for the host's execution-plan records.
using System.Data;

namespace Quest.Toad.ExplainPlan
{
	/// <summary>An actual execution plan collected after a statement ran.</summary>
	public class ActualPlanData
	{
		public ActualPlanData(string xml, DataTable table, string sql, double totalCost)
		{
			Xml = xml;
			Table = table;
			Sql = sql;
			TotalCost = totalCost;
		}

		public string Xml { get; private set; }
		public DataTable Table { get; private set; }
		public string Sql { get; private set; }
		public double TotalCost { get; private set; }
	}
}
