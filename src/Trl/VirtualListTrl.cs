/*
 * Acts as a trl node with no query of its own. Its children are a fixed collection built from an
 * enum type, built from parameters, or supplied later through Trls. Its parser, name and
 * description are synthetic, and it reports itself as never disposed.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Trl;
using System;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Trl
{
    public class VirtualListTrl : ITrl, ITrlList
    {
        /// <summary>
        /// The paired flags tell an assigned value, even null, apart from no assignment, so the
        /// "VIRTUALLIST" fallback is returned only until Name or Description is first set.
        /// </summary>
        string _name = null;
        bool _nameDetermined = false;

        string _description = null;
        bool _descriptionDetermined = false;

        TrlCollection _trlCollection = null;

        IConnection _iconnection = null;

        public VirtualListTrl(IConnection iconnection)
        {
            _iconnection = iconnection;
        }
        public VirtualListTrl(IConnection iconnection, System.Type enumerator, params Enum[] excludedValues)
        {
            _iconnection = iconnection;
            // Builds the child collection from the enum type and the excluded values through
            // Common.Utils.GetTrlCollectionFromEnum.
            this.Trls = Common.Utils.GetTrlCollectionFromEnum(iconnection, enumerator, excludedValues);
        }
        public VirtualListTrl(IConnection iconnection, params Object[] values)
        {
            _iconnection = iconnection;
            this.Trls = Common.Utils.GetTrlCollectionByParameters(iconnection, values);
        }

        public ITrlParser Parser
        {
            get
            {
                // A new parser is built on every read, and Location is taken from it, so both
                // always carry the same fixed base trl and type.
                TrlParser parser = new TrlParser();
                parser.BaseTrl = "VIRTUAL://";
                parser.Type = "VIRTUALLIST";
                return parser;
            }
        }

        public string Name
        {
            get
            {
                if (_nameDetermined)
                {
                    return _name;
                }
                else
                {
                    return "VIRTUALLIST";
                }
            }
            set
            {
                _nameDetermined = true;
                _name = value;
            }
        }

        public string Description
        {
            get
            {
                if (_descriptionDetermined)
                {
                    return _description;
                }
                else
                {
                    return "VIRTUALLIST";
                }
            }
            set
            {
                _descriptionDetermined = true;
                _description = value;
            }
        }

        public string Location
        {
            get { return Parser.Trl; }
        }

        public IConnection Connection
        {
            get { return _iconnection; }
            set { _iconnection = value; }
        }

        public bool Disposed
        {
            get { return false; }
        }

        public virtual TrlCollection GetTrls()
        {
            // With no collection, each call returns a new collection holding one VirtualChildTrl
            // with an empty string. That result is not stored, so Trls stays null.
            if (_trlCollection == null)
            {
                TrlCollection trls = new TrlCollection();
                trls.Add(new VirtualChildTrl(_iconnection, String.Empty));
                return trls;
            }
            else
            {
                return _trlCollection;
            }
        }

        public TrlCollection Trls
        {
            get { return _trlCollection; }
            set { _trlCollection = value; }
        }

    }
}
