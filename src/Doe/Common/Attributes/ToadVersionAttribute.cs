using System;

namespace Quest.Toad.SqlServer.Doe.Common.Attributes
{
    /// <summary>
    /// Marks a member with the Toad version that added it, e.g. [ToadVersion(12.9)]. Code that
    /// reads settings saved by an older version can use it to tell members the older version did
    /// not know.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ToadVersionAttribute : Attribute
    {
        private readonly double _version;

        public ToadVersionAttribute(double version)
        {
            _version = version;
        }

        /// <summary>
        /// The Toad version that added the member.
        /// </summary>
        public double Version
        {
            get { return _version; }
        }

        /// <summary>
        /// True when the member exists in the given Toad version, that is when it was added in
        /// that version or an earlier one.
        /// </summary>
        public bool ExistsIn(double toadVersion)
        {
            return _version <= toadVersion;
        }
    }
}
