namespace Quest.Toad.SqlServer.Doe.UDF

{
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using DevExpress.XtraEditors;

	public partial class UDFEditForm : SqlServerDoeForm
	{
		private IContainer components;
        private DoePageControl doePageGeneral;

        private ObjectNameControl objectNameControl;

        private BasePropertyGrid gridOptions;

        private ErrorProvider errorProvider;
        private Panel panel1;
        private LabelControl labelFunctionBody;
        private Panel pnlBody;
        private BaseSplitterControl collapsibleSplitter;
        private DevExpress.XtraEditors.PanelControl pnlOptions;
        private Panel panel2;
        EditorControl editor;
		private UDFSqlObject _udfSqlObject;
		private UDFProperties pl;
		private ExtendedPropertiesPage pageExtended;
		
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_udfSqlObject != null)
				{
					_udfSqlObject.LoadDone -= OnActivePageChanged_NotInherited;
					_udfSqlObject.Dispose();
					_udfSqlObject = null;
				}
				
                if ( components != null ) 
                    components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Controls creation

        private void InitializeComponent()
		{
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(UDFEditForm));

            doePageGeneral = new DoePageControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelFunctionBody = new DevExpress.XtraEditors.LabelControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.editor = new EditorControl();
            this.collapsibleSplitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.pnlOptions = new DevExpress.XtraEditors.PanelControl();
            this.gridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.objectNameControl = new ObjectNameControl();
            this.errorProvider = new ErrorProvider(this.components);
            doePageGeneral.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlBody.SuspendLayout();
            ((ISupportInitialize)(this.pnlOptions)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            doePageGeneral.Controls.Add(this.panel2);
            doePageGeneral.Controls.Add(this.objectNameControl);
            doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(doePageGeneral, "");
            doePageGeneral.ImageIndex = 44;
            componentResourceManager.ApplyResources(doePageGeneral, "doePageGeneral");
            doePageGeneral.Name = "doePageGeneral";
            doePageGeneral.ShowLabel = false;
            doePageGeneral.ShowPage = true;
            this.panel2.Controls.Add(this.labelFunctionBody);
            this.panel2.Controls.Add(this.panel1);
            componentResourceManager.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            componentResourceManager.ApplyResources(this.labelFunctionBody, "labelFunctionBody");
            this.helpTopicProvider.SetHelpFile(this.labelFunctionBody, "");
            this.helpTopicProvider.SetHelpTopic(this.labelFunctionBody, "");
            this.labelFunctionBody.Name = "labelFunctionBody";
            componentResourceManager.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.pnlBody);
            this.panel1.Controls.Add(this.collapsibleSplitter);
            this.panel1.Controls.Add(this.pnlOptions);
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            this.pnlBody.Controls.Add(this.editor);
            componentResourceManager.ApplyResources(this.pnlBody, "pnlBody");
            this.helpTopicProvider.SetHelpFile(this.pnlBody, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlBody, "");
            this.pnlBody.Name = "pnlBody";
            this.editor.AllowDrop = true;
            this.editor.AutoList = true;
            componentResourceManager.ApplyResources(this.editor, "editor");
            this.editor.EditorForm = null;
            this.editor.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.editor, "");
            this.helpTopicProvider.SetHelpTopic(this.editor, "");
            this.editor.HighPerformanceMode = false;
            this.editor.Name = "editor";
            this.editor.ReadOnly = false;
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = Border3DStyle.Flat;
            this.collapsibleSplitter.CollapseEnabled = true;
            this.collapsibleSplitter.Control1 = this.pnlBody;
            this.collapsibleSplitter.Control2 = this.pnlOptions;
            this.collapsibleSplitter.ControlHost = this.panel1;
            this.collapsibleSplitter.ControlToHide = this.pnlOptions;
            componentResourceManager.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "baseSplitterControl1";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.Office2007Blue;
            this.pnlOptions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlOptions.Controls.Add(this.gridOptions);
            componentResourceManager.ApplyResources(this.pnlOptions, "pnlOptions");
            this.helpTopicProvider.SetHelpFile(this.pnlOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlOptions, "");
            this.pnlOptions.Name = "pnlOptions";
            this.gridOptions.BackColor = Color.Transparent;
            componentResourceManager.ApplyResources(this.gridOptions, "gridOptions");
            this.helpTopicProvider.SetHelpFile(this.gridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.gridOptions, "");
            this.gridOptions.Name = "gridOptions";
            this.gridOptions.PropertySort = PropertySort.Categorized;
            this.gridOptions.ToolbarVisible = false;
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = false;
            this.objectNameControl.DatabaseName = "";
            componentResourceManager.ApplyResources(this.objectNameControl, "objectNameControl");
            this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            this.errorProvider.ContainerControl = this;
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, @"UDFs\Define_General_UDF_Properties.htm");
            this.Name = "UDFEditForm";
            this.Pages.AddRange(new DoePageControl[] {
                this.doePageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(doePageGeneral, 0);
            doePageGeneral.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pnlBody.ResumeLayout(false);
            ((ISupportInitialize)(this.pnlOptions)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion
	}
}
