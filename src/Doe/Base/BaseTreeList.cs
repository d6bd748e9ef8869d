/*
 * A tree list control that sets up a tooltip controller and a help-topic provider on one
 * container. It also offers static helpers that derived trees call. One pair switches appearance
 * and DataView edit rights between enabled and disabled states. Another focuses a node. The last
 * reads a cell value from the data record behind a node. That lookup turns a column name into an
 * index, then reads that position from the record whether the record exposes a properties
 * enumerator, is a DataRowView or is an IList.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;

namespace Quest.Toad.SqlServer.Doe.Base
{
    [DefaultProperty("Nodes")]
    [DefaultEvent("FocusedNodeChanged")]
    [Designer("DevExpress.XtraTreeList.Design.TreeListDesigner, DevExpress.XtraTreeList3.Design", typeof(IDesigner))]
    [ToolboxItem(true)]
    public class BaseTreeList : Quest.Toad.TreeList.ToadTreeList
    {
        public const string TreeBranchStubName = "Loading . . . . .";
        public const string TreeBranchStubID = "B8744347772F4dc3A44BC8EE92D4F613";
        
        /// <summary>
        /// Container handed to the tooltip controller and help-topic provider when they are created
        /// in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected ToadToolTipController toolTip;
        protected HelpTopicProvider helpTopicProvider;
        

        /// <summary>
        /// Creates the object.
        /// </summary>
        public BaseTreeList()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.toolTip = new Quest.Toad.Controls.ToadToolTipController(this.components);
            this.helpTopicProvider = new Quest.Toad.Controls.HelpTopicProvider(this.components);
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.ToolTipType = DevExpress.Utils.ToolTipType.Standard;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "BaseTreeList";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);

        }

        #region Helper methods

        public static void SetStandardTreeListVisualSettings(DevExpress.XtraTreeList.TreeList treeList)
        {
        }

        /// <summary>
        /// Edit permission and add/remove permission are set independently, but adding and deleting
        /// always share one flag. Example: readOnly true with bAlowAddRemove true leaves existing
        /// rows non-editable while still allowing rows to be inserted and deleted.
        /// </summary>
        public static void SetStandardColumnOptions(DataView dataView, bool readOnly, bool bAlowAddRemove)
        {
            dataView.AllowEdit = !readOnly;
            dataView.AllowNew = dataView.AllowDelete = bAlowAddRemove;
        }

        public static void SetTreeStyleEnabled(DevExpress.XtraTreeList.TreeList treeList, bool enabled)
        {
            // The row indicator column is hidden in both the enabled and disabled states.
            treeList.OptionsView.ShowIndicator = false;

            // The disabled branch paints backgrounds with InactiveBorder and text with dark
            // control colours, then returns so the enabled settings below never overwrite it.
            if (!enabled)
            {
                treeList.Appearance.Empty.BackColor = SystemColors.InactiveBorder;
                treeList.Appearance.Row.BackColor = SystemColors.InactiveBorder;

                treeList.Appearance.HideSelectionRow.BackColor = SystemColors.InactiveBorder;
                treeList.Appearance.HideSelectionRow.ForeColor = SystemColors.ControlDarkDark;
                
                treeList.Appearance.Row.ForeColor = SystemColors.ControlDarkDark;

                treeList.Appearance.HeaderPanel.ForeColor = SystemColors.ControlDark;
                treeList.Appearance.HeaderPanel.BackColor = SystemColors.Control;

                return;
            }

            treeList.Appearance.Empty.BackColor = SystemColors.Window;
            treeList.Appearance.Row.BackColor = SystemColors.Window;

            treeList.Appearance.Row.ForeColor = SystemColors.WindowText;

            // Copies the focused selection colours, so a selected row looks the same after the
            // tree loses focus.
            treeList.Appearance.HideSelectionRow.BackColor = treeList.Appearance.SelectedRow.BackColor;
            treeList.Appearance.HideSelectionRow.ForeColor = treeList.Appearance.SelectedRow.ForeColor;

            treeList.Appearance.HeaderPanel.ForeColor = SystemColors.ControlText;
            treeList.Appearance.HeaderPanel.BackColor = SystemColors.Control;
        }

        public static void SetRowFocus(DevExpress.XtraTreeList.TreeList treeList, TreeListNode treeListNode)
        {
            // A null node is ignored and the current focus is left unchanged.
            if (treeListNode == null)
                return;

            treeList.SetFocusedNode(treeListNode);
        }


        public static object GetDataProperty(TreeListNode treeListNode, string sPropertyFieldID)
        {
            // The named column must exist in the node's own tree list. When its ColumnHandle is
            // negative, the column's AbsoluteIndex is used as the position instead.
            TreeListColumn objColumn = treeListNode.TreeList.Columns[sPropertyFieldID];
            int nColumnIndex = objColumn.ColumnHandle >= 0 ? objColumn.ColumnHandle : objColumn.AbsoluteIndex;
            return GetDataProperty(treeListNode, nColumnIndex);
        }

        /// <summary>
        /// Returns null when the node has no data record, when the record is none of the three
        /// supported shapes, or when the enumerator runs out before reaching the index. Example:
        /// with an enumerator yielding a, b, c, an index of 2 returns c and an index of 5 returns
        /// null.
        /// </summary>
        public static object GetDataProperty(TreeListNode treeListNode, int nPropertyID)
        {
            object oRetVal = null;
            object objRecord = treeListNode.TreeList.GetDataRecordByNode(treeListNode);
            if (objRecord != null)
            {
                IPropertiesEnumerable iPropertiesEnumerable = objRecord as IPropertiesEnumerable;
                DataRowView drv = objRecord as DataRowView;
                // The properties enumerator is tested first, so a record that is also a
                // DataRowView or IList is still read through its enumerator.
                if (iPropertiesEnumerable != null)
                {
                    IEnumerator properirtiesEnumerator = iPropertiesEnumerable.GetPropertiesEnumerator();
                    int index = 0;
                    while (properirtiesEnumerator.MoveNext())
                    {
                        if (index == nPropertyID)
                        {
                            oRetVal = properirtiesEnumerator.Current;
                            break;
                        }
                        index++;
                    }
                }
                else if (drv != null)
                {
                    // Reads the underlying DataRow by column ordinal, not through the view's
                    // column name.
                    oRetVal = drv.Row[nPropertyID];
                }
                else
                {
                    IList objList = objRecord as IList;
                    if (objList != null)
                    {
                        oRetVal = objList[nPropertyID];
                    }
                }
            }
            return oRetVal;
        }
        #endregion Helper methods
    }
}
