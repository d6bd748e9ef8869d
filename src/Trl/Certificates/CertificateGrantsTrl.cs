/*
 * Lists the permissions granted on a certificate and shows them in a grid tab. After each query,
 * QueryDone_EventHandler localizes the captions and hides the raw Privilege and PermissionState
 * codes. It then inserts readable columns after them and fills those columns row by row from the
 * codes. Last, it starts listening for changes through the live cache that EncapsulateData
 * creates. Init must run before construction, because the constructor copies the static Sql.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.Certificates
{
	/// <summary>
	/// Grants assigned to particular certificate
	/// </summary>
	internal sealed class CertificateGrantsTrl : ShowTrl {
		/// <summary>
		/// SQL statement that retrieves certificate grants
		/// </summary>
		static Sql certificateGrantsSql;

		/// <summary>
		/// The location's schema part names the database and its object part names the certificate;
		/// both become query parameters.
		/// </summary>
		public CertificateGrantsTrl( string trl, IConnection conn ) : base( trl, conn, new ShowTrlCallback( CreateControl ) ) {
            HelpFile = "TS20.chm";
            HelpTopic = @"Certificates\Certificates.htm";

			Name = SqlServer.Common.Strings.GetLocalizedName( "Permissions") ;
			Sql = certificateGrantsSql;
			Parameters = new object[] { new SqlParameter( "@DatabaseName", Parser.Schema ),  new SqlParameter( "@Name", Parser.DatabaseObject ) };
            this.QueryDone += new EventHandler(QueryDone_EventHandler);
		}
        void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable ft = FastTable;
            if (ft != null && ft.Columns.Count > 0)
            {
                FastUtil.RenameCaption(ft, "Grantor",
                                       Global.GetString(typeof(CertificateGrantsTrl), "Grantor"));
                FastUtil.RenameCaption(ft, "Grantee",
                                       Global.GetString(typeof(CertificateGrantsTrl), "Grantee"));

                FastUtil.HideColumn(ft, "GranteeType");
                FastUtil.HideColumn(ft, "Privilege");

                // Each new column is inserted right after its source: if Privilege sits at index
                // 3, PrivilegeStr goes to 4.
                int insertInd = ft.Columns.IndexOf("Privilege");
                ft.Columns.Insert(++insertInd, new FastColumn("PrivilegeStr", typeof(System.String)));
                FastUtil.RenameCaption(ft, "PrivilegeStr",
                                       Global.GetString(typeof(CertificateGrantsTrl), "Privilege"));

                // The hidden codes stay in the table because the loop below reads them for every
                // row.
                FastUtil.HideColumn(ft, "PermissionState");
                insertInd = ft.Columns.IndexOf("PermissionState");

                // The pre-increment sets the order of the flags: with PermissionState at index 6,
                // Grant lands at 7, With Grant at 8 and Deny at 9.
                ft.Columns.Insert(++insertInd, new FastColumn("Grant", typeof(System.Boolean)));
                FastUtil.RenameCaption(ft, "Grant",
                                       Global.GetString(typeof(CertificateGrantsTrl), "Grant"));

                ft.Columns.Insert(++insertInd, new FastColumn("With Grant", typeof(System.Boolean)));
                FastUtil.RenameCaption(ft, "With Grant",
                                       Global.GetString(typeof(CertificateGrantsTrl), "With Grant"));

                ft.Columns.Insert(++insertInd, new FastColumn("Deny", typeof(System.Boolean)));
                FastUtil.RenameCaption(ft, "Deny",
                                       Global.GetString(typeof(CertificateGrantsTrl), "Deny"));

                foreach (FastRow row in ft.Rows)
                {
                    // Each derived cell is worked out from the raw code string; the casts need
                    // Privilege and PermissionState to hold strings.
                    row["PrivilegeStr"] = Common.Utils.GetPermissionName((string)row["Privilege"], this);
                    row["Grant"] = Common.Utils.GetGrantState((string)row["PermissionState"]);
                    row["With Grant"] = Common.Utils.GetWithGrantState((string)row["PermissionState"]);
                    row["Deny"] = Common.Utils.GetDenyState((string)row["PermissionState"]);
                }

                // The cast succeeds because EncapsulateData wraps the data in
                // DBObjectLiveCacheWithListener; if it is null, listening is skipped.
                DBObjectLiveCacheWithListener liveCache = GetLiveCache() as DBObjectLiveCacheWithListener;
                if (liveCache != null)
                {
                    List<string> paths = Common.Utils.CommonListenPaths(this.Connection);
                    liveCache.StartListen(paths.ToArray(), Location);
                }
            }
        }

        /// <summary>
        /// Must match the type cast to in QueryDone_EventHandler, or listening for changes never
        /// starts.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }

        /// <summary>
        /// Factory. Provides showing routine (TAB)
        /// </summary>
        /// <param name="trl">TRL instance</param>
        /// <param name="oldControl">If TRL base has cached control of same control, reuse it</param>
        /// <returns>Filled in control</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl ctrl = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ctrl.Trl = trl;
            return ctrl;
        }

		public static void Init() {
			// Only a 9.0 query is registered.
			certificateGrantsSql = new Sql( typeof( CertificateGrantsTrl ), "CertificateGrants", "List Certificate Grants", Query.Certificates.CertificateGrants2005, "SqlServer", "9.0" );
		}
	}
}
