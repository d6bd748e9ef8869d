using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Credentials;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Connection = Quest.Toad.Db.IConnection;
using ITrl = Quest.Toad.Trl.ITrl;

namespace Quest.Toad.SqlServer.Trl.Credentials
{
    /// <summary>
    /// Scripts a server credential. Credentials live in master and have no owner or extended
    /// properties.
    /// </summary>
    internal class CredentialObjectScriptTrl : BaseObjectScriptTrl
    {
        public CredentialObjectScriptTrl(string trlPath, Connection iconn)
            : base(trlPath, iconn)
        {
        }

        #region abstract methods
        /// <summary>
        /// Return the Scrpt based on the objectInfo and options.
        /// </summary>
        /// <param name="scriptOptions">The script options</param>
        /// <returns>The script of the credential</returns>
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // The script is always a CREATE script built from the credential's properties.
            var objectInfo = new CredentialProperties(this.BaseTrl as CredentialTrl, EnumActionType.Create) { ScriptOptions = scriptOptions };
            return new ScriptClass(objectInfo.GetScript());
        }

        /// <summary>
        /// Database that the user object is contained in.  
        /// NOTE: The value must be valid for calling USE <databaseName>
        /// </summary>
        public override string DatabaseName { get { return "master"; } }

        /// <summary>
        /// Get the object name.
        /// </summary>
        public override string ObjectName
        {
            get
            {
                // this is the redundant schema data embedded in the object name,
                // so set it to the Name.
                return Parser.Schema;
            }
        }

        /// <summary>
        /// Is user defined, no owner.
        /// </summary>
        public override string ObjectOwner
        {
            get { return null; }
        }

        /// <summary>
        /// Return the object type for which we'll be scripting
        /// (passed to BaseTrl parser).
        /// </summary>
        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Credential; }
        }

        /// <summary>
        /// No extended properties.
        /// </summary>
        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return null; }
        }
        /// <summary>
        /// Return the trl that'll be opened for the current object.
        /// </summary>
        public override ITrl BaseTrl
        {
            get
            {
                // DatabaseObject is cleared so that the path points at the credential itself and
                // not at an object under it.
                var newTrlPath = new TrlParser(this.Location)
                {
                    DatabaseObject = null, 
                }.Trl;

                return new CredentialTrl(newTrlPath, this.Connection);
            }
        }
        #endregion

        /// <summary>
        /// Factory method.
        /// </summary>
        /// <param name="trl">The trl path</param>
        /// <param name="connection">Database connection</param>
        /// <returns>A new credential script trl</returns>
        public static CredentialObjectScriptTrl GetCredentialObjectScriptTrl(string trl, Connection connection)
        {
            return new CredentialObjectScriptTrl(trl, connection);
        }
    }
}
