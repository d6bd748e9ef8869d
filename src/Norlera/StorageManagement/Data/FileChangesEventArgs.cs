#region NameSpaces

using Quest.Toad;
#endregion NameSpaces

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    /// <summary>
    /// FileChangesEventArgs
    /// </summary>
    public class FileChangesEventArgs : System.EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets or sets the file change associated with this event.
        /// </summary>
        /// <value>The file change.</value>
        public FileChange FileChange { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public EnumChangeAction Action { get; set; }
        #endregion Properties
    }
}
