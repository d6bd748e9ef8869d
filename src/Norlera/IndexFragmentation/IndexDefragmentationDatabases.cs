/*
 * Remembers which databases were chosen for up to ten connections. Each entry is one string in a
 * fixed slot, DbList0 to DbList9, which the settings serializer can persist. A slot holds the
 * connection name, the host and a "; "-joined database list, separated by "|||". GetDatabases
 * parses all slots and looks up the current connection, first by name and host, then by host
 * alone. SetDatabases puts the connection's entry into slot 0 and moves other entries down, so the
 * last saved connection comes first and, with all ten slots used, a new connection pushes the
 * entry in DbList9 out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Quest.Toad.Db;
using Quest.Toad.Settings;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
	/// <summary>
	/// Serialization goes through the custom ISerializable pair at the end, and the ten string
	/// fields are the whole state.
	/// </summary>
	[Serializable]
    public class IndexDefragmentationDatabases : ISerializable
    {
        /// <summary>
        /// Separates the fields inside a slot string; database names are joined with "; " on write
        /// and split on ';' on read.
        /// </summary>
        private const string Separator = "|||";

        private string _dbList0 = string.Empty;
        private string _dbList1 = string.Empty;
        private string _dbList2 = string.Empty;
        private string _dbList3 = string.Empty;
        private string _dbList4 = string.Empty;
        private string _dbList5 = string.Empty;
        private string _dbList6 = string.Empty;
        private string _dbList7 = string.Empty;
        private string _dbList8 = string.Empty;
        private string _dbList9 = string.Empty;

        /// <summary>
        /// Each DbListN is one slot, most recent first; an empty string marks an unused slot.
        /// </summary>
        [DefaultValue("")]
        public string DbList0
        {
            get { return _dbList0; }
            set { _dbList0 = value; }
        }
        [DefaultValue("")]
        public string DbList1
        {
            get { return _dbList1; }
            set { _dbList1 = value; }
        }
        [DefaultValue("")]
        public string DbList2
        {
            get { return _dbList2; }
            set { _dbList2 = value; }
        }
        [DefaultValue("")]
        public string DbList3
        {
            get { return _dbList3; }
            set { _dbList3 = value; }
        }
        [DefaultValue("")]
        public string DbList4
        {
            get { return _dbList4; }
            set { _dbList4 = value; }
        }
        [DefaultValue("")]
        public string DbList5
        {
            get { return _dbList5; }
            set { _dbList5 = value; }
        }
        [DefaultValue("")]
        public string DbList6
        {
            get { return _dbList6; }
            set { _dbList6 = value; }
        }
        [DefaultValue("")]
        public string DbList7
        {
            get { return _dbList7; }
            set { _dbList7 = value; }
        }
        [DefaultValue("")]
        public string DbList8
        {
            get { return _dbList8; }
            set { _dbList8 = value; }
        }
        [DefaultValue("")]
        public string DbList9
        {
            get { return _dbList9; }
            set { _dbList9 = value; }
        }

        /// <summary>
        /// An exact name-and-host match wins even when a host-only match sits in an earlier slot.
        /// With no match, a new empty list is returned rather than null. Unused slots parse to an
        /// empty name and host, so a connection with an empty host matches one and gets its empty
        /// list. The list is parsed on each call, so editing it leaves the stored slot unchanged.
        /// </summary>
        public List<string> GetDatabases(IConnection connection)
        {
            DbStruct[] dbsArray = GetDbsArray();

            string connectionOptionsName = GetConnectionName(connection);
            string connectionOptionsHost = GetConnectionHost(connection);

            foreach (DbStruct item in dbsArray)
            {
                if (item.ConnectionName == connectionOptionsName && item.Host == connectionOptionsHost)
                {
                    return item.Databases;
                }
            }
            foreach (DbStruct item in dbsArray)
            {
                if (item.Host == connectionOptionsHost)
                {
                    return item.Databases;
                }
            }
            return new List<string>();
        }

        public void SetDatabases(IConnection connection, List<string> dbs)
        {
            // A null connection leaves every slot unchanged.
            if (connection == null)
            {
                return;
            }
            string connectionOptionsName = GetConnectionName(connection);
            string connectionOptionsHost = GetConnectionHost(connection);
            string joinedDBs = string.Empty;
            // Names are joined with "; ", but GetDbElement splits on ';' alone, so every name
            // after the first is read back with a leading space.
            for (int i = 0; i < dbs.Count; i++)
            {
                if (i > 0)
                {
                    joinedDBs += "; ";
                }
                joinedDBs += dbs[i];
            }
            string itemStrNew = string.Format("{0}{1}{2}{3}{4}", connectionOptionsName, Separator, connectionOptionsHost, Separator, joinedDBs);
            // Finds the slot by connection name only, while GetDatabases also compares the host.
            int indexToReplace = GetIndexNumber(connection);
            if (indexToReplace < 0)
            {
                // New connection: every entry moves down one slot, the entry in DbList9 is lost
                // and the new entry takes DbList0.
                Shift();
                DbList0 = itemStrNew;
                return;
            }
            else if (indexToReplace == 0)
            {
                DbList0 = itemStrNew;
                return;
            }
            List<string> itemsList = GetListStr();
            // Moves the matched entry to the front. The new entry gets key -1 and the others keep
            // their own index, so reading keys -1 to 9 in order yields the new entry followed by
            // the rest in their old order. A match in slot 3 gives new, 0, 1, 2, 4 … 9, still ten
            // items.
            Dictionary<int, string> itemsDict = new Dictionary<int, string>();
            for (int i = 0; i < 10; i++)
            {
                if (i == indexToReplace)
                {
                    itemsDict.Add(-1, itemStrNew);
                }
                else
                {
                    itemsDict.Add(i, itemsList[i]);
                }
            }
            itemsList.Clear();
            for (int i = -1; i < 10; i++)
            {
                if (itemsDict.ContainsKey(i))
                {
                    itemsList.Add(itemsDict[i]);
                }
            }
            DbList0 = itemsList[0];
            DbList1 = itemsList[1];
            DbList2 = itemsList[2];
            DbList3 = itemsList[3];
            DbList4 = itemsList[4];
            DbList5 = itemsList[5];
            DbList6 = itemsList[6];
            DbList7 = itemsList[7];
            DbList8 = itemsList[8];
            DbList9 = itemsList[9];
        }

        /// <summary>
        /// Copies from the bottom up so no value is overwritten before it has moved. DbList0 still
        /// holds its old value afterwards and is overwritten by the caller.
        /// </summary>
        private void Shift()
        {
            DbList9 = DbList8;
            DbList8 = DbList7;
            DbList7 = DbList6;
            DbList6 = DbList5;
            DbList5 = DbList4;
            DbList4 = DbList3;
            DbList3 = DbList2;
            DbList2 = DbList1;
            DbList1 = DbList0;
        }

        /// <summary>
        /// Returns the first slot whose connection name equals this connection's, or -1. The empty
        /// name of an unused slot matches a connection whose name is empty.
        /// </summary>
        private int GetIndexNumber(IConnection connection)
        {
            DbStruct[] dbsArray = GetDbsArray();
            string connectionOptionsName = GetConnectionName(connection);
            for (int i = 0; i < dbsArray.Length; i++)
            {
                if (dbsArray[i].ConnectionName == connectionOptionsName)
                {
                    return i;
                }
            }
            return -1;
        }

        private List<string> GetListStr()
        {
            return new List<string>()
                       {
                           DbList0,
                           DbList1,
                           DbList2,
                           DbList3,
                           DbList4,
                           DbList5,
                           DbList6,
                           DbList7,
                           DbList8,
                           DbList9,
                       };
        }

        private static string GetConnectionName(IConnection connection)
        {
            return connection.ConnectOptions.Name;
        }

        private static string GetConnectionHost(IConnection connection)
        {
            return connection.ConnectOptions.HostName;
        }

        private DbStruct[] GetDbsArray()
        {
            return new DbStruct[]
                       {
                           GetDbElement(DbList0),
                           GetDbElement(DbList1),
                           GetDbElement(DbList2),
                           GetDbElement(DbList3),
                           GetDbElement(DbList4),
                           GetDbElement(DbList5),
                           GetDbElement(DbList6),
                           GetDbElement(DbList7),
                           GetDbElement(DbList8),
                           GetDbElement(DbList9),
                       };
        }

        /// <summary>
        /// An empty string, or one that does not split into exactly three parts on "|||", yields an
        /// empty name, an empty host and an empty list. Databases is always a new list that is not
        /// null, and an empty third part leaves it empty.
        /// </summary>
        private static DbStruct GetDbElement(string complexStr)
        {
            DbStruct dbs;
            dbs.ConnectionName = string.Empty;
            dbs.Host = string.Empty;
            dbs.Databases = new List<string>();
            if (string.IsNullOrEmpty(complexStr))
            {
                return dbs;
            }
            string[] splittedStr = complexStr.Split(new string[] { Separator }, StringSplitOptions.None);
            if (splittedStr == null || splittedStr.Length != 3)
            {
                return dbs;
            }
            dbs.ConnectionName = splittedStr[0];
            dbs.Host = splittedStr[1];
            string dbString = splittedStr[2];
            if (string.IsNullOrEmpty(dbString))
            {
                return dbs;
            }
            // Split(';') never returns an empty array, so any non-empty dbString adds at least one
            // entry, and a trailing ';' adds an empty name.
            string[] splittedDbStr = dbString.Split(new char[] { ';' });
            if (splittedDbStr == null || splittedDbStr.Length < 1)
            {
                return dbs;
            }
            dbs.Databases.AddRange(splittedDbStr);
            return dbs;
        }

        #region Implementation of ISerializable

        public IndexDefragmentationDatabases()
        {
        }

        /// <summary>
        /// Deserialization constructor; ModuleSettings.CustomDeserializer restores the slots.
        /// </summary>
        public IndexDefragmentationDatabases(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomDeserializer(this, info, context);
        }

        /// <summary>
        /// ModuleSettings.CustomSerializer does the writing, the counterpart of the deserialization
        /// constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }

        #endregion
    }
}
