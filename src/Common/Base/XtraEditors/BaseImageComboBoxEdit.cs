/*
 * Defines a combo-box editor whose edit value is always kept as a converted combo-box item rather
 * than the raw value it was given. The static constructor adds the editor to the global editor
 * registry under a fixed type name. That registration pairs the editor with its repository item, a
 * view-info class and a painter, so the name returned by EditorTypeName can be resolved back to
 * this class. Assigning EditValue converts the value and stores it in a field that the getter
 * reads. SelectedItem routes valid selections through that same setter, so the displayed text
 * follows the selection.
 */
using System.ComponentModel;
using DevExpress.Accessibility;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Grid;
using Quest.Toad.Util;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Paint;

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors
{
    public class BaseImageComboBoxEdit : ImageComboBoxEdit
    {
        private const string c_sEditorTypeName = "BaseImageComboBoxEdit";

	    /// <summary>
	    /// Runs once, before the type is first used, so the editor is registered before any
	    /// instance or repository item looks it up by name.
	    /// </summary>
	    static BaseImageComboBoxEdit()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(c_sEditorTypeName, typeof (BaseImageComboBoxEdit),
                typeof(BaseRepositoryItemImageComboBox), typeof(BaseImageComboBoxEditViewInfo<BaseImageComboBoxItem>),
                new ImageComboBoxEditPainter(), true, null, typeof(PopupEditAccessible)));
        }

        protected BaseImageComboBoxItem _baseImageComboBoxItemEditValue;

        [Browsable(false)]
        public override string EditorTypeName
        {
            get
            {
                return c_sEditorTypeName;
            }
        }
        
        [Browsable(false)]
        public override object EditValue
        {
            // Returns the converted item held in the field, not base.EditValue, so callers see the
            // item type even while loading.
            get { return _baseImageComboBoxItemEditValue; }
            set
            {
                // While loading, the raw value goes to the base editor and this field also keeps
                // the converted item.
                if (IsLoading)
                {
                    //The base receives the raw value here
                    _baseImageComboBoxItemEditValue = BaseImageComboBoxItem.ConvertFrom<BaseImageComboBoxItem>(value);
                    base.EditValue = value;
                    return;
                }
                // Outside loading, the base editor receives the converted item, which keeps the
                // base value and the field in agreement.
                _baseImageComboBoxItemEditValue = BaseImageComboBoxItem.ConvertFrom<BaseImageComboBoxItem>(value);
                base.EditValue = _baseImageComboBoxItemEditValue;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                //NOTE 1: We can assign only items that exist in Properties.Items
                //NOTE 2: We must change EditValue (and, thus, text too) here
                //Otherwise valid object will be assigned, but text will remain "stalled"
                if (value == null)
                {
                    base.SelectedItem = null;
                    return;
                }
                // A value that is not in Properties.Items, or is in it but is not a
                // BaseImageComboBoxItem, is silently ignored and the current selection stays as it
                // was.
                if (Properties.Items.Contains(value))
                {
                    var editValue = value as BaseImageComboBoxItem;
                    if (editValue != null)
                    {
                        EditValue = editValue;
                    }
                }
            }
        }

        /// <summary>
        /// Makes the base popup list form readable from outside this class.
        /// </summary>
        public PopupListBoxForm PopupForm
        {
            get { return base.PopupForm; }
        }
    }
}
