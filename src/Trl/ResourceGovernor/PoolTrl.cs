/*
 * Represents a Resource Governor resource pool named by the locator's schema part. It exposes
 * three child nodes, for properties, workload groups and script, along with a localized
 * description. The Source and RecreateSource properties produce script text through
 * PoolObjectScriptTrl. The drop statement first drops each workload group under the pool, then the
 * pool itself. The four-argument constructor caches system and enabled flags, which InternalData
 * reads back.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System;
using Quest.Toad.SqlServer.Doe.ResourceGovernor;
using System.Text;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
    public sealed class PoolTrl : LhsObjectTrl, ITrlDrop, ITrlSource
    {
        public PoolTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.Schema;
        }

        /// <summary>
        /// Caches the flags through CacheData so they are available from Data without a fetch.
        /// </summary>
        public PoolTrl(string trl, IConnection conn, bool isSystem, bool isEnabled)
            : this(trl, conn)
        {
            ResourcePoolTrlData data = new ResourcePoolTrlData();
            data.IsSystem = isSystem;
            data.IsEnabled = isEnabled;

            CacheData(data);
        }
        
        internal ResourcePoolTrlData InternalData
        {
            get
            {
                // Expects Data to hold the ResourcePoolTrlData cached by the four-argument
                // constructor.
                return (ResourcePoolTrlData)Data;
            }
        }

        protected override int GetImageIndex()
        {
            return 673;
        }

        /// <summary>
        /// Child locators are this pool's locator suffixed with /PROPERTIES, /WORKLOAD and /SCRIPT.
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();
            list.Add(new PoolPropertiesTrl(Location + "/PROPERTIES", Connection));
            list.Add(new WorkLoadTrl(Location + "/WORKLOAD", Connection));
            list.Add(new PoolObjectScriptTrl(Location + "/SCRIPT", Connection));
            return list;
        }

        public override string Description
        {
            get
            {
                // For a pool named Reports this gives the localized form of "Resource Pool
                // Reports".
                return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Resource Pool"), Name);
            }
            // Assigned values are discarded; the description is always derived from Name.
            set
            {
            }
        }

        public override bool InSchema
        {
            get
            {
                return false;
            }
        }
  
        public static void Init()
        {
        }

        /// <summary>
        /// Workload groups are dropped before the pool, one statement per line. For groups A and B
        /// the text is drop A, newline, drop B, newline, then DROP RESOURCE POOL with the bracketed
        /// name.
        /// </summary>
        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder sb = new StringBuilder();
            ScriptOptions sso = (ScriptOptions)options;
            WorkLoadTrl workloadTrl = new WorkLoadTrl(Location + "/WORKLOAD", Connection);
            TrlCollection list = workloadTrl.GetTrls();
            foreach (ITrl trl in list)
            {
                sb.Append((trl as WorkLoadChildTrl).GetDropSql(sso));
                sb.AppendLine();
            }

            sb.AppendFormat("DROP RESOURCE POOL {0}", DoeUtils.EncloseInSquareBrackets(Parser.Schema));
            return sb.ToString();
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        public static PoolTrl GetTrl(IConnection connection, string PoolName)
        {
            string trlLocation = GetTrlLocation(connection, PoolName);
            PoolTrl result = new PoolTrl(trlLocation, connection);
            return result;
        }

        /// <summary>
        /// The pool name goes in the schema slot, which the constructor reads back into Name.
        /// </summary>
        public static string GetTrlLocation(IConnection connection, string PoolName)
        {
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "RESOURCEPOOL";
            parser.Schema = PoolName;
            return parser.Trl;
        }

        /// <summary>
        /// Source uses options derived from this node, while RecreateSource uses the shared
        /// recreate options.
        /// </summary>
        public string Source
        {
            get
            {
                return PoolObjectScriptTrl.GetTrl(Location, Connection).GetScript(ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        public string RecreateSource
        {
            get
            {
                return PoolObjectScriptTrl.GetTrl(Location, Connection).GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        [Serializable]
        internal sealed class ResourcePoolTrlData
        {
            public bool IsSystem;
            public bool IsEnabled;
        }
    }
}
