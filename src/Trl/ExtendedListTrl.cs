/*
 * A virtual list locator that merges the locators it holds directly (Trls) with the contents of
 * other list locators given at construction. GetTrls returns the held items followed by what
 * GetTrls returns for each supplied item that implements ITrlList. Supplied items that are not
 * lists add nothing. Name and Description read VIRTUALLIST until set, and Connection is taken from
 * the first supplied item.
 */
namespace Quest.Toad.SqlServer.Trl
{
	using System;
	using System.Collections.Generic;

	using Quest.Toad.Db;
	using Quest.Toad.Trl;

	public class ExtendedListTrl : ITrl, ITrlList
	{
        //members

        // name of the list as requested by user
        string _name;
        // true when name is determined by the user (name can remained empty, so this flag is introduced)
        bool _nameDetermined = false;

        string _description;
        bool _descriptionDetermined = false;

		TrlCollection _trlCollection = new TrlCollection();
		/// <summary>
		/// Source lists whose GetTrls output is merged; these items themselves are never returned,
		/// only their contents.
		/// </summary>
		TrlCollection _trlListCollection;

		public ExtendedListTrl(params ITrl[] listTrls)
		{
			_trlListCollection = new TrlCollection();
			if (listTrls != null && listTrls.Length > 0)
			{
				_trlListCollection.AddRange(listTrls);
			}
		}

		public ExtendedListTrl(TrlCollection listTrlsCollection)
		{
			_trlListCollection = new TrlCollection();
			_trlListCollection.AddRange(listTrlsCollection);
		}

		#region ITrl

		public ITrlParser Parser
		{
			get
			{
				TrlParser p = new TrlParser();
				p.BaseTrl = "VIRTUAL://";
				p.Type = "VIRTUALLIST";
				return p;
			}
		}

		public string Name
		{
			get
            {
                if (_nameDetermined)
                    return _name;
                else
				    return "VIRTUALLIST";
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
                    return _description;
                else
				    return "VIRTUALLIST";
            }
			set
            {
                _descriptionDetermined = true;
                _description = value;
            }
		}

		public string Location
		{
			get { return this.Parser.Trl; }
		}

		public IConnection Connection
		{
            get
            {
                // Returns null when no source locators were supplied.
                if (_trlListCollection == null || _trlListCollection.Count <= 0)
                    return null;

                return _trlListCollection[0].Connection;
            }
		}

		public bool Disposed
		{
			get { return false; }
		}

		/// <summary>
		/// A new collection is built on each call, so changes to the result do not alter Trls; no
		/// duplicate check is made when merging.
		/// </summary>
		public virtual TrlCollection GetTrls()
		{
			TrlCollection tempTrlListCollection = new TrlCollection();

			if (this.Trls != null && this.Trls.Count > 0)
				tempTrlListCollection.AddRange(this.Trls);

			foreach (ITrl t in _trlListCollection)
			{
				ITrlList subList = t as ITrlList;
				if (subList != null)
				{
					tempTrlListCollection.AddRange(subList.GetTrls());
				}
			}

			return tempTrlListCollection;
		}

		public TrlCollection Trls
		{
			get { return _trlCollection; }
			set 
			{
				_trlCollection = value;
			}
		}
		#endregion
	}
}
