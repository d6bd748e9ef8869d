/*
 * Radio-group choice between a server setting's configured value and its running value, with
 * labels from Global.GetString. The constructor runs the designer setup first.
 * InitializeComponentOwn then replaces the items and selects Configured.
 */
namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    using Quest.Toad.SqlServer.Doe.Common.Controls;
    using Quest.Toad.Util;
    using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;

    public class ServerConfiguredOrRunningControl : ConfiguredOrRunningControl
    {
        private System.ComponentModel.IContainer components;
        #region constructors
        public ServerConfiguredOrRunningControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }
        private void InitializeComponentOwn()
        {
            // Clearing first leaves exactly these two choices, whatever the list held before.
            Items.Clear();
            Items.AddRange(new RadioGroupItem[] {
                                                   new RadioGroupItem(ConfiguredOrRunningControl.Choices.Configured, Global.GetString(typeof(ServerConfiguredOrRunningControl), "&Configured value")),
                                                   new RadioGroupItem(ConfiguredOrRunningControl.Choices.Running, Global.GetString(typeof(ServerConfiguredOrRunningControl), "Running &value"))});
            // Configured is selected again after the item list has been replaced.
            EditValue = ConfiguredOrRunningControl.Choices.Configured;
        }

        /// <summary>
        /// Designer components are released only on an explicit dispose. The base class always gets
        /// its call.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ServerConfiguredOrRunningControl
            // 
            this.EditValue = Quest.Toad.SqlServer.Doe.Common.Controls.ConfiguredOrRunningControl.Choices.Configured;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ServerConfiguredOrRunningControl";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
