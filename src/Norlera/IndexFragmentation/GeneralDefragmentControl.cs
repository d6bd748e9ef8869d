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
                _properties.FillFactorSettingChanged -= PropertiesChanged;
                _properties.FillFactorValueChanged -= PropertiesChanged;
            }

            _properties = properties;
            _properties.NeedRefreshGrid += PropertiesChanged;
            _properties.FillFactorSettingChanged += PropertiesChanged;
            _properties.FillFactorValueChanged += PropertiesChanged;

            propertyGrid.SelectedObject = _properties;
            grid.DataSource = _properties.DataSource;
        }

        /// <summary>
        /// A new threshold or fill factor changes the action or fill factor shown for the indexes.
        /// </summary>
        private void PropertiesChanged(object sender, EventArgs e)
        {
            grid.RefreshDataSource();
        }
    }
}
