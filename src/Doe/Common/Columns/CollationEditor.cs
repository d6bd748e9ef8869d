/*
 * Provides a modal property-grid editor that lets the user pick a SQL Server collation for an
 * EditorData value. EditValue first looks for a collation list in the connection's current
 * database, then in master, and finally in a fixed list found by a locator. It wraps each entry as
 * a CollationInfo and shows the list in a ModalEditor with the current value preselected. The
 * original value is returned unchanged whenever there is nothing to edit, no list is found, or the
 * dialog is not confirmed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;

using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Databases;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    public sealed class CollationEditor : UITypeEditor
    {
        #region UITypeEditor Members
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            EditorData editorData = value as EditorData;
            if (editorData == null)
                return value;

            // Without a connection no collation list can be queried, and BanEdit marks the value
            // as not editable, so in both cases the value is returned as it is.
            if (editorData.Connection == null)
                return value;

            if (editorData.BanEdit)
            {
                return value;
            }

            List<CollationInfo> list = null;
            CollationListTrl currtrl = null;

            Quest.Toad.Trl.TrlCollection trl = null;

            try
            {
                // Getting the collations for the current database
                currtrl = CollationListTrl.GetTrl(editorData.Connection, editorData.Connection.Db().Database);
                // An empty list counts as a miss, just as an exception does: trl stays null and
                // the master lookup below is tried.
                if (currtrl.GetTrls() != null && currtrl.GetTrls().Count > 0)
                {
                    trl = currtrl.GetTrls();
                }
            }
            catch
            {
                trl = null;
            }

            // The try block is the body of this if, so master is queried only when the current
            // database gave no list.
            if (trl == null)
            try
            {
                // Getting the collations for the master database
                currtrl = CollationListTrl.GetTrl(editorData.Connection, "master");
                if (currtrl.GetTrls() != null && currtrl.GetTrls().Count > 0)
                {
                    trl = currtrl.GetTrls();
                }
            }
            catch
            {
                trl = null;
            }

            // last attempt to get some collations list
            if (trl == null)
            {
                // Unlike the two lookups above, this fallback is not wrapped in a try, so an
                // exception raised here propagates out of EditValue.
                string trlLocator = CollationListTrl.GetTrlLocator(editorData.Connection, editorData.Connection.Db().Database);
                trl = CollationListTrl.GetFixedListCollationTrls(editorData.Connection, trlLocator);
            }

            if (trl == null || trl.Count < 1)
            {
                return value;
            }

            list = new List<CollationInfo>();

            foreach (BaseTrl b in trl)
            {
                list.Add(new CollationInfo(b.Name, b.Description));
            }

            int selRowIndex = 0;
            int i;

            // Names are matched case-insensitively, so a current value of latin1_general_ci_as
            // selects an entry named Latin1_General_CI_AS; with no match or no current value, row
            // 0 stays selected.
            if (editorData.ObjectValue != null)
            {
                for (i = 0; i < list.Count; i++)
                    if (string.Compare(list[i].Name, editorData.ObjectValue.ToString(), true) == 0)
                    {
                        selRowIndex = i;
                        break;
                    }
            }

            editorData.DataSource = list;
            editorData.ValuesList = null;
            editorData.CommonTitle = Global.GetString(typeof(CollationEditor), "Select Collation");

            ModalEditor editor = ModalEditor.ShowEditor(editorData, selRowIndex);

            if (editor.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                CollationInfo info = editor.SelectedRow as CollationInfo;
                if (info == null)
                    return value;

                // The chosen name is both passed to the new EditorData's constructor and set as
                // its ObjectValue.
                return new EditorData(info.Name) { ObjectValue = info.Name };
            }
            else
            {
                return value;
            }
        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        #endregion
        
        #region Collation info class
        /// <summary>
        /// Row type for the picker grid; ToString returns Name so an entry displays as the
        /// collation name.
        /// </summary>
        public class CollationInfo
        {
            private string _name = string.Empty;
            private string _description = string.Empty;
            public CollationInfo(string name, string description)
            {
                _name = name;
                _description = description;
            }
            public string Name
            {
                get { return _name; }
            }
            public string Description
            {
                get { return _description; }
            }
            public override string ToString()
            {
                return Name;
            }
        }
        #endregion
    }
}
