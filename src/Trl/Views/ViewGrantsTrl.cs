/*
 * Lists the permissions granted on a view and turns each raw permission row into readable columns.
 * Init must run before any instance is built, because the constructor copies the static Sql that
 * Init fills in. The constructor binds that Sql to the database, object and owner of the location.
 * When the query finishes, QueryDone_EventHandler hides the raw columns, adds privilege text and
 * Grant, With Grant and Deny flags, and starts a live-cache listener. Rows with column-level
 * permissions open a column-grants detail through DetailTrl, shown in the master-detail grid that
 * CreateControl sets up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Views
{
    sealed class ViewGrantsTrl : SSShowTrl, ITrlDetail
    {
        /// <summary>
        /// Shared by every instance, and null until Init runs.
        /// </summary>
        private static Sql viewGrantsSql;

        public ViewGrantsTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            //-----
            HelpFile = "TS20.chm";
            HelpTopic = "Views\\Define_View_Properties.htm";
            //-----
            Name = Strings.GetLocalizedName("Permissions");
            //-----
            Sql = viewGrantsSql;            
            // Parser.Schema is bound to @DatabaseName, the object name to @Name, and the owner
            // slot of Extra to @Owner.
            Parameters = new object[] 
                {
                    new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                    new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject),
                    new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[(int)TrlPos.Owner])
                };
            //-----
            QueryDone += new System.EventHandler(QueryDone_EventHandler);
            //-----
        }

        /// <summary>
        /// Runs once the query completes. A null table or a table with no columns is left
        /// untouched, and no listener starts for it.
        /// </summary>
        private void QueryDone_EventHandler(object sender, System.EventArgs e)
        {
            //-----            
            FastTable ft = FastTable;
            if (ft != null && ft.Columns.Count > 0)
            {
                // All column and row changes below happen between BeginLoadData and EndLoadData.
                ft.BeginLoadData();
                //-----
                FastUtil.RenameCaption(ft, "Grantor", Global.GetString(typeof(ViewGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(ft, "Grantee", Global.GetString(typeof(ViewGrantsTrl), "Grantee"));                
                FastUtil.HideColumn(ft, "GranteeType");
                FastUtil.HideColumn(ft, "Privilege");
                int pos = ft.Columns.IndexOf("Privilege");
                // Each new column is inserted right after the raw column it replaces. For example,
                // if PermissionState is at index 5, then Grant goes to 6, With Grant to 7 and Deny
                // to 8.
                ft.Columns.Insert(++pos, new FastColumn("PrivilegeStr", typeof(string)));
                FastUtil.RenameCaption(ft, "PrivilegeStr", Global.GetString(typeof(ViewGrantsTrl), "Privilege"));
                FastUtil.HideColumn(ft, "PermissionState");
                pos = ft.Columns.IndexOf("PermissionState");
                ft.Columns.Insert(++pos, new FastColumn("Grant", typeof(bool)));
                FastUtil.RenameCaption(ft, "Grant", Global.GetString(typeof(ViewGrantsTrl), "Grant"));
                ft.Columns.Insert(++pos, new FastColumn("With Grant", typeof(bool)));
                FastUtil.RenameCaption(ft, "With Grant", Global.GetString(typeof(ViewGrantsTrl), "With Grant"));
                ft.Columns.Insert(++pos, new FastColumn("Deny", typeof(bool)));
                FastUtil.RenameCaption(ft, "Deny", Global.GetString(typeof(ViewGrantsTrl), "Deny"));
                FastUtil.HideColumn(ft, "ColumnPermissions");
                //-----
                foreach (FastRow row in ft.Rows)
                {
                    // The casts expect Privilege and PermissionState to be strings and
                    // ColumnPermissions to be a bool in every row.
                    row["PrivilegeStr"] = Utils.GetPermissionName((string)row["Privilege"], this);
                    //-----
                    if(!(bool)row["ColumnPermissions"])
                    {
                        // Object-level rows use the plain state helpers, while rows flagged
                        // ColumnPermissions use the column helpers on the same PermissionState
                        // text.
                        row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
                        row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
                        row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
                    }
                    else
                    {
                        row["Grant"] = Utils.GetColumnsGrantState((string)row["PermissionState"]);
                        row["With Grant"] = Utils.GetColumnsWithGrantState((string)row["PermissionState"]);
                        row["Deny"] = Utils.GetColumnsDenyState((string)row["PermissionState"]);
                    }
                }
                //-----
                ft.EndLoadData();                
                //-----               
                DBObjectLiveCacheWithListener dbObjectLiveCacheWithListener = GetLiveCache() as DBObjectLiveCacheWithListener;
                // The listener starts only when GetLiveCache returns the
                // DBObjectLiveCacheWithListener that EncapsulateData creates.
                if (dbObjectLiveCacheWithListener != null)
                {
                    List<string> listPaths = Utils.CommonListenPaths(Connection);
                    dbObjectLiveCacheWithListener.StartListen(listPaths.ToArray(), Location);
                }
                //-----
            }
        }

        /// <summary>
        /// Override this method to encapsulate the resulting data object into a specific cache object.  For example, 
        /// if your trl needs to have a fulltext cache, override this method to return an instance of FulltextFreeData.
        /// 
        /// This method will get called as the query result dataset finishes came in.
        /// </summary>  
        /// <param name="data">The object holding the data that we're encapsulating.</param>
        /// <returns>Encapsulted DBObjectLiveCache</returns>
        protected override object EncapsulateData(object data)
        {
            //-----
            return new DBObjectLiveCacheWithListener(this, data);
        }

        /// <summary>
        /// CheckControl either reuses oldControl or creates a master-detail grid, with
        /// CreateChildTrl as the factory for child trls.
        /// </summary>
        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, Control oldControl)
        {
            MasterDetailGridViewControl control = MasterDetailGridViewControl.CheckControl(trl, oldControl, CreateChildTrl);
            control.DetailsCaption = Global.GetString(typeof(ViewGrantsTrl), "Column Permissions:");            
            control.Trl = trl;
            return control;
        }

        /// <summary>
        /// Builds a VIEW-GRANT location from the parent. Extra becomes empty, owner, owner and the
        /// parent's object name, all read from the parent's values before they are replaced. The
        /// row's Privilege becomes the object.
        /// </summary>
        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.Type = "VIEW-GRANT";
            parser.Extra = new string[]
                {
                    String.Empty, 
                    parser.Extra[(int)TrlPos.Owner], 
                    parser.Extra[(int)TrlPos.Owner],
                    parser.DatabaseObject                                                            
                };
            parser.DatabaseObject = (string) row["Privilege"];
            return new BaseTrl(parser.Trl, parent.Connection);
        }
          
        /// <summary>
        /// Registers the query for SqlServer 8.0, then adds alternatives for SqlServer 9.0 and
        /// SqlAzure 10.25.
        /// </summary>
        public static void Init()
        {
            viewGrantsSql = new Sql(typeof(ViewGrantsTrl), "TableViewGrants", "List Table/View Grants",
                CommonQueries.TableViewGrants2K, "SqlServer", "8.0");
            viewGrantsSql.Add(CommonQueries.TableViewGrants2005, "SqlServer", "9.0");
            viewGrantsSql.Add(CommonQueries.AzureTableViewGrants1_0, "SqlAzure", "10.25");
        }
              
        #region ITrlDetail Members

        /// <summary>
        /// Only rows with ColumnPermissions true get a detail, and all other rows return null. The
        /// detail location keeps Extra[0] and the owner, then adds the row's grantor, grantee and
        /// privilege.
        /// </summary>
        public ITrl DetailTrl(FastRow row)
        {
            if (((bool)row["ColumnPermissions"]))
            {
                TrlParser parser = new TrlParser(Location);
                parser.Type = "VIEW-COLUMN-GRANTS";
                parser.Extra = new string[]
                    {
                        parser.Extra[0],
                        parser.Extra[(int)TrlPos.Owner],
                        (string)row["Grantor"],
                        (string)row["Grantee"],
                        (string)row["Privilege"]
                    };
                ColumnGrantsTrl trl = new ColumnGrantsTrl(parser.ToString(), Connection);
                trl.InvalidateCache();
                return trl;
            }
            return null;
        }

        #endregion
    }
}
