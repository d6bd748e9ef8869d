/*
 * Row object for an effective-permissions grid: each instance pairs a permission name with the
 * column it applies to. Both values are plain mutable strings with no validation. The constructor
 * takes both, and the properties read or replace them directly.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Doe.Base;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// Effective permissions grid table row object class.
    /// </summary>
    public sealed class SecurablesEffectivePermissionsObjectProperties
    {
        private string _permission;
        private string _column;

        /// <summary>
        /// Ctor
        /// </summary>
        public SecurablesEffectivePermissionsObjectProperties(string permission, string column)
        {
            // Either argument may be null or empty; values are stored exactly as given.
            _permission = permission;
            _column = column;
        }
        
        /// <summary>
        /// Gets or sets Permission field.
        /// </summary>
        public string Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

        /// <summary>
        /// Gets or sets Column field.
        /// </summary>
        public string Column
        {
            get { return _column; }
            set { _column = value; }
        }
    }
}
