/*
 * Writes the CREATE SEQUENCE script for one sequence, using values loaded by a
 * SequencePropertiesTrl at the base object's PROPERTIES location. Script options decide whether a
 * USE statement comes first, whether the statement is schema qualified, and whether it is wrapped
 * in an existence check. With the existence check, the body is assembled in a separate builder and
 * embedded as a string. Most clauses are written either with their value or in their NO form.
 */
using System;

using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Trl.Sequences {
    class SequenceObjectScriptTrl : BaseObjectScriptTrl {

        string tab = "\t";
        /// <summary>
        /// Format slots are the schema, the name, the tab that indents the AS line, and the base
        /// type. With [dbo], [S], a tab and int as arguments, the result is CREATE SEQUENCE
        /// [dbo].[S], a line break, then a tab and AS int.
        /// </summary>
        string baseConstruct = "CREATE SEQUENCE {0}.{1}" + System.Environment.NewLine + "{2}" + "AS {3}";
        string baseConstructNoSchema = "CREATE SEQUENCE {0}" + System.Environment.NewLine + "{1}" + "AS {2}";
        string startWith = "START WITH {0}";
        string incementBy = "INCREMENT BY {0}";
        string minValue = "MINVALUE {0}";
        string maxValue = "MAXVALUE {0}";
        string minValueNo = "NO MINVALUE";
        string maxValueNo = "NO MAXVALUE";
        string cache = "CACHE {0}";
        string cacheNo = "NO CACHE";
        string cycle = "CYCLE";
        string cycleNo = "NO CYCLE";

        public SequenceObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn) { }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {

            SequencePropertiesTrl seqPropTrl =
                new SequencePropertiesTrl(BaseTrl.Location + "/PROPERTIES", Connection);

            StringBuilder sb = new StringBuilder();

            // A USE statement for Parser.Schema is added only off Azure and only when the options
            // ask for it.
            if (!scriptOptions.SSPlatforms.IsAzure && scriptOptions.UseStatementEnabled) {
                ScriptUtils.GetScriptChangeDB(Parser.Schema, sb, scriptOptions);
            }

            if (scriptOptions.CheckForExistenceEnabled) {
                ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sb, scriptOptions,
                                                                  this).Append(Doe.Common.ConstStrings.SqlDelimiter_Blank);
            }

            // With the existence check on, the statement goes into its own builder so it can later
            // be passed whole to EncloseInScriptString. Otherwise it is written straight into sb.
            StringBuilder sequencBuilder = scriptOptions.CheckForExistenceEnabled
                                               ? new StringBuilder(50)
                                               : sb;


            if (scriptOptions.SchemaQualifyEnabled) {
                sequencBuilder.AppendLine(string.Format(baseConstruct, DoeUtils.EncloseInSquareBrackets(seqPropTrl.Schema), DoeUtils.EncloseInSquareBrackets(seqPropTrl.ObjectName), tab, seqPropTrl.BaseTypeForScript));
            } else {
                sequencBuilder.AppendLine(string.Format(baseConstructNoSchema, DoeUtils.EncloseInSquareBrackets(seqPropTrl.ObjectName), tab, seqPropTrl.BaseTypeForScript));
            }

            
            // START WITH is left out entirely when this check returns true, since it has no NO
            // form.
            if (!seqPropTrl.CheckIfStartWithIsManimal()) {
                sequencBuilder.Append(tab).AppendLine(string.Format(startWith, seqPropTrl.StartWith));
            }

            sequencBuilder.Append(tab).AppendLine(string.Format(incementBy, seqPropTrl.Increment));

            if (!seqPropTrl.CheckIfMunimumValueIsMinimal()) {
                sequencBuilder.Append(tab).AppendLine(string.Format(minValue, seqPropTrl.MinimumValue));                
            } else {
                sequencBuilder.Append(tab).AppendLine(minValueNo);
            }

            if (!seqPropTrl.CheckIfMaximumValueIsMaximal()) {
                sequencBuilder.Append(tab).AppendLine(string.Format(maxValue, seqPropTrl.MaximumValue));
            } else {
                sequencBuilder.Append(tab).AppendLine(maxValueNo);
            }
            
            if (seqPropTrl.IsCached) {
                if (seqPropTrl.IsCacheSizeEmpty) {
                    // Formatting "CACHE {0}" with an empty string gives "CACHE ", and Trim removes
                    // the trailing space, leaving a bare CACHE clause.
                    sequencBuilder.Append(tab).AppendLine(string.Format(cache, string.Empty).Trim());
                } else {
                    sequencBuilder.Append(tab).AppendLine(string.Format(cache, seqPropTrl.CacheSize));
                }
            } else {
                sequencBuilder.Append(tab).AppendLine(cacheNo);
            }

            if (seqPropTrl.IsCycling) {
                // The last clause is appended without a line break, so whatever follows is
                // appended directly after it.
                sequencBuilder.Append(tab).Append(cycle);
            } else {
                sequencBuilder.Append(tab).Append(cycleNo);
            }
            
            if (scriptOptions.CheckForExistenceEnabled) {
                sb.Append(DoeUtils.EncloseInScriptString(sequencBuilder.ToString()));
                // In this branch the quoted statement and a semicolon follow the existence check
                // opened earlier. Without the check, no semicolon is added here.
                ScriptUtils.AppendSemicolumn(sb, scriptOptions);
            }

            if (scriptOptions.BatchSeparatorEnabled) {
                ScriptUtils.AppendGo(sb, scriptOptions);
            }

            return new ScriptClass(sb.ToString());
        }

        public override ToadObjectType ObjectType {
            get { return ToadObjectType.SEQUENCE; }
        }

        /// <summary>
        /// Resolved again on each read, from the Schema segment, the second Extra segment and the
        /// DatabaseObject segment of this trl. GetScriptFromDoeObject reads it once, to build the
        /// PROPERTIES location.
        /// </summary>
        public override ITrl BaseTrl {
            get {
                return SequenceTrl.GetSequenceTrl(Connection, Parser.Schema,
                           Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo {
            get { return null; }
        }

        public static SequenceObjectScriptTrl GetSequenceObjectScriptTrl(string trlBaseObject, IConnection connection) {
            string trlPath = GetObjectScriptTrlLocation(trlBaseObject);
            SequenceObjectScriptTrl result = new SequenceObjectScriptTrl(trlPath, connection);
            return result;
        }
    }
}
