/*
 * Shows the encryptions of one symmetric key in a grid. The constructor binds the database and key
 * name from its parsed location and subscribes to QueryDone. There, the raw encryption type column
 * is hidden and its description column gets a localized caption. Init creates the shared statement
 * with a single query text for version 9.0 only. Until Init runs, the field is null and the
 * constructor assigns that null to Sql.
 */
using System;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
    sealed internal class SymmetricKeyEncryptTrl : ShowTrl
    {
        #region === Static ===
        private static Sql symmetricKeyEncryptSql;

        #endregion

        #region === Constructors and Page Methods ===
        
        public SymmetricKeyEncryptTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile ="Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";
            Name = Strings.GetLocalizedName("Encryptions");
            Sql = symmetricKeyEncryptSql;
            Parameters = new SqlParameter[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@KeyName", Parser.DatabaseObject)
            };
            // Column changes must wait for results, so they are made in the QueryDone handler
            // rather than here.
            QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // With no table loaded, nothing is hidden or renamed.
            if (table != null)
            {
                FastUtil.HideColumn(table, "EncryptionType");
                FastUtil.RenameCaption(table, "EncryptionTypeDescr", Global.GetString(typeof(SymmetricKeyEncryptTrl), "EncryptionTypeDescr"));
            }
        }
        #endregion === Constructors and Page Methods ===

        #region === statics ===

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl gets the previous control and null for the child factory, so this grid
            // has no detail view. The control is pointed at this query object before it is
            // returned.
            BaseGridViewControl ctx = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ctx.Trl = trl;
            return ctx;
        }

        public static void Init()
        {
            symmetricKeyEncryptSql = new Sql(typeof(SymmetricKeyEncryptTrl), "SymmetricKeyEncryptions", "List Symmetric Key Encryptions", Query.SymmetricKeys.SymmetricKeyEncrypt2005, "SqlServer", "9.0");
        }


        #endregion === statics ===
    }
}
