/*
 * Builds a TRL string for a dependent object that carries extra caller-supplied parameters. The
 * constructors only record the parameters and hand everything else to the base parser. ToString
 * reparses the base TRL and puts DatabaseName and ParentName into the Schema and DatabaseObject
 * slots. It then rebuilds the Extra array from the action info, the object's schema and name, the
 * TRL type name and each parameter in the order passed.
 */
namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    using System;
    using Trl = Quest.Toad.Trl;
    using Quest.Toad.Trl;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Doe.Common.Enums;

    public sealed class DependentObjectTrlWParamsParser : DependentObjectTrlParser
    {
        /// <summary>
        /// Values appended after the four fixed Extra slots by ToString, in the order given to the
        /// constructor.
        /// </summary>
        private object[] _aoParameters;


        public DependentObjectTrlWParamsParser(ITrl itrl, EnumActionType enumActionType, Type typeTRL, params object[] aoParameters)
            : this(itrl, enumActionType, ToadObjectType.Unknown, typeTRL, aoParameters)
        {}

        public DependentObjectTrlWParamsParser(ITrl itrl, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL, params object[] aoParameters)
            : base(itrl, enumActionType, enumDBObjectType, typeTRL)
        {
            _aoParameters = aoParameters;
        }

        public DependentObjectTrlWParamsParser(TrlParser trlParser, EnumActionType enumActionType, Type typeTRL, params object[] aoParameters)
            :this(trlParser, enumActionType, ToadObjectType.Unknown, typeTRL, aoParameters)
        {}

        public DependentObjectTrlWParamsParser(TrlParser trlParser, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL, params object[] aoParameters)
            : base(trlParser, enumActionType, enumDBObjectType, typeTRL)
        {
            _aoParameters = aoParameters;
        }


        /// <summary>
        /// With two parameters the Extra array has 6 entries: action, SchemaName, ObjectName, the
        /// TRL type name, p0.ToString() and p1.ToString(). Slot 0 keeps only the first Extra entry
        /// of the base TRL, or null when the base TRL has no Extra; every other existing entry is
        /// replaced.
        /// </summary>
        public override string ToString()
        {

            TrlParser parser = new TrlParser(base.ToString());
            parser.Schema = DatabaseName;
            parser.DatabaseObject = ParentName;

            string[] extras = new string[4+_aoParameters.Length];
            extras[0] = parser.Extra == null ? null : parser.Extra[0];//action info; Add/Edit/Populate;
            extras[1] = SchemaName;
            extras[2] = ObjectName;
            extras[3] = _typeTRL.Name;
            for(int i = 0; i < _aoParameters.Length; i++)
            {
                extras[4 + i] = _aoParameters[i].ToString();
            }
            parser.Extra = extras;

            return parser.Trl;
        }
    }
}
