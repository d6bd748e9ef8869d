using System;
using System.Reflection;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    /// <summary>
    /// Edits the fragmentation settings in a slider panel. The values are edited on a copy and
    /// written back to the settings only on OK; either button asks the owner to close the panel.
    /// </summary>
    public partial class FragmentationSettingsControl : Quest.Toad.Controls.BaseUserControl
    {
        private readonly FragmentationOptions _options;
        private readonly FragmentationOptions _editedOptions = new FragmentationOptions();
        private DialogResult _dialogResult = DialogResult.Cancel;

        public FragmentationSettingsControl(FragmentationOptions options)
        {
            InitializeComponent();

            _options = options;
            CopyOptions(_options, _editedOptions);
            propertyGrid.SelectedObject = _editedOptions;
        }

        /// <summary>
        /// Raised when the user closes the settings with OK or Cancel.
        /// </summary>
        public event EventHandler SettingsNeedClose;

        /// <summary>
        /// OK when the settings were applied, Cancel otherwise.
        /// </summary>
        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }

        /// <summary>
        /// Copies every public read-write property; the fill factor enum and its id write the
        /// same value.
        /// </summary>
        private static void CopyOptions(FragmentationOptions source, FragmentationOptions target)
        {
            foreach (PropertyInfo property in typeof(FragmentationOptions).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, property.GetValue(source, null), null);
                }
            }
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            CopyOptions(_editedOptions, _options);
            Close(DialogResult.OK);
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            Close(DialogResult.Cancel);
        }

        private void Close(DialogResult result)
        {
            _dialogResult = result;
            if (SettingsNeedClose != null)
            {
                SettingsNeedClose(this, EventArgs.Empty);
            }
        }
    }
}
