/*
 * A user control, laid out by the designer, that holds a label and a property grid; their text,
 * sizes and positions come from the control's resource file. The constructor runs the designer
 * setup first, then InitializeComponentOwn for setup done in code, and Dispose releases the
 * designer's component container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Attribute = System.Attribute;
using DevExpress.XtraEditors;

namespace Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets
{
    internal sealed class OptionsSheet : BaseControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private BasePropertyGrid _basePropertyGrid;
        private LabelControl _labelControlOptions;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing){if (components != null) components.Dispose();}
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Creates both child controls, applies their resource values by name and clears their help
        /// file and topic. Layout is suspended while this runs, so it is worked out once at the
        /// end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsSheet));
            this._basePropertyGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._labelControlOptions = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // _basePropertyGrid
            // 
            resources.ApplyResources(this._basePropertyGrid, "_basePropertyGrid");
            this.helpTopicProvider.SetHelpFile(this._basePropertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this._basePropertyGrid, "");
            this._basePropertyGrid.Name = "_basePropertyGrid";
            // 
            // _labelControlOptions
            // 
            this.helpTopicProvider.SetHelpFile(this._labelControlOptions, "");
            this.helpTopicProvider.SetHelpTopic(this._labelControlOptions, "");
            resources.ApplyResources(this._labelControlOptions, "_labelControlOptions");
            this._labelControlOptions.Name = "_labelControlOptions";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._labelControlOptions);
            this.Controls.Add(this._basePropertyGrid);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "OptionsSheet";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructors

        public OptionsSheet()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
            InitializeComponentOwn();
        }

        #endregion


        private void InitializeComponentOwn()
        {
            
        }
        #region ToadUI.IToadExtensionControl

        public void ActivateControl()
        {

        }

        #endregion
    }
}
