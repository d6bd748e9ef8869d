using System;
using System.Text;

using Quest.Toad.Trl;
using Quest.Toad.Db;

using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
    /// <summary>
    /// Tree node for an extended stored procedure. The location keeps the database in Schema, the
    /// owner in Extra[1] and the procedure name in DatabaseObject, as the list builds it.
    /// </summary>
    public sealed class ExtendedStoredProcTrl : LhsObjectInSchemaTrl, ITrlDrop
    {
        #region Constructor
        public ExtendedStoredProcTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }
        #endregion

        #region methods
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();
            list.Add(new ExtendedStoredProcPropertiesTrl(Location + "/PROPERTIES", Connection));
            // Permissions and extended properties are read from the 2005 catalog only.
            if (Connection.Version.Major >= 9)
            {
                list.Add(new ExtendedStoredProcGrantsTrl(Location + "/GRANTS", Connection));
                list.Add(new ExtendedStoredProcExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
            }
            list.Add(new ExtendedStoredProcObjectScriptTrl(Location + "/SCRIPT", Connection));
            return list;
        }

        protected override int GetImageIndex()
        {
            // The same image as the extended stored procedure list.
            return 96;
        }

        protected override object EncapsulateData(object data)
        {
            return new ExtendedStoredProcCache(this, data);
        }
        #endregion

        #region Properties
        public override string Description
        {
            get
            {
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}.{3}", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Extended Stored Procedure"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }

            set
            {
            }
        }
        #endregion

        #region ITrlDrop Members

        /// <summary>
        /// Extended procedures are registered in master; the name is passed to
        /// sp_dropextendedproc as a literal, with its single quotes doubled.
        /// </summary>
        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("USE [master];");
            sb.AppendFormat("EXEC sp_dropextendedproc N'{0}';", DoeUtils.DuplicateQuotas(Parser.DatabaseObject));
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Dropping an extended procedure never schedules other nodes for dropping.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion
    }
}
