/*
 * Reads the check constraints of a user-defined function through a version-specific query and
 * returns them as CheckConstraint objects with their outer parentheses removed. The constructor
 * binds the database, owner and function name from the TRL location. The CheckConstraints property
 * reads the loaded FastTable, so the query data has to be present before the property is used.
 */
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Util;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Common.CheckConstraints;
using System.Text.RegularExpressions;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    internal sealed class UdfCheckConstraintsTrl : SSSqlTrl
    {
        /// <summary>
        /// Cleared and refilled on each CheckConstraints read, which returns this same list
        /// instance every time.
        /// </summary>
        List<CheckConstraint> checks = new List<CheckConstraint>();
        private static Sql info = new Sql(typeof(UdfCheckConstraintsTrl), "UdfInfo", "Get information for check constraints of a User Defined Function");

        public UdfCheckConstraintsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
			SqlParameter param1 = new SqlParameter("@DatabaseName", Parser.Schema);

			SqlParameter param2 = new SqlParameter("@ObjectName", Parser.DatabaseObject);

			SqlParameter param3 = new SqlParameter("@Owner", Parser.Extra[1]);
			// The array order is database, owner, name, which differs from the order in which the
			// parameters are declared above.
			this.Parameters = new object[] { param1, param3, param2 };
			Sql = info;
        }

        public static new void Init()
        {
            info.Add(Query.CheckConstraints.UdfCheckConstraints2k, "SqlServer", "8.0");
            info.Add(Query.CheckConstraints.UdfCheckConstraints2005, "SqlServer", "9.0");
            info.Add(Query.CheckConstraints.AzureUdfCheckConstraints1_0, "SqlAzure", "10.25");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        public List<CheckConstraint> CheckConstraints
        {
            get
            {
                //reset the list
                this.checks.Clear();

                // Column 4 holds the constraint expression and column 0 holds its name; rows with
                // a null expression are skipped.
                for (int i=0; i < FastTable.Rows.Count; i++)
                {
                    string expr = (string)FastTable.Rows[i][4];
                
                    
                    //We'll only care about check constraints
                    if (expr != null)
                    {
                        string constraintName = (string)FastTable.Rows[i][0];

                        CheckConstraint constraint = new CheckConstraint();

                        //We're going to removed the parentheses around the outside of a check constraint 
                        //before passing it on to the UI

                        //Assuming they will only be in outside of the constraint
                        Regex reggie = new Regex(@"(?<=^\().*(?=\)$+)", RegexOptions.Singleline);

                        // The lookbehind needs a leading ( and the lookahead a trailing ), and
                        // Singleline lets . cross line breaks. The greedy match takes everything
                        // between the outermost pair, so ((a > 0) and (b > 0)) becomes (a > 0) and
                        // (b > 0), while a > 0 with no parentheses is kept whole.
                        Match match = reggie.Match(expr);

                        if (match.Success)
                        {
                            constraint.Expression = match.Value;
                        }
                        else
                        {
                            //Just resubmit the same thing as before
                            constraint.Expression = expr;
                        }
                        
                        constraint.Name = constraintName ?? string.Empty;

                        this.checks.Add(constraint);
                    }
                }
                return checks;
            }
        }
    }
}
