// Stand-in for the host's query-builder diagram table.
using System;

namespace Quest.Toad.ModelerDrawing.DrawingControls
{
	/// <summary>A table placed in the query builder: its name, and its Trl as Tag.</summary>
	[Serializable]
	public class TableObject
	{
		public string Name { get; set; }
		public string Alias { get; set; }
		public object Tag { get; set; }
	}
}
