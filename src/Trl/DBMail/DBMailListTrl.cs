/*
 * Describes the DB Mail node of the object tree. It has a localized name, fixed image indices, and
 * sits under the localized Management parent, outside any schema and with no subfolder.
 */
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.DBMail
{
    public sealed class DBMailListTrl : BaseTrl, ITrlImages, ITrlType
    {
        public DBMailListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Name = Strings.GetLocalizedName("DB Mail");
        }
        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                return 207;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                // The selected image reuses ImageIndex, so the node keeps the same icon when it is
                // selected.
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }
        /// <summary>
        /// Reports the node as not belonging to any schema, so ParentDescription alone places it.
        /// </summary>
        public bool InSchema
        {
            get
            {
                return false;
            }
        }

        public string ParentDescription
        {
            get
            {
                return Strings.GetLocalizedName("Management");
            }
        }

        public string SubFolder
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
