// Stand-in for the maker's maintenance plan library: a plan opened for editing.
using System;

namespace Quest.MaintenancePlan.Interfaces.Edit
{
	public interface IPlanEdit
	{
		Guid ID { get; }
		string Name { get; set; }
		string Description { get; set; }
		bool IsChanged();
		void Save();
	}

	/// <summary>A plan of the kind servers from 2005 on keep.</summary>
	public interface IPlanEdit2005 : IPlanEdit
	{
		/// <summary>The names of the plan's subplans.</summary>
		string[] SubplanNames { get; }
	}
}
