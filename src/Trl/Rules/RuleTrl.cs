/*
 * Represents one rule object. Its location carries the database in Schema, the owner in Extra[1]
 * and the rule name in DatabaseObject. It offers child nodes for properties, bound columns, bound
 * data types, extended properties and script. It builds its DDL through RuleProperties in
 * CreateLike mode and its drop statement as DROP RULE. The static helpers are the place where
 * these location slots are filled.
 */
using System;
using System.Data;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.Util;
using Quest.FastData;

using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Rules;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Rules
{
    public sealed class RuleTrl : LhsObjectInSchemaTrl, ITrlSource, ITrlDrop
    {
        #region Constructor
        public RuleTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }
        #endregion

        #region methods
        protected override TrlCollection GetListOfTrls()
        {
            // The children are always created in this fixed order, each under its own location
            // suffix.
            return new TrlCollection(new ITrl[] 
                {
					new RulePropertiesTrl(Location + "/PROPERTIES", Connection),
                    new RuleColumnTrl(Location + "/COLUMNS", Connection),
                    new RuleDatatypeTrl(Location + "/DATATYPES", Connection),
		            new RuleExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection),
                    new RuleObjectScriptTrl(Location + "/SCRIPT", Connection),
                }
            );
        }

        protected override int GetImageIndex()
        {
            return 127;
        }


        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.RuleCache(this, data);
        }

        #endregion

        #region Properties

        public override string Description
        {
            get 
            {
                // Gives, for example, "Rule Sales.dbo.R1": database, owner and rule name.
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}.{3}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Rule"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }

            // Assignments are ignored.
            set
            {
                
            }
        }

        /// <summary>
        /// Source for get DDL
        /// </summary>
        public string Source
        {
            get
            {                                
                    // Uses script options worked out for this object; RecreateSource below uses
                    // the shared recreate option set instead.
                    return new RuleProperties(this, Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike, ScriptOptions.GetScriptOptionsForSource(this)) { Name = this.Parser.DatabaseObject }.GetScript();                
            }
        }

        /// <summary>
        /// Source for get DDL for recreate
        /// </summary>
        public string RecreateSource
        {
            get
            {
                    return new RuleProperties(this, Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike, ScriptOptions.ScriptOptionsForRecreateSource) { Name = this.Parser.DatabaseObject }.GetScript();               
            }
        }

        #endregion

        #region ITrlDrop Members

        /// <summary>
        /// Any argument that is not a ScriptOptions falls back to default options. Names are
        /// bracket-quoted with "]" doubled, so owner "dbo" and rule "a]b" give DROP RULE
        /// [dbo].[a]]b]; when schema qualifying is on, and DROP RULE [a]]b]; when it is off.
        /// </summary>
        string ITrlDrop.GetDropSql(object options)
        {
            ScriptOptions scriptOptions = options as ScriptOptions;

            if (scriptOptions == null)
            {
                scriptOptions = new ScriptOptions();
            }

            string result = string.Empty;

            if (scriptOptions.SchemaQualifyEnabled)
            {
                result = string.Format("DROP RULE [{0}].[{1}];", this.Parser.Extra[1].Replace("]", "]]"), this.Parser.DatabaseObject.Replace("]", "]]"));
            }
            else
            {
                result = string.Format("DROP RULE [{0}];", this.Parser.DatabaseObject.Replace("]", "]]"));
            }

            return result;
        }



        /// <summary>
        /// Always null: dropping a rule adds no other nodes to drop.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region static

        /// <summary>
        /// Extra[0] is left empty and Extra[1] holds the owner, which Description and GetDropSql
        /// read back.
        /// </summary>
        public static string GetRuleTrlLocation(IConnection connection, string database, string owner, string ruleName)
        {
            return new TrlParser(connection.TypeTrl) { Type = "RULE", Schema = database, DatabaseObject = ruleName, Extra = new string[] { string.Empty, owner } }.Trl;
        }

        public static RuleTrl GetRuleTrl(IConnection connection, string database, string owner, string ruleName)
        {
            return new RuleTrl(RuleTrl.GetRuleTrlLocation(connection, database, owner, ruleName), connection);
        }

        #endregion

    }
}
