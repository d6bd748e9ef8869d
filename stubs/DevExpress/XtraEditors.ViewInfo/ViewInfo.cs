// Stand-in for DevExpress.XtraEditors.ViewInfo: the objects that turn editor values into display text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
	/// <summary>Computed display state of a control.</summary>
	public class BaseControlViewInfo
	{
		public Rectangle Bounds { get; set; }
		protected virtual void Assign(BaseControlViewInfo info) { if (info != null) Bounds = info.Bounds; }
		public virtual void Reset() { }
	}

	/// <summary>Turns an editor value into its display text; editors ask it for the text they show.</summary>
	public class BaseEditViewInfo : BaseControlViewInfo
	{
		object editValue;
		protected string fDisplayText = "";
		public BaseEditViewInfo(RepositoryItem item) { Item = item; }
		public RepositoryItem Item { get; }
		public BaseEdit OwnerEdit { get { return Item == null ? null : Item.OwnerEdit; } }
		public virtual object EditValue { get { return editValue; } set { editValue = value; OnEditValueChanged(); } }
		public virtual string DisplayText { get { return fDisplayText; } }
		protected virtual void OnEditValueChanged() { fDisplayText = Item == null ? (editValue == null ? "" : editValue.ToString()) : Item.GetDisplayText(editValue); }
		/// <summary>Takes the current value of the owner editor.</summary>
		public virtual void UpdateEditValue() { if (OwnerEdit != null) EditValue = OwnerEdit.EditValue; }
		protected override void Assign(BaseControlViewInfo info)
		{
			base.Assign(info);
			var source = info as BaseEditViewInfo;
			if (source != null) { editValue = source.editValue; fDisplayText = source.fDisplayText; }
		}
		public override void Reset() { base.Reset(); editValue = null; fDisplayText = ""; }
	}

	/// <summary>View info of an image combo box: the description and image of the item matching the value.</summary>
	public class ImageComboBoxEditViewInfo : BaseEditViewInfo
	{
		public ImageComboBoxEditViewInfo(RepositoryItem item) : base(item) { }
		public new RepositoryItemImageComboBox Item { get { return (RepositoryItemImageComboBox)base.Item; } }
		public virtual int ImageIndex
		{
			get { var i = Item == null ? null : Item.Items.GetItem(EditValue); return i == null ? -1 : i.ImageIndex; }
		}
	}
}
