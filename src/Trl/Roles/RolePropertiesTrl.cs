/*
 * Loads one role's properties through a query chosen by connection type and version, then rewrites
 * the first result row into localized display text. The constructor binds the query and its two
 * parameters. When the query completes, QueryDone_EventHandler renames captions and converts flag
 * values before handing off to the base handler. The typed accessors read that same converted row
 * back, so their results depend on those conversions. Init must run before any instance is built,
 * because the constructor copies the static query object.
 */
using System;
using System.Data;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    public sealed class RolePropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Set only by Init; an instance built before Init runs gets a null Sql.
        /// </summary>
        static Sql rolePropertiesSql;

        public RolePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = @"TS20.chm";
            HelpTopic = @"2042";

            Name = Strings.GetLocalizedName("Properties");

            // Parser.Schema is bound to @DatabaseName and Parser.DatabaseObject to @Name.
            Sql = rolePropertiesSql;
            // set up the parameters
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
                new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject)};

        }

        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable props = FastTable;
            // All rewriting is skipped when the query returned no table, no columns or no rows, so
            // the accessors then see no converted values.
            if (props != null &&
                props.Columns.Count > 0 &&
                props.Rows.Count > 0)
            {
                props.BeginLoadData();
                FastUtil.RenameCaption(props, "RoleID", Global.GetString(typeof(RolePropertiesTrl), "ID"));
                FastUtil.RenameCaption(props, "Name", Global.GetString(typeof(RolePropertiesTrl), "Name"));

                if (Connection.Type == "SqlServer")
                {
                    FastUtil.RenameCaption(props, "Type", Global.GetString(typeof(RolePropertiesTrl), "Type"));
                }
                FastUtil.RenameCaption(props, "FixedRole", Global.GetString(typeof(RolePropertiesTrl), "Fixed role"));
                // Owner and DefaultSchema are handled only on major version 9 or later; on older
                // connections those columns are left untouched.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(props, "Owner", Global.GetString(typeof(RolePropertiesTrl), "Owner"));
                    FastUtil.RenameCaption(props, "DefaultSchema", Global.GetString(typeof(RolePropertiesTrl), "Default schema"));
                }

                // Only the first row is converted, and the casts below require Type, FixedRole,
                // Owner and DefaultSchema to hold strings.
                FastRow fr = props.Rows[0];
                if (Connection.Type == "SqlServer")
                {
                    // For example, a Type of "1" becomes the localized "Database Role", while "0"
                    // or any other text becomes "Application Role".
                    fr["Type"] = ((string)fr["Type"]).Equals("1") ?
                                                Global.GetString(typeof(RolePropertiesTrl), "Database Role") :
                                                Global.GetString(typeof(RolePropertiesTrl), "Application Role");
                }
                fr["FixedRole"] = ((string)fr["FixedRole"]).Equals("1") ? localizedTrue : localizedFalse;

                if (Connection.Version.Major >= 9)
                {
                    // The literal "N/A" from the query is swapped for its localized form, and any
                    // other owner value passes through unchanged.
                    if ((string)fr["Owner"] == "N/A")
                        fr["Owner"] = localizedNA;
                    if ((string)fr["DefaultSchema"] == "N/A")
                        fr["DefaultSchema"] = localizedNA;
                }

                // The base handler runs inside the BeginLoadData/EndLoadData pair, after the row
                // already holds display text.
                base.QueryDone_EventHandler(sender, e);
                props.EndLoadData();
            }
        }

        #region rolePropertiesDetails Property Accessors

        public int ID
        {
            get
            {
                if (properties == null)
                    getProperties();
                // The row is loaded through getProperties on first access, and the cast requires
                // RoleID to be an int.
                return (int)properties["RoleID"];
            }
        }

        public string RoleName
        {
            get
            {
                if (properties == null)
                    getProperties();
                return (string)properties["Name"];
            }
        }

        public string Owner
        {
            get
            {
                if (properties == null)
                    getProperties();
                return (string)properties["Owner"];
            }
        }

        public EnumRoleType RoleType
        {
            get
            {
                if (properties == null)
                    getProperties();
                // Azure connections always report a database role without reading Type, because
                // Type is converted only for SqlServer.
                if (Connection.Type == "SqlAzure")
                {
                    return EnumRoleType.DatabaseRole;
                }

                // This compares against the localized label written by QueryDone_EventHandler, so
                // it only works after that conversion. Any other text, including an unconverted
                // "1", yields ApplicationRole.
                if ((string)properties["Type"] == Global.GetString(typeof(RolePropertiesTrl), "Database Role"))
                    return EnumRoleType.DatabaseRole;
                else
                    return EnumRoleType.ApplicationRole;
            }
        }

        public bool FixedRole
        {
            get
            {
                if (properties == null)
                    getProperties();
                // True only when the handler turned "1" into localizedTrue.
                return ((string)properties["FixedRole"]).Equals(localizedTrue);
            }
        }

        public string DefaultSchema
        {
            get
            {
                // Below major version 9 the row is not loaded at all, and an empty string is
                // returned.
                if (this.Connection.Version.Major >= 9)
                {
                    if (properties == null)
                        getProperties();
                    return (string)properties["DefaultSchema"];
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        #region INITIALIZATION

        public static void Init()
        {
            // Registers one query text per connection type and version tag on a single Sql object:
            // SqlServer 8.0 first, then SqlServer 9.0 and SqlAzure 10.25.
            rolePropertiesSql = new Sql(typeof(RolePropertiesTrl), "RoleProperties", "Display Role Properties", Query.Roles.RoleProperties2K, "SqlServer", "8.0");
            rolePropertiesSql.Add(Query.Roles.RoleProperties2005, "SqlServer", "9.0");
            rolePropertiesSql.Add(Query.Roles.AzureRoleProperties1_0, "SqlAzure", "10.25");
        }
        #endregion
    }
}
