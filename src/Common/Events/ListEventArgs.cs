/*
 * Event arguments that carry one non-generic list, which handlers can read or replace through
 * List. The constructor keeps the reference exactly as given.
 */
namespace Quest.Toad.SqlServer.Common.Events
{
    using Quest.Compare.General.SysInterfaces;
    using System.Collections;

    public class ListEventArgs : EventArgsAdv
    {
        private System.Collections.IList _ilst;

        public ListEventArgs(System.Collections.IList ilst)
        {
            this._ilst = ilst;
        }

        public System.Collections.IList List
        {
            get
            {
                return this._ilst;
            }
            set
            {
                this._ilst = value;
            }
        }
    }
}
