/*
 * Holds the cached CLR flag, table-type flag and base type name of a user-defined data type, in a
 * form that can be cloned or serialized.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    [Serializable]
    public sealed class UddtTrlData : ICloneable
    {
        private bool isCLRType;
        private bool isTableType;
        private string baseType;

        public bool IsCLRType
        {
            get { return isCLRType; }
            set { isCLRType = value; }
        }

        public bool IsTableType
        {
            get { return isTableType; }
            set { isTableType = value; }
        }

        public string BaseType
        {
            get { return baseType; }
            set { baseType = value; }
        }

        /// <summary>
        /// Copies all three values into a new instance; the BaseType string reference is shared,
        /// and because strings are immutable the copies stay independent.
        /// </summary>
        public object Clone()
        {
            UddtTrlData data = new UddtTrlData();
            data.IsCLRType = this.IsCLRType;
            data.IsTableType = this.IsTableType;
            data.BaseType = this.BaseType;
            return data;
        }
    }
}
