/*
 * Extends ObjectTrlParser so that a TRL can carry a type name. Each constructor forwards to the
 * matching base constructor, and those given a Type keep it. ToString rebuilds the base TRL with
 * Schema set to the database name and, when a type was given, appends the type's Name as the last
 * Extra entry.
 */
using System;

using Quest.Toad.Doe;
using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    public class CustomObjectTrlParser : ObjectTrlParser
    {
        /// <summary>
        /// Type whose Name ToString appends to Extra; it stays null for constructors without a
        /// Type, and then Extra is left as the base produced it.
        /// </summary>
        protected Type _typeTRL;

        public CustomObjectTrlParser(ITrl itrl, EnumActionType enumActionType)
            : base(itrl, enumActionType)
		{
		}

        public CustomObjectTrlParser(ITrl itrl, EnumActionType enumActionType, Type typeTRL)
            : base(itrl, enumActionType)
        {
            this._typeTRL = typeTRL;
        }

        public CustomObjectTrlParser(ITrl itrl, EnumActionType enumActionType, String sParserTypeValue, Type typeTRL)
			: base(itrl, enumActionType, sParserTypeValue)
		{
            this._typeTRL = typeTRL;
        }

        public CustomObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType)
            : base(trlParser, enumActionType)
		{
		}

        public CustomObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, String sParserTypeValue)
			: base(trlParser, enumActionType, sParserTypeValue)
		{
		}

        public CustomObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, Type typeTRL)
            : base(trlParser, enumActionType)
        {
            this._typeTRL = typeTRL;
        }

        public CustomObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, String sParserTypeValue, Type typeTRL)
            : base(trlParser, enumActionType, sParserTypeValue)
        {
            this._typeTRL = typeTRL;
		}
        #region Helpers

        public override string ToString()
        {
            TrlParser trlParser = new TrlParser(base.ToString());

            trlParser.Schema = this.DatabaseName;

            if (this._typeTRL != null)
            {
                // Appends after the parser's own Extra: e.g. Extra {"a","b"} with a type named Foo
                // gives {"a","b","Foo"}, and a null Extra gives {"Foo"}.
                int nRealLength = (this.Extra == null) ? 0 : this.Extra.Length;

                String[] extra = new String[nRealLength + 1];

                // Load the saved extra objects.
                if (this.Extra != null)
                {
                    this.Extra.CopyTo(extra, 0);
                }

                // Add the instance TRL.
                extra[nRealLength] = this._typeTRL.Name;

                trlParser.Extra = extra;
            }
            return trlParser.Trl;
        }
        #endregion
    }
}
