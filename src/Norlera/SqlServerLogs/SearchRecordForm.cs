/*
 * A modal dialog that shows a caller-supplied search-settings object in a categorized property
 * grid and runs a caller-supplied search delegate when the Search button is clicked. The Close
 * button closes the form, and the parameterless constructor also closes it when Escape is pressed.
 */
using System;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
    public sealed class SearchRecordForm : Doe.Base.BaseFormModal
    {
        private object _searchProperties;
        private ExecuteSearchDelegate _searchMethod;

        private System.ComponentModel.IContainer components;
        private Doe.Base.BasePropertyGrid lpg;
        private DevExpress.XtraEditors.SimpleButton buttonSearch;
        private DevExpress.XtraEditors.SimpleButton buttonClose;

        public SearchRecordForm()
        {
            this.InitializeComponent();
            this.KeyEscapePressed += new Doe.Base.KeyPressedEventHandler(SearchRecordForm_KeyEscapePressed);
        }

        void SearchRecordForm_KeyEscapePressed(object source, EventArgs arg)
        {
            this.Close();
        }

        /// <summary>
        /// The grid is bound after InitializeComponent because lpg exists only once that method has
        /// created it.
        /// </summary>
        public SearchRecordForm(object searchProperties,
                                ExecuteSearchDelegate searchMethod)
        {
            _searchProperties = searchProperties;
            _searchMethod = searchMethod;
            InitializeComponent();
            
            lpg.SelectedObject = _searchProperties;
        }

        /// <summary>
        /// Does nothing unless both a search delegate and a settings object were supplied, so a
        /// form built by the parameterless constructor never calls a search.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            if (_searchMethod != null && _searchProperties != null)
            {
                _searchMethod();
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchRecordForm));
            this.lpg = new Doe.Base.BasePropertyGrid();
            this.buttonSearch = new DevExpress.XtraEditors.SimpleButton();
            this.buttonClose = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // lpg
            // 
            resources.ApplyResources(this.lpg, "lpg");
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            // 
            // buttonSearch
            // 
            resources.ApplyResources(this.buttonSearch, "buttonSearch");
            this.helpTopicProvider.SetHelpFile(this.buttonSearch, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonSearch, "");
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Click += new EventHandler(this.buttonSearch_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.helpTopicProvider.SetHelpFile(this.buttonClose, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonClose, "");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // SearchRecordForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.lpg);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SearchRecordForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.ResumeLayout(false);
        }
    }
}
