using System.Windows.Forms;

using Quest.Toad.Doe.Testing;

namespace Quest.Toad.SqlServer.Doe.Testing
{
    /// <summary>
    /// Options page of a SQL Server dialog test: a property grid over the test's
    /// SqlServerDoeTestOptions (the database condition, collation and containment the test needs).
    /// </summary>
    internal sealed class SqlServerDoeTestOptionsEditor : DoeTestOptionsEditor
    {
        #region Class Members

        private PropertyGrid _propertyGrid;
        private SqlServerDoeTestOptions _options;

        #endregion

        #region Constructors

        public SqlServerDoeTestOptionsEditor()
        {
            InitializeComponent();
            Options = new SqlServerDoeTestOptions();
        }

        #endregion

        #region Designer generated code

        private void InitializeComponent()
        {
            this._propertyGrid = new PropertyGrid();
            this.SuspendLayout();
            //
            // _propertyGrid
            //
            this._propertyGrid.Dock = DockStyle.Fill;
            this._propertyGrid.Name = "_propertyGrid";
            this._propertyGrid.PropertySort = PropertySort.Alphabetical;
            this._propertyGrid.ToolbarVisible = false;
            //
            // SqlServerDoeTestOptionsEditor
            //
            this.Controls.Add(this._propertyGrid);
            this.Name = "SqlServerDoeTestOptionsEditor";
            this.Size = new System.Drawing.Size(360, 200);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The options being edited; edits go straight into the object given. A null value is
        /// replaced by new, empty options.
        /// </summary>
        public SqlServerDoeTestOptions Options
        {
            get { return _options; }
            set
            {
                _options = value ?? new SqlServerDoeTestOptions();
                _propertyGrid.SelectedObject = _options;
            }
        }

        #endregion
    }
}
