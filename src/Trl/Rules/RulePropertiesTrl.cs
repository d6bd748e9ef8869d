/*
 * Shows a rule's properties. The constructor binds the static query built by Init to the database,
 * rule name and owner parsed from the trl. When the query finishes, captions are localized with
 * labels that depend on the server's major version. The definition text is then cut down to the
 * part after AS before the base handler runs. Each typed property calls getProperties first if
 * properties is still null.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.FastData;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

using Doe		= Quest.Toad.SqlServer.Doe.Utils.DoeUtils;

namespace Quest.Toad.SqlServer.Trl.Rules
{
	/// <summary>
	/// Summary description for RulePropertiesTrl.
	/// </summary>
	public sealed class RulePropertiesTrl : BaseObjPropertiesTrl
	{
		static private Sql rulePropertiesSql;

		public RulePropertiesTrl(string trl, IConnection conn) : base (trl, conn)
		{
			HelpFile	= "TS20.chm";
			HelpTopic	= @"Rules\Define_Rule_Properties.htm";

			Name = Strings.GetLocalizedName("Properties");

			Sql = rulePropertiesSql;
			// The owner parameter reads Extra[1], so the trl must carry at least two Extra parts.
			Parameters = new Object[] 
				{
					new SqlParameter("@DatabaseName", this.Parser.Schema),
					new SqlParameter("@Name", this.Parser.DatabaseObject),
					new SqlParameter("@Owner", this.Parser.Extra[1])
				};
		}
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable dataTable = FastTable;
			if (dataTable != null && dataTable.Columns.Count > 0 && dataTable.Rows.Count > 0)
			{
                dataTable.BeginLoadData();

				FastUtil.RenameCaption(dataTable, "RuleID", Global.GetString(GetType(), "ID"));
				FastUtil.RenameCaption(dataTable, "Name", Global.GetString(GetType(), "Name"));

				// From major version 9, the Schema column is labelled Schema and DateModified gets
				// a caption; on older servers, Schema is labelled Owner.
				if (this.Connection.Version.Major >= 9)
				{
					FastUtil.RenameCaption(dataTable, "Schema", Global.GetString(GetType(), "Schema"));
					FastUtil.RenameCaption(dataTable, "DateModified", Global.GetString(GetType(), "Modification date"));
				}
				else
				{
					FastUtil.RenameCaption(dataTable, "Schema", Global.GetString(GetType(), "Owner"));
				}
				FastUtil.RenameCaption(dataTable, "DateCreated", Global.GetString(GetType(), "Creation date"));
				FastUtil.RenameCaption(dataTable, "Text", Global.GetString(GetType(), "Text"));

                dataTable.EndLoadData();

				string definition = (string) dataTable.Rows [0]["Text"];
				if (definition != null)
				{
					// The lookbehind starts the match right after the first whole word as, in any
					// case, and the match runs to the end, including line breaks. For example,
					// CREATE RULE range_rule AS @v > 0 becomes @v > 0. Without such a word the
					// match is empty and Text becomes an empty string.
					Regex r = new Regex(@"(?<=(\bas\b))(.|\n)*", RegexOptions.IgnoreCase);
					dataTable.Rows [0]["Text"] = r.Match(definition).Value.Trim();
				}
				base.QueryDone_EventHandler(sender, e);
			}
		}

		#region Properties
		public int ID
		{
			get
			{
				if (properties == null)
					getProperties();
				return (int) properties["RuleID"];
			}
		}

		public string RuleName
		{
			get
			{
				if (properties == null)
					getProperties();
				return (string) properties["Name"];
			}
		}

		public string Schema
		{
			get
			{
				if (properties == null)
					getProperties();
				return (string) properties["Schema"];
			}
		}

		public DateTime DateCreated
		{
			get
			{
				if (properties == null)
					getProperties();
				return (DateTime) properties["DateCreated"];
			}
		}

		public DateTime DateModified
		{
			get
			{
                // Below major version 9, this returns DateTime.MinValue without loading the
                // properties.
                if (this.Connection.Version.Major >= 9)
				{
				if (properties == null)
					getProperties();
				return (DateTime) properties["DateModified"];
				}
                else 
					return DateTime.MinValue;
			}
		}

		public string Text
		{
			get
			{
				if (properties == null)
					getProperties();
				return (string) properties["Text"];
			}
		}
		#endregion

        #region ProtectInitAPI
		public static void Init()
		{
			rulePropertiesSql = new Sql(typeof(RulePropertiesTrl), "RuleProperties", "Display Rule Properties", Query.Rules.RuleProperties2K, "SqlServer", "8.0");
			rulePropertiesSql.Add(Query.Rules.RuleProperties2005, "SqlServer", "9.0");
		}
        #endregion	
	}
}
