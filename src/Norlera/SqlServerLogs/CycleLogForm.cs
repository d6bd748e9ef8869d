/*
 * A dialog that builds and runs one statement to cycle either the SQL Server error log or the SQL
 * Server Agent error log on the form's connection. Initialize picks the target from ActionType. It
 * keeps exactly one of the two log-list TRLs and fixes the caption and the success message to
 * match. GetScript then reads whichever TRL is set to choose the statement, and attaches that
 * statement to a notification for that list. A TextChanged handler holds the caption to the chosen
 * text, and NotifySuccess reports the matching message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.AgentLogs;
using globalization = System.Globalization;
using Quest.Toad.SqlServer.Trl.SqlServerLogs;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
	/// <summary>
	/// Cycles Log file.
	/// </summary>
	public sealed class CycleLogForm:
        Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
	{
		private System.ComponentModel.IContainer components;

		#region Ctor;Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CycleLogForm ) );
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			//
			globalImageListManager.SetGlobalImages( this.toolTip, null );

			// 
			// CycleLogForm
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.helpTopicProvider.SetHelpFile( this, "toad.chm" );
			this.helpTopicProvider.SetHelpTopic( this, @"Database_Browser\Navigate_Object_Editors.htm");
			this.Name = "CycleLogForm";
			this.ShowJobPage = true;
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout( false );
		}
		#endregion

		#region Fields

		private string _text = string.Empty;
		private string _successText = string.Empty;

		#endregion

		private AgentLogListTrl _agentLogListTrl;
		private SqlServerLogListTrl _sqlServerLogListTrl;

		#region Ctor;Dispose

		public CycleLogForm()
		{
			InitializeComponent();
			this.helpTopicProvider.SetHelpFile( this.SqlPageControl, "Toad.chm" );
			this.helpTopicProvider.SetHelpTopic( this.SqlPageControl, @"Database_Browser/SQL_Script.htm" );
            
			this.AllowBackgroundExecute = false;
		}

		#endregion

		#region Overrides


		/// <summary>
		/// Create means the SQL Server log, and every other action type means the Agent log.
		/// Exactly one of the two list fields ends up non-null, and GetScript relies on that to
		/// pick the statement.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.DatabaseObject = string.Empty;
			this.DatabaseType = string.Empty;
			this.Operation = string.Empty;

			if( ActionType == Doe.Common.Enums.EnumActionType.Create )
			{
				this._sqlServerLogListTrl = SqlServerLogListTrl.GetSqlServerLogListTrl( Trl.Connection );
				this._agentLogListTrl = null;
				_text = Global.GetString(typeof(CycleLogForm), "Cycle SQL Server log file - {0}", this.Connection.Name);
				_successText = Global.GetString(typeof(CycleLogForm), "SQL Server log file has been successfully cycled.");
			}
			else
			{
				this._sqlServerLogListTrl = null;
				this._agentLogListTrl = AgentLogListTrl.GetAgentLogListTrl( Trl.Connection );
				_text = Global.GetString(typeof(CycleLogForm), "Cycle Agent log file - {0}", this.Connection.Name);
				_successText = Global.GetString(typeof(CycleLogForm), "Agent log file has been successfully cycled.");
			}
			// The handler is attached before the caption is set, so from here on any change to
			// Text is put back to _text.
			this.TextChanged += new EventHandler( this.CycleLogForm_TextChanged );
			this.Text = _text;
		}

		protected override void	OnShown( System.EventArgs e )
		{
			base.OnShown( e );
			this.ActivePage = this.SqlPageControl;
		}

		/// <summary>
		/// The handler unhooks itself before restoring the caption, so the assignment does not
		/// re-enter it, and then hooks itself back on.
		/// </summary>
		private void CycleLogForm_TextChanged( object sender, EventArgs e )
		{
			this.TextChanged -= new EventHandler( this.CycleLogForm_TextChanged );
			this.Text = _text;
			this.TextChanged += new EventHandler( this.CycleLogForm_TextChanged );
		}

		#endregion

		#region HandleType
        /// <summary>
        /// Only TRLs on the very same connection object count, because the comparison is by
        /// reference.
        /// </summary>
        protected override bool HandleType( Quest.Toad.Trl.ITrl trl )
		{
			return object.ReferenceEquals( this.Connection, trl.Connection );
		}
		#endregion

		#region GetScript

		/// <summary>
		/// Returns an empty ScriptInfo when Trl is null. When an Agent list is set, the statement
		/// goes to msdb. Otherwise the server version decides the schema: major version 9 or higher
		/// gives master.sys, and 8 gives master.dbo.
		/// </summary>
		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();
			NotificationInfo notificationInfo;
            Quest.Toad.Notification.ObjectActivity activity = ObjectActivity.None;
			string script = "";
			if( this.Trl != null )
			{
				if( this._agentLogListTrl != null )
				{
					notificationInfo = new NotificationInfo( activity, this._agentLogListTrl );
					script = "EXEC msdb.dbo.sp_cycle_agent_errorlog";
				}
				else
				{
					notificationInfo = new NotificationInfo( activity, this._sqlServerLogListTrl );
					if( this.Trl.Connection.Version.Major >= 9 )
						script = "EXEC master.sys.sp_cycle_errorlog";
					else
						script = "EXEC master.dbo.sp_cycle_errorlog";
				}
				notificationInfo.Append( script );
				scriptInfo.NotificationInfo.Add( notificationInfo );
			}
			return scriptInfo;
		}
		#endregion

		/// <summary>
		/// Reports the success text that Initialize chose, so the message names the log that was
		/// cycled.
		/// </summary>
		protected override void NotifySuccess()
		{
			base.NotifySuccess( this._successText );
		}
	}
}
