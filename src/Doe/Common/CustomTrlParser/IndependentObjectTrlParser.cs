/*
 * Parses an object TRL and reshapes its Extra entries when it is turned back into a string.
 * Constructors taking an ITrl or an ITrlParser chain to a full form, defaulting the action to
 * Alter and the object type to None. They then call Initialization, which resolves the parser's
 * Type from the object type. ToString sets Schema to the database name and rewrites Extra to hold
 * the first entry, the schema name and the optional type name. Action conversion goes through the
 * static ConvertTo, which the base reaches through OnConvertTo.
 */
using System;

using Quest.Toad.Doe;
using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    public class IndependentObjectTrlParser : ObjectTrlParser
    {
        /// <summary>
        /// Type whose Name ToString adds as the last Extra entry; null means no type entry is
        /// added.
        /// </summary>
        protected Type _typeTRL;

        public IndependentObjectTrlParser(ITrl itrl)
            : this(itrl, EnumActionType.Alter)
		{
        }

		/// <summary>
		/// The ITrl is wrapped in a new TrlParser, which is used only for type resolution in
		/// Initialization.
		/// </summary>
		public IndependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType)
			: base(itrl, enumActionType)
		{
            this.Initialization(new TrlParser(itrl), ToadObjectType.None);
        }

		public IndependentObjectTrlParser(ITrl itrl, Type typeTRL)
            : this(itrl, EnumActionType.Alter, typeTRL)
		{
		}

		public IndependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType, Type typeTRL)
			: this(itrl, enumActionType, ToadObjectType.None, typeTRL)
		{
		}

        public IndependentObjectTrlParser(ITrl itrl, ToadObjectType enumDBObjectType, Type typeTRL)
            : this(itrl, EnumActionType.Alter, enumDBObjectType, typeTRL)
        {
        }

		public IndependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL)
			: base(itrl, enumActionType)
		{
            this._typeTRL = typeTRL;
            this.Initialization(new TrlParser(itrl), enumDBObjectType);
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser)
            : this(itrlParser, EnumActionType.Alter)
        {
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser, EnumActionType enumActionType)
            : base(itrlParser, enumActionType)
        {
            this.Initialization(itrlParser, ToadObjectType.None);
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser, Type typeTRL)
            : this(itrlParser, EnumActionType.Alter, typeTRL)
        {
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser, EnumActionType enumActionType, Type typeTRL)
            : this(itrlParser, enumActionType, ToadObjectType.None, typeTRL)
		{
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser, ToadObjectType enumDBObjectType, Type typeTRL)
            : this(itrlParser, EnumActionType.Alter, enumDBObjectType, typeTRL)
        {
        }

        public IndependentObjectTrlParser(ITrlParser itrlParser, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL)
            : base(itrlParser, enumActionType)
        {
            this._typeTRL = typeTRL;
            this.Initialization(itrlParser, enumDBObjectType);
		}
        #region Helpers
        /// <summary>
        /// The cast selects the ITrlParser constructor; without it the call would bind to this same
        /// constructor, which C# rejects.
        /// </summary>
        protected IndependentObjectTrlParser(IndependentObjectTrlParser dependObjectTrlParser, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL)
            : this((ITrlParser)dependObjectTrlParser, enumActionType, enumDBObjectType, typeTRL)
        {
        }

        public static bool ConvertTo(IndependentObjectTrlParser dependObjectTrlParser, EnumActionType enumActionType)
        {
            bool isSuccessed = false;

            // Copy of the parser's action, object type and type, taken before the base conversion
            // runs on the original instance.
            IndependentObjectTrlParser dependObjectTrlParserSaved = new IndependentObjectTrlParser(dependObjectTrlParser, dependObjectTrlParser.ActionType, dependObjectTrlParser.ObjectType, dependObjectTrlParser._typeTRL);

            bool isBaseConverted = ObjectTrlParser.ConvertTo(dependObjectTrlParser, enumActionType);

            isSuccessed = !isBaseConverted;

            if (!isSuccessed && dependObjectTrlParserSaved.ActionType == enumActionType)
            {
                isSuccessed = true;
            }

            if (!isSuccessed)
            {
                IndependentObjectTrlParser curDependObjectTrlParser0 = new IndependentObjectTrlParser(dependObjectTrlParserSaved, enumActionType, dependObjectTrlParserSaved.ObjectType, dependObjectTrlParserSaved._typeTRL);
                isSuccessed = true;
            }

            return isSuccessed && isBaseConverted;
        }
        #endregion

        public override string ToString()
        {
            TrlParser trlParser = new TrlParser(base.ToString());

            trlParser.Schema = this.DatabaseName;

            // When Extra is non-empty and the object has a name, Extra keeps only its first entry,
            // followed by the schema name and the type name if there is one: e.g. {"e0","e1"} with
            // schema "s" and type Foo gives {"e0","s","Foo"}. Otherwise a set type replaces Extra
            // with just {"Foo"}, and with no type Extra is left as it is.
            if (trlParser.Extra != null && trlParser.Extra.Length > 0 && !String.IsNullOrEmpty(trlParser.DatabaseObject))
            {
                trlParser.Extra = this._typeTRL == null ? new String[] { trlParser.Extra[0], this.SchemaName } : new String[] { trlParser.Extra[0], this.SchemaName, this._typeTRL.Name };
            }
            else
            {
                if (this._typeTRL != null)
                {
                    trlParser.Extra = new String[] { this._typeTRL.Name };
                }
            }

            // When a type is set, a null object name becomes an empty string in the built TRL.
            if (this._typeTRL != null && trlParser.DatabaseObject == null)
            {
                trlParser.DatabaseObject = String.Empty;
            }

            return trlParser.Trl;
        }

        /// <summary>
        /// Returns the resolved object type and, through the out parameter, the database object
        /// type, both taken from the base OnResolveObjectType.
        /// </summary>
        public ToadObjectType GetDependObjectType(out ToadObjectType enumDBObjectType)
        {
            ToadObjectType enumObjectType = ToadObjectType.None;

            this.OnResolveObjectType(out enumObjectType, out enumDBObjectType);

            return enumObjectType;
        }

        #region Helpers
        /// <summary>
        /// Base conversion hook, routed to the static ConvertTo with this instance.
        /// </summary>
        protected override bool OnConvertTo(EnumActionType enumActionType)
        {
            return ConvertTo(this, enumActionType);
        }

        /// <summary>
        /// None falls back to the parser's ObjectType. Type is set only when that type is not None
        /// and ResolveParserType succeeds with a non-empty name; otherwise Type stays as the base
        /// constructor left it.
        /// </summary>
        private void Initialization(ITrlParser itrlParser, ToadObjectType enumDBObjectType)
        {
            string type = null;

            if (enumDBObjectType == ToadObjectType.None)
            {
                enumDBObjectType = this.ObjectType;
            }

            if (enumDBObjectType != ToadObjectType.None && ResolveParserType(itrlParser, enumDBObjectType, enumDBObjectType, out type) && !String.IsNullOrEmpty(type))
            {
                this.Type = type;
            }
        }
        #endregion
    }
}
