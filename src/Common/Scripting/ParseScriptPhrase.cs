/*
 * Holds a Point offset for a parsed script phrase, which stays Point.Empty until a caller sets it.
 */
using System.Drawing;

namespace Quest.Toad.SqlServer.Common.Scripting
{
    public class ParseScriptPhrase
    {
        #region Properties

        private Point _pntOffset = Point.Empty;

        public Point Offset
        {
            get { return this._pntOffset; }
            set { this._pntOffset = value; }
        }

        #endregion
    }

}
