/*
 * Adds included column names to the explain-plan index info as a WPF dependency property and uses
 * them when building a text description. The Description getter returns a stored value when one
 * has been set. Otherwise it assembles the schema, the parent, the key columns and any included
 * columns, joined by the ConstStrings delimiters and keywords.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using Quest.Toad.ExplainPlan;
using ConstStrings = Quest.Toad.SqlServer.Doe.Common.ConstStrings;

namespace Quest.Toad.SqlServer
{
    public sealed class SqlServerExplainIndexInfo : ExplainIndexInfo
    {
        public static readonly DependencyProperty IncludedColumnNamesProperty = DependencyProperty.Register("IncludedColumnNames", typeof(IEnumerable<string>), typeof(ExplainIndexInfo));
        public IEnumerable<string> IncludedColumnNames
        {
            [DebuggerStepThrough]
            get { return (IEnumerable<string>)GetValue(IncludedColumnNamesProperty); }
            [DebuggerStepThrough]
            set { SetValue(IncludedColumnNamesProperty, value); }
        }
        public override string Description
        {
            [DebuggerStepThrough]
            get
            {
               
                // The built text is not stored back, so until a value is set the description is
                // rebuilt on each read.
                string description = (string)GetValue(DescriptionProperty);
                if (description == null)
                {
                    var sb = new StringBuilder(64);

                    // description is reused as a temporary here; an empty schema or parent name is
                    // skipped, but the dot delimiter is still appended between them.
                    if (!string.IsNullOrEmpty(description = SchemaName))
                    {
                        sb.Append(description);
                    }

                    sb.Append(ConstStrings.SqlDelimiter_Dot);

                    if (!string.IsNullOrEmpty(description = ParentName))
                    {
                        sb.Append(description);
                    }

                    sb.Append(ConstStrings.SqlDelimiter_Blank)
                      .Append(ConstStrings.SqlDelimiter_RoundOpen)
                      .Append(string.Join(ConstStrings.SqlDelimiter_CommaBlank, ColumnNames))
                      .Append(ConstStrings.SqlDelimiter_RoundClose);

                    // The INCLUDE section is added only when at least one included column exists;
                    // a null sequence and an empty one both omit it.
                    IEnumerable<string> inclList = IncludedColumnNames;
                    if (inclList != null && inclList.Any())
                    {
                        sb.Append(ConstStrings.SqlDelimiter_Blank)
                          .Append(ConstStrings.SqlKeyWord_INCLUDE)
                          .Append(ConstStrings.SqlDelimiter_Blank)
                          .Append(ConstStrings.SqlDelimiter_RoundOpen)
                          .Append(string.Join(ConstStrings.SqlDelimiter_CommaBlank, inclList))
                          .Append(ConstStrings.SqlDelimiter_RoundClose);
                    }

                    description = sb.ToString();
                }
                return description;
            }
            [DebuggerStepThrough]
            set { SetValue(DescriptionProperty, value); }
        }
    }
}
