using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.SQLMail
{
    /// <summary>
    /// Static "SQL Mail" folder under Management. It runs no query and is not tied to any schema; the
    /// SQL Mail editor opens from it and reads the mail profiles through SQLMailProfilesListTrl.
    /// </summary>
    public sealed class SQLMailListTrl : BaseTrl, ITrlImages, ITrlType
    {
        public SQLMailListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Name = Strings.GetLocalizedName("SQL Mail");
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
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                // -1 means the node shows no state image.
                return -1;
            }
        }
        public bool InSchema
        {
            get
            {
                // The folder belongs to the server and not to a schema, so it is listed outside
                // schema folders.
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
