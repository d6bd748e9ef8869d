// Stand-in for the host IDE's Trl combo boxes: combo boxes that list the child Trls of a list Trl, with their images.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe.Components
{
	/// <summary>The value of an entry of a Trl combo box: the Trl (and, for column lists, the column name).</summary>
	public class TrlComboBoxRepositoryItem
	{
		public TrlComboBoxRepositoryItem(ITrl trl)
			: this(trl, null)
		{
		}

		public TrlComboBoxRepositoryItem(ITrl trl, string columnName)
		{
			Trl = trl;
			ColumnName = columnName;
		}

		public ITrl Trl { get; private set; }

		public string ColumnName { get; private set; }

		public override bool Equals(object obj)
		{
			TrlComboBoxRepositoryItem other = obj as TrlComboBoxRepositoryItem;
			return other != null && ReferenceEquals(other.Trl, Trl) && other.ColumnName == ColumnName;
		}

		public override int GetHashCode()
		{
			return Trl == null ? 0 : Trl.GetHashCode();
		}

		public override string ToString()
		{
			return Trl == null ? string.Empty : Trl.Name;
		}
	}

	/// <summary>A combo box of the child Trls of a list Trl (Trl); the chosen one is SelectedTrl.</summary>
	public class TrlComboBoxEdit : ImageComboBoxEdit
	{
		/// <summary>The text a combo shows while its list is still being read.</summary>
		public static readonly string FetchingBusyMessage = "Fetching...";

		protected TrlDisplayType displayType = TrlDisplayType.Name;
		private ITrl _trl;
		private TrlCollection _trls;
		private ICollection<string> _restrictList;
		private bool _showClearButton = true;

		/// <summary>The list Trl whose child Trls are listed.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITrl Trl
		{
			get { return _trl; }
			set
			{
				_trl = value;
				FillItems();
			}
		}

		/// <summary>Lists these Trls (with the children of the list Trls among them) instead of the children of Trl.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TrlCollection Trls
		{
			get { return _trls; }
			set
			{
				_trls = value;
				FillItems();
			}
		}

		/// <summary>Names that are not offered (when ShowRestrict is off they are left out of the list).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICollection<string> RestrictList
		{
			get { return _restrictList; }
			set
			{
				_restrictList = value;
				FillItems();
			}
		}

		/// <summary>How each Trl is shown.</summary>
		[DefaultValue(TrlDisplayType.Name)]
		public TrlDisplayType DisplayType
		{
			get { return displayType; }
			set
			{
				displayType = value;
				FillItems();
			}
		}

		/// <summary>The filter applied to the listed Trls (by name); null lists all.</summary>
		[DefaultValue(null)]
		public FilterInfo LocalFilterinfo { get; set; }

		/// <summary>Whether a Trl set as SelectedTrl that is not in the list is kept (added to the list).</summary>
		[DefaultValue(false)]
		public bool IsPreExistedSelect { get; set; }

		/// <summary>Whether the list is restricted to the Trl's children (no free text).</summary>
		[DefaultValue(false)]
		public bool ShowRestrict { get; set; }

		[DefaultValue(true)]
		public bool ShowClearButton
		{
			get { return _showClearButton; }
			set { _showClearButton = value; }
		}

		/// <summary>The chosen Trl, or null.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITrl SelectedTrl
		{
			get
			{
				TrlComboBoxRepositoryItem item = EditValue as TrlComboBoxRepositoryItem;
				return item == null ? null : item.Trl;
			}
			set
			{
				if (value == null)
				{
					EditValue = null;
					return;
				}
				foreach (object entry in Properties.Items)
				{
					ImageComboBoxItem comboItem = entry as ImageComboBoxItem;
					TrlComboBoxRepositoryItem item = comboItem == null ? null : comboItem.Value as TrlComboBoxRepositoryItem;
					if (item != null && (ReferenceEquals(item.Trl, value) || (item.Trl != null && item.Trl.Location == value.Location)))
					{
						EditValue = item;
						return;
					}
				}
				TrlComboBoxRepositoryItem added = new TrlComboBoxRepositoryItem(value);
				Properties.Items.Add(CreateItem(added));
				EditValue = added;
			}
		}

		/// <summary>The chosen entry's value (a TrlComboBoxRepositoryItem).</summary>
		[Browsable(false)]
		public override object SelectedItem
		{
			get { return EditValue as TrlComboBoxRepositoryItem; }
			set
			{
				TrlComboBoxRepositoryItem item = value as TrlComboBoxRepositoryItem;
				if (item != null)
				{
					SelectedTrl = item.Trl;
				}
				else
				{
					base.SelectedItem = value;
				}
			}
		}

		/// <summary>The text of a Trl for the display type.</summary>
		protected virtual string GetTextValue(ITrl trlItem)
		{
			return TrlEditor.GetDisplayText(trlItem, displayType);
		}

		private ImageComboBoxItem CreateItem(TrlComboBoxRepositoryItem item)
		{
			ITrlImages images = item.Trl as ITrlImages;
			return new ImageComboBoxItem(GetTextValue(item.Trl), item, images == null ? -1 : images.ImageIndex);
		}

		// The host reads a list in the background (showing FetchingBusyMessage meanwhile): a list the server cannot give (no
		// statement for its platform or version, or one it refuses) leaves the box empty, and never fails who set the list.
		private static TrlCollection ReadList(ITrl list)
		{
			try { return list.GetTrls(); }
			catch (Exception ex) when (ex is System.Data.Common.DbException || ex is InvalidOperationException) { return new TrlCollection(); }
		}

		/// <summary>Lists the child Trls of Trl.</summary>
		protected virtual void FillItems()
		{
			ITrl selected = SelectedTrl;
			Properties.Items.Clear();
			List<ITrl> listed = new List<ITrl>();
			if (_trls != null)
			{
				foreach (ITrl trl in _trls)
				{
					if (trl == null) continue;
					TrlCollection children = trl is ITrlList ? ReadList(trl) : null;
					if (children != null) listed.AddRange(children);
					else listed.Add(trl);
				}
			}
			else if (_trl != null)
			{
				TrlCollection children = ReadList(_trl);
				if (children != null) listed.AddRange(children);
			}
			foreach (ITrl child in listed)
			{
				if (child == null) continue;
				if (_restrictList != null && !ShowRestrict && _restrictList.Contains(child.Name)) continue;
				Properties.Items.Add(CreateItem(new TrlComboBoxRepositoryItem(child)));
			}
			if (selected != null && (IsPreExistedSelect || _trl == null))
			{
				SelectedTrl = selected;
			}
			else if (selected != null)
			{
				// Keeps the choice when the new list still has it.
				foreach (object entry in Properties.Items)
				{
					ImageComboBoxItem comboItem = entry as ImageComboBoxItem;
					TrlComboBoxRepositoryItem item = comboItem == null ? null : comboItem.Value as TrlComboBoxRepositoryItem;
					if (item != null && item.Trl.Location == selected.Location)
					{
						EditValue = item;
						break;
					}
				}
			}
		}
	}

	/// <summary>A Trl combo box that shows each Trl's image.</summary>
	public class TrlComboBoxEditWithImages : TrlComboBoxEdit
	{
		public TrlComboBoxEditWithImages()
		{
			Properties.SmallImages = Quest.Toad.Controls.GlobalImageListManager.ImageList;
		}
	}
}
