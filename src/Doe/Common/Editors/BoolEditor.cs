using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// Property grid editor for bool properties: the value is painted as a check box next to its
    /// text, and the drop-down offers the localized True and False. A property that is read-only
    /// in the grid keeps its value.
    /// </summary>
    public sealed class BoolEditor : UITypeEditor
    {
        #region Public methods
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Shows the two values in a list under the grid row; the one clicked becomes the value.
        /// Escape or a click elsewhere keeps the value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider == null ? null :
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null || !(value is bool))
            {
                return value;
            }

            bool current = (bool)value;
            using (ListBox listBox = new ListBox())
            {
                listBox.BorderStyle = BorderStyle.None;
                listBox.IntegralHeight = true;
                listBox.Items.Add(DoeUtils.GetGlobalizedName(EnumBoolTriplicate.True));
                listBox.Items.Add(DoeUtils.GetGlobalizedName(EnumBoolTriplicate.False));
                listBox.SelectedIndex = current ? 0 : 1;
                listBox.Height = listBox.ItemHeight * listBox.Items.Count + 2;

                bool chosen = false;
                listBox.Click += delegate
                {
                    chosen = true;
                    service.CloseDropDown();
                };
                listBox.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Enter)
                    {
                        chosen = true;
                        service.CloseDropDown();
                    }
                };
                service.DropDownControl(listBox);

                if (chosen && listBox.SelectedIndex >= 0)
                {
                    return listBox.SelectedIndex == 0;
                }
            }
            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Paints a check box, checked for true, in the value's glyph box.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            bool isChecked = e.Value is bool && (bool)e.Value;
            Rectangle bounds = e.Bounds;
            bounds.Width -= 1;
            bounds.Height -= 1;
            ButtonState state = ButtonState.Flat | (isChecked ? ButtonState.Checked : ButtonState.Normal);
            ControlPaint.DrawCheckBox(e.Graphics, bounds, state);
        }
        #endregion Public methods
    }
}
