/*
 * Parses and builds TRL strings for objects that belong to a parent object; the parent's name sits
 * in DatabaseObject for Create actions and in the fourth Extra slot for other actions. Every
 * constructor path calls Initialization, which fills in missing object and parent types from
 * ObjectType and ParentObjectType and may then replace Type through
 * ObjectTrlParser.ResolveParserType. ConvertTo changes the action type through the base conversion
 * and then moves the parent name into the slot the new action type uses. ToString rebuilds a TRL
 * with the database name as schema, the parent name as object, and schema, object and optional
 * type name in Extra.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser
{
    public class DependentObjectTrlParser : ObjectTrlParser
    {
        /// <summary>
        /// Optional type whose Name is appended as a fourth Extra entry by ToString; when null,
        /// Extra has only three entries.
        /// </summary>
        protected Type _typeTRL = null;
        /// <summary>
        /// Cached parent type; the default value means unresolved, so ParentObjectType resolves it
        /// on first read.
        /// </summary>
        protected Quest.Toad.Db.ToadObjectType _enumDBObjectTypeParent = default(Quest.Toad.Db.ToadObjectType);

        #region Constructors

        public DependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType)
            : base(itrl, enumActionType)
        {
            // Passing default for both types makes Initialization fall back to the ObjectType and
            // ParentObjectType properties.
            Initialization(new TrlParser(itrl), default(Quest.Toad.Db.ToadObjectType), default(Quest.Toad.Db.ToadObjectType));
        }

        public DependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType, Type typeTRL)
            : this(itrl, enumActionType, default(Quest.Toad.Db.ToadObjectType), typeTRL)
        {
        }

        public DependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType, Quest.Toad.Db.ToadObjectType enumDBObjectType, Type typeTRL)
            : this(itrl, enumActionType, enumDBObjectType, typeTRL, default(Quest.Toad.Db.ToadObjectType))
        {
        }

        /// <summary>
        /// Target of the shorter ITrl overloads; _typeTRL is stored here, while the types only feed
        /// Initialization.
        /// </summary>
        public DependentObjectTrlParser(ITrl itrl, EnumActionType enumActionType, Quest.Toad.Db.ToadObjectType enumDBObjectType, Type typeTRL, Quest.Toad.Db.ToadObjectType enumDBObjectTypeParent)
            : base(itrl, enumActionType)
        {
            this._typeTRL = typeTRL;
            Initialization(new TrlParser(itrl), enumDBObjectType, enumDBObjectTypeParent);
        }

        public DependentObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType)
            : base((ITrlParser)trlParser, enumActionType)
        {
            Initialization(trlParser, default(Quest.Toad.Db.ToadObjectType), default(Quest.Toad.Db.ToadObjectType));
        }

        public DependentObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, Type typeTRL)
            : this(trlParser, enumActionType, default(Quest.Toad.Db.ToadObjectType), typeTRL)
        {
        }

        public DependentObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, Quest.Toad.Db.ToadObjectType enumDBObjectType, Type typeTRL)
            : this(trlParser, enumActionType, enumDBObjectType, typeTRL, default(Quest.Toad.Db.ToadObjectType))
        {
        }

        public DependentObjectTrlParser(TrlParser trlParser, EnumActionType enumActionType, Quest.Toad.Db.ToadObjectType enumDBObjectType, Type typeTRL, Quest.Toad.Db.ToadObjectType enumDBObjectTypeParent)
            : base((ITrlParser)trlParser, enumActionType)
        {
            this._typeTRL = typeTRL;
            Initialization(trlParser, enumDBObjectType, enumDBObjectTypeParent);
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Reinterprets an existing parser under another action type; ParentName is copied after
        /// construction so it is written into the slot that the new action type reads.
        /// </summary>
        protected DependentObjectTrlParser(DependentObjectTrlParser dependentObjectTrlParser, EnumActionType enumActionType, Quest.Toad.Db.ToadObjectType enumDBObjectType, Type typeTRL)
            : this((TrlParser)dependentObjectTrlParser, enumActionType, enumDBObjectType, typeTRL)
        {
            this.ParentName = dependentObjectTrlParser.ParentName;
        }

        #endregion

        #region Public properties

        public string ParentName
        {
            get
            {
                // Create keeps the parent name in DatabaseObject; other actions keep it in
                // Extra[3] and yield null when Extra is null or shorter than four.
                if (ActionType == EnumActionType.Create)
                    return DatabaseObject;
                else
                {
                    if (Extra == null || Extra.Length < 4)
                        return null;
                    else
                        return Extra[3];
                }
            }
            set
            {
                if (ActionType == EnumActionType.Create)
                    DatabaseObject = value;
                else
                    if (Extra != null)
                    {
                        // A shorter array is copied into a four-element one so index 3 exists,
                        // e.g. three entries become four with the last set to value; when Extra is
                        // null in non-Create mode the value is not stored.
                        if (Extra.Length <= 3)
                        {
                            string[] vs = new string[4];
                            Extra.CopyTo(vs, 0);
                            Extra = vs;
                        }
                        Extra[3] = value;
                    }
            }
        }

        public Quest.Toad.Db.ToadObjectType ParentObjectType
        {
            get
            {
                // If resolution yields the default again, it is attempted again on every read.
                if (_enumDBObjectTypeParent == default(Quest.Toad.Db.ToadObjectType))
                    GetDependObjectType(out _enumDBObjectTypeParent);
                return _enumDBObjectTypeParent;
            }
        }

        #endregion

        #region Public static methods

        public static bool ConvertTo(DependentObjectTrlParser dependentObjectTrlParser, EnumActionType enumActionType)
        {
            bool result = false;
            // The snapshot is taken before the base conversion because that changes ActionType,
            // and with it where ParentName is read.
            DependentObjectTrlParser source = new DependentObjectTrlParser(dependentObjectTrlParser, dependentObjectTrlParser.ActionType, dependentObjectTrlParser.ObjectType, dependentObjectTrlParser._typeTRL);
            bool isBasicParsed = ObjectTrlParser.ConvertTo(dependentObjectTrlParser, enumActionType);
            result = !isBasicParsed;
            // Same action type means the parent name is already in place and needs no move.
            if ((!result) && (source.ActionType == enumActionType)) result = true;
            if (!result)
            {
                // dest holds the old parent name under the new action type, so assigning it writes
                // the name into the new slot, e.g. from DatabaseObject to Extra[3] when leaving
                // Create.
                DependentObjectTrlParser dest = new DependentObjectTrlParser(source, enumActionType, source.ObjectType, source._typeTRL);
                dependentObjectTrlParser.ParentName = dest.ParentName;
                result = true;
            }
            // The return value always matches the base conversion result; result only decides
            // whether the move step runs.
            if (isBasicParsed) return result;
            return false;
        }

        #endregion

        #region Base class (ITrl, ITrlParser) overrides

        public override string ToString()
        {
            // The base TRL is reparsed so its schema, object and Extra parts can be overwritten.
            TrlParser trlParser = new TrlParser(base.ToString());
            trlParser.Schema = this.DatabaseName;
            trlParser.DatabaseObject = ParentName;
            // Keeps the first Extra entry of the base TRL, so that TRL is expected to have at
            // least one Extra entry.
            trlParser.Extra = _typeTRL == null ? new string[] { trlParser.Extra[0], this.SchemaName, this.ObjectName } :
                new string[] { trlParser.Extra[0], this.SchemaName, this.ObjectName, _typeTRL.Name };
            return trlParser.Trl;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Delegates to OnResolveObjectType, returning the object type and passing the parent type
        /// out.
        /// </summary>
        public Quest.Toad.Db.ToadObjectType GetDependObjectType(out Quest.Toad.Db.ToadObjectType enumDBObjectTypeParent)
        {
            Quest.Toad.Db.ToadObjectType enumDBObjectType = default(Quest.Toad.Db.ToadObjectType);
            OnResolveObjectType(out enumDBObjectType, out enumDBObjectTypeParent);
            return enumDBObjectType;
        }

        #endregion

        #region Other protected methods

        /// <summary>
        /// Routes the base conversion hook to the static ConvertTo so the parent name is moved too.
        /// </summary>
        protected override bool OnConvertTo(EnumActionType enumActionType)
        {
            return ConvertTo(this, enumActionType);
        }

        #endregion

        #region Private methods

        private void Initialization(TrlParser trlParser, Quest.Toad.Db.ToadObjectType enumDBObjectType, Quest.Toad.Db.ToadObjectType enumDBObjectTypeParent)
        {
            string sType = null;
            if (enumDBObjectType == default(Quest.Toad.Db.ToadObjectType))
                enumDBObjectType = this.ObjectType;
            if (enumDBObjectTypeParent == default(Quest.Toad.Db.ToadObjectType))
                enumDBObjectTypeParent = this.ParentObjectType;

            // Resolution runs only when both types are known, and Type is replaced only by a
            // non-empty result.
            if (enumDBObjectType != default(Quest.Toad.Db.ToadObjectType) && enumDBObjectTypeParent != default(Quest.Toad.Db.ToadObjectType))
            {
                // if more information known about the type can be resolved, type is modified
                if (ObjectTrlParser.ResolveParserType(trlParser, enumDBObjectType, enumDBObjectTypeParent, out sType))
                {
                    if (!String.IsNullOrEmpty(sType))
                        this.Type = sType;
                }
            }
        }

        #endregion
    }
}
