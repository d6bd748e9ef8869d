/*
 * Holds one job category's name, ID, owner, selection flag and CategoryInfo, and sorts by name
 * through IComparable.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.JobCategories
{
	internal sealed class JobCategoryInfo: IComparable
	{
		private bool	   selected;
		private string		   name;
		private string		   id;
		private string		 owner;
		private CategoryInfo currentCategory;
		
		/// <summary>
		/// ID and Owner stay null until set.
		/// </summary>
		public JobCategoryInfo(string name, CategoryInfo category)
		{
			Name	= name;
			currentCategory = category;
		}

		public bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string ID
		{
			get	{ return id; }
			set { id = value; }
		}

		public string Owner
		{
			get { return owner; }
			set	{ owner = value; }
		}

		public CategoryInfo Category
		{
			get { return currentCategory; }
			set	{ currentCategory = value; }
		}

		/// <summary>
		/// Compares by Name with culture-sensitive string ordering; null or an object of any other
		/// type gives -1, placing this instance first.
		/// </summary>
		public int CompareTo(object obj)
		{
			if( obj == null )
				return -1;

			if( !(obj is JobCategoryInfo) )
				return -1;

			return Name.CompareTo((obj as JobCategoryInfo).Name);
		}
	}
}
