/*
 * Edits the binding of a default or a rule to a column or user-defined data type, and produces the
 * binding script from a property grid. HandleType records the edited object's runtime type, and
 * the IsBindToColumn and IsBindToUDDT checks read that type. Initialize then chooses the bind
 * target from those checks, builds the properties object shown in the grid, and sets the caption
 * and success message for the action. GetScript validates the grid selections first and, only when
 * no errors were collected, appends the properties' script to a single notification. A TextChanged
 * handler keeps the caption fixed by writing it back after every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.BindToDefault
{
    public class BindToDefaultEditForm : SqlServerDoeForm
    {
        private IContainer components = null;
        private DoePageControl pageGeneral;
        private BasePropertyGrid gridPropertes;
        /// <summary>
        /// Runtime type of the edited object, or null when HandleType finds it is neither a column
        /// nor a UDDT kind.
        /// </summary>
        private Type _typeTrlType = null;
        private BindToDefaultProperties _bindToDefaultProperties;
        /// <summary>
        /// Kept in a field so the handler can unsubscribe and resubscribe itself around its own
        /// Text assignment.
        /// </summary>
        private EventHandler _textChangedHadler; 
        /// <summary>
        /// Caption and success message, both chosen in Initialize according to the action type.
        /// </summary>
        private string _text = string.Empty;
        private string _successText = string.Empty;

        protected override Type TrlType
        {
            get { return _typeTrlType; }
        }
        
        public BindToDefaultEditForm()
        {
            InitializeComponent();
        }
        #region BaseEditForm overrides
        protected override bool HandleType(ITrl trl)
        {
            _typeTrlType = trl.GetType();
            // The two checks read TrlType, which returns this field, so the field must hold trl's
            // type before they run; it stays set only for column or UDDT kinds.
            if ((!IsBindToColumn) && (!IsBindToUDDT))
                _typeTrlType = null;
            bool ret = base.HandleType(trl);
            return ret;
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();
            // When validation fails, the returned script carries only the errors and no
            // notification.
            if (!CheckForErrors(script))
                return script;
            // No object activity is reported; the notification only carries the binding SQL for
            // the edited object.
            ObjectActivity activity = ObjectActivity.None;
            NotificationInfo notification = new NotificationInfo(activity, Trl);
            // The properties object builds the SQL using the DOE script options for the current
            // connection.
            notification.Append( _bindToDefaultProperties.GetScript(null,ScriptOptions.GetScriptOptionsForDOE(Connection)));
            script.NotificationInfo.Add(notification);
            return script;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Column is tested before UDDT; any other kind falls back to UDT.
            BindToDefaultProperties.BindToType bindToType =  IsBindToColumn? BindToDefaultProperties.BindToType.Column : IsBindToUDDT? BindToDefaultProperties.BindToType.UDDT : BindToDefaultProperties.BindToType.UDT;
            _bindToDefaultProperties = new BindToDefaultProperties(bindToType, ActionType, Trl);
            // The grid edits this object directly, so GetScript and CheckForErrors see the user's
            // choices without any copy step.
            gridPropertes.SelectedObject = _bindToDefaultProperties;
            // The action type selects the mode. CreateLike means bind to a rule. Any other action,
            // including New and Alter, means bind to a default.
            if (ActionType != EnumActionType.CreateLike)
            {
                _text = Global.GetString(typeof(BindToDefaultEditForm), "Bind To Default");
                _successText = Global.GetString(typeof(BindToDefaultEditForm), "Binding has completed successfully");
            }else
            {
                _text = Global.GetString(typeof(BindToDefaultEditForm), "Bind To Rule");
                _successText = Global.GetString(typeof(BindToDefaultEditForm), "Binding has completed successfully.");
            }
            _textChangedHadler = new EventHandler(BindToDefaultEditForm_TextChanged);
            // Subscribed only after _text is set, so the handler always has a caption to restore.
            TextChanged += _textChangedHadler;
            Text = _text;
        }
        protected override void NotifySuccess()
        {
            NotifySuccess(_successText);
        }
        #endregion
        
        #region private methods
        private bool IsBindToColumn
        {
            get
            {
                // IsAssignableFrom is true when the recorded type is ColumnTrl or one of its base
                // types.
                bool res = TrlType.IsAssignableFrom(typeof(ColumnTrl));
                return res;
            }
        }
        
        private bool IsBindToUDDT
        {
            get
            {
                bool res = TrlType.IsAssignableFrom(typeof(UddtTrl));
                return res;
            }
        }

        /// <summary>
        /// Collects every missing selection rather than stopping at the first: a rule when the
        /// action is CreateLike, otherwise a default, and an owner in both modes. Each error names
        /// its grid property so the form can point at it. Returns true only when the script holds
        /// no errors at all, including any that were already there.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            if (ActionType == EnumActionType.CreateLike)
            {
                if (_bindToDefaultProperties.RulesBrowsable == null)
                {
                    ScriptError pmssError = new ScriptError(Global.GetString(typeof(BindToDefaultEditForm), "Missing Rule"),
                        Global.GetString(typeof(BindToDefaultEditForm), "You must specify a rule"), pageGeneral, gridPropertes, "RulesBrowsable");
                    script.Errors.Add(pmssError);
                }
            }
            else if (_bindToDefaultProperties.DefaultsBrowsable == null)
            {
                ScriptError pmssError = new ScriptError(Global.GetString(typeof(BindToDefaultEditForm), "Missing Default"),
                    Global.GetString(typeof(BindToDefaultEditForm), "You must specify a default"), pageGeneral, gridPropertes, "DefaultsBrowsable");
                script.Errors.Add(pmssError);
            }

            if (_bindToDefaultProperties.OwnersBrowsable == null)
            {
                ScriptError pmssError1 = new ScriptError(Global.GetString(typeof(BindToDefaultEditForm), "Missing Owner"),
                    Global.GetString(typeof(BindToDefaultEditForm), "You must specify a owner"), pageGeneral, gridPropertes, "OwnersBrowsable");
                script.Errors.Add(pmssError1);
            }
            return script.Errors.Count <= 0;
        }
        
        /// <summary>
        /// Any caption change is undone by writing _text back; unhooking first keeps that write
        /// from raising this handler again.
        /// </summary>
        private void BindToDefaultEditForm_TextChanged(object sender, EventArgs e)
        {
            TextChanged -= _textChangedHadler;
            Text = _text;
            TextChanged += _textChangedHadler; 
        }

        #endregion
        #region Sys
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BindToDefaultEditForm));
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.gridPropertes = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.gridPropertes);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this.pageGeneral, null);
            // 
            // gridPropertes
            // 
            resources.ApplyResources(this.gridPropertes, "gridPropertes");
            this.helpTopicProvider.SetHelpFile(this.gridPropertes, "");
            this.helpTopicProvider.SetHelpTopic(this.gridPropertes, "");
            this.gridPropertes.Name = "gridPropertes";
            this.gridPropertes.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.gridPropertes, null);
            // 
            // BindToDefaultEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "BindToDefaultEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion            
        #endregion            
    }
}
