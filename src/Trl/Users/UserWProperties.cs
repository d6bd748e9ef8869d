/*
 * Database user record holding id, name, login, default schema and an access flag.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Users
{
    public struct UserWProperties
    {
        public Int32 ID;

        public String Name;

        public String LoginName;

        public String DefaultSchema;

        public Boolean HasDBAccess;
    }
}
