using System;
using System.Collections.Generic;
using System.Text;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.Util;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Trl{
	/// <summary>
	/// base class for properties of many database objects.
	/// </summary>
	public class BaseObjPropertiesTrl:SSShowTrl {
		/// <summary>
		/// Set only while a subclass's QueryDone handler runs, so that getProperties can refuse to
		/// be called from inside it.
		/// </summary>
		private bool _queryDoneInProcess;

		/// <summary>
		/// properties of the object.
		/// </summary>
		protected Dictionary<string,object> properties;
		protected string localizedTrue = Global.GetString(typeof(BaseObjPropertiesTrl), "True");
		protected string localizedFalse = Global.GetString(typeof(BaseObjPropertiesTrl), "False");
		protected string propertyReadingError = Global.GetString(typeof(BaseObjPropertiesTrl), "Property unavailable. It may not exist or may not be retrievable due to unsufficient access rights.");
		protected string localizedNA = Global.GetString(typeof(BaseObjPropertiesTrl), "N/A");
		protected string localizedMasterNoAccess = Global.GetString(typeof(BaseObjPropertiesTrl), "Current user does not have access to master database. Login cannot be obtained.");

		/// <summary>
		///  Create a new PropertyPageTrl trl
		/// </summary>
		/// <param name="trl">The location string</param>
		/// <param name="conn">The schema.</param>
		public BaseObjPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn, CreateControl) {
			// The CreateControl callback is handed to the base constructor, which gives a property
			// view control by default.
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
			QueryDone += new EventHandler(QueryDone_EventHandlerMethod);
		}

		/// <summary>
		/// Create a new PropertyPageTrl trl.
		/// </summary>
		/// <param name="trl">The location string.</param>
		/// <param name="conn">The schema.</param>
		/// <param name="showCallback"></param>
		public BaseObjPropertiesTrl(string trl, IConnection conn, ShowTrlCallback showCallback)
			: base(trl, conn) {
			// This overload calls the base constructor that takes no callback, then sets the
			// caller's callback here.
			this.ShowCallback = showCallback;
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
			QueryDone += new EventHandler(QueryDone_EventHandlerMethod);
		}

		protected virtual void QueryDone_EventHandler(object sender, EventArgs e) {
		}

		/// <summary>
		/// The flag is cleared after the call, and it stays set if the subclass handler throws.
		/// </summary>
		private void QueryDone_EventHandlerMethod(object sender, EventArgs e) {
			_queryDoneInProcess = true;
			QueryDone_EventHandler(sender, e);
			_queryDoneInProcess = false;
		}

		/// <summary>
		/// Invalidate cached results.
		/// </summary>
		public override void InvalidateCache() {
			base.InvalidateCache();
			properties = null;
		}

		/// <summary>
		/// Loads the properties from the result-set.
		/// </summary>
		protected void getProperties() {
			// Inside QueryDone the table is still being reshaped (columns inserted, captions
			// renamed), so reading it there would catch a half-built state.
			if (_queryDoneInProcess) throw new ApplicationException("Call of method getProperties() is not allowed until the QueryDone_EventHandler is not finished.");
			FastTable ft = FastTable;
			// No columns and no rows each raise their own exception type, so callers can tell a
			// missing result set from an empty one.
			if (ft.Columns.Count == 0) {
				throw new TrlHasNoDataException(Location, ft.Columns.Count);
			} else if (ft.Rows.Count == 0) {
				throw new TrlHasEmptyResultSetException(Location, ft.Rows.Count, ft.Columns.Count);
			}
			// Only the first row is read; the property name is the raw column name, not the
			// localized caption.
			Dictionary<string,object> p = new Dictionary<string,object>(16);
			for (int i = 0; i < ft.Columns.Count; i++) {
				p.Add(ft.Columns[i].ColumnName, ft.Rows[0][i]);
			}
			properties = p;
		}

		/// <summary>
		/// Returns true, if the current connection is a connection to SQL Azure database.
		/// </summary>
		public bool IsAzure {
			get { return Toad.SqlServer.Common.Utils.IsAzure(Connection); }
		}

		/// <summary>
		/// Creates a new BasePropertyViewControl.
		/// </summary>
		/// <param name="trl">The trl.</param>
		/// <param name="oldControl">The old control.</param>
		/// <returns>new BasePropertyViewControl</returns>
		public static Control CreateControl(ShowTrl trl, Control oldControl){
			BasePropertyViewControl c = BasePropertyViewControl.CheckControl(trl, oldControl);
			c.Trl = trl;
			return c;
		}

		/// <summary>
		/// Gets the location with the added "/PROPERTIES".
		/// </summary>
		/// <param name="objectTrl">The object's trl.</param>
		/// <returns></returns>
		public static String GetLocation(ObjectTrl objectTrl) {
			TrlParser parser = new TrlParser(objectTrl);
			// With no object part the location becomes .../PROPERTIES; otherwise PROPERTIES is
			// added as one more extra, e.g. extras [a,b] turn into [a,b,PROPERTIES].
			bool noExtras = parser.DatabaseObject == null;
			if (noExtras) {
				parser.DatabaseObject = "PROPERTIES";
			}else{
				int extraLength = parser.Extra == null ? 0 : parser.Extra.Length;
				string[] newExtras = new string[extraLength + 1];
			
				if (parser.Extra != null) {
					parser.Extra.CopyTo(newExtras, 0);
				}
				newExtras[extraLength] = "PROPERTIES";
				parser.Extra = newExtras;
			}
			return parser.ToString();
		}

		/// <summary>
		/// Returns the BaseObjPropertiesTrl for ObjectTrl.
		/// </summary>
		/// <param name="objectTrl">The object trl.</param>
		/// <returns></returns>
		public static BaseObjPropertiesTrl GetTrl(ObjectTrl objectTrl) {
			// The cast throws InvalidCastException if the scheme registered for this location
			// creates some other trl type.
			BaseObjPropertiesTrl trl = (BaseObjPropertiesTrl)TrlScheme.CreateTrl(GetLocation(objectTrl), objectTrl.Connection);
			return trl;
		}
	}

}
