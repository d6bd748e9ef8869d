/*
 * Carries one flag that callers set for dropping an assembly; the Globalized attributes attach the
 * flag's display name, category and description.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{
	public sealed class AssemblyDropOptions : GlobalizedObject
	{
		private bool withNoDependents;

		[GlobalizedDescription("Only drop assembly and none of its dependent assemblies")]
		[GlobalizedCategory("Drop Options")]
		[GlobalizedName("With no dependents")]
		public bool WithNoDependents
		{
			get { return this.withNoDependents; }
			set { this.withNoDependents = value; }
		}
	}
}
