using System;
using System.ComponentModel;
using Quest.Toad.Util;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using DevExpress.Accessibility;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls
{
    public sealed class DataTypeComboBoxEdit : BaseImageComboBoxEdit
    {
        private const string c_sEditorTypeName = "DataTypeComboBoxEdit";
        /// <summary>
        /// A separate field from the base one; this class's EditValue getter reads only this field.
        /// </summary>
        DataTypeComboBoxItem _dataTypeComboBoxItemEditValue;

        /// <summary>
        /// Registered under its own name so DataTypeRepositoryItem and its view info resolve to
        /// this editor.
        /// </summary>
        static DataTypeComboBoxEdit()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(c_sEditorTypeName,typeof (DataTypeComboBoxEdit),
                typeof(DataTypeRepositoryItem), typeof(DataTypeComboBoxEditViewInfo<DataTypeComboBoxItem>),
                new ImageComboBoxEditPainter(), true, null, typeof(PopupEditAccessible)));
        }

        [Browsable(false)]
        public override string EditorTypeName
        {
            get { return c_sEditorTypeName; }
        }

        [Browsable(false)]
        public override object EditValue
        {
            get { return _dataTypeComboBoxItemEditValue; }
            set
            {
                // Loading passes the raw value down and also keeps the converted item in this field.
                if (IsLoading)
                {
                    //The base receives the raw value here
                    _dataTypeComboBoxItemEditValue = BaseImageComboBoxItem.ConvertFrom<DataTypeComboBoxItem>(value);
                    base.EditValue = value;
                    return;
                }
                // Converted to DataTypeComboBoxItem, then passed to the BaseImageComboBoxEdit
                // setter, which converts again and fills its own field.
                _dataTypeComboBoxItemEditValue = BaseImageComboBoxItem.ConvertFrom<DataTypeComboBoxItem>(value);
                base.EditValue = _dataTypeComboBoxItemEditValue;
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
                // Values outside Items, or not of type DataTypeComboBoxItem, are ignored without
                // error.
                if (Properties.Items.Contains(value))
                {
                    var editValue = value as DataTypeComboBoxItem;
                    if (editValue != null)
                    {
                        EditValue = editValue;
                    }
                }
            }
        }
    }
}
