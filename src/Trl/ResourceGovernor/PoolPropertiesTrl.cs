/*
 * Reads one Resource Governor pool's settings by running the pool properties query with the pool
 * name as @PoolName, and shows the single result row in a property grid. Init must run before any
 * instance is built, because the constructor copies the static Sql at that moment. GetTrl builds
 * the location through GetTrlLocation, which stores the pool name in the parser's Schema and
 * appends "/PROPERTIES"; the constructor reads Schema back as the parameter. The typed getters
 * load the values on first use through getProperties, and QueryDone_EventHandler localizes the
 * captions and the IsSystem flag before the base handler runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
    /// <summary>
    /// Properties of a Resource Pool
    /// </summary>
    internal sealed class PoolPropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Stays null until Init assigns it, and is shared by every instance.
        /// </summary>
        private static Sql poolPropertiesSql;

        /// <summary>
        /// Create the pool properties trl
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public PoolPropertiesTrl( string trl, IConnection conn ) : base( trl, conn, CreateControl )
        {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser\\Object_Explorer.htm";
            Name = Strings.GetLocalizedName( "Properties" );

            Sql = poolPropertiesSql;
            // Parser.Schema carries the pool name that GetTrlLocation wrote into the location.
            Parameters = new object[] { new System.Data.SqlClient.SqlParameter( "@PoolName", Parser.Schema ) };
        }

        /// <summary>
        /// name of the pool
        /// </summary>
        public string PoolName
        {
            get
            {
                // Lazy load: the first getter to find properties null fills it through
                // getProperties, and later reads reuse it. Each value is looked up by the query's
                // column name.
                if ( properties == null )
                {
                    getProperties();
                }

                return properties[ "name" ].ToString();
            }
        }

        /// <summary>
        /// The pool id
        /// </summary>
        public int ID
        {
            get
            {
                if ( properties == null )
                {
                    getProperties();
                }

                // The unboxing cast needs the stored value to be an int; a value of any other type
                // makes the cast throw InvalidCastException.
                return ( int ) properties[ "pool_id" ];
            }
        }

        /// <summary>
        /// Is it a system pool
        /// </summary>
        public bool IsSystem
        {
            get
            {
                // The name is lower-cased, so "Default" or "INTERNAL" also count as system pools.
                // Each PoolName read can trigger the lazy load.
                if ( PoolName.ToLower() == "internal" || PoolName.ToLower() == "default" )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// the minimum CPU percent
        /// </summary>
        public int MinCPU
        {
            get
            {
                if ( properties == null )
                {
                    getProperties();
                }

                // Same lazy load and int unboxing rule as ID. MaxCPU, MinMemory and MaxMemory
                // follow the same pattern, each with its own column.
                return ( int ) properties[ "min_cpu_percent" ];
            }
        }

        /// <summary>
        /// The maximum CPU percent
        /// </summary>
        public int MaxCPU
        {
            get
            {
                if ( properties == null )
                {
                    getProperties();
                }

                return ( int ) properties[ "max_cpu_percent" ];
            }
        }

        /// <summary>
        /// The minimum percent of memory
        /// </summary>
        public int MinMemory
        {
            get
            {
                if ( properties == null )
                {
                    getProperties();
                }

                return ( int ) properties[ "min_memory_percent" ];
            }
        }

        /// <summary>
        /// The maximum percent of memory
        /// </summary>
        public int MaxMemory
        {
            get
            {
                if ( properties == null )
                {
                    getProperties();
                }

                return ( int ) properties[ "max_memory_percent" ];
            }
        }

        /// <summary>
        /// Initialize the SQL
        /// </summary>
        public static void Init()
        {
            // Registers one query text, tagged for SqlServer from version 9.0. Instances built
            // before this runs get a null Sql.
            poolPropertiesSql = new Sql( typeof( PoolPropertiesTrl ), "ListPoolProperties",
                                   "List Pool Properties",
                                   Quest.Toad.SqlServer.Query.ResourceGovernor.ResourceGovernerPoolProperties,
                                   "SqlServer", "9.0" );
        }

        /// <summary>
        /// Create the property dialog
        /// </summary>
        /// <param name="trl">the trl file for the see pool</param>
        /// <param name="oldControl">the old control so can update it</param>
        /// <returns>the new controll or updated old control</returns>
        public static Control CreateControl( ShowTrl trl, Control oldControl )
        {
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl( trl, oldControl );

            // The categories and fields are cleared before the single General category is added,
            // so a control carried over from an earlier trl starts empty.
            control.Categories.Clear();
            control.Fields.Clear();

            VerticalGridCategory generalCategory = control.Categories.Add( Global.GetString( typeof( PoolPropertiesTrl ), "General" ) );

            // General becomes the default category. Trl is assigned last, after the categories are
            // set up.
            control.DefaultCategory = generalCategory;

            control.Trl = trl;

            return control;
        }

        /// <summary>
        /// Handles when the query is done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void QueryDone_EventHandler( object sender, EventArgs e )
        {
            Quest.FastData.FastTable table = FastTable;

            // Nothing is done, not even the base handler, unless the table exists and has at least
            // one column and one row.
            if ( table != null )
            {
                if ( table.Columns.Count > 0
                    && table.Rows.Count > 0 )
                {
                    // The captions and the IsSystem value are changed between BeginLoadData and
                    // EndLoadData. The base handler also runs inside that bracket, after those
                    // changes.
                    table.BeginLoadData();

                    // Change the localized caption
                    Quest.FastData.FastUtil.RenameCaption( table, "name", Global.GetString( typeof( PoolPropertiesTrl ), "Name" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "min_cpu_percent", Global.GetString( typeof( PoolPropertiesTrl ), "Minimum CPU %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "max_cpu_percent", Global.GetString( typeof( PoolPropertiesTrl ), "Maximum CPU %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "min_memory_percent", Global.GetString( typeof( PoolPropertiesTrl ), "Minimum memory %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "max_memory_percent", Global.GetString( typeof( PoolPropertiesTrl ), "Maximum memory %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "EffectiveMAXCPU", Global.GetString( typeof( PoolPropertiesTrl ), "CPU calculated effective maximum %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "SharedCPU", Global.GetString( typeof( PoolPropertiesTrl ), "CPU calculated shared %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "EffectiveMAXMemory", Global.GetString( typeof( PoolPropertiesTrl ), "Memory calculated effective maximum %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "SharedMemory", Global.GetString( typeof( PoolPropertiesTrl ), "Memory calculated shared %" ) );
                    Quest.FastData.FastUtil.RenameCaption( table, "IsSystem", Global.GetString( typeof( PoolPropertiesTrl ), "System" ) );

                    // pool_id is hidden from the grid but kept in the table.
                    Quest.FastData.FastUtil.HideColumn( table, "pool_id" );

                    Quest.FastData.FastRow tempRow = table.Rows[ 0 ];

                    // Only the first row is touched. Only the string "1" becomes localizedTrue;
                    // any other value, including a non-string 1, becomes localizedFalse.
                    tempRow[ "IsSystem" ] = tempRow[ "IsSystem" ].Equals( "1" ) ? localizedTrue : localizedFalse;

                    base.QueryDone_EventHandler( sender, e );

                    table.EndLoadData();
                }
            }
        }

        /// <summary>
        /// Get the TRL for the properties of the resource pool.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="PoolName"></param>
        /// <returns></returns>
        public static PoolPropertiesTrl GetTrl(IConnection connection, string PoolName )
        {
            // The pool name goes into the location here and comes back out through Parser.Schema
            // in the constructor.
            string poolTrlLocation = GetTrlLocation( connection, PoolName );

            PoolPropertiesTrl poolProperties = new PoolPropertiesTrl( poolTrlLocation, connection );

            return poolProperties;
        }


        /// <summary>
        /// Get the TRL location of the resource pool
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string GetTrlLocation(IConnection connection, string PoolName)
        {
            TrlParser parser = new TrlParser( connection.TypeTrl );

            parser.Type = "RESOURCEPOOL";
            parser.Schema = PoolName;

            // For pool "Reports", the parser's Trl with Type RESOURCEPOOL and Schema "Reports"
            // gets "/PROPERTIES" appended.
            return parser.Trl + "/PROPERTIES";
        }

    }
}
