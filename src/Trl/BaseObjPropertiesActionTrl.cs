/*
 * Loads an object's properties through SSShowListTrl and keeps the first result row as a map from
 * column name to value. GetProperties builds the map lazily and caches it. OnQueryDone discards
 * the cache and rebuilds it from each newly delivered table. CreateControl is the default display
 * callback and hands the TRL to a BasePropertyViewControl, while the protected localized strings
 * are there for subclasses that format values.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl
{
    /// <summary>
    /// Base TRL that reads the first row of a properties query into a name/value dictionary.
    /// </summary>
    public class BaseObjPropertiesActionTrl : SSShowListTrl
    {
        #region Fields
        /// <summary>
        /// Cache of the first row; null means it must be rebuilt on the next access.
        /// </summary>
        Dictionary<string, object> properties;
        protected string localizedTrue = Global.GetString(typeof(BaseObjPropertiesActionTrl), "True");
        protected string localizedFalse = Global.GetString(typeof(BaseObjPropertiesActionTrl), "False");
        protected string propertyReadingError = Global.GetString(typeof(BaseObjPropertiesActionTrl), "Property unavailable. It may not exist or may not be retrievable due to unsufficient access rights.");
        protected string localizedNA = Global.GetString(typeof(BaseObjPropertiesActionTrl), "N/A");
        #endregion

        #region Class Constructors
        public BaseObjPropertiesActionTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl), null)
        {
            Name = Strings.GetLocalizedName("Properties");
        }

        public BaseObjPropertiesActionTrl(string trl, IConnection conn, ShowTrlCallback showCallback)
            : base(trl, conn, showCallback, null)
        {
            Name = Strings.GetLocalizedName("Properties");
        }
        #endregion

        #region Class Methods
        protected IDictionary<string, object> GetProperties()
        {
            return GetProperties(FastTable);
        }

        IDictionary<string, object> GetProperties(FastTable fastTable)
        {
            if (properties == null)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                if (fastTable.Rows.Count == 0)
                {
                    // An empty result throws with the location and the row and column counts, so
                    // callers never receive an empty map.
                    throw new TrlHasEmptyResultSetException(Location, fastTable.Rows.Count, fastTable.Columns.Count);
                }
                // Only row 0 is read; a repeated column name would make Dictionary.Add throw.
                for (int i = 0; i < fastTable.Columns.Count; i++)
                {
                    values.Add(fastTable.Columns[i].ColumnName, fastTable.Rows[0][i]);
                }
                properties = values;
            }
            return properties;
        }

        protected override void OnQueryDone(object sender, FastTable fastTable)
        {
            // Clearing first makes the rebuild below use the new table rather than keep the
            // previous row.
            properties = null;
            base.OnQueryDone(sender, fastTable);
            GetProperties(fastTable);
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The control returned by CheckControl is given this TRL and returned for display.
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);
            control.Trl = trl;
            return control;
        }
        #endregion
    }
}
