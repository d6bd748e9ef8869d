/*
 * Represents the list of stored procedures in one database on a SQL Server connection, with
 * Parser.Schema holding the database name. Init registers the version-specific listing queries on
 * CommonSql.ListProcedures, and the constructor binds that query together with a @DatabaseName
 * parameter. CreateTrl turns each result row into a StoredProcTrl. When no filter is given and
 * system objects are hidden, a fixed NotLike system-object filter is applied. The remaining
 * members supply display text, images, help, version-dependent extra columns and the filter type,
 * and Show opens the script editor for a new procedure.
 */
using Soe = Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows.Forms;

    using Quest.FastData;
    using Quest.Toad.Db;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Doe.Components;
    using Quest.Toad.Filter;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Filter;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    public sealed class StoredProcListTrl : LhsListInSchemaSqlTrl, ITrlHelpTopic, ITrlImages, ITrlListSource, ITrlShowDoe
    {
        public StoredProcListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // This is the shared multi-version query object; its query texts for each server type
            // and version are added by Init.
            Sql = CommonSql.ListProcedures;
            this.Parameters = new object[]  {new SqlParameter("@DatabaseName", Parser.Schema),  };
        }

        #region public properties
        public override string Name
        {
            get { return Strings.GetLocalizedName("Stored Procedures"); }
        }

        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // Only an absent or unfiltered request gets the default filter; any explicit filter is
            // passed to the base adapter as it is.
            if (filterInfo == null || filterInfo.Unfiltered)
            {
                if (!SqlServerSettings.Instance.ShowSystemObjects)
                {
                    SimpleFilterInfo wFilterInfo = null;
                    // Major version 9 and above use the 2005-style system object filter and older
                    // servers the 2000-style one; the same split appears in ExtraColumnsAvailable
                    // and FilterInfoType.
                    if (Connection.Version.Major >= 9)
                        wFilterInfo = new SysObject2005FilterInfo() { ShowSystemObjects = false };
                    else
                        wFilterInfo = new SysObject2KFilterInfo() { ShowSystemObjects = false };
                    wFilterInfo.CriteriaType = FilterCriteriaType.NotLike;
                    filterInfo = new FixedFilterInfo(wFilterInfo);
                }
            }


            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        public override string Description
        {
            get
            {
                // Without a database, the base description is used; otherwise the description is
                // the localized name followed by the database, for example "Stored Procedures
                // master".
                if (Parser.Schema == null)
                {
                    return base.Description;
                }
                else
                {
                    return Global.GetString(typeof(StoredProcListTrl), "{0} {1}", Name, Parser.Schema);
                }
            }
            set { base.Description = value; }
        }
        #endregion
        #region overriden members
        protected override object EncapsulateData(object data)
        {
            // Loaded data is wrapped in a StoredProcListCache tied to this list.
            return new StoredProcListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            // The query must return these columns: 0 the procedure name, 1 the value stored in
            // Extra[1], 2 a type code checked for CLR, 3 the system flag and 4 the encrypted flag.
            // The casts throw if a column type differs. The combo box's ObjectAndOwner mode shows
            // Extra[1] in parentheses.
            TrlParser wParser = new TrlParser(this);
            wParser.DatabaseObject = (string)row[0];
            wParser.Extra = new string[] { string.Empty, (string)row[1] };

            StoredProcTrlData wStoredProcTrlData = new StoredProcTrlData();
            wStoredProcTrlData.IsCLRType = Utils.CheckIfCLRType((string)row[2]);
            wStoredProcTrlData.IsSystemObject = (bool)row[3];
            wStoredProcTrlData.IsEncrypted = (bool)row[4];

            return new StoredProcTrl(wParser.Trl, Connection, wStoredProcTrlData);
        }

        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                var wList = base.ExtraColumnsAvailable;
                // Version 9 and above offer creation and modification dates plus, except on Azure,
                // a description column whose expression reads the eprop alias; older servers offer
                // only crdate.
                if (Connection.Version.Major >= 9)
                {
                    wList.Add(new SimpleExtraColumn(Global.GetString(typeof(StoredProcListTrl), "Creation Date"), "create_date", false));
                    wList.Add(new SimpleExtraColumn(Global.GetString(typeof(StoredProcListTrl), "Modification Date"), "modify_date", false));
                    if (!Utils.IsAzure(Connection))
                    {
                        wList.Add(new SimpleExtraColumn(Global.GetString(typeof(StoredProcListTrl), "MS_Description"), "ISNULL(eprop.[value], '')", false));
                    }
                }
                else
                {
                    wList.Add(new SimpleExtraColumn(Global.GetString(typeof(StoredProcListTrl), "Creation Date"), "crdate", false));
                }
                return wList;
            }
        }

        public override Type FilterInfoType
        {
            get
            {
                if (Connection.Version.Major >= 9)
                    return typeof(SysObject2005FilterInfo);
                else
                    return typeof(SysObject2KFilterInfo);
            }
        }
        #endregion
        #region ITrlImages Members

        public int ImageIndex
        {
            // Fixed index into the shared image list; the selected state uses the same image, and
            // -1 means there is no state image.
            get { return 96; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        #endregion
        #region ITrlList Members
        /// <summary>
        /// This can add/remove a where clause
        /// </summary>
        public bool Filtering
        {
            get { return true; }
        }

        /// <summary>
        /// This suggests an item like TableList can be embedded in a SchemaList or DatabaseList
        /// i.e. TableList can appear in /SCHEMA or /server/database;
        /// </summary>
        public bool InSchema
        {
            get { return true; }
        }

        /// <summary>
        /// used only in the LHS folder list;
        /// </summary>
        public string ParentDescription
        {
            get { return "Programmability"; }
        }

        /// <summary>
        /// used only in the LHS folder list;
        /// </summary>
        public string SubFolder
        {
            get { return null; }
        }
        #endregion
        #region ITrlHelp Members

        public string HelpTopic
        {
            get { return @"Stored_Procedures\Stored_Procs.htm"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        #endregion
        #region ITrlListSource Members
        /// <summary>
        /// in the LHS, this item is sources for its children.
        /// TRUE means the child item requires the parent item to be open
        /// </summary>
        public bool Sources
        {
            get { return true; }
        }

        /// <summary>
        /// This may be different from the Description, which could include root info
        /// </summary>
        public string Caption
        {
            get { return Name; }
        }
        #endregion

        #region ITrlShowDoe Members

        public string DeeperTrlLocation
        {
            get { return null; }
        }

        public DialogResult Show(object oSender, ITrl[] aitrls, EnumActionType enumActionType, DoeCustomTagArgs doeCustomTagArgs)
        {
            DialogResult dr = DialogResult.Cancel;
            // Only the first selected item is considered, and only if it is a StoredProcListTrl;
            // otherwise Cancel is returned and nothing is opened.
            StoredProcListTrl wStoredProcListTrl = aitrls.FirstOrDefault<ITrl>() as StoredProcListTrl;
            if (wStoredProcListTrl != null)
            {
                switch (enumActionType)
                {
                    case EnumActionType.NewScript:
                        // doeCustomTagArgs must be a DoeCustomParamsArgs<string>, or the cast
                        // throws InvalidCastException.
                        dr = SqlServer.ActionHandler.Scripting.ScriptingActions.ShowStoredProcEditForm_FromSql(oSender, "Script", wStoredProcListTrl.Connection, wStoredProcListTrl.Parser.Schema, (DoeCustomParamsArgs<string>)doeCustomTagArgs);
                        break;
                    default:
                        throw new NotImplementedException(string.Format("'{0}'.Show() does not support yet action type: '{1}'", GetType().Name, enumActionType));
                }
            }

            return dr;
        }

        #endregion


        public static void Init()
        {
            // Registers the listing query for SqlServer 8.0, SqlServer 9.0 and SqlAzure 10.25 on
            // the shared query object assigned in the constructor.
            CommonSql.ListProcedures.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProcList2K, "SqlServer", "8.0");
            CommonSql.ListProcedures.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProcList2005, "SqlServer", "9.0");
            CommonSql.ListProcedures.Add(Quest.Toad.SqlServer.Query.StoredProcs.AzureStoredProcList1_0, "SqlAzure", "10.25");
        }

        public static string GetStoredProcListTrlLocation(IConnection conn, string database)
        {
            // Builds the location from the connection's type TRL, with type STOREDPROC and the
            // database as the schema; GetStoredProcListTrl wraps it in a new list.
            TrlParser wTrlParser = new TrlParser(conn.TypeTrl);
            wTrlParser.Type = "STOREDPROC";
            wTrlParser.Schema = database;
            return wTrlParser.Trl;
        }

        public static StoredProcListTrl GetStoredProcListTrl(IConnection iconnection, string database)
        {
            return new StoredProcListTrl(GetStoredProcListTrlLocation(iconnection, database), iconnection);
        }
    }
}
