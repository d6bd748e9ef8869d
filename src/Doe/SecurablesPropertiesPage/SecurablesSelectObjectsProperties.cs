using System.Collections.Generic;
using System.Drawing.Design;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// CurSelectObjectsPropertys.
    /// </summary>
    /// <remarks>This class handle the properties of the object list Select Objects Definition page.</remarks>
    public sealed class SecurablesSelectObjectsProperties
    {
        private ITrl _trl = null;
        /// <summary>
        /// List of the properties.
        /// </summary>
        private List<SecurableObjectProperties> _listObjects = null;

        /// <summary>
        /// Initializes a new instance of the SecurablesSelectObjectsProperties class.
        /// </summary>
        /// <param name="trl">The TRL.</param>
        public SecurablesSelectObjectsProperties(ITrl trl)
        {
            _trl = trl;
            _listObjects = new List<SecurableObjectProperties>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the objects selected by the user.
        /// </summary>
        /// <value>The objects selected by the user.</value>
        public List<SecurableObjectProperties> ListObjects
        {
            get
            {
                return _listObjects;
            }
            set
            {
                _listObjects = value;
            }
        }

        /// <summary>
        /// Gets only those objects that are marked for use.
        /// </summary>
        /// <value>Only those objects that are marked for use.</value>
        public List<SecurableObjectProperties> GetSelectListObjectsForSecurablesObjects
        {
            get
            {
                // Each read builds a new list, so changes to the returned list do not affect
                // ListObjects.
                List<SecurableObjectProperties> list = new List<SecurableObjectProperties>();
                // Filters the current ListObjects, so a list replaced through the setter is what
                // gets filtered; a null list throws here.
                foreach (SecurableObjectProperties item in ListObjects)
                {
                    if (item.Use)
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
        }
        #endregion
    }
}
