/*
 * Loads the properties of one symmetric key, naming the database and the key through the TRL's
 * Schema and DatabaseObject parts. When the query finishes, the handler relabels the result
 * columns with localized captions and hides the raw algorithm code before passing on to the base
 * handler. The typed properties read values by column name from the base class's properties
 * collection. Each getter calls getProperties first if that collection is still null.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

#endregion

namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
    internal sealed class SymmetricKeyPropsTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Left null until Init runs, and the constructor copies whatever value it holds at that
        /// time.
        /// </summary>
        static Sql symmetricKeyPropsSql;

        public SymmetricKeyPropsTrl(string trl, IConnection conn) : base(trl, conn)
        {
            
            HelpFile = "Toad.chm";
            HelpTopic = @"Database_Browser\Object_Explorer.htm";
            
            Name = Strings.GetLocalizedName("Properties");
            Sql = symmetricKeyPropsSql;
            // Two parameters: the database from Schema and the key name from DatabaseObject.
            Parameters = new object[]
                         {
                             new SqlParameter("@DatabaseName", Parser.Schema),
                             new SqlParameter("@KeyName", Parser.DatabaseObject)
                         };
        }

        /// <summary>
        /// Fires when the results of the queries are actually loaded
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event Arguments</param> 
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable fastTable = FastTable;
            // An empty table, or one with no columns, skips relabelling and also skips the base
            // handler.
            if (fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0)
            {
                // Captions are renamed inside BeginLoadData and EndLoadData, and the base handler
                // runs before EndLoadData.
                fastTable.BeginLoadData();
                FastUtil.RenameCaption(fastTable, "KeyID", Global.GetString(typeof(SymmetricKeyPropsTrl), "ID"));
                FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(SymmetricKeyPropsTrl), "Name"));
                FastUtil.RenameCaption(fastTable, "Owner", Global.GetString(typeof(SymmetricKeyPropsTrl), "Owner"));
                // The short algorithm code stays in the data for AlgorithmDescrEx and Algorithm
                // but is hidden from display; the description column is shown instead.
                FastUtil.HideColumn(fastTable, "Algorithm");
                FastUtil.RenameCaption(fastTable, "AlgorithmDescr", Global.GetString(typeof(SymmetricKeyPropsTrl), "Algorithm description"));
                FastUtil.RenameCaption(fastTable, "KeyLength", Global.GetString(typeof(SymmetricKeyPropsTrl), "Key length"));
                FastUtil.RenameCaption(fastTable, "GUID", Global.GetString(typeof(SymmetricKeyPropsTrl), "GUID"));
                FastUtil.RenameCaption(fastTable, "DateCreated", Global.GetString(typeof(SymmetricKeyPropsTrl), "Creation date"));
                FastUtil.RenameCaption(fastTable, "DateModified", Global.GetString(typeof(SymmetricKeyPropsTrl), "Modification date"));
                base.QueryDone_EventHandler(sender, e);
                fastTable.EndLoadData();
            }
        } // QueryDone_EventHandler

        #region Properties

        //"KeyID"
        public int ID
        {
            get
            {
                // Lazy load on first access; every getter repeats this check, so whichever
                // property is read first triggers it.
                if (properties == null)
                {
                    getProperties();
                }
                // Direct casts mean a null or a differently typed column value throws.
                return (int)properties["KeyID"];
            }
        } // ID
        
        public string KeyName
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Name"];
            }
        } // KeyName
        
        public string Owner
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Owner"];
            }
        } // Owner
        
        public string Algorithm
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["Algorithm"];
            }
        } // Algorithm
        
        public string AlgorithmDescr
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["AlgorithmDescr"];
            }
        } // AlgorithmDescr

        public EnumAlgEncryptionSymmetricKey AlgorithmDescrEx
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                
                // The raw code is read here, not the description column, and trimmed before
                // matching.
                string s = (string) properties["Algorithm"];
                
                // Example: a code of "A2 " trims to "A2" and maps to AES_192.
                switch (s.Trim())
                {
                    case "R4":
                        return EnumAlgEncryptionSymmetricKey.RC4;
                    case "D":
                        return EnumAlgEncryptionSymmetricKey.DES;
                    case "D3":
                        return EnumAlgEncryptionSymmetricKey.TRIPLE_DES;
                    case "DX":
                        return EnumAlgEncryptionSymmetricKey.DESX;
                    case "A1":
                        return EnumAlgEncryptionSymmetricKey.AES_128;
                    case "A2":
                        return EnumAlgEncryptionSymmetricKey.AES_192;
                    case "A3":
                        return EnumAlgEncryptionSymmetricKey.AES_256;
                    // Any code not listed above, including an unknown one, maps to RC2.
                    default:
                        return EnumAlgEncryptionSymmetricKey.RC2;
                }
            }
        } // AlgorithmDescrEx
        
        public int KeyLength
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (int)properties["KeyLength"];
            }
        } // KeyLength
        
        public string GUID
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (string)properties["GUID"];
            }
        } // GUID
        
        public DateTime DateCreated
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (DateTime)properties["DateCreated"];
            }
        } // DateCreated
        
        public DateTime DateModified
        {
            get
            {
                if (properties == null)
                {
                    getProperties();
                }
                return (DateTime)properties["DateModified"];
            }
        } // DateModified
        #endregion

        public static void Init()
        {
            // Only one query variant is registered, for a single connection type and version
            // string.
            symmetricKeyPropsSql = new Sql(typeof(SymmetricKeyPropsTrl), "SymmetricKeyProps", "List Symmetric Key Properties",
                                   Quest.Toad.SqlServer.Query.SymmetricKeys.SymmetricKeyProps2005, 
                                   "SqlServer", "9.0");
        }
    }
}
