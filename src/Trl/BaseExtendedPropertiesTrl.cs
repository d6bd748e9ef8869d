using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Trl {
	/// <summary>
	/// Extended properties trl for many object types.
	/// </summary>
	public class BaseExtendedPropertiesTrl : ShowTrl {
		private Dictionary<string, object> extendedProperties = null;

		/// <summary>
		/// Create a new ExtendedPropertiesTrl using a location
		/// </summary>
		/// <param name="trl">The location string</param>
		/// <param name="conn">The connection for the schema</param>
		public BaseExtendedPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl) {

			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Extended Properties");
			// The owner parameter is passed only when the location has a non-empty second extra;
			// otherwise the query runs with just the database and name.
			if (Parser.Extra != null && Parser.Extra.Length > 1 && Parser.Extra[1] != String.Empty) {
				Parameters = new object[]
				{
					new SqlParameter("@DatabaseName",Parser.Schema), 
					new SqlParameter("@Name",Parser.DatabaseObject),
					new SqlParameter("@Owner", Parser.Extra[1])
				};
			} else {
				Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", Parser.Schema), 
					new SqlParameter("@Name", Parser.DatabaseObject)
				};
			}
			QueryDone += new EventHandler(QueryDone_EventHandler);
		}

		private void QueryDone_EventHandler(object sender, EventArgs e) {
			FastTable table = FastTable;
			if (table != null) {
				FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(BaseExtendedPropertiesTrl), "Name"));
				FastUtil.RenameCaption(table, "Value", Global.GetString(typeof(BaseExtendedPropertiesTrl), "Value"));

				// The cache is rebuilt after every query, so it matches the latest result set.
				this.getExtendedProperties();
			}
		}

		private void getExtendedProperties() {
			// Runs the query again if needed. It always builds a new dictionary; a duplicate
			// property name throws ArgumentException.
			ReadData();

			extendedProperties = new Dictionary<string, object>();
			foreach (FastRow row in FastTable.Rows) {
				// The name must be in the first column and the value in the second, and the cast
				// throws if a name is not a string.
				extendedProperties.Add((string)row[0], row[1]);
			}
		}

		/// <summary>
		/// The list of extended properties defined for this object.
		/// </summary>
		public Dictionary<string, object> ExtendedProperties {
			get {
				if (extendedProperties == null) {
					this.getExtendedProperties();
				}
				return extendedProperties;
			}
		}

		/// <summary>
		/// Creates a new BaseGridViewControl if oldControl is null, else the oldControl is binded with the trl
		/// </summary>
		/// <param name="trl">The trl.</param>
		/// <param name="oldControl">The old control.</param>
		/// <returns>the BaseGridViewControl bound to the trl</returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl) {
			BaseGridViewControl c = BaseGridViewControl.CheckControl(trl, oldControl, null);
			c.Trl = trl;
			return c;
		}
	}
}
