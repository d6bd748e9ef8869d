using System;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    /// <summary>
    /// General page of the rebuild indexes editor: the rebuild options in a property grid and the
    /// indexes to defragment, with the action chosen for each, in a grid below.
    /// </summary>
    public partial class GeneralDefragmentControl : Quest.Toad.Controls.BaseUserControl
    {
        private DefragmentProperties _properties;

        public GeneralDefragmentControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the loaded properties; the grid follows their changes.
        /// </summary>
        public void ActivateControl(DefragmentProperties properties)
        {
            if (_properties != null)
            {
                _properties.NeedRefreshGrid -= PropertiesChanged;
                _properties.FillFactorSettingChanged -= FillFactorChanged;
                _properties.FillFactorValueChanged -= FillFactorChanged;
            }

            _properties = properties;
            _properties.NeedRefreshGrid += PropertiesChanged;
            _properties.FillFactorSettingChanged += FillFactorChanged;
            _properties.FillFactorValueChanged += FillFactorChanged;

            propertyGrid.SelectedObject = _properties;
            grid.DataSource = _properties.DataSource;
        }

        /// <summary>
        /// A new threshold changes the action shown for the indexes.
        /// </summary>
        private void PropertiesChanged(object sender, EventArgs e)
        {
            grid.RefreshDataSource();
        }

        /// <summary>
        /// A new fill factor setting or value is given to every index; Keep existing leaves each its own.
        /// </summary>
        private void FillFactorChanged(object sender, EventArgs e)
        {
            foreach (IndexDefragmentRecord record in _properties.DataSource)
                record.FillFactor = _properties.FillFactorAdvance == EnumFillFactorAdvance.KeepExisting ? IndexDefragmentRecord.KeepExistingStr : _properties.FillFactorCustom.ToString();
            grid.RefreshDataSource();
        }
    }
}
