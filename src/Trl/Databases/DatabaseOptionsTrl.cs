/*
 * Reads one database's option settings from the server and shows them as a categorized property
 * grid, with typed accessors for code that needs the values. Init registers one shared query
 * object holding server-type and version variants, and every instance is built with that object
 * and a database-name parameter. When the query finishes, the handler relabels and hides columns,
 * inserts description columns, and rewrites the first row's "1"/other flags into localized
 * true/false strings before the base handler runs. The public properties load their data on first
 * use and compare stored values against that same localized true string, turning them back into
 * booleans or enums. CreateControl decides which columns appear under which grid category.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Databases
{
    /// <summary>
    /// Property-page node for a database's options: the query result is one row whose columns are
    /// option values, and the grid layout comes from CreateControl.
    /// </summary>
    public sealed class DatabaseOptionsTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Assigned only in Init and shared by every instance, so it stays null until Init has run
        /// once.
        /// </summary>
        private static Sql databaseOptionsSql;
        public DatabaseOptionsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            // Help file and topic tell the help system which page to open from this node.
            HelpFile = "TS20.chm";
            HelpTopic = "Databases\\Databases.htm";
            Name = Strings.GetLocalizedName("Options");

            // Takes the static query built by Init, so Init must be called before any instance is
            // created or Sql is null here.
            Sql = databaseOptionsSql;
            // The single parameter name must match the placeholder used inside every registered
            // query variant.
            this.Parameters = new object[] { 
                new SqlParameter("@DatabaseName", this.Parser.Schema)
            };
        }

        /// <summary>
        /// Post-processes the fetched row before display: the column layout changes come first
        /// between BeginLoadData and EndLoadData, then values in row 0 are rewritten, and the base
        /// handler runs last so it sees the finished table.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable data = FastTable;

            // With no columns or no rows nothing is relabeled or converted and the base handler is
            // not called either.
            if ((data != null) && (data.Columns.Count > 0) && (data.Rows.Count > 0))
            {
                // Column hiding, renaming and insertion are batched inside this load block and
                // closed by EndLoadData before any cell values are touched.
                data.BeginLoadData();

                FastUtil.RenameCaption(data, "AutoClose", Global.GetString(typeof(DatabaseOptionsTrl), "Auto close"));
                FastUtil.RenameCaption(data, "AutoCreateStats", Global.GetString(typeof(DatabaseOptionsTrl), "Auto create statistics"));
                FastUtil.RenameCaption(data, "AutoShrink", Global.GetString(typeof(DatabaseOptionsTrl), "Auto shrink"));
                FastUtil.RenameCaption(data, "AutoUpdateStats", Global.GetString(typeof(DatabaseOptionsTrl), "Auto update statistics"));
                FastUtil.RenameCaption(data, "CloseCursorOnCommitEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Close cursor on commit enabled"));

                // The raw cursor flag is hidden and a readable text column is inserted right
                // beside it; its value is filled after the flags are converted.
                FastUtil.HideColumn(data, "DefaultCursor");
                int index = data.Columns.IndexOf("DefaultCursor");
                // Pre-increment places the new column directly after its source: if DefaultCursor
                // sits at index 5, IndexOf returns 5, ++index makes 6, and DefaultCursorDesc is
                // inserted at 6.
                data.Columns.Insert(++index, new FastColumn("DefaultCursorDesc", typeof(string)));
                FastUtil.RenameCaption(data, "DefaultCursorDesc", Global.GetString(typeof(DatabaseOptionsTrl), "Default cursor"));

                FastUtil.RenameCaption(data, "AnsiNullDefault", Global.GetString(typeof(DatabaseOptionsTrl), "ANSI NULL default"));
                FastUtil.RenameCaption(data, "AnsiNullsEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "ANSI NULLS enabled"));
                FastUtil.RenameCaption(data, "AnsiPaddingEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "ANSI padding enabled"));
                FastUtil.RenameCaption(data, "AnsiWarningsEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "ANSI warnings enabled"));
                FastUtil.RenameCaption(data, "ArithAbortEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Arithmetic abort enabled"));
                FastUtil.RenameCaption(data, "ConcatNullYieldsNull", Global.GetString(typeof(DatabaseOptionsTrl), "Concatenate null yields null"));
                FastUtil.RenameCaption(data, "CrossDBOwnershipChainingEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Cross-database ownership chaining enabled"));
                FastUtil.RenameCaption(data, "NumericRoundAbort", Global.GetString(typeof(DatabaseOptionsTrl), "Numeric round-abort"));
                FastUtil.RenameCaption(data, "QuotedIdentifiersEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Quoted identifiers enabled"));
                FastUtil.RenameCaption(data, "RecursiveTriggersEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Recursive triggers enabled"));

                // ComparisonStyle is hidden with no caption or description column, so it is
                // reachable only through the ComparisonStyle property.
                FastUtil.HideColumn(data, "ComparisonStyle");

                // RecoveryModel, PageVerify, State and UserAccess keep their raw columns hidden,
                // and the query is expected to supply matching *Desc text columns, which are only
                // relabeled here.
                FastUtil.HideColumn(data, "RecoveryModel");
                FastUtil.RenameCaption(data, "RecoveryModelDesc", Global.GetString(typeof(DatabaseOptionsTrl), "Recovery model"));

                FastUtil.HideColumn(data, "PageVerify");
                FastUtil.RenameCaption(data, "PageVerifyDesc", Global.GetString(typeof(DatabaseOptionsTrl), "Page verify"));

                FastUtil.RenameCaption(data, "ReadOnly", Global.GetString(typeof(DatabaseOptionsTrl), "Read only"));

                FastUtil.HideColumn(data, "State");
                FastUtil.RenameCaption(data, "StateDesc", Global.GetString(typeof(DatabaseOptionsTrl), "State"));

                // InStandBy stays hidden but is still converted below, because its value feeds the
                // status calculation.
                FastUtil.HideColumn(data, "InStandBy");
                FastUtil.HideColumn(data, "UserAccess");
                FastUtil.RenameCaption(data, "UserAccessDesc", Global.GetString(typeof(DatabaseOptionsTrl), "User access"));

                // Major version 9 or higher enables the extra options: a 9.0 server takes this
                // branch, while an 8.0 server skips it and those columns are left untouched.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(data, "AutoUpdateStatsAsyn", Global.GetString(typeof(DatabaseOptionsTrl), "Auto update statistics asynchronously"));
                    FastUtil.RenameCaption(data, "DateCorrelationOptEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Date correlation optimization enabled"));

                    FastUtil.HideColumn(data, "Parameterization");
                    // Same insert-after pattern as the cursor column, giving a text column next to
                    // the hidden raw value.
                    index = data.Columns.IndexOf("Parameterization");
                    data.Columns.Insert(++index, new FastColumn("ParameterizationDesc", typeof(string)));
                    FastUtil.RenameCaption(data, "ParameterizationDesc", Global.GetString(typeof(DatabaseOptionsTrl), "Parameterization"));

                    FastUtil.RenameCaption(data, "Trustworthy", Global.GetString(typeof(DatabaseOptionsTrl), "Trustworthy"));
                    // The vardecimal column is relabeled only when the connection type is exactly
                    // "SqlServer", which matches the same check used when its value is converted.
                    if(Connection.Type == "SqlServer")
                    {
                        FastUtil.RenameCaption(data, "VardecimalStorageFormatEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "VarDecimal storage format enabled"));
                    }

                    FastUtil.HideColumn(data, "SnapshotIsolationState");
                    // A description column for the snapshot isolation code goes next to the hidden
                    // numeric column and is filled by the switch below.
                    index = data.Columns.IndexOf("SnapshotIsolationState");
                    data.Columns.Insert(++index, new FastColumn("SnapshotIsolationStateDesc", typeof(string)));
                    FastUtil.RenameCaption(data, "SnapshotIsolationStateDesc", Global.GetString(typeof(DatabaseOptionsTrl), "Snapshot isolation state"));

                    FastUtil.RenameCaption(data, "ReadCommittedSnapshot", Global.GetString(typeof(DatabaseOptionsTrl), "Read committed snapshot enabled"));

                    FastUtil.RenameCaption(data, "BrokerEnabled", Global.GetString(typeof(DatabaseOptionsTrl), "Broker enabled"));
                }

                data.EndLoadData();

                // Only the first row is processed, because the options query describes a single
                // database.
                FastRow row = data.Rows[0];

                // Each flag becomes a localized string: raw "1" maps to localizedTrue and any
                // other string, such as "0", to localizedFalse. The cast needs the cell to hold a
                // string.
                row["AutoClose"] = ((string)row["AutoClose"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AutoCreateStats"] = ((string)row["AutoCreateStats"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AutoShrink"] = ((string)row["AutoShrink"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AutoUpdateStats"] = ((string)row["AutoUpdateStats"]).Equals("1") ? localizedTrue : localizedFalse;
                row["CloseCursorOnCommitEnabled"] = ((string)row["CloseCursorOnCommitEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                // The hidden cursor flag is converted as well, because DefaultCursorDesc is
                // derived from its converted value further down.
                row["DefaultCursor"] = ((string)row["DefaultCursor"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AnsiNullDefault"] = ((string)row["AnsiNullDefault"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AnsiNullsEnabled"] = ((string)row["AnsiNullsEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AnsiPaddingEnabled"] = ((string)row["AnsiPaddingEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["AnsiWarningsEnabled"] = ((string)row["AnsiWarningsEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["ArithAbortEnabled"] = ((string)row["ArithAbortEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["ConcatNullYieldsNull"] = ((string)row["ConcatNullYieldsNull"]).Equals("1") ? localizedTrue : localizedFalse;
                row["CrossDBOwnershipChainingEnabled"] = ((string)row["CrossDBOwnershipChainingEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["NumericRoundAbort"] = ((string)row["NumericRoundAbort"]).Equals("1") ? localizedTrue : localizedFalse;
                row["QuotedIdentifiersEnabled"] = ((string)row["QuotedIdentifiersEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["RecursiveTriggersEnabled"] = ((string)row["RecursiveTriggersEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["ReadOnly"] = ((string)row["ReadOnly"]).Equals("1") ? localizedTrue : localizedFalse;
                // Converting InStandBy here lets the status call below test it against
                // localizedTrue.
                row["InStandBy"] = ((string)row["InStandBy"]).Equals("1") ? localizedTrue : localizedFalse;

                if (Connection.Version.Major >= 9)
                {
                    row["AutoUpdateStatsAsyn"] = ((string)row["AutoUpdateStatsAsyn"]).Equals("1") ? localizedTrue : localizedFalse;
                    row["DateCorrelationOptEnabled"] = ((string)row["DateCorrelationOptEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                    row["Trustworthy"] = ((string)row["Trustworthy"]).Equals("1") ? localizedTrue : localizedFalse;

                    if (Connection.Type == "SqlServer")
                    {
                        // A null vardecimal value cannot be cast to string, so the cell shows the
                        // reading-error text instead of true or false.
                        if ((row["VardecimalStorageFormatEnabled"] != DBNull.Value))
                        {
                            row["VardecimalStorageFormatEnabled"] = ((string)row["VardecimalStorageFormatEnabled"]).Equals("1") ? localizedTrue : localizedFalse;
                        }
                        else
                        {
                            row["VardecimalStorageFormatEnabled"] = propertyReadingError;
                        }
                    }

                    row["Parameterization"] = ((string)row["Parameterization"]).Equals("1") ? localizedTrue : localizedFalse;

                    // The code is read as an int with -1 as the fallback; -1, like any value
                    // outside 0 to 3, matches no case and leaves the description cell unassigned.
                    int snapshotStateInt = DoeUtils.ReadIntField(row, "SnapshotIsolationState", -1);
                    switch (snapshotStateInt)
                    {
                        case 0:
                            // Code 0 reads as Off and 1 as On; 2 and 3 are the transition states.
                            row["SnapshotIsolationStateDesc"] = Global.GetString(typeof(DatabaseOptionsTrl), "Off");
                            break;
                        case 1:
                            row["SnapshotIsolationStateDesc"] = Global.GetString(typeof(DatabaseOptionsTrl), "On");
                            break;
                        case 2:
                            row["SnapshotIsolationStateDesc"] = Global.GetString(typeof(DatabaseOptionsTrl), "In transition to off");
                            break;
                        case 3:
                            row["SnapshotIsolationStateDesc"] = Global.GetString(typeof(DatabaseOptionsTrl), "In transition to on");
                            break;
                    }

                    row["ReadCommittedSnapshot"] = ((string)row["ReadCommittedSnapshot"]).Equals("1") ? localizedTrue : localizedFalse;

                    row["BrokerEnabled"] = ((string)row["BrokerEnabled"]).Equals("1") ? localizedTrue : localizedFalse;

                    // Depends on the earlier conversion of Parameterization: a raw "1" has already
                    // become localizedTrue, so it is shown as Forced, and every other value is
                    // shown as Simple.
                    row["ParameterizationDesc"] = ((string)row["Parameterization"]).Equals(localizedTrue) ? Global.GetString(typeof(DatabaseOptionsTrl), "Forced") : Global.GetString(typeof(DatabaseOptionsTrl), "Simple");
                }

                // Runs for every server version, since the cursor column and its conversion are
                // not version-gated; a localized true reads as Local and anything else as Global.
                row["DefaultCursorDesc"] = ((string)row["DefaultCursor"]).Equals(localizedTrue) ? Global.GetString(typeof(DatabaseOptionsTrl), "Local") : Global.GetString(typeof(DatabaseOptionsTrl), "Global");

                // The server's state text and the standby flag are combined into one status value,
                // so a database in standby can be shown differently from its plain state text.
                DatabaseStatus status = Utils.GetStatus((string)row["StateDesc"], ((string)row["InStandBy"]).Equals(localizedTrue));

                // The state text is replaced in place by the display string for the combined
                // status.
                row["StateDesc"] = Utils.StatusToString(status);

                // The user-access text is parsed into a mode and then written back as that mode's
                // display string.
                DatabaseUserAccess userAccessMode = Utils.GetUserAccess((string)row["UserAccessDesc"]);


                row["UserAccessDesc"] = Utils.AccessModeToString(userAccessMode);

                // Called last so the base handler receives the relabeled and converted table.
                base.QueryDone_EventHandler(sender, e);
            }
        }

        /// <summary>
        /// Loads the properties on first access and reports true only when the stored value equals
        /// the localized true string written by the query handler.
        /// </summary>
        public bool AutoClose
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AutoClose"]).Equals(localizedTrue);
            }
        }

        public bool AutoCreateStats
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AutoCreateStats"]).Equals(localizedTrue);
            }
        }

        public bool AutoShrink
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AutoShrink"]).Equals(localizedTrue);
            }
        }

        public bool AutoUpdateStats
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AutoUpdateStats"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Version-gated accessor: servers below major version 9 return false without loading
        /// anything; otherwise it follows the same lazy load and localized-true comparison.
        /// </summary>
        public bool AutoUpdateStatsAsyn
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["AutoUpdateStatsAsyn"]).Equals(localizedTrue);
                }
                return false;
            }
        }

        public bool CloseCursorOnCommitEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["CloseCursorOnCommitEnabled"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// True means the stored cursor flag was "1", which the grid shows as Local.
        /// </summary>
        public bool DefaultCursor
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["DefaultCursor"]).Equals(localizedTrue);
            }
        }

        public bool AnsiNullDefault
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AnsiNullDefault"]).Equals(localizedTrue);
            }
        }

        public bool AnsiNullsEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AnsiNullsEnabled"]).Equals(localizedTrue);
            }
        }

        public bool AnsiPaddingEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AnsiPaddingEnabled"]).Equals(localizedTrue);
            }
        }

        public bool AnsiWarningsEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["AnsiWarningsEnabled"]).Equals(localizedTrue);
            }
        }

        public bool ArithAbortEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["ArithAbortEnabled"]).Equals(localizedTrue);
            }
        }

        public bool ConcatNullYieldsNull
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["ConcatNullYieldsNull"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Returns false below major version 9 whatever is stored, even though the handler converts
        /// this flag for every version.
        /// </summary>
        public bool CrossDBOwnershipChainingEnabled
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["CrossDBOwnershipChainingEnabled"]).Equals(localizedTrue);
                }
                return false;
            }
        }

        public bool DateCorrelationOptEnabled
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["DateCorrelationOptEnabled"]).Equals(localizedTrue);
                }
                return false;
            }
        }

        public bool NumericRoundAbort
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["NumericRoundAbort"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// True corresponds to the Forced text in the grid and false to Simple.
        /// </summary>
        public bool Parameterization
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["Parameterization"]).Equals(localizedTrue);
                }
                return false;
            }
        }

        public bool QuotedIdentifiersEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["QuotedIdentifiersEnabled"]).Equals(localizedTrue);
            }
        }

        public bool RecursiveTriggersEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["RecursiveTriggersEnabled"]).Equals(localizedTrue);
            }
        }

        public bool Trustworthy
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    if (properties == null)
                    {
                        getProperties();
                    }
                    return ((string)properties["Trustworthy"]).Equals(localizedTrue);
                }
                return false;
            }
        }

        /// <summary>
        /// Casts the raw hidden column straight to the enum, so the stored value must be boxed as
        /// that enum or its underlying type; the handler never rewrites this column.
        /// </summary>
        public EnumDatabaseRecoveryType RecoveryModel
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (EnumDatabaseRecoveryType)properties["RecoveryModel"];
            }
        }

        /// <summary>
        /// Like RecoveryModel, this reads the untouched raw column instead of the description text.
        /// </summary>
        public EnumDatabasePageVerifyType PageVerify
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (EnumDatabasePageVerifyType)properties["PageVerify"];
            }
        }

        public bool ReadOnly
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["ReadOnly"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Returns the description column, which holds the display string written by StatusToString
        /// and not the server's original state text.
        /// </summary>
        public string State
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["StateDesc"];
            }
        }

        /// <summary>
        /// Reads the raw hidden access code, not the UserAccessDesc text that the handler rewrote.
        /// </summary>
        public EnumDatabaseAccessType UserAccess
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (EnumDatabaseAccessType)properties["UserAccess"];
            }
        }

        /// <summary>
        /// A missing or database-null value yields null; otherwise the raw value is cast to the
        /// comparison-style enum.
        /// </summary>
        public EnumCollationComparisonStyle? ComparisonStyle
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                if (properties["ComparisonStyle"] == null || properties["ComparisonStyle"] == DBNull.Value)
                {
                    return null;
                }
                return (EnumCollationComparisonStyle)properties["ComparisonStyle"];
            }
        }

        /// <summary>
        /// Below major version 9 it returns Disallowed without loading the properties.
        /// </summary>
        public EnumShapshotIsolation SnapshotIsolationState
        {
            get
            {
                if (Connection.Version.Major < 9)
                {
                    return EnumShapshotIsolation.Disallowed;
                }
                if (properties == null)
                {
                    getProperties();
                }
                // Unboxing to int requires the stored value to be a boxed int; any other numeric
                // type would fail the cast.
                int snapshotStateInt = (int)properties["SnapshotIsolationState"];

                // Code 1 maps to Allowed and 2 and 3 to the transition states; 0 and any
                // unexpected code fall through to Disallowed.
                switch (snapshotStateInt)
                {
                    case 1:
                        return EnumShapshotIsolation.Allowed;
                    case 2:
                        return EnumShapshotIsolation.InTransitionToOff;
                    case 3:
                        return EnumShapshotIsolation.InTransitionToOn;
                    default:
                        return EnumShapshotIsolation.Disallowed;
                }
            }
        }

        public bool ReadCommittedSnapshot
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return ((string)properties["ReadCommittedSnapshot"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// A localized true broker flag maps to Enabled, and any other value, including localized
        /// false, maps to Disabled.
        /// </summary>
        public EnumServiceBroker ServiceBrokerEnabled
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                if (((string)properties["BrokerEnabled"]).Equals(localizedTrue))
                {
                    return EnumServiceBroker.Enabled;
                }
                else
                {
                    return EnumServiceBroker.Disabled;
                }
            }
        }

        /// <summary>
        /// Builds or reuses the vertical property grid: it creates five categories, assigns the
        /// listed columns to them and binds the node so the grid can pull its data.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl pv = BasePropertyViewControl.CheckControl(trl, oldControl);

            // Clearing first means each call starts from an empty layout instead of adding to
            // whatever the control already held.
            pv.Categories.Clear();
            pv.Fields.Clear();

            VerticalGridCategory auto = pv.Categories.Add(Global.GetString(typeof(DatabaseOptionsTrl), "Automatic"));
            VerticalGridCategory cursor = pv.Categories.Add(Global.GetString(typeof(DatabaseOptionsTrl), "Cursor"));
            VerticalGridCategory misc = pv.Categories.Add(Global.GetString(typeof(DatabaseOptionsTrl), "Miscellaneous"));
            VerticalGridCategory recovery = pv.Categories.Add(Global.GetString(typeof(DatabaseOptionsTrl), "Recovery"));
            VerticalGridCategory state = pv.Categories.Add(Global.GetString(typeof(DatabaseOptionsTrl), "State"));

            // Miscellaneous is made the default category; every column placed below is assigned to
            // one of the other four explicitly.
            pv.DefaultCategory = misc;

            pv.Fields.Add("AutoClose", auto);
            pv.Fields.Add("AutoCreateStats", auto);
            pv.Fields.Add("AutoShrink", auto);
            pv.Fields.Add("AutoUpdateStats", auto);
            pv.Fields.Add("AutoUpdateStatsAsyn", auto);

            pv.Fields.Add("CloseCursorOnCommitEnabled", cursor);
            // Lists the readable description column, not the hidden raw DefaultCursor flag.
            pv.Fields.Add("DefaultCursorDesc", cursor);

            // The recovery and state groups also use the *Desc text columns, while the typed
            // properties read the hidden raw columns.
            pv.Fields.Add("RecoveryModelDesc", recovery);
            pv.Fields.Add("PageVerifyDesc", recovery);

            pv.Fields.Add("ReadOnly", state);
            pv.Fields.Add("StateDesc", state);
            pv.Fields.Add("UserAccessDesc", state);

            // The node is assigned after the layout is complete, so the grid is bound with its
            // categories and fields already in place.
            pv.Trl = trl;

            return pv;
        }

        /// <summary>
        /// Must run once before any instance is constructed, because the constructor copies
        /// databaseOptionsSql.
        /// </summary>
        public static void Init()
        {
            // The first variant is tagged for SqlServer 9.0, and the calls below add variants for
            // SqlServer 8.0 and SqlAzure 10.25, each with its own query text under the same name.
            databaseOptionsSql = new Sql(typeof(DatabaseOptionsTrl), "ListDatabaseOptions", "List Database Options", Quest.Toad.SqlServer.Query.Databases.DatabaseOptions2005, "SqlServer", "9.0");
            databaseOptionsSql.Add(Quest.Toad.SqlServer.Query.Databases.DatabaseOptions2k, "SqlServer", "8.0");
            databaseOptionsSql.Add(Quest.Toad.SqlServer.Query.Databases.AzureDatabaseOptions1_0, "SqlAzure", "10.25");
        }

        public static string GetDatabaseOptionsTrlLocation(IConnection connection, string databaseName)
        {
            // The options node's location is the database node's location plus a fixed suffix, for
            // example "<database location>/OPTIONS".
            return DatabaseTrl.GetDatabaseTrlLocation(connection, databaseName) + "/OPTIONS";
        }

        public static DatabaseOptionsTrl GetDatabaseOptionsTrl(IConnection connection, string databaseName)
        {
            // Builds a node for the given database from its computed location; it uses the shared
            // query, so Init must have run first.
            return new DatabaseOptionsTrl(GetDatabaseOptionsTrlLocation(connection, databaseName), connection);
        }
    }
}
