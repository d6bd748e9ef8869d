/*
 * Shows the server's current locks as a tree node. Init creates a shared statement that the
 * constructor attaches, so Init must run before any instance is built. When the query finishes,
 * the result columns get localized captions. CreateControl hosts a LocksViewControl inside a
 * collection control, and CreateChildTrl turns a selected row into a child node keyed by its
 * process ID.
 */
using System;
using System.Data; // IDbConnection
using System.Globalization;
using System.Text; // StringBuilder
using System.Windows.Forms;
using Quest.FastData; // FastRow
using Quest.Toad.Db; // Sql, PlugHelper
using Quest.Toad.Norlera; // NorleraCollectionControl
using Quest.Toad.Processing; // Busy
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Activity
{
	/// <summary>
	/// Список текущих блокировок
	/// </summary>
	public sealed class LocksListTrl : SSShowListTrl, ITrlImages, ICloneable
	{
		/// <summary>
		/// Shared by all instances and null until Init runs; the constructor copies whatever it
		/// holds at that moment.
		/// </summary>
		private static Sql locksSql;

		public LocksListTrl(string trl, Db.IConnection connection)
			: base(trl, connection, CreateControl, CreateChildTrl)
		{
			this.HelpFile = @"Toad.chm";
			this.HelpTopic = @"1102";
			Name = Common.Strings.GetLocalizedName("Locks");
			this.Sql = locksSql;
			// The query receives the location's DatabaseObject and Schema parts, in that order.
			this.Parameters = new object[] {Parser.DatabaseObject, Parser.Schema};
			this.ConnectionType = ConnectionType.Metadata;
		}

		/// <summary>
		/// Поднят, когда подготовка запроса завершена.
		/// </summary>
		protected override void OnQueryDone(object sender, FastTable table)
		{
			base.OnQueryDone(sender, FastTable);
			// Each call gives one raw result column a localized caption looked up under this
			// class.
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_LockType,		Global.GetString(typeof(LocksListTrl), "Lock Type"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Mode,			Global.GetString(typeof(LocksListTrl), "Mode"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_ProcessID,		Global.GetString(typeof(LocksListTrl), "Process ID"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Object,			Global.GetString(typeof(LocksListTrl), "Object"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Login,			Global.GetString(typeof(LocksListTrl), "Login"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_ApplicationName,	Global.GetString(typeof(LocksListTrl), "Application"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Host,			Global.GetString(typeof(LocksListTrl), "Host"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Status,			Global.GetString(typeof(LocksListTrl), "Status"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Index,			Global.GetString(typeof(LocksListTrl), "Index"));
			FastUtil.RenameCaption(table, ConstStrings.SqlTrlColumnName_Resource,		Global.GetString(typeof(LocksListTrl), "Resource"));
		}

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// The cache is dropped on every call, before any view is reused or created.
			trl.InvalidateCache();
			
			NorleraCollectionControl result = NorleraCollectionControl.CheckControl(oldControl);
			// Null when the old control held no locks view yet; only that case opens a connection
			// below.
			LocksViewControl ctrl = result.FindControl(typeof(LocksViewControl)) as LocksViewControl;
			
			LocksViewControl cont = LocksViewControl.CheckControl(trl, ctrl, CreateChildTrl);
			
			if (ctrl == null)
			{
				// Открыть соединение не под сессией, чтобы не очищать экран при обновлении данных.
				using (new Busy())
				{
					((LocksListTrl)trl).DbConnection = cont.DbConnection = trl.Connection.Db(ConnectionType.Metadata);
				}
			}

			// The node is assigned on both paths, so a reused view shows the current node while
			// keeping the connection it already had.
			cont.Trl = trl;
			result.ReplaceControl(cont, trl.Connection);

			return result;
		}

		/// <summary>
		/// Создает дочерний Trl на основе родительского 
		/// </summary>
		/// <param name="parent">Родительский Trl</param>
		private static ITrl CreateChildTrl(ITrl parent, FastRow row)
		{
			// Rows without a readable process ID fall back to -1.
			int pid = DoeUtils.ReadIntField(row, ConstStrings.SqlTrlColumnName_ProcessID, -1);
			// For pid 57 the child location is the parent location, the slash delimiter and "57";
			// for -1 it ends with the bare delimiter. Invariant culture keeps the digits free of
			// locale formatting.
			string trl = parent.Location + ConstStrings.SqlDelimiter_Slash + (pid == -1 ? string.Empty : pid.ToString(CultureInfo.InvariantCulture));
			return new BaseTrl(trl, parent.Connection);
		}

		#region ITrlImages

		/// <inheritdoc cref="ITrlImages"/>
		int ITrlImages.ImageIndex { get { return 363; } }
		int ITrlImages.SelectedImageIndex { get { return 363; } }
		int ITrlImages.StateImageIndex { get { return -1; } }

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The cast throws if the scheme resolves this location to a different node type.
			LocksListTrl newTrl = (LocksListTrl)Quest.Toad.Trl.TrlScheme.CreateTrl(Location, Connection);
			// Only the background flag is copied; the database connection and other state come
			// from whatever the scheme's construction sets.
			newTrl.BackgroundProcessing = base.BackgroundProcessing;
	
			return newTrl;
		}

		#endregion

		#region Static Methods

		public static void Init()
		{
			// Registers LocksList2K under version 8.0, then adds LocksList2005 under 9.0 to the
			// same statement.
			locksSql = new Sql(typeof(LocksListTrl), @"ListLocks",
							   "List current Locks",
							   Quest.Toad.SqlServer.Query.Activity.LocksList2K,
							   "SqlServer", "8.0");
			locksSql.Add(Quest.Toad.SqlServer.Query.Activity.LocksList2005, "SqlServer", "9.0");
		}

		public static string GetTrlLocation(Db.IConnection conn)
		{
			return new TrlParser(conn.TypeTrlPath)
			{
				Type = "SESSION",
				Schema = "LOCKS"
			}.Trl;
		}

		public static LocksListTrl GetTrl(Db.IConnection conn)
		{
			LocksListTrl newTrl = new LocksListTrl(GetTrlLocation(conn), conn);

			return newTrl;
		}

		public static LocksListTrl GetTrl(Db.IConnection conn, IDbConnection idbConnection)
		{
			// The given connection is assigned through the object initializer, after the
			// constructor has run.
			return new LocksListTrl(GetTrlLocation(conn), conn){DbConnection = idbConnection};
		}

		#endregion
	}
}
