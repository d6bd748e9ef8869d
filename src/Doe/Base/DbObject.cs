/*
 * Models a database object as an owner and name pair, and offers static helpers that keep a list
 * of such pairs free of duplicates. Identity is the bracketed two-part name built by ScriptUtils,
 * so two entries match when their bracketed forms are equal strings. AddObjectToList calls
 * PresenceTest before appending.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// Data base object representing class.
    /// </summary>
    public sealed class DbObject
    {
        private string _owner;
        private string _object;

        /// <summary>
        /// Ctor
        /// </summary>
         public DbObject(string objectOwner, string objectName)
        {
            _owner  = objectOwner;
            _object = objectName;
        }      

        /// <summary>
        /// Gets or sets ObjectOwner.
        /// </summary>
        public string ObjectOwner 
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Gets or sets ObjectName.
        /// </summary>
        public string ObjectName 
        {
            get { return _object; }
            set { _object = value; }
        }

        /// <summary>
        /// Gets built object complex name - [Schema].[ObjectName]
        /// </summary>
        public string ComplexName
        {
            get
            {
                // build complex name    
                return ScriptUtils.EncloseInSquareBrackets(ObjectOwner, ObjectName);
            }
        }

        /// <summary>
        /// Each call scans the whole list, so adding n objects one by one costs on the order of n²
        /// comparisons; a null list throws.
        /// </summary>
        public static void AddObjectToList(List<DbObject> objectsList, string objectOwner, string objectName)
        {            
            // uniqueness test
            if (PresenceTest(objectsList, objectOwner, objectName) == false)
            {
                // add it                
                objectsList.Add(new DbObject(objectOwner, objectName));
            }
        }                             

        /// <summary>
        /// Checks whether [objectOwner].[objectName] pair is present in the objectsList.
        /// </summary>
        public static bool PresenceTest(List<DbObject> objectsList, string objectOwner, string objectName)
        {
            // A temporary instance is built only to reuse ComplexName, and the bracketed form of
            // each list item is recomputed on every comparison.
            DbObject obj = new DbObject(objectOwner, objectName);
            foreach (DbObject item in objectsList)
            {
                // String equality here is ordinal, so any difference in the bracketed text, letter
                // case included, makes a distinct entry.
                if (item.ComplexName == obj.ComplexName)
                {
                    return true;
                }
            }

            return false;
        }


    } // end of class DbObject
} // end of namespace Quest.Toad.SqlServer.Doe.Base
