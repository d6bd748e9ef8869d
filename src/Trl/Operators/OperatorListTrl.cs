/*
 * Lists SQL Agent operators. Init must run first to build the static query that each constructor
 * assigns as its Sql. GetOperatorListTrl derives the list trl from the connection's TypeTrl, with
 * type OPERATOR. Each result row becomes an OperatorTrl whose Schema part is the operator's name,
 * and Names reads that same column from every loaded row. The remaining members supply fixed
 * image, help and parent values.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Trl.Operators
{
	/// <summary>
	/// Summary description for OperatorListTrl.
	/// </summary>
    public sealed class OperatorListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
	    static private Sql operatorListSql;

	    public OperatorListTrl(string trl, IConnection conn) : base(trl, conn)
	    {
		    // operatorListSql stays null until Init has run.
		    Sql = operatorListSql;
	    }

	    public override string Name
	    {
		    get
		    {
			    return Strings.GetLocalizedName("Operators");
		    }
	    }

	    protected override ITrl CreateTrl(FastRow row)
	    {
		    TrlParser	p = new TrlParser(this);
		    // The parser starts from this list's trl, so the child trl differs from it only in its
		    // Schema part, which is set to the operator name.
		    p.Schema	= (string)row["Name"];
		    return
				new OperatorTrl
					(
					p.Trl
					,  Connection
					,  DoeUtils.ReadSqlBooleanField(row, "Enabled")
					);
	    }


		protected override string FilterString
		{
			get
			{
				return "WHERE";
			}
		}

        public int ImageIndex
        {
            get { return 125; }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
        }

        public int StateImageIndex
        {
            get 
            {
                return -1;
            }
        }

        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            get
            {
                return Strings.GetLocalizedName("Agent");
            }
        }

        public string SubFolder
        {
            get { return null; }
        }

		public string HelpTopic
		{
			get { return "1"; }
		}
		public string HelpFile
		{
			get { return "JobScheduler.chm"; }
		}

		public List<string> Names
		{
			get
			{
				// Capacity is preset to the row count, and names come from the rows currently in
				// FastTable.
				var rval = new List<string>(FastTable.Rows.Count);
				foreach (FastRow row in FastTable.Rows)
					rval.Add((string)row["Name"]);

				return rval;
			}
		}

	    public static void Init()
	    {
		    operatorListSql = new Sql(typeof(OperatorListTrl), "ListOperators", "List SQL Agent Operators", Query.Operators.OperatorList, "SqlServer", "8.0");
	    }

	    public static OperatorListTrl GetOperatorListTrl(IConnection connection)
	    {
		    TrlParser p = new TrlParser(connection.TypeTrl);
		    p.Type = "OPERATOR";
		    return new OperatorListTrl(p.Trl, connection);
	    }
    }
}
