namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
   partial class FirewallRuleEditControl
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose( bool disposing )
      {
         if( disposing && ( components != null ) )
         {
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FirewallRuleEditControl ) );
         this._panelProperties = new System.Windows.Forms.Panel(  );
         this._labelControlDelayWarning = new DevExpress.XtraEditors.LabelControl(  );
         this._basePropertyGridProperties = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid(  );
         this._panelProperties.SuspendLayout();
         this.SuspendLayout();
         // 
         // _panelProperties
         // 
         resources.ApplyResources( this._panelProperties, "_panelProperties" );
         this._panelProperties.Controls.Add( this._labelControlDelayWarning );
         this._panelProperties.Controls.Add( this._basePropertyGridProperties );
         this.helpTopicProvider.SetHelpFile( this._panelProperties, "" );
         this.helpTopicProvider.SetHelpTopic( this._panelProperties, "" );
         this._panelProperties.Name = "_panelProperties";
         this.toolTip.SetSuperTip( this._panelProperties, null );
         // 
         // _labelControlDelayWarning
         // 
         resources.ApplyResources( this._labelControlDelayWarning, "_labelControlDelayWarning" );
         this._labelControlDelayWarning.Appearance.Options.UseTextOptions = true;
         this._labelControlDelayWarning.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
         this._labelControlDelayWarning.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
         this.helpTopicProvider.SetHelpFile( this._labelControlDelayWarning, "" );
         this.helpTopicProvider.SetHelpTopic( this._labelControlDelayWarning, "" );
         this._labelControlDelayWarning.Name = "_labelControlDelayWarning";
         // 
         // _basePropertyGridProperties
         // 
         resources.ApplyResources( this._basePropertyGridProperties, "_basePropertyGridProperties" );
         this.helpTopicProvider.SetHelpFile( this._basePropertyGridProperties, "" );
         this.helpTopicProvider.SetHelpTopic( this._basePropertyGridProperties, "" );
         this._basePropertyGridProperties.Name = "_basePropertyGridProperties";
         this._basePropertyGridProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
         this.toolTip.SetSuperTip( this._basePropertyGridProperties, null );
         this._basePropertyGridProperties.ToolbarVisible = false;
         // 
         // FirewallRuleEditControl
         // 
         this.Controls.Add( this._panelProperties );
         this.helpTopicProvider.SetHelpFile( this, "" );
         this.helpTopicProvider.SetHelpTopic( this, "" );
         this.Name = "FirewallRuleEditControl";
         resources.ApplyResources( this, "$this" );
         this.toolTip.SetSuperTip( this, null );
         this._panelProperties.ResumeLayout( false );
         this.ResumeLayout( false );

      }

      #endregion

      private System.Windows.Forms.Panel _panelProperties;
      private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid _basePropertyGridProperties;
      private DevExpress.XtraEditors.LabelControl _labelControlDelayWarning;
   }
}
