using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
	/// <summary>
	/// The databases of a server as the copy/move wizard lists them, or the ones picked for the
	/// transfer, each with its files.
	/// </summary>
	internal sealed class DatabaseCollection : List<DatabaseWrapper>
	{
		public DatabaseCollection()
		{}
		public DatabaseCollection(IEnumerable<DatabaseWrapper> databases)
			: base(databases)
		{}
	}
}
