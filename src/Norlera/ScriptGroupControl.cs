/*
 * Group control whose Visible2 keeps the last requested visibility in a field, which stays
 * readable even when the inherited Visible reports false because a parent is hidden.
 */
using System;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Quest.Toad.SqlServer.Norlera
{
    public class ScriptGroupControl : GroupControl
    {
        private System.Boolean _visible = true;

        public System.Boolean Visible2 
        {
            get { return _visible; }
            set
            {
                _visible = value; Visible = _visible;
            }
        }
    }
}
