/*
 * Shrinks either a whole SQL Server database or a single database file, depending on whether the
 * location's parser type is "DATABASE". HandleType accepts the two supported types and records the
 * mode. Initialize records it again, builds the matching shrink properties object and hands it to
 * the options control. GetScript asks that same object for the shrink script, while refresh and
 * the success notice branch on the same flag. The static ShrinkFileIdle and its helper decide,
 * outside any form instance, whether a file-shrink menu item is enabled.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;

using Quest.Toad.Notification;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.ActionManagement;
using Quest.Toad.Util;
using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
	public partial class ShrinkEditForm : Quest.Toad.SqlServer.Doe.Base.SqlServerDoeForm
	{
        /// <summary>
        /// Set by both HandleType and Initialize from the parser type. True selects the
        /// whole-database path and false the single-file path in every later method.
        /// </summary>
        bool bIsDatabaseShrink;
		/// <summary>
		/// Initialize creates only the one of these two objects that matches bIsDatabaseShrink, and
		/// the other stays null.
		/// </summary>
		private DatabaseShrinkProperties m_shrinkOptions;
		private FileShrinkProperties m_fileShrinkOptions;

		/// <summary>
		/// Default control constructor. When the form is designed, add controls
		/// will be initialized.
		/// </summary>
		public ShrinkEditForm()
		{
			InitializeComponent();
			InitializeComponentOwn();
		}

		private void InitializeComponentOwn()
		{
			this.ShowSqlPage = true;
			this.AllowEditSystemObject = true;

			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Databases/Shrink_Databases.htm");
		}

		/// <summary>
		/// Standard form method, called automatically on form initialization
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
            // Any type other than "DATABASE", including "DATABASE-FILE", takes the file path
            // below.
            this.bIsDatabaseShrink = ( this.Trl.Parser.Type == "DATABASE" );

            this.SetIcon(609);
			if (this.bIsDatabaseShrink)
			{
				this.DatabaseType = Global.GetString(typeof(ShrinkEditForm), "Shrink Database");
				this.Operation = string.Empty;
				this.DatabaseObject = this.Trl.Parser.Schema;
				// The database shrink options are read from the PROPERTIES child of the current
				// location, over the form's connection.
				Quest.Toad.SqlServer.Trl.Databases.DatabasePropertiesTrl databasePropertiesTrl =
					new Quest.Toad.SqlServer.Trl.Databases.DatabasePropertiesTrl(this.Trl.Location + "/PROPERTIES",
					 this.Connection);
				m_shrinkOptions = new DatabaseShrinkProperties(databasePropertiesTrl);
				shrinkOptionsControl.Initialize(m_shrinkOptions);
			}
			else
			{
				this.DatabaseType = Global.GetString(typeof(ShrinkEditForm), "Shrink Database File");
				this.Operation = string.Empty;
				// The file options constructor takes a DBFileChildTrl, so they are built only when
				// the location is one.
				if (this.Trl is Quest.Toad.SqlServer.Trl.Databases.DBFileChildTrl)
				{
					m_fileShrinkOptions = new FileShrinkProperties((Quest.Toad.SqlServer.Trl.Databases.DBFileChildTrl)this.Trl);
					shrinkOptionsControl.Initialize(m_fileShrinkOptions);
				}
			}
		}

		/// <summary>
		/// Builds the shrink script for the database or the database file.
		/// </summary>
		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();

			// With no location, an empty ScriptInfo is returned.
			if (this.Trl != null)
			{
				NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.Edit, this.Trl);
				if (this.bIsDatabaseShrink)
				{
					notificationInfo.Append(m_shrinkOptions.GetScriptSrinkDatabase(this.Trl.Parser.Schema, new Quest.Toad.SqlServer.Doe.Base.ScriptOptions()));
				}
				else
				{
					// The file script takes the parser's DatabaseObject as well as the Schema that
					// the database script uses.
					notificationInfo.Append(
						m_fileShrinkOptions.GetScriptSrinkDatabaseFile(this.Trl.Parser.Schema, this.Trl.Parser.DatabaseObject, new Quest.Toad.SqlServer.Doe.Base.ScriptOptions()));
				}
				scriptInfo.NotificationInfo.Add(notificationInfo);
			}

			return scriptInfo;
		}

		/// <summary>
		/// Defines if the form will handle a type
		/// </summary>
		/// <param name="trl"></param>
		/// <returns>true for a database or a database file</returns>
		protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
		{
			this.bIsDatabaseShrink = ( trl.Parser.Type == "DATABASE" );
			return (trl.Parser.Type == "DATABASE") || (trl.Parser.Type == "DATABASE-FILE");
		}

		protected override void NotifySuccess()
		{
			// After a file shrink, the cached database list for this connection is invalidated so
			// that it is read again. The confirmation and its message are then chosen by the same
			// flag.
			if (!this.bIsDatabaseShrink)
			{
				string location = Quest.Toad.SqlServer.Trl.Databases.DatabaseListTrl.GetDatabaseListTrlLocation(Connection);
				Cache.LiveCache.InvalidateCache(location, true);
			}
			ConfirmationForm.Show(this.bIsDatabaseShrink
				? Confirmations.DatabaseShrinked
				: Confirmations.DatabaseFileShrinked,
				ConfirmationButtons.OK,
				Global.ApplicationTitle,
				this.bIsDatabaseShrink
				? Global.GetString( typeof( ShrinkEditForm ), "The database was shrinked successfully." )
				: Global.GetString( typeof( ShrinkEditForm ), "The database files were shrinked successfully." ) );
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			if (bIsDatabaseShrink)
				m_shrinkOptions.RefreshReadonlyOptions();
			else
				m_fileShrinkOptions.RefreshReadonlyOptions();

		}

		/// <summary>
		/// The `new` modifier hides a base member of the same name. The item is enabled only for a
		/// DBFileChildTrl whose FileType is not 2. For example, a database node, or a file with
		/// FileType 2, leaves it disabled.
		/// </summary>
		public static new void ShrinkFileIdle( DevExpress.XtraBars.BarItem item )
		{
			bool enabled = false;

			ITrl dataTrl = getDataTrl( item );
			if ( dataTrl != null )
			{
				if ( dataTrl is Quest.Toad.SqlServer.Trl.Databases.DBFileChildTrl )
				{
					enabled = ( ( Quest.Toad.SqlServer.Trl.Databases.DBFileChildTrl ) dataTrl ).FileType != 2; //2 - Log
				}
			}

			item.Enabled = enabled;
		}
		private static Quest.Toad.Trl.ITrl getDataTrl( DevExpress.XtraBars.BarItem item )
		{
			UIActionEntry ae = UIActionEntry.GetUIActionEntry( item );
			ITrl[] trls = ae.UIInvocationPoint.GetDataTrls();

			// When the invocation point supplies no data locations (null or empty), the action's
			// context location is used. Otherwise the first data location is used.
			if (trls == null || trls.Length < 1)
				return UIActionEntry.GetContextTrl(ae);

			return trls[ 0 ];
		}

	}

}
