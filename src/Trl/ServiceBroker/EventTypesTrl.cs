/*
 * Loads one database's event types and returns them as lists of (EventType, Type, ParentType)
 * tuples. Init must set the shared Sql before any instance is built, and the database name travels
 * in the locator's Schema part. GetQueueEvents keeps top-level types numbered up to 1000.
 * GetDatabaseDDLEvents keeps child types up to 143, then appends their ancestors, which it finds
 * by Type through FindTypeRow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using System.Data.SqlClient;

using DoeUtils = Quest.Toad.SqlServer.Doe.Utils.DoeUtils;
#pragma warning disable 612, 618
namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	public class EventTypesTrl : SSSqlTrl
	{
		public EventTypesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = sqlQuery;
			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		public static string GetTrlLocator(IConnection iconnection, string databaseName)
		{
			var parser = new TrlParser(iconnection.TypeTrl)
			{
				Type = "EVENTTYPES",
				Schema = databaseName,
			};

			return parser.Trl;
		}

		public static EventTypesTrl GetTrl(IConnection iconnection, string databaseName)
		{
			var strTrl = GetTrlLocator(iconnection, databaseName);

			var result = new EventTypesTrl(strTrl, iconnection);
			return result;
		}

		public List<Tuple<string, int, int>> GetQueueEvents()
		{
			var m_list = new List<Tuple<string, int, int>>();

			foreach (FastData.FastRow row in FastTable.Rows)
			{
				int type = row.ReadSqlInt32Field("Type");
				int parentType = row.ReadSqlInt32Field("ParentType");

				// int.MinValue in ParentType means no parent, so this keeps only top-level types
				// with Type at most 1000.
				if (type <= 1000 && parentType == int.MinValue)
				{
					m_list.Add(CreateEventType(row));
				}
			}

			return m_list;
		}


		public List<Tuple<string,int,int>> GetAllEvents()
		{
			var m_list = new List<Tuple<string, int, int>>();

			foreach (FastData.FastRow row in FastTable.Rows)
			{
				m_list.Add(CreateEventType(row));
			}

			return m_list;
		}

		public List<Tuple<string, int, int>> GetDatabaseDDLEvents()
		{
			var m_list = new List<Tuple<string, int, int>>();

			foreach (FastData.FastRow row in FastTable.Rows)
			{
				int type = row.ReadSqlInt32Field("Type");
				int parentType = row.ReadSqlInt32Field("ParentType");

				// Keeps child types with Type at most 143; their ancestors are collected below.
				if (type <= 143 && parentType != int.MinValue)
				{
					m_list.Add(CreateEventType(row));
				}
			}

			// For each selected event the parent chain is walked up to a type whose parent is
			// int.MinValue. addedTypes records every ancestor already appended so each is added
			// once. For example, with parent 10 and grandparent 1, rows 10 and then 1 are added.
			var addedTypes = new List<int>();
			var newList = new List<Tuple<string, int, int>>();
			foreach (var eventType in m_list)
			{
				// Item3 is the parent type; a parent that is already in addedTypes means its chain
				// was already walked.
				if (!addedTypes.Contains(eventType.Item3))
				{
					int searchedType = eventType.Item3;
					while (searchedType != int.MinValue)
					{
						var foundEvent = FindTypeRow(searchedType);
						var foundEventTuple = CreateEventType(foundEvent);

						if (!addedTypes.Contains(foundEventTuple.Item2))
						{
							newList.Add(foundEventTuple);
							addedTypes.Add(foundEventTuple.Item2);
						}

						searchedType = foundEventTuple.Item3;
					}
				}
			}
			
			m_list.AddRange(newList);
			return m_list;
		}

		private FastData.FastRow FindTypeRow(int searchedType)
		{
			// Expects rows sorted ascending by Type. The search starts in the middle and moves by
			// Count/4, then Count/8 and so on, never less than 1. For example, with 100 rows the
			// steps are 25, 12, 6, 3, 1, 1, and so on.
			int index = FastTable.Rows.Count/2;
			int jump = 4;
			while (true)
			{
				int type = FastTable.Rows[index].ReadSqlInt32Field("Type");
				if(type < searchedType)
				{
					index += Math.Max(FastTable.Rows.Count/jump, 1);
				}
				else if (type > searchedType)
				{
					index -= Math.Max(FastTable.Rows.Count / jump, 1);
				}
				else
				{
					break;
				}
				jump *= 2;
			}
			
			return FastTable.Rows[index];
		}

		static Tuple<string, int, int> CreateEventType(FastData.FastRow row)
		{
			int type = row.ReadSqlInt32Field("Type");
			int parentType = row.ReadSqlInt32Field("ParentType");
			string eventType = row.ReadSqlStringField("EventType");
			return new Tuple<string, int, int>(eventType, type, parentType);
		}

		public static void Init()
		{
			sqlQuery = new Sql(typeof(EventTypesTrl), "EventTypesTrl", "EventTypes",
					Query.ServiceBroker.EventTypes,
					"SqlServer", "9.0");
		}

		private static Sql sqlQuery;
	}
}
