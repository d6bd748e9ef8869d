/*
 * Loads and shows the properties of one CLR assembly in a database. The constructor binds the
 * shared query and the database and assembly names parsed from the location. When the query
 * finishes, the result is reshaped for display: captions are localized, some columns are hidden,
 * and a readable security-level column is added. The typed properties read their values lazily
 * from the inherited properties store.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
	public sealed class AssemblyPropertiesTrl: BaseObjPropertiesTrl
	{
        /// <summary>
        /// Shared by every instance and set only by Init, so Init must run before any instance is
        /// constructed.
        /// </summary>
        private static Quest.Toad.Db.Sql assemblyPropertiesSql;

        public AssemblyPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Assemblies\\Assemblies.htm";
            this.Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
            this.Sql = assemblyPropertiesSql;
            // The location's schema part gives the database name, and its object part gives the
            // assembly name.
            this.Parameters = new object[]
                        {
                          new SqlParameter("@DatabaseName", this.Parser.Schema),
                          new SqlParameter("@Name", this.Parser.DatabaseObject)
                          };
        }

        
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
          var fastTable = this.FastTable;
          // Nothing is reshaped unless the table has columns and at least one row.
          if (fastTable != null && fastTable.Columns.Count > 0)
          {
            if (fastTable.Rows.Count > 0)
            {
					// All caption, column and value changes, and the base handler call, run
					// between BeginLoadData and EndLoadData.
					fastTable.BeginLoadData();

					FastUtil.RenameCaption(fastTable, "AssemblyID", Global.GetString(typeof (AssemblyPropertiesTrl), "ID"));
					FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof (AssemblyPropertiesTrl), "Name"));
					FastUtil.RenameCaption(fastTable, "Owner", Global.GetString(typeof (AssemblyPropertiesTrl), "Owner"));
					FastUtil.HideColumn(fastTable, "CLRName");
					FastUtil.HideColumn(fastTable, "SecurityLevel");
					// The description column is inserted directly after the hidden SecurityLevel
					// column. For example, if SecurityLevel is at index 4, the new column goes to
					// index 5.
					var index = fastTable.Columns.IndexOf("SecurityLevel");
					fastTable.Columns.Insert(++index, new FastColumn("SecurityLevelDescr", typeof(String)));
					FastUtil.RenameCaption(fastTable, "SecurityLevelDescr", Global.GetString(typeof (AssemblyPropertiesTrl), "Security level"));
					FastUtil.RenameCaption(fastTable, "Visible", Global.GetString(typeof (AssemblyPropertiesTrl), "Visible"));
					FastUtil.RenameCaption(fastTable, "DateCreated", Global.GetString(typeof (AssemblyPropertiesTrl), "Creation date"));
					FastUtil.RenameCaption(fastTable, "DateModified", Global.GetString(typeof (AssemblyPropertiesTrl), "Modification date"));
					FastUtil.RenameCaption(fastTable, "CultureInfo", Global.GetString(typeof (AssemblyPropertiesTrl), "Culture"));
					FastUtil.RenameCaption(fastTable, "MvID", Global.GetString(typeof (AssemblyPropertiesTrl), "Version ID"));
					FastUtil.RenameCaption(fastTable, "SimpleName", Global.GetString(typeof (AssemblyPropertiesTrl), "Simple name"));
					FastUtil.RenameCaption(fastTable, "Architecture", Global.GetString(typeof (AssemblyPropertiesTrl), "Architecture"));
					FastUtil.HideColumn(fastTable, "PublicKey");
					FastUtil.RenameCaption(fastTable, "VersionMajor", Global.GetString(typeof (AssemblyPropertiesTrl), "Version major"));
					FastUtil.RenameCaption(fastTable, "VersionMinor", Global.GetString(typeof (AssemblyPropertiesTrl), "Version minor"));
					FastUtil.RenameCaption(fastTable, "VersionBuild", Global.GetString(typeof (AssemblyPropertiesTrl), "Version build"));
					FastUtil.RenameCaption(fastTable, "VersionRevision", Global.GetString(typeof (AssemblyPropertiesTrl), "Version revision"));
					FastUtil.RenameCaption(fastTable, "Filename", Global.GetString(typeof (AssemblyPropertiesTrl), "Filename"));
					FastUtil.HideColumn(fastTable, "Content");

					// Only the first row is changed, so only one assembly row is expected.
					var row = fastTable.Rows[0];
					// The stored "1" text is replaced with the localized true or false text. The
					// Visible property later compares against localizedTrue for this reason.
					row["Visible"] = ((string) row["Visible"]).Equals("1") ? localizedTrue : this.localizedFalse;

					// Security level description
					var securityLevel = DoeUtils.ReadIntField(row, "SecurityLevel", -1);
					// Level 2 is shown as external access and 3 as unsafe access. Every other
					// value, including the -1 fallback, is shown as safe access.
					switch (securityLevel)
					{
						case 2:
							row["SecurityLevelDescr"] = Global.GetString(typeof(AssemblyPropertiesTrl), "External Access");
							break;
						case 3:
							row["SecurityLevelDescr"] = Global.GetString(typeof(AssemblyPropertiesTrl), "Unsafe Access");
							break;
						default:
							row["SecurityLevelDescr"] = Global.GetString(typeof(AssemblyPropertiesTrl), "Safe Access");
							break;
					}
					
					// The base handler runs after the row has been rewritten, so it sees the
					// localized values.
					base.QueryDone_EventHandler(sender, e);
					fastTable.EndLoadData();
				}
          }
        }

        #region properties

        /// <summary>
        /// Like every property below, this one first calls getProperties if no properties have been
        /// loaded yet, and then casts the stored value.
        /// </summary>
        public int ID
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["AssemblyID"];
            }
        }

        public string AssemblyName
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["Name"];
            }
        }

        public string Owner
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["Owner"];
            }
        }

        public string CLRName
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["CLRName"];
            }
        }

        public int SecurityLevel
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["SecurityLevel"];
            }
        }
		
		// Security level
		public string SecurityLevelDescr
		{
			get
			{
				if (this.properties == null)
					getProperties();
				return (string)this.properties["SecurityLevelDescr"];
			}
		}

        public bool Visible
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                // This compares the stored text with the localized true string that
                // QueryDone_EventHandler wrote, not with "1".
                return ((String)this.properties["Visible"]).Equals(this.localizedTrue);
            }
        }

        public DateTime DateCreated
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (DateTime)this.properties["DateCreated"];
            }
        }

        public DateTime DateModified
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (DateTime)this.properties["DateModified"];
            }
        }

        public string CultureInfo
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["CultureInfo"];
            }
        }

        public string MvID
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                // Uses ToString instead of a cast, so a value of any type is accepted.
                return this.properties["MvID"].ToString();
            }
        }

        public string SimpleName
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["SimpleName"];
            }
        }

        public string Architecture
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["Architecture"];
            }
        }

        /// <summary>
        /// An assembly counts as strong-named when its public key has at least one byte. A null key
        /// becomes an empty array, so this returns false in that case.
        /// </summary>
        public bool StrongName
        {
            get
            {
                return this.PublicKey.Length > 0;
            }
        }

        public byte[] PublicKey
        {
            get
            {
                if (this.properties == null)
                    getProperties();
				// A null SqlBinary gives an empty array rather than throwing on Value.
				var binary = (SqlBinary)this.properties["PublicKey"];
				if (!binary.IsNull)
					return ((SqlBinary)this.properties["PublicKey"]).Value;
				return new byte[0];
            }
        }

        public int VersionMajor
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["VersionMajor"];
            }
        }

        public int VersionMinor
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["VersionMinor"];
            }
        }

        public int VersionBuild
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["VersionBuild"];
            }
        }

        public int VersionRevision
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (int)this.properties["VersionRevision"];
            }
        }

        public string Version
        {
            get
            {
                return string.Format("{0}.{1}.{2}.{3}", this.VersionMajor,
                    this.VersionMinor, this.VersionBuild, this.VersionRevision);
            }
        }

        public string Filename
        {
            get
            {
                if (this.properties == null)
                    getProperties();
                return (string)this.properties["Filename"];
            }
        }

        public byte[] Content
        {
            get
            {
                if (this.properties == null)
                    getProperties();
				var binary = (SqlBinary)this.properties["Content"];
				if (!binary.IsNull)
					return ((SqlBinary)this.properties["Content"]).Value;
				return new byte[0];
            }
        }
        #endregion        

        public static void Init()
        {
            // Registers the properties query under the "SqlServer" provider with version "9.0".
            assemblyPropertiesSql = new Sql(typeof (AssemblyPropertiesTrl), "AssemblyProperties", "Display Assembly Properties", Quest.Toad.SqlServer.Query.Assemblies.AssemblyProperties2005, "SqlServer", "9.0");
        }
	}
}
