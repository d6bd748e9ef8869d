/*
 * Holds the names of a synonym and of the object it points to as one value type. Two starting
 * values are offered: Empty, whose names are all null, and Default, whose names are all empty
 * strings. Equality and hashing are passed to ValueType, which compares the fields one by one.
 * Auto layout lets the runtime order the fields, so the struct cannot be marshaled to unmanaged
 * code.
 */
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.Synonyms
{
    /// <summary>
    /// The properties of a synonym and of the object it refers to.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct SynonymPropertiesStruct
    {
        public string SynonymName;
        public string SynonymSchemaName;
        public string SynonymDatabaseName;
        public string ObjectServerName;
        public string ObjectDatabaseName;
        public string ObjectSchemaName;
        public string ObjectName;

        /// <summary>
        /// Empty has null names and is therefore not equal to Default. For example, a null
        /// SynonymName compared with an empty one makes the two values unequal.
        /// </summary>
        public static SynonymPropertiesStruct Empty = default(SynonymPropertiesStruct);

        /// <summary>
        /// A synonym with all names set to empty strings
        /// </summary>
        public static SynonymPropertiesStruct Default
        {
            get
            {
                return new SynonymPropertiesStruct
                {
                    SynonymName = string.Empty,
                    SynonymSchemaName = string.Empty,
                    SynonymDatabaseName = string.Empty,
                    ObjectServerName = string.Empty,
                    ObjectDatabaseName = string.Empty,
                    ObjectSchemaName = string.Empty,
                    ObjectName = string.Empty
                };
            }
        }

        /// <summary>
        /// The result comes from the instance Equals, that is, field-by-field ValueType comparison.
        /// </summary>
        public static bool Equals(SynonymPropertiesStruct synonymPropertiesStructSource, SynonymPropertiesStruct synonymPropertiesStructTarget)
        {
            if ((object)synonymPropertiesStructSource == null)
            {
                return (object)synonymPropertiesStructTarget == null;
            }

            if ((object)synonymPropertiesStructTarget == null)
                return false;

            return synonymPropertiesStructSource.Equals(synonymPropertiesStructTarget);
        }

        public bool Equals(SynonymPropertiesStruct synonymPropertiesStruct)
        {
            // ValueType.Equals is true only when every field is equal, and strings are compared
            // ordinally with case, so "dbo" and "DBO" differ.
            return base.Equals(synonymPropertiesStruct);
        }

        public override bool Equals(object oSynonymPropertiesStruct)
        {
            return base.Equals(oSynonymPropertiesStruct);
        }

        public override int GetHashCode()
        {
            // The hash is taken from ValueType, which matches the field-based Equals above.
            return base.GetHashCode();
        }

        public static bool operator ==(SynonymPropertiesStruct synonymPropertiesStructSource, SynonymPropertiesStruct synonymPropertiesStructTarget)
        {
            if ((object)synonymPropertiesStructSource == null)
            {
                return (object)synonymPropertiesStructTarget == null;
            }

            if ((object)synonymPropertiesStructTarget == null)
                return false;

            return synonymPropertiesStructSource.Equals(synonymPropertiesStructTarget);
        }

        public static bool operator !=(SynonymPropertiesStruct synonymPropertiesStructSource, SynonymPropertiesStruct synonymPropertiesStructTarget)
        {
            // Defined as the negation of == so that the two operators always agree.
            return !(synonymPropertiesStructSource == synonymPropertiesStructTarget);
        }
    }
}
