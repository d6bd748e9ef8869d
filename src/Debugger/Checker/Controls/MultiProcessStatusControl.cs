using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Debugger.Checker.PL;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Checker.Controls
{
    sealed partial class MultiProcessStatusControl : BaseControl
    {
        public MultiProcessStatusControl()
        {
            InitializeComponent();

            // Item image indexes refer to this shared image list.
            treeList.StateImageList = Global.ImageList;
        }

        /// <summary>
        /// Method of <see cref="MultiProcessStatusControl"/> class that used 
        /// for displaying processes list, obtained by execution sp_help_targetserver
        /// procedure on the remote machine.
        /// </summary>
        /// <param name="datasource"><see cref="List{InfoItem}"/> object intended to 
        /// be set as DataSource for <see cref="TreeList"/> control of current 
        /// <see cref="MultiProcessStatusControl"/>. This <see cref="List{InfoItem}"/>
        /// object should contain list of <see cref="InfoItem"/> objects that represent 
        /// processes Debugger wizard should be initiated on.</param>
        /// <returns>No return value.</returns>
        public void SetDataSource(List<InfoItem> datasource)
        {
            // Each call replaces the whole list. A null list throws in the loop.
            this.treeList.Nodes.Clear();

            foreach (InfoItem item in datasource)
            {
                // Parent id -1 appends at root level, which gives a flat list.
                TreeListNode newNode = treeList.AppendNode(item, -1);
                newNode.ImageIndex = item.ImageIndex;
                newNode.SelectImageIndex = item.ImageIndex;
                newNode.StateImageIndex = item.ImageIndex;
                // The double-click handler reads the item back from Tag.
                newNode.Tag = item;
                newNode.SetValue(0, item.Text);
            }
        }

        private void treeList_DoubleClick(object sender, EventArgs e)
        {
            // DoubleClick carries no location, so the hit test uses the current mouse position. A
            // double-click outside any node does nothing.
            Point position = treeList.PointToClient(MousePosition);
            TreeListNode node = treeList.CalcHitInfo(position).Node;

            if ((node != null) && (node.Tag is InfoItem))
            {
                InfoItem item = node.Tag as InfoItem;
                // Any result other than Success or Error shows the warning icon.
                Icon icon = System.Drawing.SystemIcons.Warning;
                switch (item.Result)
                {
                    case InfoItemResult.Success:
                        icon = SystemIcons.Information;
                        break;
                    case InfoItemResult.Error:
                        icon = SystemIcons.Error;
                        break;
                }

                // The caption is taken from the hosting form, so the control must be on a form.
                ConfirmationForm.Show(
                    Confirmations.Ok,
                    icon,
                    this.FindForm().Text,
                    item.Text + System.Environment.NewLine + item.Steps);
            }
        }
    }
}
