/*
 * Builds TRL parsers and filter objects for SQL Server browsing. Every GetParser overload starts
 * from a parser on the connection's schema locator and checks the names it needs. It then puts the
 * database in Schema, the owner and any further parts in Extra, and the object name in
 * DatabaseObject. When no connection is given, the parser falls back to the locator saved from the
 * last call that had one, held in static state shared by all callers. The filter helpers create
 * filter instances and set Like, Equals or In criteria on them.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Tables;

namespace Quest.Toad.SqlServer.Trl
{
	/// <summary>
    /// Helper class for the SQL Server Trl parser
	/// </summary>
	static internal class TrlHelper
	{
		/// <summary>
		/// Updated only by getBaseParser when it receives a connection.
		/// </summary>
		private static string _lastLocation = "";

		/// <summary>
		/// With a connection, the parser is built from its SchemaTrl and that location is
		/// remembered; with null, the remembered location is reused, so the result depends on the
		/// previous call.
		/// </summary>
		static private TrlParser getBaseParser(IConnection conn)
		{
            TrlParser parser = null;
		    if (conn != null)
		    {
		        parser = new TrlParser(conn.SchemaTrl);
                _lastLocation = parser.ToString();
		    }
		    else
		    {
		        parser = new TrlParser(_lastLocation);
            }

			return parser;
		}

		static public TrlParser GetParser(IConnection connection, string database, string owner, string nameOfObject)
		{
			if (String.IsNullOrEmpty(database))
				throw new Exception("Create TRL: The database name is not set");
			if (String.IsNullOrEmpty(owner))
				throw new Exception("Create TRL: The schema name is not set");
			if (String.IsNullOrEmpty(nameOfObject))
				throw new Exception("Create TRL: The object name is not set");
			TrlParser parser = getBaseParser(connection);
			parser.Schema = database;
			// The owner goes in Extra[1] after an empty Extra[0], the slot that readers such as
			// the table compression query take as the owner.
			parser.Extra = new string[] { "", owner };
			parser.DatabaseObject = nameOfObject;

			return parser;
		}

		/// <summary>
		/// Leaves Extra as the base parser set it, for objects addressed without an owner.
		/// </summary>
		static public TrlParser GetParser(IConnection connection, string database, string nameOfObject)
		{
			if (String.IsNullOrEmpty(database))
				throw new Exception("Create TRL: The database name is not set");
			if (String.IsNullOrEmpty(nameOfObject))
				throw new Exception("Create TRL: The object name is not set");
			TrlParser parser = getBaseParser(connection);
			parser.Schema = database;
			parser.DatabaseObject = nameOfObject;

			return parser;
		}

		static public TrlParser GetParser(IConnection connection, string database)
		{
			if (String.IsNullOrEmpty(database))
				throw new Exception("Create TRL: The database name is not set");
			TrlParser parser = getBaseParser(connection);
			parser.Schema = database;

			return parser;
		}

		/// <summary>
		/// Does no checks, so with a null connection it returns the remembered location unchanged.
		/// </summary>
		static public TrlParser GetParser(IConnection connection)
		{
			TrlParser parser = getBaseParser(connection);

			return parser;
		}

		static public TrlParser GetParser(IConnection connection, string database, string owner, string nameOfObject, string extraParameter2)
		{
			if (String.IsNullOrEmpty(database))
				throw new Exception("Create TRL: The database name is not set");
			if (String.IsNullOrEmpty(owner))
				throw new Exception("Create TRL: The schema name is not set");
			if (String.IsNullOrEmpty(nameOfObject))
				throw new Exception("Create TRL: The object name is not set");
			if (String.IsNullOrEmpty(extraParameter2))
				throw new Exception("Create TRL: The extra parameter #2 is not set");

			TrlParser parser = getBaseParser(connection);
			parser.Schema = database;
			// The extra part lands in Extra[2], after the empty slot and the owner.
			parser.Extra = new string[] { "", owner, extraParameter2 };
			parser.DatabaseObject = nameOfObject;

			return parser;
		}

		static public FilterInfo GetDBObjectNameFilter(Type typeFilter, string sNameFiltered, string sSchemaNameFiltered, Version versionCurrent)
		{
			FilterInfo filter = null;
			// A null filter type yields null.
			if (typeFilter == null) return filter;

			// Schema criteria are applied only from version 9.0 and only for a non-empty schema
			// name; for example, version 8.0 sets just the object name.
			Version verMinBase = new Version(9, 0);
			filter = (FilterInfo)Activator.CreateInstance(typeFilter);
			if (filter != null)
			{
				DBObjectName2005FilterInfo newFilter2005 = filter as DBObjectName2005FilterInfo;
				if (newFilter2005 != null)
				{
					newFilter2005.ObjectName.CriteriaType = StringCriteriaType.Like;
					newFilter2005.ObjectName.Criteria = sNameFiltered;
					if (versionCurrent >= verMinBase && !String.IsNullOrEmpty(sSchemaNameFiltered))
					{
						newFilter2005.SchemaName.CriteriaType = StringCriteriaType.Like;
						// When the schema criterion is not case-sensitive, the pattern is lower-cased
						// before it is stored.
						sSchemaNameFiltered = !newFilter2005.SchemaName.CaseSensitive ? sSchemaNameFiltered.ToLower() : sSchemaNameFiltered;
						newFilter2005.SchemaName.Criteria = sSchemaNameFiltered;
					}
				}
				else
				{
					// Any type that is not the 2005 filter is cast to the 2000 filter, so
					// typeFilter must be one of the two.
					DBObjectName2KFilterInfo newFilter2K = (DBObjectName2KFilterInfo)filter;
					newFilter2K.ObjectName.CriteriaType = StringCriteriaType.Like;
					newFilter2K.ObjectName.Criteria = sNameFiltered;
					if (versionCurrent >= verMinBase && !String.IsNullOrEmpty(sSchemaNameFiltered))
					{
						newFilter2K.SchemaName.CriteriaType = StringCriteriaType.Like;
						// As in the 2005 branch, a case-insensitive criterion stores the pattern
						// lower-cased, so DBO becomes dbo.
						sSchemaNameFiltered = !newFilter2K.SchemaName.CaseSensitive ? sSchemaNameFiltered.ToLower() : sSchemaNameFiltered;
						newFilter2K.SchemaName.Criteria = sSchemaNameFiltered;
					}
				}
			}

			return filter;
		}

        static public FilterInfo GetServerObjectNameFilter(string sNameFiltered)
        {
            // Always builds a ServerObjectNameFilterInfo and sets only a Like criterion on the
            // object name.
            ServerObjectNameFilterInfo filter = (ServerObjectNameFilterInfo)Activator.CreateInstance(typeof(ServerObjectNameFilterInfo));
            if (filter != null)
            {
                filter.ObjectName.CriteriaType = StringCriteriaType.Like;
                filter.ObjectName.Criteria = sNameFiltered;
            }

            return filter;
        }

        static public FilterInfo GetSystemMessagesFilter(string messageNum, string description, string[] severityLevel, bool isEventLogged, bool isUserMsg)
        {
            SystemMessagesFilterInfo filter = (SystemMessagesFilterInfo)Activator.CreateInstance(typeof(SystemMessagesFilterInfo));
            if (filter != null)
            {
                filter.ErrorNumber.CriteriaType = StringCriteriaType.Like;
                filter.ErrorNumber.Criteria = messageNum;
                // The message number matches by pattern, the description must match exactly, and
                // the severity must be one of the given levels.
                filter.Description.CriteriaType = StringCriteriaType.Equals;
                filter.Description.Criteria = description;
                filter.SeverityLevels.CriteriaType = StringCriteriaType.In;
                filter.SeverityLevels.Values = severityLevel;
                // The event-logged criterion is set to Like "1" only when isEventLogged is true;
                // false leaves it unset rather than filtering for messages that are not logged.
                if (isEventLogged)
                {
                    filter.IsEventLogged.CriteriaType = StringCriteriaType.Like;
                    filter.IsEventLogged.Criteria = "1";
                }
                filter.IsUserDefinedMessage = isUserMsg;
            }

            return filter;
        }
        
	}
}
