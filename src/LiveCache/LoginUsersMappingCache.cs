/*
 * Supplies extra paths for a cached login-to-users mapping to listen on. SetListenPathsAdditional
 * builds the list from the cached Data, GetListenPathsAdditional returns the stored list, and
 * ClearListenPathsAdditional drops it. Each mapped user found in the cached FastTable becomes a
 * USER path, keyed by database name and user name, followed by the SqlDelimiter_Slash separator
 * and PROPERTIES.
 */
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public class LoginUsersMappingCache : FollowChildAddsCache
    {
        /// <summary>
        /// Not serialized, so after deserialization this is null until SetListenPathsAdditional
        /// runs again.
        /// </summary>
        [NonSerialized]
        private IEnumerable<string> ieAddedPathes;

        public LoginUsersMappingCache(ITrl trl, object data) : base(trl, data) { }
        public override IEnumerable<string> GetListenPathsAdditional()
        {
            // Null before the first Set call, after Clear, or when Data was not a FastTable.
            return ieAddedPathes;
        }

        public override void SetListenPathsAdditional()
        {
            object data = Data;
            // With no Data the earlier list is kept as it was, not cleared.
            if(data == null)
                return;

            ieAddedPathes = GenerateListenPathsAddional(data);
        }

        public override void ClearListenPathsAdditional()
        {
            ieAddedPathes = null;
        }

        protected virtual IEnumerable<string> GenerateListenPathsAddional(object oCacheData)
        {
            IEnumerable<string> ieAddedPathes = null;

            FastTable fastTable = oCacheData as FastTable;
            if (fastTable != null)
            {
                var mappedUsers = LoginUsersMappingTrl.GetMappedUsers(fastTable);

                // Select is deferred, so a TrlParser is built for each mapped user every time the
                // returned sequence is enumerated, not at this point.
                ieAddedPathes = mappedUsers.Select(mappedUser => new TrlParser(TrlPath)
                                                                {
                                                                    Type = "USER",
                                                                    Schema = mappedUser.DBName, 
                                                                    DatabaseObject = mappedUser.UserName
                                                                }.Trl + ConstStrings.SqlDelimiter_Slash + "PROPERTIES");

                
            }
            // Null when the data is not a FastTable.
            return ieAddedPathes;
        }
    }
}
