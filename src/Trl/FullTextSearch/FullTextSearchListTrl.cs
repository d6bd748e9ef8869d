/*
 * Exposes the Full-Text Search service as a tree node that holds no data of its own. Its only live
 * behavior is picking an icon from the service's current status, which is queried each time
 * ImageIndex is read. The other interface members return fixed values that place the node outside
 * any schema, under a localized Management parent.
 */
namespace Quest.Toad.SqlServer.Trl.FullTextSearch {
    using System.Windows.Forms;
    using System.ServiceProcess;
    using Common;
    using ActionHandler.FullTextSearch;
    using Quest.FastData;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;

    /// <summary>
    /// Represents the Full-Text Search service node, showing its running state.
    /// </summary>
    public sealed class FullTextSearchListTrl : CachedTrl, ITrlImages, ITrlType, ITrlUpdate {

        #region Constructors

        public FullTextSearchListTrl(string trl, IConnection conn) : base(trl, conn) {
			Name = Strings.GetLocalizedName("Full-Text Search");
		}

        #endregion
		#region Abstract member implementation

        /// <summary>
        /// Returning null means the cached base has nothing to load for this node.
        /// </summary>
        protected override object GenerateData { get { return null; } }

		#endregion
		#region ITrlImages implementation

        public int ImageIndex {
            get {
                // The status is fetched on every read rather than stored, so the icon follows
                // service state changes. Statuses other than Stopped and Running, such as pending
                // states, fall to the default index.
                switch(FullTextSearchInvoke.GetStatusFullTextSearch(this)) {
                    case (ServiceControllerStatus.Stopped):
                        return 554;
                    case (ServiceControllerStatus.Running):
                        return 553;
                    default:
                        return 552;
                }
            }
        }
        /// <summary>
        /// The selected image repeats the same status lookup, so each read queries the service
        /// again.
        /// </summary>
        public int SelectedImageIndex { get { return ImageIndex; } }
        public int StateImageIndex { get { return -1; } }

		#endregion
		#region ITrlType implementation

        public bool InSchema { get { return false; } }
        public string ParentDescription { get { return Strings.GetLocalizedName("Management"); } }        
        public string SubFolder { get { return null; } }

		#endregion
		#region ITrlUpdate

        public bool Processing { get { return false; } } //it has no sql processing, only .net
        public bool BackgroundProcessing { get { return false; } set { } } //it has no sql processing, only .net

        #endregion
    }
}
