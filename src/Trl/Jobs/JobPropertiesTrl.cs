/*
 * Shows the properties of a SQL Server Agent job as a vertical property grid. The query results
 * are reshaped once the query completes. Raw code columns are hidden and replaced by inserted
 * string columns that hold readable text, and the first row fills those columns. Typed read-only
 * properties read the same row through properties, which is loaded on demand. The static Init must
 * run before any instance is built, because the constructor copies the static jobPropertiesSql.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
	/// <summary>
	/// Summary description for JobPropertiesTrl.
	/// </summary>
	public sealed class JobPropertiesTrl : BaseObjPropertiesTrl
	{
		/// <summary>
		/// CreateControl is passed to the base class as the factory that builds or reuses the grid
		/// control for this trl.
		/// </summary>
		public JobPropertiesTrl( string trl, IConnection conn ) : base( trl, conn, CreateControl )
		{
			HelpFile = "JobScheduler.chm";
			HelpTopic = @"Jobs\Manage_Jobs.htm";

			Name = Strings.GetLocalizedName("Properties");

			// If Init has not run yet, this assigns null.
			Sql = jobPropertiesSql;
			// The job is identified by Parser.Schema, which is bound to @JobID. @JobAspect is
			// fixed to "JOB".
			Parameters = new object[]
				{
					new System.Data.SqlClient.SqlParameter( "@JobID", Parser.Schema ),
					new System.Data.SqlClient.SqlParameter( "@JobAspect", "JOB" )
				};
		}

		#region EVENT HANDLERS

		protected override void QueryDone_EventHandler( object sender, EventArgs e )
		{
			FastTable ft = FastTable;

			// Reshaping needs at least one column and one row, because the display values below
			// are written into row 0 only.
			if ( ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0 )
			{
				// Column inserts and value writes are batched between BeginLoadData and the
				// EndLoadData at the end of the block.
				ft.BeginLoadData();

				FastUtil.HideColumn( ft, "job_id" );

				FastUtil.RenameCaption( ft, "originating_server", Global.GetString( typeof( JobPropertiesTrl ), "Originating server" ) );
				FastUtil.RenameCaption( ft, "name", Global.GetString( typeof( JobPropertiesTrl ), "Name" ) );
				FastUtil.HideColumn( ft, "enabled" );
				// The readable "JobEnabled" column goes straight after the hidden "enabled"
				// column. Because "enabled" is only hidden, not removed, IndexOf still finds it.
				int i = ft.Columns.IndexOf( "enabled" );
				ft.Columns.Insert( ++i, new FastColumn( "JobEnabled", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "JobEnabled", Global.GetString( typeof( JobPropertiesTrl ), "Enabled" ) );
				FastUtil.RenameCaption( ft, "description", Global.GetString( typeof( JobPropertiesTrl ), "Description" ) );
				FastUtil.HideColumn( ft, "start_step_id" );
				FastUtil.RenameCaption( ft, "category", Global.GetString( typeof( JobPropertiesTrl ), "Category" ) );
				FastUtil.RenameCaption( ft, "owner", Global.GetString( typeof( JobPropertiesTrl ), "Owner" ) );
				FastUtil.RenameCaption( ft, "date_created", Global.GetString( typeof( JobPropertiesTrl ), "Creation date" ) );
				FastUtil.RenameCaption( ft, "date_modified", Global.GetString( typeof( JobPropertiesTrl ), "Modification date" ) );
				// The cursor d starts at "date_modified". Each insert below uses ++d, so the new
				// columns keep the order written here: LastOccurred, LastRunOutcome, NextRun,
				// EventLogLevel, EmailLevel, NetSendLevel, PagerLevel, DeleteJobLevel. With
				// date_modified at index 9, they land at indexes 10 to 17.
				int d = ft.Columns.IndexOf( "date_modified" );
				ft.Columns.Insert( ++d, new FastColumn( "LastOccurred", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "LastOccurred", Global.GetString( typeof( JobPropertiesTrl ), "Last executed" ) );
				ft.Columns.Insert( ++d, new FastColumn( "LastRunOutcome", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "LastRunOutcome", Global.GetString( typeof( JobPropertiesTrl ), "Last run outcome" ) );
				ft.Columns.Insert( ++d, new FastColumn( "NextRun", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "NextRun", Global.GetString( typeof( JobPropertiesTrl ), "Next run" ) );
				ft.Columns.Insert( ++d, new FastColumn( "EventLogLevel", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "EventLogLevel", Global.GetString( typeof( JobPropertiesTrl ), "Event log" ) );
				ft.Columns.Insert( ++d, new FastColumn( "EmailLevel", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "EmailLevel", Global.GetString( typeof( JobPropertiesTrl ), "Email" ) );
				ft.Columns.Insert( ++d, new FastColumn( "NetSendLevel", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "NetSendLevel", Global.GetString( typeof( JobPropertiesTrl ), "Net send" ) );
				ft.Columns.Insert( ++d, new FastColumn( "PagerLevel", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "PagerLevel", Global.GetString( typeof( JobPropertiesTrl ), "Pager" ) );
				ft.Columns.Insert( ++d, new FastColumn( "DeleteJobLevel", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "DeleteJobLevel", Global.GetString( typeof( JobPropertiesTrl ), "Delete job" ) );
				FastUtil.RenameCaption( ft, "notify_email_operator", Global.GetString( typeof( JobPropertiesTrl ), "Email operator" ) );
				FastUtil.RenameCaption( ft, "notify_netsend_operator", Global.GetString( typeof( JobPropertiesTrl ), "Net send operator" ) );
				FastUtil.RenameCaption( ft, "notify_page_operator", Global.GetString( typeof( JobPropertiesTrl ), "Page operator" ) );
				FastUtil.HideColumn( ft, "notify_level_eventlog" );
				FastUtil.HideColumn( ft, "notify_level_email" );
				FastUtil.HideColumn( ft, "notify_level_netsend" );
				FastUtil.HideColumn( ft, "notify_level_page" );
				FastUtil.HideColumn( ft, "delete_level" );
				FastUtil.HideColumn( ft, "version_number" );
				FastUtil.HideColumn( ft, "last_run_date" );
				FastUtil.HideColumn( ft, "last_run_time" );
				FastUtil.HideColumn( ft, "last_run_outcome" );
				FastUtil.HideColumn( ft, "next_run_date" );
				FastUtil.HideColumn( ft, "next_run_time" );
				FastUtil.HideColumn( ft, "next_run_schedule_id" );
				FastUtil.HideColumn( ft, "current_execution_status" );
				FastUtil.HideColumn( ft, "current_execution_step" );
				FastUtil.HideColumn( ft, "current_retry_attempt" );
				FastUtil.HideColumn( ft, "has_step" );
				FastUtil.HideColumn( ft, "has_schedule" );
				FastUtil.HideColumn( ft, "has_target" );
				FastUtil.HideColumn( ft, "type" );
				// i is reused to place "TypeStr" after the hidden "type" column. It must be looked
				// up again because the inserts above shifted the positions.
				i = ft.Columns.IndexOf( "type" );
				ft.Columns.Insert( ++i, new FastColumn( "TypeStr", typeof( string ) ) );
				FastUtil.RenameCaption( ft, "TypeStr", Global.GetString( typeof( JobPropertiesTrl ), "Job type" ) );

				#region collect data
				// Only the first row is filled in. The grid shows a single job.
				FastRow fr = ft.Rows [ 0 ];

				// "enabled" is read as a byte. A value of 1 shows the localized true text and any
				// other value shows false. The Enabled property below compares against this same
				// text.
				fr [ "JobEnabled" ] = ( byte )fr [ "enabled" ] == 1 ? localizedTrue : localizedFalse;

				// The last-run date and time are stored as two integer fields and joined here. A
				// missing field reads as 0.
				DateTime lastOccurred = Utils.IntDateTimeToDateTime
					(
					DoeUtils.ReadIntField( fr, "last_run_date", 0 ),
					DoeUtils.ReadIntField( fr, "last_run_time", 0 )
					);

				// A result of DateTime.MinValue is shown as "(Never occurred)" rather than as a
				// date.
				fr[ "LastOccurred" ] = lastOccurred == DateTime.MinValue ? Global.GetString( typeof( JobPropertiesTrl ), "(Never occurred)" ) : lastOccurred.ToString();
				string s = string.Empty;

				// Outcome codes 0, 1 and 3 get their own text. Every other code, including 2,
				// shows "Unknown".
				switch ( DoeUtils.ReadIntField( fr, "last_run_outcome", 0 ) )
				{
					case 0:
						s = Global.GetString( typeof( JobPropertiesTrl ), "Failed" );
						break;

					case 1:
						s = Global.GetString( typeof( JobPropertiesTrl ), "Succeeded" );
						break;

					case 3:
						s = Global.GetString( typeof( JobPropertiesTrl ), "Cancelled" );
						break;

					default:
						s = Global.GetString( typeof( JobPropertiesTrl ), "Unknown" );
						break;
				}

				fr [ "LastRunOutcome" ] = s;

				DateTime nextRun = Utils.IntDateTimeToDateTime
					(
					DoeUtils.ReadIntField( fr, "next_run_date", 0 ),
					DoeUtils.ReadIntField( fr, "next_run_time", 0 )
					);

				fr[ "NextRun" ] = nextRun == DateTime.MinValue ? Global.GetString( typeof( JobPropertiesTrl ), "(Not scheduled)" ) : nextRun.ToString();
				// The five notification levels are turned into text by the same helper. A missing
				// field is treated as level 0.
				fr [ "EventLogLevel" ] = Utils.GetNotifyLevelString( DoeUtils.ReadIntField( fr, "notify_level_eventlog", 0 ) );
				fr [ "EmailLevel" ] = Utils.GetNotifyLevelString( DoeUtils.ReadIntField( fr, "notify_level_email", 0 ) );
				fr [ "NetSendLevel" ] = Utils.GetNotifyLevelString( DoeUtils.ReadIntField( fr, "notify_level_netsend", 0 ) );
				fr [ "PagerLevel" ] = Utils.GetNotifyLevelString( DoeUtils.ReadIntField( fr, "notify_level_page", 0 ) );
				fr [ "DeleteJobLevel" ] = Utils.GetNotifyLevelString( DoeUtils.ReadIntField( fr, "delete_level", 0 ) );

				s = string.Empty;

				// Job type 1 is shown as local and 2 as multi-server. Any other value, including a
				// missing field read as 0, is described as a job with no target servers.
				switch ( DoeUtils.ReadIntField( fr, "type", 0 ) )
				{
					case 1: //local job
						s = Global.GetString( typeof( JobPropertiesTrl ), "Local job" );
						break;

					case 2: //multi-server job
						s = Global.GetString( typeof( JobPropertiesTrl ), "Multi-server job" );
						break;

					default:
						s = Global.GetString( typeof( JobPropertiesTrl ), "Job has no target servers" );
						break;
				}

				fr[ "TypeStr" ] = s;

				#endregion

				// The base handler runs after the inserted columns are filled and before
				// EndLoadData closes the batch.
				base.QueryDone_EventHandler( sender, e );

				ft.EndLoadData();
			}
		}

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Each property below calls getProperties when properties is null, and then reads one
		/// field of the job row.
		/// </summary>
		public bool	Enabled
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				// Reads the inserted "JobEnabled" text, not the raw byte, so it depends on
				// QueryDone having filled that column.
				return ( ( ( string )properties [ "JobEnabled" ] ).Equals( localizedTrue ) );
			}
		}

		public int ExecutionStatus
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "current_execution_status" ] );
			}
		}

		public string JobDescription
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				// A null description comes back as an empty string instead of null.
				return ( DoeUtils.ValueIsNull( properties [ "description" ] ) ? "" : ( string )properties [ "description" ] );
			}
		}

		public Guid? JobID
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				// job_id is read as a SqlGuid, so a database null comes back as a null Guid?
				// rather than causing an exception.
				System.Data.SqlTypes.SqlGuid fieldVal = ( System.Data.SqlTypes.SqlGuid )properties [ "job_id" ];
				if ( !fieldVal.IsNull )
				{
					return fieldVal.Value;
				}
				return null;
			}
		}

		public int StartStep
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "start_step_id" ] );
			}
		}

		public string Category
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( string )properties [ "category" ] );
			}
		}

		public string Owner
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				// A DBNull owner is turned into an empty string before the cast.
				return ( ( string )( properties [ "owner" ] == DBNull.Value ? string.Empty : properties [ "owner" ] ) );
			}
		}

		public int NotifyLevelEventlog
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "notify_level_eventlog" ] );
			}
		}

		public int NotifyLevelEmail
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "notify_level_email" ] );
			}
		}

		public int NotifyLevelNetsend
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "notify_level_netsend" ] );
			}
		}

		public int NotifyLevelPage
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "notify_level_page" ] );
			}
		}

		public string NotifyEmailOperator
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( string )properties [ "notify_email_operator" ] );
			}
		}

		public string NotifyPageOperator
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( string )properties [ "notify_page_operator" ] );
			}
		}

		public string NotifyNetSendOperator
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( string )properties [ "notify_netsend_operator" ] );
			}
		}

		public int DeleteLevel
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "delete_level" ] );
			}
		}

		public int VersionNumber
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "version_number" ] );
			}
		}

		public int StepsCount
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}
				// "has_step" is returned as a count of steps, not as a flag.
				return ( ( int )properties [ "has_step" ] );
			}
		}

		public int SchedulesCount
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "has_schedule" ] );
			}
		}

		public int JobType
		{
			get
			{
				if ( properties == null )
				{
					getProperties();
				}

				return ( ( int )properties [ "type" ] );
			}
		}

		#endregion

		#region STATIC HELPERS

		/// <summary>
		/// Builds the grid control, or reuses oldControl through CheckControl, and lays out two
		/// categories.
		/// </summary>
		public static Control CreateControl( ShowTrl trl, Control oldControl )
		{
			BasePropertyViewControl control = BasePropertyViewControl.CheckControl( trl, oldControl );

			// Existing categories and fields are cleared first, so a reused control does not get
			// duplicates.
			control.Categories.Clear();
			control.Fields.Clear();

			VerticalGridCategory general = control.Categories.Add( Global.GetString( typeof( JobPropertiesTrl ), "General" ) );
			VerticalGridCategory notification = control.Categories.Add( Global.GetString( typeof( JobPropertiesTrl ), "Notification" ) );

			// Only the notification fields get an explicit category. General is set as
			// DefaultCategory for the rest.
			control.DefaultCategory = general;
			control.Fields.Add( "EventLogLevel", notification );
			control.Fields.Add( "EmailLevel", notification );
			control.Fields.Add( "NetSendLevel", notification );
			control.Fields.Add( "PagerLevel", notification );
			control.Fields.Add( "notify_email_operator", notification );
			control.Fields.Add( "notify_netsend_operator", notification );
			control.Fields.Add( "notify_page_operator", notification );
			control.Fields.Add( "DeleteJobLevel", notification );

			control.Trl = trl;

			return ( control );
		}

		/// <summary>
		/// Registers the job properties query for SqlServer version 8.0 under the name
		/// "JobProperties".
		/// </summary>
		public static void Init()
		{
			jobPropertiesSql = new Sql
				(
				typeof( JobPropertiesTrl ),
				"JobProperties",
				"Display Job Properties",
				Query.Jobs.JobProperties,
				"SqlServer", "8.0"
				);
		}

		/// <summary>
		/// Shared by every instance and set only by Init.
		/// </summary>
		static Sql jobPropertiesSql;

		#endregion
	}
}
