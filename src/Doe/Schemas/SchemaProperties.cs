/*
 * Holds the editable name, owner and database of a SQL Server schema and turns them into T-SQL
 * scripts. The ITrl constructor loads the current values from the object tree and from a
 * properties query. It keeps a snapshot of them in original_properties and the starting name in
 * _schemaNameOriginal. GetCreateScript emits CREATE SCHEMA with an optional AUTHORIZATION clause,
 * optionally wrapped in an existence check. GetAlterScript compares the current owner with the
 * snapshot and emits ALTER AUTHORIZATION only when the owner changed. The inherited ScriptOptions
 * decide whether a database switch, an existence check and a GO separator appear.
 */
using System;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Schemas;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Doe.Schemas
{
    sealed class SchemaProperties : BaseSqlObjectProperties
    {   
        /// <summary>
        /// Snapshot of the loaded values; only the ITrl constructor fills it, so GetAlterScript
        /// needs an instance built that way.
        /// </summary>
        private SchemaProperties original_properties;

        private string _schemaName = "";
        private string _schemaNameOriginal = "";
        private string _schemaOwner = "";
        private string _schemaDatabase = "";

        /// <summary>
        /// Builds the bare snapshot copy, which has no Trl and no snapshot of its own.
        /// </summary>
        public SchemaProperties()
        {
        }

        public SchemaProperties(ITrl trl)
        {
            this.Trl = trl;

            // The parser's Schema part becomes the database that the database-switch script
            // targets later.
            SchemaDatabase = this.Trl.Parser.Schema;

            // The owner is read from a separate properties node, addressed by appending
            // /PROPERTIES to the parser's string form.
            var trlProperties = new SchemaPropertiesTrl(this.Trl.Parser + "/PROPERTIES", this.Trl.Connection);

            SchemaOwner = trlProperties.Owner;
            SchemaName = this.Trl.Name;

            // Copies the loaded values into a separate instance, so later edits made through the
            // setters can be compared against them.
            original_properties = new SchemaProperties();
            original_properties.SchemaDatabase = SchemaDatabase;
            original_properties.SchemaOwner = SchemaOwner;
            original_properties.SchemaName = SchemaName;

            // Kept apart from SchemaName, so the name from before any rename stays readable
            // through SchemaNameOriginal.
            _schemaNameOriginal = SchemaName;
        }

        public string SchemaName
        {
            get { return _schemaName; }
            set
            {
                _schemaName = value;
            }
        }

        public string SchemaNameOriginal
        {
            get { return _schemaNameOriginal; }
        }

        public string SchemaOwner
        {
            get { return _schemaOwner; }
            set
            {
                _schemaOwner = value;
            }
        }

        public string SchemaDatabase
        {
            get { return _schemaDatabase; }
            set
            {
                _schemaDatabase = value;
            }
        }

        /// <summary>
        /// 1. MSDN.Microsoft.com (2010). SQL Server 2005 Books Online, CREATE SCHEMA (Transact-SQL), [Online]. Available: http://msdn.microsoft.com/en-us/library/ms189462.aspx [Accessed: October 30, 2010].
        /// </summary>
        /// <returns></returns>
        public string GetCreateScript()
        {
            var scrOptions = this.ScriptOptions;

            StringBuilder scrSql = new StringBuilder();
            StringBuilder sbDdlSql = new StringBuilder();

            // On Azure no database switch is written; elsewhere one is written only when
            // UseStatementEnabled is set, and it goes into sbDdlSql ahead of the CREATE text.
            if (!scrOptions.SSPlatforms.IsAzure)
            {
                if (scrOptions.UseStatementEnabled)
                {
                    ScriptUtils.GetScriptChangeDB(SchemaDatabase, sbDdlSql, scrOptions);
                }
            }

            /* CREATE SCHEMA schema-name 
             *           [ AUTHORIZATION owner-name ] 
             *           [ <schema_element> [ ,...n ] ] 
             * <schema_element> ::= 
             * { 
             *         table-definition 
             *      | view-definition 
             *      | GRANT-statement 
             *      | REVOKE-statement 
             *      | DENY-statement 
             * } 
             * [ ; ] 
             */
            scrSql.Append(String.Format("CREATE SCHEMA {0}", DoeUtils.EncloseInSquareBrackets(SchemaName)));
            
            // A null or empty owner drops AUTHORIZATION; for example, name Sales with owner dbo
            // gives CREATE SCHEMA plus the bracketed Sales, then AUTHORIZATION plus the bracketed
            // dbo.
            if(!String.IsNullOrEmpty(SchemaOwner))
                scrSql.Append(String.Format(" AUTHORIZATION {0}", DoeUtils.EncloseInSquareBrackets(SchemaOwner)));

            // The existence-check form needs a Trl, so an instance without one always gets the
            // plain statement. In the check form the CREATE text is passed as a script string,
            // since T-SQL requires CREATE SCHEMA to start its own batch.
            if (ScriptOptions.CheckForExistenceEnabled && this.Trl != null)
            {
                ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sbDdlSql, this.ScriptOptions, this.Trl);
                sbDdlSql.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(scrSql.ToString()));
                ScriptUtils.AppendSemicolumn(sbDdlSql, this.ScriptOptions);
            }
            else
            {
                sbDdlSql.AppendLine(scrSql.ToString());
            }

            ScriptUtils.AppendGoCommand(sbDdlSql, this.ScriptOptions);

            return ScriptUtils.SqueezeScript(sbDdlSql.ToString());
        }
        
        public string GetAlterScript()
        {
            StringBuilder scrSql = new StringBuilder();

            // Only an owner change is scripted, so a changed SchemaName alone yields an empty
            // string.
            if (this.SchemaOwner != original_properties.SchemaOwner)
            {
                var scrOptions = this.ScriptOptions;

                if (!scrOptions.SSPlatforms.IsAzure)
                {
                    if (scrOptions.UseStatementEnabled)
                    {
                        ScriptUtils.GetScriptChangeDB(SchemaDatabase, scrSql, scrOptions);
                    }
                }

                scrSql.AppendLine(string.Format("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1}", DoeUtils.EncloseInSquareBrackets(SchemaName), DoeUtils.EncloseInSquareBrackets(SchemaOwner)));

                // The separator comes from the global settings, while GetCreateScript takes its GO
                // from ScriptOptions.
                scrSql.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            }

            return scrSql.ToString();
        }
    }
}
