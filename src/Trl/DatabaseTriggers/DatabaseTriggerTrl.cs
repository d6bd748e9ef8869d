/*
 * Represents one database-level trigger as a browsable object. It builds child objects for
 * properties, events, extended properties and script, picks its icon, and produces drop, alter and
 * source scripts. It also reads and writes an MS_Description note. The locator's schema part holds
 * the database and its object part holds the trigger name. Whether the trigger is CLR-based
 * decides the icon, the script child and the script generator. That flag comes from data handed to
 * the second constructor, or from GenerateData querying the server, and Init must run before that
 * query.
 */
using System;
using System.Data;
using System.Text;

using Quest.Toad;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query.DatabaseTriggers;

namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers {
    public sealed class DatabaseTriggerTrl : LhsObjectTrl, ITrlSource, ICloneable, ITrlDrop, ITrlAlter, ITrlExtraNotes {

        /// <summary>
        /// Null until Init runs; Init registers text only for SqlServer 9.0.
        /// </summary>
        private static Sql databaseTriggerSql;
        public static void Init() {
            databaseTriggerSql = new Sql(typeof(DatabaseTriggerTrl), "DatabaseTriggerData", "Get additional database trigger data",
                    Query.DatabaseTriggers.DatabaseTriggers.DatabaseTrigger2005,
                                        "SqlServer", "9.0");
        }

        public DatabaseTriggerTrl(string trl, IConnection conn) :
            base(trl, conn) {
            // The trigger name is taken from the object part of the locator.
            this.Name = this.Parser.DatabaseObject;
        }

        public DatabaseTriggerTrl(string trl, IConnection conn, DatabaseTriggerTrlData data) :
            this(trl, conn) {

            // The CLR flag is set before the data is cached, so the icon and the child list can
            // use it without a server round trip.
            this.IsCLRType = data.IsCLRType;

            this.CacheData(data);
        }

        protected override object GenerateData {
            get {
                using (new Busy()) {
                    DatabaseTriggerTrlData data = new DatabaseTriggerTrlData(this.Connection);

                    // Only plain SqlServer connections run the query. For other connection types
                    // the data keeps whatever IsCLRType the new DatabaseTriggerTrlData starts
                    // with.
                    if (this.Connection.Type == "SqlServer") {
                        using (IDataReader reader = this.Connection.Query(databaseTriggerSql.String(this.Connection), this.Parser.Schema, this.Name)) {
                            // If no row comes back, the flag stays as it was constructed.
                            if (reader.Read()) {
                                data.IsCLRType = Utils.CheckIfCLRType((string) reader[0]);
                            }
                        }
                    }
                    // The flag is copied onto this object so the icon, the child list and the
                    // script choice see the loaded value.
                    IsCLRType = data.IsCLRType;

                    return data;
                }
            }
        }

        private DatabaseTriggerTrlData InternalData {
            get {
                return (DatabaseTriggerTrlData) this.Data;
            }
        }

        public override string Description {
            get {
                // The text is always built from the locator, e.g. schema Sales and object AuditDdl
                // give "Database Trigger Sales.AuditDdl" before localisation.
                return Strings.GetLocalizedName(
                    "{0} {1}.{2}",
                    Strings.GetLocalizedName("Database Trigger"),
                    this.Parser.Schema,
                    this.Parser.DatabaseObject
                );
            }

            // The setter ignores assigned values, so the description always follows the locator.
            set {
            }
        }

        protected override object EncapsulateData(object data) {
            return new DatabaseTriggerCache(this, data);
        }

        protected override TrlCollection GetListOfTrls() {
            TrlCollection trls = new TrlCollection();

            trls.Add(new DatabaseTriggerPropertiesTrl(this.Location + "/PROPERTIES", this.Connection));
            trls.Add(new DatabaseTriggerEventsTrl(this.Location + "/DDLTRIGGEREVENTS", this.Connection));
            // On other connection types no extended-properties child is added, and the plain
            // script child is used whatever IsCLRType holds.
            if (this.Connection.Type == "SqlServer") {
                trls.Add(new DatabaseTriggerExtendedPropertiesTrl(this.Location + "/EXTENDEDPROPERTIES", this.Connection));
                if (this.IsCLRType) {
                    trls.Add(new DatabaseTriggerCLRObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));
                } else {
                    trls.Add(new DatabaseTriggerObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));
                }
            } else {
                trls.Add(new DatabaseTriggerObjectScriptTrl(this.Location + "/SCRIPT", this.Connection));
            }

            return trls;
        }

        protected override int GetImageIndex() {
            // CLR triggers get a composite icon that overlays the assembly image on the trigger
            // image; other triggers use the plain trigger image.
            int imageIndex = IsCLRType
                                 ? Toad.Controls.CompositeImageManager.CompositeImageIndex(
                                     (int) Toad.SqlServer.Doe.Common.Enums.EnumImages.Index.Assembly,
                                     (int) Toad.SqlServer.Doe.Common.Enums.EnumImages.Index.DatabaseTrigger)
                                 : ((int) Toad.SqlServer.Doe.Common.Enums.EnumImages.Index.DatabaseTrigger);

            return imageIndex;
        }

        #region ICloneable Members

        /// <summary>
        /// Clone the trl
        /// </summary>
        object ICloneable.Clone() {
            DatabaseTriggerTrl clone = null;
            // The cache is locked while the flag is copied from its data, and it is released in
            // the finally block even if building the clone throws.
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);

            if (cache != null) {
                try {
                    if (cache.Data != null) {
                        DatabaseTriggerTrlData data = new DatabaseTriggerTrlData(this.Connection);

                        data.IsCLRType = this.InternalData.IsCLRType;

                        // The cached path copies only the CLR flag into new data. It builds from
                        // Parser.Trl, while the fallback below builds from Location.
                        clone = new DatabaseTriggerTrl(this.Parser.Trl, this.Connection, data);
                    }
                }
                finally {
                    cache.Release();
                }
            }

            if (clone == null) {
                // With no cache, or a cache that holds no data, an uncached instance is returned
                // and loads its data on demand.
                return new DatabaseTriggerTrl(this.Location, this.Connection);
            }
            return clone;
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options) {

            // Doubling each closing bracket escapes the name inside brackets, e.g. a]b becomes
            // DROP TRIGGER [a]]b] ON DATABASE;.
            return string.Format("DROP TRIGGER [{0}] ON DATABASE;", this.Name.Replace("]", "]]"));
        }

        public ITrl[] GetDropExtraTrls(object options) {
            // Returning null means no extra objects are dropped along with the trigger.
            return null;
        }

        #endregion

        #region ITrlSource Members

        public string Source {
            get {
                BaseObjectScriptTrl trl;
                // Source, RecreateSource and the alter script pick the script object the same way
                // and differ only in the script options they pass.
                if (!this.IsCLRType) {
                    trl = DatabaseTriggerObjectScriptTrl.GetDatabaseTriggerObjectScriptTrl(this.Location, this.Connection);
                }
                else {
                    trl = DatabaseTriggerCLRObjectScriptTrl.GetDatabaseTriggerCLRObjectScriptTrl(this.Location, this.Connection);
                }
                return trl.GetScript(ScriptOptions.GetScriptOptionsForSource(trl));
            }
        }

        public string RecreateSource {
            get {
                BaseObjectScriptTrl trl;
                if (!this.IsCLRType) {
                    trl = DatabaseTriggerObjectScriptTrl.GetDatabaseTriggerObjectScriptTrl(this.Location, this.Connection);
                }
                else {
                    trl = DatabaseTriggerCLRObjectScriptTrl.GetDatabaseTriggerCLRObjectScriptTrl(this.Location, this.Connection);
                }
                return trl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        #endregion

        #region ITrlAlter Members

        string ITrlAlter.GetAlterSql(object options) {
            BaseObjectScriptTrl trl;
            if (!this.IsCLRType) {
                trl = DatabaseTriggerObjectScriptTrl.GetDatabaseTriggerObjectScriptTrl(this.Location, this.Connection);
            }
            else {
                trl = DatabaseTriggerCLRObjectScriptTrl.GetDatabaseTriggerCLRObjectScriptTrl(this.Location, this.Connection);
            }
            return trl.GetScript(ScriptOptions.GetScriptOptionsForRecreateSource_Alter(this.Connection));
        }

        #endregion

        public static string GetDatabaseTriggerTrlLocation(IConnection connection, string database, string triggerName) {
            TrlParser parser = new TrlParser(connection.TypeTrl);

            parser.Type = "DATABASE-TRIGGER";
            parser.Schema = database;
            parser.DatabaseObject = triggerName;

            return parser.Trl;
        }

        public static ITrl GetDatabaseTriggerTrl(IConnection connection, string database, string triggerName) {
            string locator = GetDatabaseTriggerTrlLocation(connection, database, triggerName);

            DatabaseTriggerTrl trl = new DatabaseTriggerTrl(locator, connection);
            return trl;
        }

        #region NOTES Related Stuff
        /// <summary>
        /// Read NOTES
        /// </summary>
        public string Read() {
            // propertyData starts as an empty ExtendedProperty, so with no MS_Description entry
            // the method returns that object's default Value.
            ExtendedPropertiesPL extPlData = new ExtendedPropertiesPL();
            ExtendedProperty propertyData = new ExtendedProperty();

            ExtendedPropsObjectInfo objectInfo = 
                ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(this.Parser.Schema, this.Parser.DatabaseObject);

            // Loads the trigger's existing extended properties so the description entry can be
            // found by name.
            extPlData.Initialize(Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter, objectInfo, this.Connection, false);
            if (extPlData.Properties.Count > 0) {
                foreach (ExtendedProperty item in extPlData.Properties) {
                    // The first property named MS_Description wins; any others are ignored.
                    if (item.Name == ConstStrings.SqlPrincipal_MS_Description) {
                        propertyData = item;
                        break;
                    }
                }
            }
            return propertyData.Value;
        }

        /// <summary>
        /// Write NOTES
        /// </summary>
        public void Write(string notes) {
            StringBuilder script = new StringBuilder();
            ExtendedPropsObjectInfo objectInfo = 
                ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(this.Parser.Schema, this.Parser.DatabaseObject);

            ScriptOptions scriptOptions = new ScriptOptions();
            // Batch separators are turned off, and the script first switches to the trigger's
            // database (the schema part), so it runs as one statement in that database.
            scriptOptions.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, script, scriptOptions);
            // The description is replaced through a drop-and-create script rather than updated in
            // place.
            script.Append(objectInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, this.Connection));
            string statement = script.ToString();

            // A failure is reported through result.Exception and rethrown here, so the caller sees
            // the original exception.
            CommandResult result = ScriptEngineHelper.ExecuteStatement(ref statement, (Quest.Toad.Db.Connection)this.Connection);
            if (result.Exception != null) {
                throw result.Exception;
            }

        }


        /// <summary>
        /// Gets the NOTES Description
        /// </summary>
        public string NotesDescription(ITrl trl) {
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(DatabaseTriggerTrl), "of") + " " + trl.Description;
        }

        public bool NotesSupported {

            get {
                // Notes are switched off only for SqlAzure connections; every other connection
                // type reports them as supported.
                if (this.Connection.Type == "SqlAzure")
                    return false;

                return true;
            }
        }

        public string NotesMenuCaption {
            get {
                return ConstStrings.SqlPrincipal_MS_Description;
            }
        }
        #endregion
    }
}
