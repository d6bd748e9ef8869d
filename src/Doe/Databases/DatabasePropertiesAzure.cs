/*
 * Holds the settings of an Azure SQL database (name, collation, maximum size in GB, edition, used
 * space) and turns them into a T-SQL script. The constructor takes the name from the TRL parser's
 * schema. For CreateLike or Edit it also loads edition, size, used space and collation from a
 * properties TRL stored under the database's TRL. GetScript then builds CREATE DATABASE for Create
 * and CreateLike, ALTER DATABASE ... MODIFY for Edit, and an empty string for any other action.
 * Both builders finish by passing the builder and the stored script options to
 * ScriptUtils.AppendGo.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    /// <summary>
    /// Represent db properties
    /// </summary>
    internal sealed class DatabasePropertiesAzure : ICloneable
    {
        /// <summary>
        /// Only the public constructor changes this, and GetScript branches on it to pick the kind
        /// of script.
        /// </summary>
        private EnumActionType                    _actionType                      = EnumActionType.Create;
        private string                            _name                            = string.Empty;
        /// <summary>
        /// Written into the script as MAXSIZE in GB, so a new database that keeps this default
        /// scripts "MAXSIZE = 1 GB".
        /// </summary>
        private int                               _size                            = 1;
        private EnumAzureDBEdition                _edition;
        private ITrl _iTrl;
        private decimal                           _usedSpace;
        private readonly ScriptOptions             _scriptOptions;
        /// <summary>
        /// Stays null unless the loaded properties name a collation or a caller sets Collation; the
        /// create script adds COLLATE only when this holds a BaseTrl.
        /// </summary>
        private ITrl                              _collation;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the collation.
        /// </summary>
        public ITrl Collation
        {
            get { return _collation; }
            set { _collation = value; }
        }

        /// <summary>
        /// Gets or sets the maximum database size in GB.
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Gets or sets the used space.
        /// </summary>
        /// <value>The used space.</value>
        public decimal UsedSpace
        {
            get { return _usedSpace; }
            set { _usedSpace = value; }
        }


        /// <summary>
        /// Gets or sets the edition.
        /// </summary>
        /// <value>The edition.</value>
        public EnumAzureDBEdition Edition
        {
            get { return _edition; }
            set { _edition = value; }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DatabasePropertiesAzure"/> class from being created.
        /// </summary>
        private DatabasePropertiesAzure()
        {
        } 

        /// <summary>
        /// Only CreateLike and Edit read existing properties from the server; for Create, every
        /// field except the name, action, TRL and script options keeps its initializer or default
        /// value.
        /// </summary>
        public DatabasePropertiesAzure(ITrl itrl, EnumActionType actionType, ScriptOptions scriptOptions)
        {
            _actionType = actionType;
            _name       = itrl.Parser.Schema;
            _scriptOptions = scriptOptions;
            _iTrl = itrl;

            if (this._actionType == EnumActionType.CreateLike || this._actionType == EnumActionType.Edit)
            {
                // The properties TRL sits at the database's TRL location followed by
                // "/PROPERTIES".
                string pTrlLocation            = DatabaseTrl.GetDatabaseTrlLocation(itrl.Connection, itrl.Parser.Schema) + '/' + "PROPERTIES";
                DatabasePropertiesTrl options       = new DatabasePropertiesTrl(pTrlLocation, itrl.Connection);
                Edition = options.EditionAzure;
                Size     = options.DBSizeAzure;                
                UsedSpace = (decimal)options.TotalSize;
                // A null or empty collation leaves Collation unset, so a CreateLike script then
                // carries no COLLATE clause.
                if (!string.IsNullOrEmpty(options.Collation))
                {
                    // The collation TRL path is the collation list locator plus "/" and the
                    // collation name. Its Name is what GetCreateScript writes after COLLATE.
                    string colTrlLocation = CollationListTrl.GetTrlLocator(itrl.Connection,
                                                                       itrl.Parser.Schema) + '/' + options.Collation;
                    var serverTrl = new BaseTrl(colTrlLocation, itrl.Connection)
                    {
                        Name        = options.Collation,
                        Description = options.Collation,
                    };

                    Collation = serverTrl;
                }
                
            }
        }

        public object Clone()
        {
            // The clone is a shallow copy of all fields, including the collation and script options.
            DatabasePropertiesAzure dProp = (DatabasePropertiesAzure)MemberwiseClone();
            return dProp;
        }

        /// <summary>
        /// CreateLike shares the create script, so it scripts CREATE DATABASE with the edition,
        /// size and collation loaded in the constructor.
        /// </summary>
        internal string GetScript()
        {
            if (_actionType == EnumActionType.Create)
            {
                return GetCreateScript();
            }
            else if (_actionType == EnumActionType.CreateLike)
            {
                return GetCreateScript();
            }
            else if (_actionType == EnumActionType.Edit)
            {
                return GetAlterScript();
            }
            else
            {
                // Any other action type yields no SQL at all.
                return string.Empty;
            }
        }

        private string GetAlterScript()
        {
            StringBuilder  builder = new StringBuilder();
            builder.AppendBlank(ConstStrings.SqlKeyWord_ALTER_DATABASE).AppendBlank(DoeUtils.EncloseInSquareBrackets(_name));
            builder.AppendLine();
            // The edition goes in by its enum member name. For example, name Sales, size 5 and an
            // edition member named Basic give a MODIFY (MAXSIZE = 5 GB, EDITION = 'Basic') line
            // under ALTER DATABASE [Sales].
            builder.AppendFormat("  MODIFY (MAXSIZE = {0} GB, EDITION = '{1}') ", _size, _edition.ToString());
            Quest.Toad.SqlServer.Common.ScriptUtils.AppendGo(builder, _scriptOptions);
            return builder.ToString();
        }

        /// <summary>
        /// Gets the create script.
        /// </summary>
        private string GetCreateScript()
        {
            StringBuilder builder = new StringBuilder();
            // Doubling "]" keeps the name a single bracketed identifier, so a]b becomes [a]]b]; a
            // null name becomes an empty one.
            string escapedName = (_name ?? string.Empty).Replace("]", "]]");

            // The type test is false for null as well, so COLLATE is written only when a BaseTrl
            // collation is set.
            if (Collation is BaseTrl)
            {
                builder.AppendFormat("CREATE DATABASE [{0}] COLLATE {1}" + Environment.NewLine +
                    "  (MAXSIZE = {2} GB, EDITION = '{3}') ", escapedName, _collation.Name, _size, _edition.ToString());
            }
            else
            {
                builder.AppendFormat("CREATE DATABASE [{0}]" + Environment.NewLine +
                    "  (MAXSIZE = {1} GB, EDITION = '{2}') ", escapedName, _size, _edition.ToString());
            }

            Quest.Toad.SqlServer.Common.ScriptUtils.AppendGo(builder, _scriptOptions);

            return builder.ToString();
        }

    }
}
