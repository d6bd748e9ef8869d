// Stand-in for DevExpress.XtraEditors.Registrator: the registry of editor kinds (editor, settings and view-info classes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Registrator
{
	/// <summary>Describes an editor kind: its editor, settings and view-info classes.</summary>
	public class EditorClassInfo
	{
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, Drawing.BaseEditPainter painter, bool designTimeVisible)
			: this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, null, null) { }
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, Drawing.BaseEditPainter painter, bool designTimeVisible, Image image, Type accessibleType)
		{
			Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter;
			DesignTimeVisible = designTimeVisible; Image = image; AccessibleType = accessibleType;
		}
		public string Name { get; }
		public Type EditorType { get; }
		public Type PropertiesType { get; }
		public Type ViewInfoType { get; }
		public Drawing.BaseEditPainter Painter { get; }
		public bool DesignTimeVisible { get; }
		public Image Image { get; }
		public Type AccessibleType { get; }
	}

	/// <summary>Registered editor kinds, found by name.</summary>
	public class EditorClassInfoCollection : CollectionBase
	{
		public EditorClassInfo this[int index] { get { return (EditorClassInfo)List[index]; } }
		public EditorClassInfo this[string name]
		{
			get { if (string.IsNullOrEmpty(name)) return null; foreach (EditorClassInfo i in List) if (i.Name == name) return i; return null; }
		}
		/// <summary>Adds a kind; a kind registered again under the same name replaces the old one.</summary>
		public int Add(EditorClassInfo info)
		{
			var old = this[info.Name];
			if (old != null) List.Remove(old);
			return List.Add(info);
		}
		public bool Contains(string name) { return this[name] != null; }
	}

	/// <summary>The editor registry.</summary>
	public class EditorRegistrationInfo
	{
		static readonly EditorRegistrationInfo defaultInfo = new EditorRegistrationInfo();
		EditorRegistrationInfo()
		{
			// This stub registers only these fifteen kinds, each with a plain BaseEditPainter and
			// mostly the base view info. The DevExpress default registry holds every editor the
			// library ships, such as DateEdit and LookUpEdit, each with its own painter and
			// view-info class. Here a kind that is not listed is not found by name.
			Add("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("MemoEdit", typeof(MemoEdit), typeof(RepositoryItemMemoEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("HyperLinkEdit", typeof(HyperLinkEdit), typeof(RepositoryItemHyperLinkEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("PopupBaseEdit", typeof(PopupBaseEdit), typeof(RepositoryItemPopupBase), typeof(ViewInfo.BaseEditViewInfo));
			Add("ComboBoxEdit", typeof(ComboBoxEdit), typeof(RepositoryItemComboBox), typeof(ViewInfo.BaseEditViewInfo));
			Add("ImageComboBoxEdit", typeof(ImageComboBoxEdit), typeof(RepositoryItemImageComboBox), typeof(ViewInfo.ImageComboBoxEditViewInfo));
			Add("SpinEdit", typeof(SpinEdit), typeof(RepositoryItemSpinEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("CheckEdit", typeof(CheckEdit), typeof(RepositoryItemCheckEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("RadioGroup", typeof(RadioGroup), typeof(RepositoryItemRadioGroup), typeof(ViewInfo.BaseEditViewInfo));
			Add("PictureEdit", typeof(PictureEdit), typeof(RepositoryItemPictureEdit), typeof(ViewInfo.BaseEditViewInfo));
			Add("ProgressBarEdit", typeof(ProgressBarControl), typeof(RepositoryItemProgressBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("MarqueeProgressBarControl", typeof(MarqueeProgressBarControl), typeof(RepositoryItemMarqueeProgressBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("TrackBarControl", typeof(TrackBarControl), typeof(RepositoryItemTrackBar), typeof(ViewInfo.BaseEditViewInfo));
			Add("RangeTrackBarControl", typeof(RangeTrackBarControl), typeof(RepositoryItemRangeTrackBar), typeof(ViewInfo.BaseEditViewInfo));
		}
		void Add(string name, Type edit, Type props, Type viewInfo) { Editors.Add(new EditorClassInfo(name, edit, props, viewInfo, new Drawing.BaseEditPainter(), true)); }
		public static EditorRegistrationInfo Default { get { return defaultInfo; } }
		public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
	}
}
