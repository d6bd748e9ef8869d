using System;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    /// <summary>Defines the SynonymTRLParser class. </summary>
    /// <remarks>Implements SynonymTRLParser class.</remarks>
    /// <list type="bullet">
    /// <listheader> Contained members:</listheader>
    /// <item> Constructors 	</item>
    /// <item> Properties </item>
    /// </list>
    public sealed class SynonymTrlParser : TrlParser
    {
        #region Private Members
        string _sConnectionServerName;
        /// <summary>
        /// Create is the default, but the constructor always overwrites it with the caller's value.
        /// </summary>
        EnumActionType _enumActionType = EnumActionType.Create;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// ITrl object is required for TrlParser. 
        /// </summary>
        /// <param name="itrl">ITrl Object</param>
        /// <param name="enumActionType">Action type</param>
        public SynonymTrlParser(ITrl itrl, EnumActionType enumActionType)
            : base(itrl)
        {
            _enumActionType = enumActionType;
            // The host name is captured once at construction, so later changes to the connection
            // options are not seen.
            _sConnectionServerName = itrl.Connection.ConnectOptions.HostName;
        }
        #endregion Constructor

        #region Public methods and Properties

        /// <summary>
        /// get object name.
        /// </summary>
        /// <returns></returns>

        public string ObjectName
        {
            get
            {
                // Only Create hides the stored object name; any other action type returns the
                // parsed object.
                if (_enumActionType == EnumActionType.Create)
                    return string.Empty;
                else
                    return this.DatabaseObject;
            }
        }

        /// <summary>
        /// get server name.
        /// </summary>
        /// <returns></returns>
        public string ServerName
        {
            get
            {
                // A new synonym defaults to the connected server; every other action type leaves
                // the server empty.
                if (_enumActionType == EnumActionType.Create)
                    return ConnectionServerName;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// get database name.
        /// </summary>
        /// <returns></returns>
        public string DatabaseName
        {
            get
            {
                // The database name is read from the base Schema field, not from a database field;
                // the stored description holds the database there.
                return base.Schema;
            }
        }

        /// <summary>
        /// get schema name.
        /// </summary>
        /// <returns></returns>
        public string SchemaName
        {
            get
            {
                // Schema comes from the second Extra entry; for a new synonym it is left empty and
                // Extra is not read at all.
                if (_enumActionType == EnumActionType.Create)
                    return string.Empty;
                else
                    return base.Extra[1];
            }
        }

        /// <summary>
        /// get connection server name.
        /// </summary>
        /// <returns></returns>

        public string ConnectionServerName
        {
            get
            {
                return _sConnectionServerName;
            }
        }

        #endregion Public methods and Properties
    }
}
