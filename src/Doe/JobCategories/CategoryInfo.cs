using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.JobCategories
{
	/// <summary>
	/// Job category row of the Manage Job Categories grid with the jobs it holds; sorting compares
	/// only by Name, like JobCategoryInfo.
	/// </summary>
	internal sealed class CategoryInfo: IComparable
	{
		private string name;
		private List<JobCategoryInfo> jobsInCategory = new List<JobCategoryInfo>();

		public CategoryInfo(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Jobs in the category; the forms move jobs between categories by editing these lists.
		/// </summary>
		public List<JobCategoryInfo> JobsInCategory
		{
			get { return jobsInCategory; }
		}

		/// <summary>
		/// Number of jobs in the category, as the grid shows it.
		/// </summary>
		public int Number
		{
			get { return jobsInCategory.Count; }
		}

		/// <summary>
		/// The job grids show a job's category through this.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		public int CompareTo(object obj)
		{
			if( obj == null )
				return -1;

			if( !(obj is CategoryInfo) )
				return -1;

			return Name.CompareTo((obj as CategoryInfo).Name);
		}
	}
}
