using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.Toad.Util;
using Query = global::Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
    using Quest.Toad.SqlServer.Common;

    /// <summary>
    /// Synonym and its permissions.
    /// </summary>
    internal sealed class SynonymGrantsTrl : SSShowTrl
    {
        /// <summary>
        /// Null until Init runs. There is no 8.0 variant, so this page needs SQL Server 9.0 or
        /// later, or Azure.
        /// </summary>
        private static Sql synonymGrantsSql = null;

        /// <summary>
        /// Initializes a new instance of the SynonymGrantsTrl class.
        /// </summary>
        /// <param name="trl">
        /// The trl string that identifies this trl instance.
        /// </param>
        /// <param name="conn">
        /// The IConnection instance that this trl instance should use
        /// when retrieving objects from the server.
        /// </param>
        public SynonymGrantsTrl(string trl, IConnection conn) : 
            base(
                trl, 
                conn, 
                CreateControl) 
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Synonyms\Define_Synonym_Properties.htm";

            Name = Strings.GetLocalizedName("Permissions");
            Sql = synonymGrantsSql;
            Parameters = new object[] 
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Name", Parser.DatabaseObject),
                new SqlParameter("@Owner", Parser.Extra[1]) 
            };
            // Each construction subscribes a new handler to QueryDone, which runs after every
            // query on the grid.
            this.QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable fastTable = FastTable;
            // An empty table or one with no columns is left unchanged, and no listening starts.
            if (fastTable != null && fastTable.Columns.Count > 0)
            {
                fastTable.BeginLoadData();

                FastUtil.RenameCaption(fastTable, "Grantor", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(fastTable, "Grantee", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "Grantee"));

                FastUtil.HideColumn(fastTable, "GranteeType");
                FastUtil.HideColumn(fastTable, "Privilege");

                // Example: with Privilege at index 5, PrivilegeStr goes in at index 6, right after
                // the hidden raw column.
                int n = fastTable.Columns.IndexOf("Privilege");

                fastTable.Columns.Insert(++n, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(fastTable, "PrivilegeStr", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "Privilege"));

                FastUtil.HideColumn(fastTable, "PermissionState");

                // Grant, With Grant and Deny follow PermissionState in that order, each one step
                // further right.
                n = fastTable.Columns.IndexOf("PermissionState");

                fastTable.Columns.Insert(++n, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(fastTable, "Grant", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "Grant"));

                fastTable.Columns.Insert(++n, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(fastTable, "With Grant", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "With Grant"));

                fastTable.Columns.Insert(++n, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(fastTable, "Deny", global::Quest.Toad.Util.Global.GetString(typeof(SynonymGrantsTrl), "Deny"));

                // Each raw PermissionState is split into three flags; the casts assume both fields
                // are non-null strings.
                foreach (FastRow row in fastTable.Rows)
                {
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                }
                // Listening starts only when the cache is the listener type built by
                // EncapsulateData, and it repeats on every query completion.
                var lc = this.GetLiveCache() as DBObjectLiveCacheWithListener;
                if (lc != null)
                {
                    List<string> paths = Utils.CommonListenPaths(this.Connection);
                    lc.StartListen(paths.ToArray(), this.Location);
                }

                fastTable.EndLoadData();
            }
        }

        /// <summary>
        /// Wraps the data in a <see cref="DBObjectLiveCacheWithListener"/> and returns the wrapper.
        /// </summary>
        /// <param name="data">The object returned from DoCore.</param>
        /// <returns><see cref="DBObjectLiveCacheWithListener"/>, continous updated live data</returns>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }

        /// <summary>
        /// Creates a new instance of SynonymGrantsControl and connects it to the
        /// specified trl instance.
        /// </summary>
        /// <param name="trl">
        /// The ShowTrl instance to connect the control with.
        /// </param>
        /// <param name="oldControl">
        /// The old control to reuse if possible.
        /// </param>
        /// <returns>
        /// A control for the specified trl instance.
        /// </returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // A null child factory means rows cannot open child pages.
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
            control.Trl = trl;

            return control;
        }

        public static void Init()
        {
            synonymGrantsSql = new Sql(
                typeof(SynonymGrantsTrl),
                "SynonymGrants",
                "List Synonym Grants",
                Query.Synonyms.SynonymGrants2005,
                "SqlServer", 
                "9.0");
            synonymGrantsSql.Add(Query.Synonyms.AzureSynonymGrants1_0, "SqlAzure", "10.25");
        }
    }
}
