/*
 * Holds the properties of a database default (names, creation script, server version, bound
 * columns and bound user types) as a value type that can be compared and deep-copied. Comparison
 * runs in stages: first the scalar fields through ValueType field equality, then the bound-column
 * dictionary, then the bound user-type list, both through DoeUtils helpers that also hand back
 * results through out parameters. The typed Equals, the static Equals and the == and != operators
 * all reach Compare. Clone routes to CloneDeep, which gives the copy its own collections.
 */
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    public struct DefaultPropertiesStruct : System.ICloneable
    {
        /// <summary>
        /// All fields keep their defaults, so strings and collections are null and versions are 0.
        /// Because null differs from an empty string, Empty does not compare equal to Default.
        /// </summary>
        public static DefaultPropertiesStruct Empty = new DefaultPropertiesStruct();

        public static DefaultPropertiesStruct Default
        {
            // Builds a fresh value on each read, with empty strings, version 8.0 and no bound
            // collections.
            get { return new DefaultPropertiesStruct { DefaultName = string.Empty, DatabaseName = string.Empty, SchemaName = string.Empty, BodyScript = string.Empty, DBVersionMajor = 8, DBVersionMinor = 0, BoundColumnsNames = null, BoundUDTsProperties = null }; }
        }

        #region Public Instance Fields
        public string DefaultName;//Default name
        public string DatabaseName;//Database name
        public string SchemaName;//Schema name
        public string BodyScript;//Script used to create the default          
        public int DBVersionMajor;//Database major version.
        public int DBVersionMinor;//Database minor version.       
        public Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>> BoundColumnsNames;//Bound definition 
        public List<BoundUDTPropertiesStruct> BoundUDTsProperties;//Bound User Datattypes
        #endregion
        #region Static Members

        public static bool Compare(DefaultPropertiesStruct defaultPropertiesStruct1, DefaultPropertiesStruct defaultPropertiesStruct2,
        out DBObjectIDStruct dbObjectIDStructsKeyFound, out BoundUDTPropertiesStruct boundUDTPropertiesStructFound, out bool bFoundUDTInFirst)
        {
            // Out values are set before any early return, so a caller gets Empty values and
            // bFoundUDTInFirst true when the scalar check fails.
            dbObjectIDStructsKeyFound = DBObjectIDStruct.Empty;
            boundUDTPropertiesStructFound = BoundUDTPropertiesStruct.Empty;
            bFoundUDTInFirst = true;

            DefaultPropertiesStruct oParam1 = defaultPropertiesStruct1;
            // The copy borrows the second value's collection references. The field-by-field
            // equality below would compare collections by reference, so this step is decided only
            // by names, script and versions. For example, two values that differ only in their
            // list instances pass this step.
            oParam1.BoundColumnsNames = defaultPropertiesStruct2.BoundColumnsNames;
            oParam1.BoundUDTsProperties = defaultPropertiesStruct2.BoundUDTsProperties;
            bool bRes = object.Equals(oParam1, defaultPropertiesStruct2);
            if (!bRes)
                return bRes;

            // Bound-column contents are compared only after the scalar fields match. A mismatch
            // here returns before the user-type list is checked.
            bRes = DoeUtils.Compare<DBObjectIDStruct, DBObjectIDStruct>(defaultPropertiesStruct1.BoundColumnsNames, defaultPropertiesStruct2.BoundColumnsNames, false, out dbObjectIDStructsKeyFound);
            if (!bRes)
                return bRes;

            bRes = DoeUtils.Compare<BoundUDTPropertiesStruct>(defaultPropertiesStruct1.BoundUDTsProperties, defaultPropertiesStruct2.BoundUDTsProperties, false, out boundUDTPropertiesStructFound, out bFoundUDTInFirst);
            return bRes;

        }

        public static bool Equals(DefaultPropertiesStruct defaultPropertiesStructSource, DefaultPropertiesStruct defaultPropertiesStructTarget)
        {
            return (defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget));
        }
        #endregion
        #region Public Instance Methods
        /// <summary>
        /// The out results of Compare are discarded; only the boolean is returned.
        /// </summary>
        public bool Equals(DefaultPropertiesStruct defaultPropertiesStruct)
        {
            DBObjectIDStruct dbObjectIDStructsKeyFound = DBObjectIDStruct.Empty;
            BoundUDTPropertiesStruct boundUDTPropertiesStructFound = BoundUDTPropertiesStruct.Empty;
            bool bFoundUDTInFirst = true;
            return (Compare(this, defaultPropertiesStruct, out dbObjectIDStructsKeyFound, out boundUDTPropertiesStructFound, out bFoundUDTInFirst));
        }

        /// <summary>
        /// This uses ValueType field equality, so the collections are compared by reference here
        /// rather than by content as in the typed Equals.
        /// </summary>
        public override bool Equals(object oDefaultPropertiesStruct)
        {
            return base.Equals(oDefaultPropertiesStruct);
        }

        /// <summary>
        /// Combines the field-based hash with the collections' own hash codes; a null collection
        /// contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode()
                ^ (this.BoundColumnsNames == null ? 0 : this.BoundColumnsNames.GetHashCode())
                ^ (this.BoundUDTsProperties == null ? 0 : this.BoundUDTsProperties.GetHashCode());
        }


        #endregion

        #region Operators

        /// <summary>
        /// The result comes from the typed Equals, and so from Compare.
        /// </summary>
        public static bool operator ==(DefaultPropertiesStruct defaultPropertiesStructSource, DefaultPropertiesStruct defaultPropertiesStructTarget)
        {

            if ((object)defaultPropertiesStructSource == null)
            {
                if ((object)defaultPropertiesStructTarget == null)
                    return true;
                else
                    return false;
            }
            else
            {
                if ((object)defaultPropertiesStructTarget == null)
                    return false;
                else
                    return (defaultPropertiesStructSource.Equals(defaultPropertiesStructTarget));
            }

        }

        public static bool operator !=(DefaultPropertiesStruct defaultPropertiesStructSource, DefaultPropertiesStruct defaultPropertiesStructTarget)
        {
            return (!(defaultPropertiesStructSource == defaultPropertiesStructTarget));
        }

        #endregion

        public object Clone()
        {
            return CloneDeep();
        }

        public DefaultPropertiesStruct CloneDeep()
        {
            // Assigning this copies the names, script and versions. The collections are then
            // replaced, so the copy shares no dictionary or list with the original, while a null
            // collection stays null.
            DefaultPropertiesStruct oDefaultPropertiesStruct = this;
            if (BoundColumnsNames != null)
            {
                oDefaultPropertiesStruct.BoundColumnsNames = new Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>>(BoundColumnsNames.Count);
                foreach (KeyValuePair<DBObjectIDStruct, List<DBObjectIDStruct>> kvp in BoundColumnsNames)
                {
                    // Keys are added unchanged; each value list is copied through
                    // DoeUtils.CloneDeep.
                    oDefaultPropertiesStruct.BoundColumnsNames.Add(kvp.Key, DoeUtils.CloneDeep<List<DBObjectIDStruct>, DBObjectIDStruct>(kvp.Value));
                }
            }

            if (BoundUDTsProperties != null)//Cloning BoundUDTsProperties
            {

                oDefaultPropertiesStruct.BoundUDTsProperties = DoeUtils.CloneDeep<List<BoundUDTPropertiesStruct>, BoundUDTPropertiesStruct>(BoundUDTsProperties);
            }

            return oDefaultPropertiesStruct;
        }
    }
}
