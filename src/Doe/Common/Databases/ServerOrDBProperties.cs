/*
 * Represents a server or database entry as a DBObjectItem whose properties sit in a dictionary
 * keyed by PropertyID values cast to int. The second constructor builds that dictionary from the
 * display name, check state and credentials, and builds a DBObjectIDStruct from the server and
 * database names. Both go through static helpers because the values must exist before the base
 * constructor runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;

namespace Quest.Toad.SqlServer.Doe.Common.Databases
{    
    public class ServerOrDBProperties : DBObjectItem
    {
        #region Enum PropertyID
        /// <summary>
        /// The values are dictionary keys and are not consecutive; Tag has a key, but neither
        /// helper here stores it.
        /// </summary>
        public enum PropertyID
        {
            CheckState = 0,

            Name = 1,

            Tag = 13,

            Login = 14,

            Password = 15,

            WindowsAuthentication = 16,
        }
        #endregion Enum PropertyID

        public ServerOrDBProperties(
            DBObjectItem baseTreeItemParent,
            IDictionary<int, object> idicnTPropertyTypeProperties,
            DBObjectIDStruct dbObjectIDStruct
            )
            : base(
            baseTreeItemParent,
            idicnTPropertyTypeProperties,
            dbObjectIDStruct
            )
        {
        }

        public ServerOrDBProperties(
            DBObjectItem baseTreeItemParent,
            string sDisplayName,
            string sServerName,
            string sDatabaseName,
            CheckState checkState,
            string sLogin,
            string sPassword,
            bool bIsWinAuthentication
            )
            : base(
            baseTreeItemParent,
            GetInstanceObjectProperties(sDisplayName, checkState, sLogin, sPassword, bIsWinAuthentication),
            GetInstanceDBObjectIDStruct(sServerName, sDatabaseName))
        {
        }

        #region GetInstanceObjectProperties, GetInstanceDBObjectIDStruct
        public static IDictionary<int, object> GetInstanceObjectProperties(string sObjectName, CheckState checkState, string sLogin, string sPassword, bool bIsWinAuthentication)
        {
            // The capacity equals the number of PropertyID members, six, which covers every key
            // this method can add.
            Dictionary<int, object> dicnTProperties
                = new Dictionary<int, object>(Enum.GetValues(typeof(PropertyID)).Length);

            dicnTProperties.Add(((int)PropertyID.CheckState), checkState);
            dicnTProperties.Add(((int)PropertyID.Name), sObjectName);

            // An empty or null login adds no Login key, while a password is stored whenever it is
            // non-null, even if empty, so an empty password and a missing one differ by whether
            // the key is present.
            if (!string.IsNullOrEmpty(sLogin))
                dicnTProperties.Add(((int)PropertyID.Login), sLogin);

            if (sPassword != null)
                dicnTProperties.Add(((int)PropertyID.Password), sPassword);

            dicnTProperties.Add(((int)PropertyID.WindowsAuthentication), bIsWinAuthentication);

            return dicnTProperties;
        }

        public static DBObjectIDStruct GetInstanceDBObjectIDStruct(string sServerName, string sDatabaseName)
        {
            // Only the last two positions are filled, with the database name before the server
            // name; the first three are empty strings.
            DBObjectIDStruct dbObjectIDStruct = new DBObjectIDStruct
                (
                string.Empty,
                string.Empty,
                string.Empty,
                sDatabaseName,
                sServerName
                );

            return dbObjectIDStruct;
        }
        #endregion GetInstanceObjectProperties, GetInstanceDBObjectIDStruct
    }
}
