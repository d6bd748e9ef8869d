/*
 * Shows a tree of target objects for selection and republishes the inner selection control's
 * branch-load and check-state events as its own. ActivateControl builds the columns, creates tree
 * data from the given properties, attaches the branch-load forwarder, activates the inner control
 * with the column field names, and then attaches the check-state forwarder. Forwarders look up
 * subscribers in Events only when an event fires. Subscribers added after activation are therefore
 * still reached.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Base.Tree;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Common.Databases;
using DevExpress.XtraTreeList.Columns;


namespace Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets
{
    /// <summary>
    /// Displays target databases
    /// </summary>
    internal sealed partial class TargetDBsSheet : BaseControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TargetDBsSheet()
            : base()
        {
            InitializeComponent();
        }

        public void ActivateControl(IConnection iconnection, ServerOrDBProperties serverOrDBProperties)
        {
            InitializeTreeColumns();
            DBObjectIDStruct oRootObjectID;

            oRootObjectID = DBObjectIDStruct.Empty;
            BaseVirtualTreeListData<DBObjectIDStruct, object> oData;
            oData = new BaseVirtualTreeListData<DBObjectIDStruct, object>(serverOrDBProperties);

            // Because this forwarder is attached before the inner control is activated, any
            // branch-load request raised during activation is already forwarded.
            _objectSelectionControl.NeedLoadBranch += new DevExpress.XtraTreeList.BeforeExpandEventHandler(
                 delegate(object sender, BeforeExpandEventArgs e)
                    {
                        // The handler is read at raise time. If nobody has subscribed, the lookup
                        // yields null and the call is skipped.
                        BeforeExpandEventHandler eh = (BeforeExpandEventHandler)Events[s_oNeedLoadBranchEvent]; 
                        if (eh != null)
                            eh(sender, e);
                    }
             );
            _objectSelectionControl.ActivateControl(oData, ColumnID.CheckState.ToString(), ColumnID.Name.ToString(), _atreeListColumns);
            _objectSelectionControl.TreeCheckedStateChanged += new DevExpress.XtraTreeList.NodeEventHandler(
                delegate(object sender, NodeEventArgs e)
                {
                    NodeEventHandler eh = (NodeEventHandler)Events[s_oTreeCheckedStateChangedEvent];
                    if (eh != null)
                        eh(sender, e);
                }
                );
        }

        private void InitializeTreeColumns()
        {
            // Columns are created only on the first activation, and later calls reuse the same
            // array.
            if (_atreeListColumns == null)
            {
                ColumnID[] aColumns = (ColumnID[])Enum.GetValues(typeof(ColumnID));
                _atreeListColumns = new TreeListColumn[aColumns.Length];
                ColumnID oColumn;
                TreeListColumn oTreeListColumn = null;
                for (int i = 0; i < aColumns.Length; i++)
                {
                    oColumn = aColumns[i];
                    oTreeListColumn = new TreeListColumn();
                    oTreeListColumn.Caption = DoeUtils.GetGlobalizedName(oColumn);
                    oTreeListColumn.Name = oColumn.ToString();
                    // The field name equals the enum name, which matches the strings that
                    // ActivateControl passes as the check-state and name fields.
                    oTreeListColumn.FieldName = oTreeListColumn.Name;
                    // CheckState (i = 0) gets -1, which leaves it hidden as a regular column. Name
                    // (i = 1) gets 0, which makes it the first visible column.
                    oTreeListColumn.VisibleIndex = i - 1;
                    oTreeListColumn.OptionsColumn.AllowEdit = false;
                    _atreeListColumns[i] = oTreeListColumn;
                }
            }
        }
    }
}
