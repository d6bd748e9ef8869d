/*
 * Presents a TRL-backed object as an item in a drop list, adding SQL Server specific behaviour on
 * top of the base item. The constructor pushes the database's snapshot flag into the drop options.
 * Description builds a qualified display label from the TRL's reference string, and ObjectType
 * derives and caches the object type from the same kind of string.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.ActionHandler
{
	public sealed class SqlServerDropListItem : DropListItem
	{
		private ToadObjectType objectType;

		public SqlServerDropListItem(ITrl trl)
			: base(trl)
		{
			var dbTrl = this.trl as DatabaseTrl;
			if (dbTrl != null)
			{
				// For database TRLs the base item's options are cast to database drop options, so
				// the snapshot flag travels with the drop request.
				var droptOptions = (DatabaseDropOptions)Options;
				if (droptOptions != null)
				{
					droptOptions.IsSnapshot = dbTrl.IsSnapshot;
				}
			}
		}



		public override String Description
		{
			get
			{
				if ((trl is ServerTriggerTrl) || (trl is DatabaseTriggerTrl))
				{
					return trl.Description;
				}
				else if (trl is ActionObjectTrl)
				{
					String reference = (String)((ActionObjectTrl)Trl).RefObj;
					TrlParser t = new TrlParser(reference);
					// "{objectType} {schemaName}.{dbName}.{objectNameName}"
					return String.Format(

						"{0} {1}.{2}.{3}", Utils.ToadObjectTypeToDisplayName(t.Type)
						, t.Schema, t.Extra[1], t.DatabaseObject
					)
					;
				}
				else if (trl is BaseTrl && trl.Parser.Extra != null)
				{
					// This branch is taken only when the parser has Extra data, since the format
					// reads Extra[1].
					TrlParser t = new TrlParser(trl);
					// "{objectType} {schemaName}.{dbName}.{objectNameName}"
					return String.Format(
						"{0} {1}.{2}.{3}",
						Utils.ToadObjectTypeToDisplayName(t.Type), t.Schema, t.Extra[1], t.DatabaseObject
					);
				}
				return trl.Description;
			}
		}

		public ToadObjectType ObjectType
		{
			get
			{
				// Unknown doubles as the not-yet-computed marker, so a reference that maps to
				// Unknown is parsed again on every read.
				if (objectType == ToadObjectType.Unknown)
				{
					string reference = null;
					if (Trl is ActionObjectTrl)
					{
						reference = (string)((ActionObjectTrl)Trl).RefObj;
					}
					else
					{
						reference = (string)Trl.Location;
					}
					TrlParser t = new TrlParser(reference);
					objectType = Utils.TrlTypeNameToToadObjectType(t.Type);
				}
				return objectType;
			}
		}
	}
}
