/*
 * A dialog that lets the user tick filegroups and their files in a tree. The constructor keeps the
 * caller's list as the original and builds a deep copy with Clone, and every change is made to
 * that copy. Each tree node's Tag is the copy's FileGroupProperties or FileStruct. A click on a
 * state image, or Space on the focused node, flips that Use value, pushes it down to the files or
 * rolls it up to the group, and EnableBtnOK then refreshes the buttons. The state icons are read
 * from the tags at paint time, and after OK the caller reads ListFileGroups.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
  public partial class SelectFilesAndFileGroupsEditForm : BaseModalForm, ICloneable
  {
    List<FileGroupProperties> _listFileGroups;
    List<FileGroupProperties> _origListFileGroups;

    public SelectFilesAndFileGroupsEditForm(List<FileGroupProperties> listFileGroups)
    {
      this.InitializeComponent();

      // Stays disabled until the EnableBtnOK call at the end of Initialize finds a group that is
      // not unchecked.
      btnOk.Enabled = false;
      _origListFileGroups = listFileGroups;
      // Clone reads _origListFileGroups, so the assignment above must come first.
      _listFileGroups = this.Clone() as List<FileGroupProperties>;

      btnOk.Text = Global.GetString(typeof(SelectFilesAndFileGroupsEditForm), "&OK");
      btnCancel.Text = Global.GetString(typeof(SelectFilesAndFileGroupsEditForm), "Cancel");
      btnSelectAll.Text = Global.GetString(typeof(SelectFilesAndFileGroupsEditForm), "&Select All");
      btnClearAll.Text = Global.GetString(typeof(SelectFilesAndFileGroupsEditForm), "&Clear All");
      this.Text = Global.GetString(typeof(SelectFilesAndFileGroupsEditForm), "Select Files and Filegroups");

      treeListFileGroups.StateImageList = Global.ImageList;
      treeListFileGroups.ColumnsImageList = Global.ImageList;

      Initialize();
    }

    void Initialize()
    {
      // The unbound-load bracket batches all node appends into one tree rebuild, and Clear drops
      // any nodes from an earlier load.
      treeListFileGroups.BeginUnboundLoad();
      treeListFileGroups.Nodes.Clear();
      TreeListNode node;

      foreach (FileGroupProperties fileGroupProperties in this.ListFileGroups)
      {
        //	Specify the  icons for group.
        if (fileGroupProperties.Use == EnumCheckEditValue.Checked)
        {
          // Parent id -1 makes this a root node. The 500 and 499 image indices match what
          // GetStateImage uses for checked and unchecked.
          node = treeListFileGroups.AppendNode(new object[] { fileGroupProperties.FileGroupName }, -1, 500, 500, 500);
          node.ImageIndex = 131;
        }
        else
        {
          node = treeListFileGroups.AppendNode(new object[] { fileGroupProperties.FileGroupName }, -1, 499, 499, 499);
        }
        // The tag, not the icon, is the state that checking, select-all, painting and the OK logic
        // all read and change.
        node.Tag = fileGroupProperties;

        foreach (FileStruct file in fileGroupProperties.ListFiles)
        {
          //	Specify the  icons for files.
          if (file.Use)
	  {
            if (fileGroupProperties.Use == EnumCheckEditValue.Checked)
            {
              TreeListNode nodeFile = treeListFileGroups.AppendNode(new object[] { file.LogicalName }, node.Id, 536, 536, 536);
              nodeFile.Tag = file;
            }
            else
            {
              TreeListNode nodeFile = treeListFileGroups.AppendNode(new object[] { file.LogicalName }, node.Id, 500, 500, 536);
              nodeFile.Tag = file;
            }
          }
	  else
	  {
            // A file whose Use is false gets the unchecked index whatever its group's state is.
            TreeListNode nodeFile = treeListFileGroups.AppendNode(new object[] { file.LogicalName }, node.Id, 499, 499, 499);
            nodeFile.Tag = file;
	  }
        }
      }

      // EnableBtnOK runs only after loading, so the buttons match the copied data from the start.
      treeListFileGroups.ExpandAll();
      treeListFileGroups.EndUnboundLoad();
      EnableBtnOK();
    }

    /// <summary>
    /// A null tag counts as Unchecked. A non-null tag of another type would make the cast throw, so
    /// callers check the tag type first.
    /// </summary>
    EnumCheckEditValue GetCheckBoolTriplicate(object obj)
    {
      if (obj != null)
      {
        return ((FileGroupProperties)obj).Use;
      }
      return EnumCheckEditValue.Unchecked;
    }

    bool GetCheckBool(object obj)
    {
      if (obj != null)
      {
        return ((FileStruct)obj).Use;
      }
      return false;
    }

    /// <summary>
    /// A group cycles Grayed or Unchecked to Checked, and Checked to Unchecked, and its files
    /// follow. For example, a group with 2 of 3 files used is Grayed, and one click makes it
    /// Checked with all 3 files used. A file flips its own Use and then recomputes its group.
    /// </summary>
    private void SetCheckedNode(TreeListNode node)
    {
      if (node.Tag is FileGroupProperties)
      {
        EnumCheckEditValue val = GetCheckBoolTriplicate(node.Tag);
        if (val == EnumCheckEditValue.Grayed || val == EnumCheckEditValue.Unchecked)
          val = EnumCheckEditValue.Checked;
        else
          val = EnumCheckEditValue.Unchecked;

        treeListFileGroups.BeginUpdate();
        FileGroupProperties n = (FileGroupProperties)node.Tag;
        n.Use = val;
        node.Tag = n;
        SetCheckedChildNodes(node, val == EnumCheckEditValue.Checked);
        treeListFileGroups.EndUpdate();
      }
      
      // This is a separate if rather than else-if. A group tag is still FileGroupProperties after
      // the first branch, so it never enters here.
      if (node.Tag is FileStruct)
      {
        bool check = GetCheckBool(node.Tag);
        treeListFileGroups.BeginUpdate();
        ((FileStruct)node.Tag).Use = !check;
        SetCheckedParentNodes(node, !check);
        treeListFileGroups.EndUpdate();
      }
    }

    /// <summary>
    /// Covers only direct children, and every child tag is cast to FileStruct.
    /// </summary>
    private void SetCheckedChildNodes(TreeListNode node, bool check)
    {
      for (int i = 0; i < node.Nodes.Count; i++)
      {
        FileStruct n = (FileStruct)node.Nodes[i].Tag;
        n.Use = check;
      }
    }

    /// <summary>
    /// Derives the group state from all its siblings, not from the flipped value. With 3 files, 3
    /// used gives Checked, 1 or 2 used gives Grayed, and 0 used gives Unchecked.
    /// </summary>
    private void SetCheckedParentNodes(TreeListNode node, bool check)
    {
      if (node.ParentNode != null)
      {
        int iChackedCount = 0;
        bool bAllChecked = true;

        for (int i = 0; i < node.ParentNode.Nodes.Count; i++)
        {
          if (((FileStruct)node.ParentNode.Nodes[i].Tag).Use)
            iChackedCount++;
          else
            bAllChecked = false;
        }

        EnumCheckEditValue val = EnumCheckEditValue.Unchecked;
        if (bAllChecked)
          val = EnumCheckEditValue.Checked;
        else
          if ((iChackedCount != node.ParentNode.Nodes.Count) && (iChackedCount != 0))
            val = EnumCheckEditValue.Grayed;
          else
            val = EnumCheckEditValue.Unchecked;

        FileGroupProperties n = (FileGroupProperties)node.ParentNode.Tag;
        n.Use = val;
      }
    }

    /// <summary>
    /// Iterates only root (group) nodes and reaches their files through SetCheckedChildNodes, so no
    /// Grayed state can remain.
    /// </summary>
    void SetSelectAllNodes(bool select)
    {
      treeListFileGroups.BeginUpdate();
      foreach (TreeListNode node in treeListFileGroups.Nodes)
      {
        FileGroupProperties n = (FileGroupProperties)node.Tag;
        n.Use = select ? EnumCheckEditValue.Checked : EnumCheckEditValue.Unchecked;
        node.Tag = n;
        SetCheckedChildNodes(node, select);
      }
      treeListFileGroups.EndUpdate();
    }

    /// <summary>
    /// OK is enabled when any group is Checked or Grayed. Select All is disabled only when no group
    /// is Unchecked, and Clear All only when no group is Checked, so Grayed groups leave both
    /// enabled. An empty list disables all three.
    /// </summary>
    void EnableBtnOK()
    {
      bool enabled = false;

      foreach (FileGroupProperties fileGroupProperties in _listFileGroups)
      {
        if (fileGroupProperties.Use != EnumCheckEditValue.Unchecked)
        {
          enabled = true;
          break;
        }
      }
      btnOk.Enabled = enabled;

      bool allChecked = true;
      bool allUnChecked = true;
      foreach (FileGroupProperties fileGroupProperties in _listFileGroups)
      {
        if (fileGroupProperties.Use == EnumCheckEditValue.Unchecked)
          allChecked = false;
        if (fileGroupProperties.Use == EnumCheckEditValue.Checked)
          allUnChecked = false;
      }
      btnSelectAll.Enabled = !allChecked;
      btnClearAll.Enabled = !allUnChecked;
    }

    #region GUI event

    /// <summary>
    /// Because the icon is recomputed from the tag on each paint, changes need no node rebuild,
    /// only the BeginUpdate/EndUpdate repaint.
    /// </summary>
    private void treeListFileGroups_GetStateImage(object sender, GetStateImageEventArgs e)
    {
      if (e.Node.Tag is FileGroupProperties)
      {
        EnumCheckEditValue val = GetCheckBoolTriplicate(e.Node.Tag);
        if (val == EnumCheckEditValue.Unchecked)
          e.NodeImageIndex = 499;
        else if (val == EnumCheckEditValue.Checked)
          e.NodeImageIndex = 500;
        else
          e.NodeImageIndex = 536;
      }
      
      if (e.Node.Tag is FileStruct){
        bool val = GetCheckBool(e.Node.Tag);
        if(val)
          e.NodeImageIndex = 500;
        else
          e.NodeImageIndex = 499;
      } 
    }

    /// <summary>
    /// The button refresh runs on every left click, even one that misses a state image.
    /// </summary>
    private void treeListFileGroups_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        TreeListHitInfo hi = this.treeListFileGroups.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
        if (hi.HitInfoType == HitInfoType.StateImage)
          SetCheckedNode(hi.Node);
        EnableBtnOK();
      }
    }

    private void btnSelectAll_Click(object sender, EventArgs e)
    {
      SetSelectAllNodes(true);
      EnableBtnOK();
    }

    private void btnClearAll_Click(object sender, EventArgs e)
    {
      SetSelectAllNodes(false);
      EnableBtnOK();
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Returns the edited copy. The list passed to the constructor is kept separately in
    /// OrigListFileGroups.
    /// </summary>
    public List<FileGroupProperties> ListFileGroups
    {
      get { return _listFileGroups; }
      set { _listFileGroups = value; }
    }

    public List<FileGroupProperties> OrigListFileGroups
    {
      get { return _origListFileGroups; }
      set { _origListFileGroups = value; }
    }

    /// <summary>
    /// Deep-copies the original list rather than the form. Each group gets new FileGroupProperties
    /// and FileStruct objects carrying the name, Use, logical and physical names and TypeFile, so
    /// edits never reach the caller's objects.
    /// </summary>
    public object Clone()
    {
      List<FileGroupProperties> fileGroups = new List<FileGroupProperties>();
      foreach (FileGroupProperties origFileGroup in _origListFileGroups)
      {
        FileGroupProperties fileGroup = new FileGroupProperties();
        fileGroup.FileGroupName = origFileGroup.FileGroupName;
        fileGroup.Use = origFileGroup.Use;

        fileGroup.ListFiles = new List<FileStruct>();
        foreach (FileStruct origFile in origFileGroup.ListFiles)
          fileGroup.ListFiles.Add(new FileStruct(origFile.Use, origFile.LogicalName, origFile.PhysicalName) { TypeFile = origFile.TypeFile });

        fileGroups.Add(fileGroup);
      }
      return fileGroups;
    }

    #endregion

    /// <summary>
    /// Space on the focused node does the same as clicking its state image.
    /// </summary>
    private void treeListFileGroups_KeyDown(object sender, KeyEventArgs e)
    {
      if(e.KeyCode == Keys.Space && treeListFileGroups.FocusedNode != null)
      {
        this.SetCheckedNode(treeListFileGroups.FocusedNode);
        EnableBtnOK();
      }
    }
  }
}
