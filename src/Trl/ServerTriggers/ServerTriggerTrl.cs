/*
 * Represents a server-level DDL trigger whose name is carried in the Schema part of its TRL.
 * Loading data runs a query with the trigger name and keeps only whether the trigger is CLR-based.
 * That flag then chooses the icon, the SCRIPT child and the script TRL used for source, recreate
 * and alter text. Cloning copies the cached flag when the cache holds data. Init must run first to
 * create the query that GenerateData uses.
 */
using System;
using System.Data;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Processing;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query.ServerTriggers;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{
    public sealed class ServerTriggerTrl : LhsObjectTrl, ITrlSource, ICloneable, ITrlDrop, ITrlAlter
    {
        static Sql serverTriggerSql;

        public static void Init()
        {
            serverTriggerSql = new Sql(typeof(ServerTriggerTrl), "ServerTriggerData", "Get additional server trigger data", Query.ServerTriggers.ServerTriggers.ServerTrigger2005, "SqlServer", "9.0");
        }

        #region Constructor

        public ServerTriggerTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // GetServerTriggerTrlLocation stores the trigger name as the TRL's Schema, so it is
            // read back from there.
            Name = Parser.Schema;
        }

        /// <summary>
        /// Takes the CLR flag from the supplied data and caches that data under this instance.
        /// </summary>
        public ServerTriggerTrl(string trl, IConnection conn, ServerTriggerTrlData data)
            : this(trl, conn)
        {
            this.IsCLRType = data.IsCLRType;
            CacheData(data);
        }

        #endregion

        #region Data

        /// <summary>
        /// Reads only the first column of the first row; when the query returns no rows IsCLRType
        /// stays false. The flag is also copied to this.IsCLRType so members that test it see the
        /// loaded value.
        /// </summary>
        protected override object GenerateData
        {
            get
            {
                using (Busy busy = new Busy())
                {
                    ServerTriggerTrlData data = new ServerTriggerTrlData();

                    using (IDataReader reader =
                           Connection.Query(serverTriggerSql.String(Connection), Name))
                    {
                        if (reader.Read())
                        {
                            data.IsCLRType = Utils.CheckIfCLRType((string)reader[0]);
                        }
                    }

                    this.IsCLRType = data.IsCLRType;

                    return data;
                }
            }
        }

        private ServerTriggerTrlData InternalData
        {
            get { return (ServerTriggerTrlData)Data; }
        }

        #endregion

        #region Overrides

        public override string Description
        {
            get
            {
                return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Server Trigger"), Parser.Schema);
            }
            // Assignments are ignored; the description is always built from the trigger name.
            set
            {
            }
        }

        /// <summary>
        /// Server triggers belong to the server rather than to a schema, so this is always false.
        /// </summary>
        public override bool InSchema
        {
            get { return false; }
        }

        /// <summary>
        /// The properties and events children are always present; the SCRIPT child is the CLR or
        /// the T-SQL script TRL, depending on IsCLRType.
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();

            list.Add(new ServerTriggerPropertiesTrl(Location + "/PROPERTIES", Connection));
            list.Add(new ServerTriggerEventsTrl(Location + "/DDLTRIGGEREVENTS", Connection));

            if (IsCLRType)
            {
                list.Add(new ServerTriggerCLRObjectScriptTrl(Location + "/SCRIPT", Connection));
            }
            else
            {
                list.Add(new ServerTriggerObjectScriptTrl(Location + "/SCRIPT", Connection));
            }

            return list;
        }

        /// <summary>
        /// CLR triggers get a composite image built from two indexes; all other triggers use index
        /// 113 alone.
        /// </summary>
        protected override int GetImageIndex()
        {
            int imageIndex = (this.IsCLRType) ?
                Controls.CompositeImageManager.CompositeImageIndex(new int[] { 482, 113 }) : 113;
            return imageIndex;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The cache stays locked while its data is read and is released in finally even if
        /// construction throws. Without cached data, the clone is built from the location alone.
        /// </summary>
        object ICloneable.Clone()
        {
            ServerTriggerTrl clone = null;

            ILiveCache oc = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);

            if (oc != null)
            {
                try
                {
                    if (oc.Data != null)
                    {
                        ServerTriggerTrlData data = new ServerTriggerTrlData();

                        data.IsCLRType = this.InternalData.IsCLRType;

                        clone = new ServerTriggerTrl(Parser.Trl, this.Connection, data);
                    }
                }
                finally { oc.Release(); }
            }

            if (clone == null)
            {
                return new ServerTriggerTrl(this.Location, this.Connection);
            }
            else
            {
                return clone;
            }
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // Doubling each closing bracket keeps the name valid inside [ ]; for example, the name
            // a]b gives DROP TRIGGER [a]]b] ON ALL SERVER;.
            return string.Format("DROP TRIGGER [{0}] ON ALL SERVER;", Name.Replace("]", "]]"));
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region ITrlSource Members

        /// <summary>
        /// Source, RecreateSource and the alter SQL each choose the script TRL by IsCLRType and
        /// differ only in the ScriptOptions they pass.
        /// </summary>
        public string Source
        {
            get
            {
                BaseObjectScriptTrl currScript;

                if (!this.IsCLRType)
                {
                    currScript = ServerTriggerObjectScriptTrl.GetServerTriggerObjectScriptTrl(Location, Connection);
                }
                else
                {
                    currScript = ServerTriggerCLRObjectScriptTrl.GetServerTriggerCLRObjectScriptTrl(Location, Connection);
                }

                return currScript.GetScript(ScriptOptions.GetScriptOptionsForSource(currScript));
            }
        }

        public string RecreateSource
        {
            get
            {
                BaseObjectScriptTrl currScript;

                if (!this.IsCLRType)
                {
                    currScript = ServerTriggerObjectScriptTrl.GetServerTriggerObjectScriptTrl(Location, Connection);
                }
                else
                {
                    currScript = ServerTriggerCLRObjectScriptTrl.GetServerTriggerCLRObjectScriptTrl(Location, Connection);
                }

                return currScript.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        #endregion

        #region ITrlAlter Members

        string ITrlAlter.GetAlterSql(object options)
        {
            BaseObjectScriptTrl currScript;

            if (!this.IsCLRType)
            {
                currScript = ServerTriggerObjectScriptTrl.GetServerTriggerObjectScriptTrl(Location, Connection);
            }
            else
            {
                currScript = ServerTriggerCLRObjectScriptTrl.GetServerTriggerCLRObjectScriptTrl(Location, Connection);
            }

            // Alter options are built from the connection, unlike the fixed recreate options that
            // RecreateSource uses.
            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForRecreateSource_Alter(this.Connection);

            return currScript.GetScript(scriptOptions);
        }

        #endregion

        #region  Static methods
        
        /// <summary>
        /// Starts from the connection's TypeTrl and puts the trigger name in Schema, the part the
        /// constructor reads Name from.
        /// </summary>
        public static string GetServerTriggerTrlLocation(IConnection connection, string triggerName)
        {
            var parser = new TrlParser(connection.TypeTrl)
            {
                Type = "SERVER-TRIGGER",
                Schema = triggerName
            };

            return parser.Trl;
        }

        public static ITrl GetServerTriggerTrl(IConnection connection, string triggerName)
        {
            return new ServerTriggerTrl(GetServerTriggerTrlLocation(connection, triggerName), connection);
        }

        #endregion
    }
}
