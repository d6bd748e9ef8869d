/*
 * Drives a three-page editor (General, Destination and Options) that builds and runs a restore
 * script for a database or backup source. Initialize creates one RestoreDatabaseProperties from
 * the Trl, and every page control works on it or on its SettingsProperties and OptionsProperties
 * parts. On each page switch, the page left is deactivated before the page entered is activated.
 * GetScript deactivates the General control, validates the properties and, when nothing fails,
 * wraps their script in a Create notification. After a run, the last result row supplies total and
 * completed source counts for the success message.
 */
namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
	#region Usings

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlTypes;
	using System.Drawing;
	using System.Linq;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	using DevExpress.XtraBars;
	using DevExpress.XtraEditors;
	using DevExpress.XtraGrid;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.BandedGrid;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Views.Card;
	using DevExpress.XtraGrid.Views.Grid;
	using DevExpress.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.XtraGrid.Views.Layout;

	using Quest.Toad;
	using Quest.Toad.Doe;
	using Quest.Toad.Doe.Base;
	using Quest.Toad.ActionManagement;
	using Quest.Toad.Gui.Confirmations;
	using Quest.Toad.Notification;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Trl.Databases;
	using Quest.Toad.Db;
	using Quest.Toad.Util;
	using Quest.FastData;

	using DevExpress.Utils;

	#endregion
	
	public class RestoreDatabaseEditForm : SqlServerDoeForm
	{
		private RestoreDatabaseProperties _restoreDatabaseProperties;
		/// <summary>
		/// Kept in a field so the handler can detach and reattach the very same delegate.
		/// </summary>
		private EventHandler _textChangedHadler;
		/// <summary>
		/// True only while Execute runs; GetScript copies it into ShowPasswordOpenly, so scripts
		/// produced outside Execute get false.
		/// </summary>
		private bool _executeScript;

		/// <summary>
		/// Both counts are set to Int32.MinValue in ScriptSuccessfull and stay so when no row is
		/// read; equal values then give the full-success message.
		/// </summary>
		private int _totalsources; //we don't know what kind of result we receive at the end of execution - so we should interpret the result correctly be ourselves
		private int _executedsources;

		/// <summary>
		/// Null until the first page change, so the first switch deactivates nothing.
		/// </summary>
		private DoePageControl previousActivePage;

		private IContainer components;
		private DoePageControl doePageGeneral;
		private DoePageControl doePageDestination;
		private DoePageControl doePageOptions;
		private RestoreDatabaseGeneralEditControl settingsRestoreDatabase;
		private RestoreDatabaseDestinationEditControl destinationRestoreDatabase;
		private RestoreDatabaseOptionsEditControl optionsRestoreDatabase;

		private string _text = string.Empty;

		#region Constructor

		public RestoreDatabaseEditForm()
			: base()
		{
			InitializeComponent();
			
			helpTopicProvider.SetHelpFile(SqlPageControl,"Toad.chm");
			helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm"); //$NON-NLS-1$

			AllowEditSystemObject = true;
		}

		#endregion
		#region OVERRIDES

		/// <summary>
		/// Only trls on this form's own connection are handled.
		/// </summary>
		protected override bool HandleType(ITrl trl)
		{
			return trl.Connection == Connection;
		}

		protected override Type TrlType
		{
			get { return typeof(DatabaseTrl); }
		}
			
		#endregion

		protected override void Initialize()
		{
			base.Initialize();

			SetIcon(219);
			ScriptCashing = false;
			ActivePageChanged += OnActivePageChanged_NotInherited;

			_text = Global.GetString(typeof(RestoreDatabaseEditForm), "Restore Database - {0}", Connection.Name); //$NON-NLS-1$
			_textChangedHadler = DatabaseAttachOrDetachForm_TextChanged;
			// The handler is attached before Text is set, so from here on any change of Text snaps
			// back to the formatted title.
			TextChanged += _textChangedHadler;
			Text = _text;

			//settings
			_restoreDatabaseProperties = new RestoreDatabaseProperties(Trl);
			// The properties object built from Trl just above is shared with every page; the
			// source type is FromDatabase for a DatabaseTrl and FromFile for any other trl.
			this.settingsRestoreDatabase.Activate
				(
					restoreDatabaseProperties: _restoreDatabaseProperties,
					enumTypeOfSource: this.Trl is DatabaseTrl ? EnumSourceTypeRestoreDB.FromDatabase : EnumSourceTypeRestoreDB.FromFile,
					bForceReloadData: false
				);

			// The button goes on the Destination page bar and forwards clicks to that page's
			// control.
			var generateNames = new BarButtonItem();
			generateNames.ImageIndex = 37;
			generateNames.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			generateNames.Caption = Global.GetString(typeof(RestoreDatabaseEditForm), "Generate File Names"); //$NON-NLS-1$
			generateNames.Hint = Global.GetString(typeof(RestoreDatabaseEditForm), "Generate file names based on target database name"); //$NON-NLS-1$
			generateNames.ItemClick += OnGenerateNames;
			this.doePageDestination.AddBarItem(generateNames);
		}

		void OnGenerateNames(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (destinationRestoreDatabase != null)
			{
				this.destinationRestoreDatabase.GenerateNamesButtonClick();
			}
		}

		private void DatabaseAttachOrDetachForm_TextChanged(object sender, EventArgs e)
		{
			// Setting Text inside TextChanged would raise the event again, so the handler detaches
			// itself around the write.
			TextChanged -= _textChangedHadler;
			Text = _text;
			TextChanged += _textChangedHadler;
		}

		private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
		{
			// Runs while previousActivePage still names the page left; updating it first would
			// deactivate the new page instead.
			ActivateActivePage(false);

			previousActivePage = ActivePage;
		}
		private void ActivateActivePage(bool bForce)
		{
				// Only General and Destination are deactivated; leaving Options calls nothing.
				if (previousActivePage == doePageGeneral)
				{
					this.settingsRestoreDatabase.Deactivate();

				}
				else if (previousActivePage == doePageDestination)
				{
					this.destinationRestoreDatabase.Deactivate();
				}

				if (ActivePage == doePageDestination)
				{
					this.destinationRestoreDatabase.Activate(this.Trl, this._restoreDatabaseProperties.SettingsProperties);
				}
				else if (ActivePage == doePageOptions)
				{
					this.optionsRestoreDatabase.Activate(this.Trl, _restoreDatabaseProperties.OptionsProperties);
				}
				else if (ActivePage == doePageGeneral)
				{
					// General keeps its current source type; bForce is true only when called from
					// RefreshButtonExecute.
					this.settingsRestoreDatabase.Activate(_restoreDatabaseProperties, this.settingsRestoreDatabase.TypeOfSource, bForce);
				}
		}

		
		public override ScriptInfo GetScript()
		{
			// AutoCommit follows the properties' IsMustRunWithoutTransaction answer and is set
			// before any checks run.
			if (_restoreDatabaseProperties.IsMustRunWithoutTransaction())
			{
				this.AutoCommit = true;
			}
			else
			{
				this.AutoCommit = false;
			}

			ScriptInfo scriptInfo = new ScriptInfo();

			LoadDataForExecuteOrGenerateScript();
			// With any error, the returned ScriptInfo carries only the errors and no notification.
			if (CheckForErrors(scriptInfo))
			{
				ObjectActivity result = ObjectActivity.Create;
				NotificationInfo context = new NotificationInfo(result, Trl);
				
				//restore database
				_restoreDatabaseProperties.OptionsProperties.ScriptOptions.ShowPasswordOpenly = this._executeScript; 
				context.Append(_restoreDatabaseProperties.GetScript());

				scriptInfo.NotificationInfo.Add(context);
			}

			return scriptInfo;
		}

		public override bool Execute()
		{
			// The finally resets the flag even when base.Execute throws, so script generation
			// outside Execute again gets false.
			_executeScript = true;
			try
			{
				return base.Execute();
			}
			finally
			{
				_executeScript = false;
			}
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			// Re-activates the current page after the base refresh, passing true so the General
			// control receives its reload flag.
			ActivateActivePage(true);
		}

		private bool CheckForErrors(ScriptInfo script)
		{
			// Every check runs, so one call can report several errors, each tied to the page and
			// control to focus.
			ScriptError scriptError = null;


			//Check for valid source data
			if (_restoreDatabaseProperties.SettingsProperties.SourceData == null)
			{
				scriptError = new ScriptError(Global.GetString(typeof(RestoreDatabaseEditForm), "Invalid Source"), //$NON-NLS-1$
					Global.GetString(typeof(RestoreDatabaseEditForm), "You must select at least one backup source for restoring"), doePageGeneral, this.settingsRestoreDatabase.GridControl, null); //$NON-NLS-1$
				script.Errors.Add(scriptError);
			}

			//undo path checking
			if (_restoreDatabaseProperties.SettingsProperties.RecoveryState == EnumRecoveryState.RESTORE_WITH_STANDBY &&
				string.IsNullOrEmpty(_restoreDatabaseProperties.SettingsProperties.UndoFile.ToStringValue))
			{
				scriptError = new ScriptError(Global.GetString(typeof(RestoreDatabaseEditForm), "Invalid Undo File"), //$NON-NLS-1$
					Global.GetString(typeof(RestoreDatabaseEditForm), "Undo File to path is empty"), doePageDestination, this.destinationRestoreDatabase.GridOptions, _restoreDatabaseProperties.SettingsProperties.UndoFile);
				script.Errors.Add(scriptError);
			}

			//restore to check
			if (string.IsNullOrEmpty(_restoreDatabaseProperties.SettingsProperties.RestoreToDatabase))
			{
				scriptError = new ScriptError(Global.GetString(typeof(RestoreDatabaseEditForm), "Missing Name"), //$NON-NLS-1$
					Global.GetString(typeof(RestoreDatabaseEditForm), "You must specify a target database name"), doePageDestination, this.destinationRestoreDatabase.GridOptions, "RestoreToDatabase"); //$NON-NLS-1$
				script.Errors.Add(scriptError);
			}

			//Check Only Family
			if (!_restoreDatabaseProperties.SettingsProperties.ChekSetOnlyFamily())
			{
				scriptError = new ScriptError(Global.GetString(typeof(RestoreDatabaseEditForm), "Database Restore"), //$NON-NLS-1$
					Global.GetString(typeof(RestoreDatabaseEditForm), "You cannot select backup from different databases."), doePageGeneral, this.settingsRestoreDatabase.GridControl, null); //$NON-NLS-1$
				script.Errors.Add(scriptError);
			}



			// The ScriptInfo is new in GetScript, so its errors are only the ones added here; true
			// means none.
			return script.Errors.Count <= 0;
		}

		/// <summary>
		/// Takes over the sources ticked on the General page as leaving it does: only a change
		/// since then reloads them, so the Restore As names edited on Destination stay.
		/// </summary>
		private void LoadDataForExecuteOrGenerateScript()
		{
			// Deactivate is called here even when General is the active page and was never left,
			// since GetScript runs without a page change.
			this.settingsRestoreDatabase.Deactivate();
		}

		#region STATIC
		public static void RestoreDatabase(object sender, ItemClickEventArgs e)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);

			if (entry != null)
			{
				// A null array means nothing to restore, and no form is created.
				ITrl[] context = entry.UIInvocationPoint.GetDataTrls();

				if (context == null)
				{
					return;
				}

				RestoreDatabaseEditForm restoreDatabaseForm = new RestoreDatabaseEditForm();

				if (context.Length > 0)
				{
					// Each trl joins Trls, and Connection and Trl are overwritten in turn, so the
					// last trl in the array sets them.
					foreach (ITrl trl in context)
					{
						restoreDatabaseForm.Trls.Add(trl);
						restoreDatabaseForm.Connection = trl.Connection;
						restoreDatabaseForm.Trl = trl;
					}
				}
				else
				{
					// An empty array falls back to the entry's context trl; the data trls are read
					// again and replace Trls only when not null.
					ITrl trl = UIActionEntry.GetContextTrl(entry);
					restoreDatabaseForm.Trl = trl;
					restoreDatabaseForm.Connection = trl.Connection;
					context = entry.UIInvocationPoint.GetDataTrls();
					
					if (context != null)
					{
						restoreDatabaseForm.Trls = new TrlCollection(context);
					}
				}

				// Show is non-modal, so this returns while the form stays open.
				restoreDatabaseForm.Show();
			}
		}

		protected override void ScriptSuccessfull(Quest.Toad.Db.ScriptEngine engine, List<Quest.Toad.Db.CommandResult> results)
		{
			// get number of total and executed sources
			_totalsources = _executedsources = Int32.MinValue;
			// Any failure, such as an empty results list or a cell that is not SqlDouble, is
			// swallowed and leaves both counts at Int32.MinValue.
			try 
			{
				var cmdResult = results[results.Count - 1];
				var fTable = cmdResult.Result as FastTable;
				if (fTable != null && fTable.Rows.Count > 0) 
				{
					// Row 0, column 0 is the total and column 1 the completed count; a row of 3.0
					// and 2.0 gives 3 and 2.
					_totalsources = Convert.ToInt32(((SqlDouble) fTable.Rows[0][0]).Value);
					_executedsources = Convert.ToInt32(((SqlDouble) fTable.Rows[0][1]).Value);
				}
			}
			catch 
			{ 
				// does not matter
			}
	
			base.ScriptSuccessfull(engine, results);
		}
		
		protected override void NotifySuccess()
		{
			string msg = string.Empty;
			// The equality test comes first, so 0 of 0 reports full success. Next, 0 completed
			// gives the none message, and a row of 3 and 2 gives "2 of 3".
			if (_totalsources == _executedsources)
			{
				msg = Global.GetString(typeof(RestoreDatabaseEditForm), "The restore operation has been completed successfully."); //$NON-NLS-1$
			}
			else if (_executedsources == 0)
			{
				msg = Global.GetString(typeof(RestoreDatabaseEditForm), "No restore operations have been completed.", //$NON-NLS-1$
					_totalsources);
			}
			else
			{
				msg = Global.GetString(typeof(RestoreDatabaseEditForm), "{0} of {1} restore operations completed successfully.", //$NON-NLS-1$
					_executedsources, _totalsources);
			}

			NotifySuccess(msg);
		}

		
		#endregion

		/// <summary>
		/// Method updates path cell for all rows  in database leve.
		/// </summary>
		public static void ShowDoUpdateAllPathes(BaseGridControl gridControl, int changedRowHandle)
		{
			ColumnView view = gridControl.GridView as ColumnView;
			RestoreDatabaseFileProperties changedRow = view.GetRow(changedRowHandle) as RestoreDatabaseFileProperties;

			// Nothing happens for a missing row, a grid of one row, or a blank RestoreAs.
			if (changedRow != null && view.RowCount > 1 && !String.IsNullOrWhiteSpace(changedRow.RestoreAs))
			{
				string path = Path.GetDirectoryName(changedRow.RestoreAs);

				// The prompt appears only when the directory differs from the one before this
				// edit; editing just the file name asks nothing.
				if (!Quest.Compare.General.Sys.PathHelper.Equals(path, Path.GetDirectoryName(changedRow.RestoreAs_BeforeEdited)))
				{
					// Only a Yes result updates the other rows.
					if (ConfirmationForm.Show(gridControl, ConfirmationButtons.YesToAllNoNoToAll, Global.GetString(typeof(RestoreDatabaseEditForm), "Restore Database Files"),
							Global.GetString(typeof(RestoreDatabaseEditForm), "Update restore path for each file?")) == DialogResult.Yes)
					{
						for (int i = 0; i < view.RowCount; ++i)
						{
							RestoreDatabaseFileProperties p = view.GetRow(i) as RestoreDatabaseFileProperties;

							if (p != null)
							{
								// Each file name stays and only its folder changes: with the
								// edited row moved to D:\New, C:\Data\b.ldf becomes D:\New\b.ldf.
								p.RestoreAs = Quest.Compare.General.Sys.PathHelper.Combine(path, Path.GetFileName(p.RestoreAs));
								// Each row's baseline moves to the new path, so the next edit
								// compares with it.
								p.RestoreAs_BeforeEdited = p.RestoreAs;
							}
						}

						gridControl.RefreshDataSource();
					}
				}

				// Done whatever the answer, so declining is not asked again for the same folder.
				changedRow.RestoreAs_BeforeEdited = changedRow.RestoreAs;

				view.RefreshRow(changedRowHandle);
			}
		}

		internal static bool DatabaseIsAccesable(string databaseName, IConnection connection)
		{
			// Looks up the database trl by name on the connection and returns its HasAccess flag.
			DatabaseTrl trl = DatabaseTrl.GetDatabaseTrl(connection, databaseName);
			return trl.HasAccess;
		}

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each page hosts one edit control, and the pages are registered in General, Destination,
		/// Options order; the SetChildIndex calls leave Destination at the front of the z-order.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RestoreDatabaseEditForm));
			this.doePageGeneral = new DoePageControl();
			this.settingsRestoreDatabase = new RestoreDatabaseGeneralEditControl();
			this.doePageDestination = new DoePageControl();
			this.destinationRestoreDatabase = new RestoreDatabaseDestinationEditControl();
			this.doePageOptions = new DoePageControl();
			this.optionsRestoreDatabase = new RestoreDatabaseOptionsEditControl();
			this.doePageGeneral.SuspendLayout();
			this.doePageDestination.SuspendLayout();
			this.doePageOptions.SuspendLayout();
			((ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// doePageGeneral
			// 
			this.doePageGeneral.BackColor = Color.FromArgb(235, 236, 239);
			this.doePageGeneral.Controls.Add(this.settingsRestoreDatabase);
			this.doePageGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "Databases\\Define_Restore_Properties.htm");
			this.doePageGeneral.ImageIndex = 44;
			resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
			this.doePageGeneral.Name = "doePageGeneral";
			this.doePageGeneral.ShowLabel = false;
			this.doePageGeneral.ShowPage = true;
			// 
			// settingsRestoreDatabase
			// 
			resources.ApplyResources(this.settingsRestoreDatabase, "settingsRestoreDatabase");
			this.helpTopicProvider.SetHelpFile(this.settingsRestoreDatabase, "");
			this.helpTopicProvider.SetHelpTopic(this.settingsRestoreDatabase, "");
			this.settingsRestoreDatabase.Name = "settingsRestoreDatabase";
			this.settingsRestoreDatabase.UseLiteSpeed = false;
			// 
			// doePageDestination
			// 
			this.doePageDestination.BackColor = Color.FromArgb(235, 236, 239);
			this.doePageDestination.Controls.Add(this.destinationRestoreDatabase);
			this.doePageDestination.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageDestination, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageDestination, "Databases\\Define_Restore_Properties.htm");
			this.doePageDestination.ImageIndex = 44;
			resources.ApplyResources(this.doePageDestination, "doePageDestination");
			this.doePageDestination.Name = "doePageDestination";
			this.doePageDestination.ShowLabel = false;
			this.doePageDestination.ShowPage = true;
			// 
			// destinationRestoreDatabase
			// 
			resources.ApplyResources(this.destinationRestoreDatabase, "destinationRestoreDatabase");
			this.helpTopicProvider.SetHelpFile(this.destinationRestoreDatabase, "");
			this.helpTopicProvider.SetHelpTopic(this.destinationRestoreDatabase, "");
			this.destinationRestoreDatabase.Name = "destinationRestoreDatabase";
			// 
			// doePageOptions
			// 
			this.doePageOptions.BackColor = Color.FromArgb(235, 236, 239);
			this.doePageOptions.Controls.Add(this.optionsRestoreDatabase);
			this.doePageOptions.Description = null;
			this.helpTopicProvider.SetHelpFile(this.doePageOptions, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this.doePageOptions, "Databases\\Define_Restore_Properties.htm");
			this.doePageOptions.ImageIndex = 44;
			resources.ApplyResources(this.doePageOptions, "doePageOptions");
			this.doePageOptions.Name = "doePageOptions";
			this.doePageOptions.ShowLabel = false;
			this.doePageOptions.ShowPage = true;
			// 
			// optionsRestoreDatabase
			// 
			resources.ApplyResources(this.optionsRestoreDatabase, "optionsRestoreDatabase");
			this.helpTopicProvider.SetHelpFile(this.optionsRestoreDatabase, "");
			this.helpTopicProvider.SetHelpTopic(this.optionsRestoreDatabase, "");
			this.optionsRestoreDatabase.Name = "optionsRestoreDatabase";
			// 
			// RestoreDatabaseEditForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.doePageDestination);
			this.Controls.Add(this.doePageGeneral);
			this.Controls.Add(this.doePageOptions);
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
			this.Name = "RestoreDatabaseEditForm";
			this.Pages.AddRange(new DoePageControl[] {
				this.doePageGeneral,
				this.doePageDestination,
				this.doePageOptions});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this.doePageOptions, 0);
			this.Controls.SetChildIndex(this.doePageGeneral, 0);
			this.Controls.SetChildIndex(this.doePageDestination, 0);
			this.doePageGeneral.ResumeLayout(false);
			this.doePageDestination.ResumeLayout(false);
			this.doePageOptions.ResumeLayout(false);
			((ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
}
}
