/*
 * Holds the results of an alter: the generated script, data-loss flags and columns, removed keys
 * by table, whether the table was recreated, and any exception.
 */
using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Common.SchemaModel
{
	public sealed class ExtendedAlterResults
	{
		public String Script {get; set;}
		public Boolean TotalLosingData {get; set;}
		public List<String> LosingColumns {get; private set;}
		public List<RemovedKey> RemovedKeys {get; private set;}
		public Boolean TableRecreated {get; set;}
		public Exception Exception {get; set;}

		public ExtendedAlterResults()
		{
			TableRecreated = false;
			TotalLosingData = false;
			// Both lists start empty and have private setters, so callers add items rather than
			// replace the lists.
			LosingColumns = new List<String>();
			RemovedKeys = new List<RemovedKey>();
			Script = String.Empty;
		}

		public sealed class RemovedKey
		{
			public String Table { get; private set; }
			public String Key { get; private set; }

			public RemovedKey(String table, String key)
			{
				Table = table;
				Key = key;
			}
		}
	}
}
