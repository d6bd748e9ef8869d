/*
 * Synonym TRL that wraps a user-defined type TRL under a TEMP path on the same connection. It
 * reports a fixed image and carries a comment.
 */
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer {
    internal class TableTypeSynonymTrl : BaseTrl, ITrlSynonym, ITrlImages, ITrlComment {
        ITrl uddtTrl;
        string comment;
        public TableTypeSynonymTrl(string value, ITrl trl, string comment)
            : base(trl.Connection.TypeTrlPath + "TEMP/" + TrlParser.Encode(value), trl.Connection) {
            this.uddtTrl = trl;
            this.comment = comment;
        }
        /// <summary>
        /// Resolving the synonym returns the wrapped TRL given to the constructor.
        /// </summary>
        public ITrl GetRealTrl() { return uddtTrl; }
        #region NImages
        public int ImageIndex { get { return 563; } }
        public int SelectedImageIndex { get { return ImageIndex; } }
        public int StateImageIndex { get { return -1; } }
        #endregion
        #region ITrlComment Members
        public string Comment { get { return this.comment; } }
        #endregion
    }
}
