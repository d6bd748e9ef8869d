using System.Collections.Generic;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.SQLMail;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.SQLMail
{
    /// <summary>
    /// The properties for SQLMail
    /// </summary>
    public sealed  class SQLMailProperties: BaseGlobalizedObject
    {
        List<string> _listProfilesName;
        string _profileName;
        ITrl _trl;

        /// <summary>
        /// Create a SQLMail property doe
        /// </summary>
        /// <param name="trl">the parent trl</param>
        public SQLMailProperties( ITrl trl )
        {
            _trl = trl;

            // The profile list is loaded through the connection when the object is constructed.
            SQLMailProfilesListTrl trLProfiles = SQLMailProfilesListTrl.GetSQLMailProfilesListTrl( _trl.Connection );
            _listProfilesName = trLProfiles.ListProfiles;
        }

        /// <summary>
        /// Gets/Set the list of SQLMail profiles names
        /// </summary>
        public List< string > ListProfilesName
        {
            get
            {
                return _listProfilesName;
            }
            set
            {
                _listProfilesName = value;
            }
        }

        /// <summary>
        /// Get/Set the profile name
        /// </summary>
        public string ProfileName
        {
            get
            {
                return _profileName;
            }
            set
            {
                _profileName = value;
            }
        }

        /// <summary>
        /// Get the script of the profile
        /// </summary>
        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "USE [master]" );
            ScriptUtils.AppendGoCommand( sb, ScriptOptions );

            // The profile name is written through EncloseInScriptString as the mail account name
            // under the server's MSSQLServer registry key.
            sb.AppendFormat
                ( 
                @"EXEC xp_instance_regwrite N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'MailAccountName', REG_SZ, {0}",
                DoeUtils.EncloseInScriptString( _profileName )
                );
            ScriptUtils.AppendGoCommand( sb, ScriptOptions );

            return sb.ToString();
        }

        /// <summary>
        /// Get the sql script for the SQLMail profile test
        /// </summary>
        public string GetScriptForTest()
        {
            StringBuilder sb = new StringBuilder();

            // No GO is added here, unlike GetScript, so this text is one statement that can run on
            // its own.
            sb.AppendFormat
                (
                @"EXECUTE master.dbo.xp_test_mapi_profile {0}",
                DoeUtils.EncloseInScriptString( _profileName )
                );

            return sb.ToString();
        }
    }
}
