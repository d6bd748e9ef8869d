/*
 * Lets a wizard user pick each selected source database and set its name and file locations on the
 * target server. Init fills the source combo and gives empty target paths the server's default
 * data or log folder. Switching the combo saves the previous database and loads the new one's name
 * and file grid. Typing a target name regenerates file names, and the path button browses the
 * target server's folders. SaveData validates lengths and writes the mapped name back to the
 * current DatabaseWrapper, which m_database holds between these calls.
 */
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;

	using DevExpress.LookAndFeel;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraGrid;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Views.Grid;

	using Quest.Toad.Gui.Confirmations;
	using Quest.Toad.Notification;
	using Quest.Toad.SqlServer.Common.Base.XtraEditors;
	using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Forms;
	using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.Util;

	/// <summary>
	/// Control to change database parameters.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Scope = "type", Target = "Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls.DatabaseChangeControl", Justification = "Reviewed. Suppression is OK here.")]
	internal sealed class DatabaseChangeControl : UserControl
	{
		/// <summary>
		/// Collection of selected databases.
		/// </summary>
		private DatabaseCollection m_databases = null;

		/// <summary>
		/// Target server.
		/// </summary>
		private Server m_targetServer = null;

		/// <summary>
		/// Database parameters.
		/// </summary>
		private DatabaseWrapper m_database = null;

		/// <summary>
		/// Flag specifing whether should show errors.
		/// </summary>
		private bool m_show = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Header panel.
		/// </summary>
		private Panel m_pnlHeader;

		/// <summary>
		/// Label of database name on target.
		/// </summary>
		private Label m_lblDbTargetName;

		/// <summary>
		/// Label of database name on source.
		/// </summary>
		private Label m_lblDbSourceName;

		/// <summary>
		/// Database name on target.
		/// </summary>
		private TextEdit m_tbxDbNameOnTarget;

		/// <summary>
		/// Grid of database files.
		/// </summary>
		private GridControl m_grid;

		/// <summary>
		/// View of database files grid.
		/// </summary>
		private GridView m_gridView;

		/// <summary>
		/// File name column.
		/// </summary>
		private GridColumn m_colFileSource;

		/// <summary>
		/// File path column.
		/// </summary>
		private GridColumn m_colFileTarget;

		/// <summary>
		/// File type column.
		/// </summary>
		private GridColumn m_colFileType;

		/// <summary>
		/// Editor of file path.
		/// </summary>
		private BaseRepositoryItemButtonEdit m_edtFile;

		/// <summary>
		/// Databases on source.
		/// </summary>
		private ComboBoxEdit m_tbxDbNameOnSource;

		/// <summary>
		/// Read-only cell editor.
		/// </summary>
		private RepositoryItemTextEdit m_nonEditCell;

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseChangeControl"/> class.
		/// </summary>
		public DatabaseChangeControl()
		{
			// Required for Windows Form Designer support
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializing.
		/// </summary>
		/// <param name="databases">Database collection of objects.</param>
		/// <param name="targetServer">To check for existing file path.</param>
		public void Init(DatabaseCollection databases, Server targetServer)
		{
			// Both fields must be set before any handler runs, because the file-path browser and
			// the selection handler depend on them.
			m_databases = databases;
			m_targetServer = targetServer;

			// Databases list on source server.
			this.m_tbxDbNameOnSource.Properties.Items.Clear();
			foreach (DatabaseWrapper iterator in databases)
			{
				this.m_tbxDbNameOnSource.Properties.Items.Add(iterator);

				foreach (DatabaseFileWrapper iteratorFiles in iterator.DatabaseFiles)
				{
					// Only files with an empty target path get the server default; data files get
					// the data folder and every other file type gets the log folder.
					if (iteratorFiles.TargetFilePath == String.Empty)
					{
						if (iteratorFiles.FileType == FileType.Data)
						{
							iteratorFiles.TargetFilePath = targetServer.PathForDatabaseDataFiles;
						}
						else
						{
							iteratorFiles.TargetFilePath = targetServer.PathForDatabaseLogFiles;
						}
					}
				}
			}

			// The handler is detached while index 0 is selected and then called once explicitly.
			// It therefore runs exactly once, even when index 0 was already selected and no change
			// event would fire.
			this.m_tbxDbNameOnSource.SelectedIndexChanged -= this.m_tbxDbNameOnSource_SelectedIndexChanged;
			this.m_tbxDbNameOnSource.SelectedIndex = 0;
			this.m_tbxDbNameOnSource.SelectedIndexChanged += this.m_tbxDbNameOnSource_SelectedIndexChanged;
			this.m_tbxDbNameOnSource_SelectedIndexChanged(this, new EventArgs());
		}

		/// <summary>
		/// Saves data in control.
		/// </summary>
		/// <returns>Returns false if there is error while saving data.</returns>
		public bool SaveData()
		{
			// A null current database or a blank trimmed name falls through to the "cannot be
			// empty" warning below.
			if (this.m_database != null)
			{
				string name = this.m_tbxDbNameOnTarget.Text.Trim();
				if (name != String.Empty)
				{
					// Database names are limited to 128 characters.
					if (name.Length > 128)
					{
						ConfirmationForm.Show(
							ConfirmationButtons.OK,
							SystemIcons.Warning,
							this.FindForm().Text,
							Global.GetString(typeof(DatabaseChangeControl), "Lenght of database name should not be more than 128 symbols."),
							null,
							null);

						return false;
					}

					foreach (DatabaseFileWrapper iterator in this.m_database.DatabaseFiles)
					{
						// Path and file name are joined without a separator. The length is
						// measured after DoeUtils.EncloseInScriptString, so whatever it adds
						// counts toward the 255 limit.
						string path = DoeUtils.EncloseInScriptString(String.Format("{0}{1}", iterator.TargetFilePath, iterator.TargetFileName));
						StringBuilder sb = new StringBuilder();

						if (path.Length > 255)
						{
							sb.Append(Global.GetString(typeof(DatabaseChangeControl), "Lenght of file name should not be more than 255 symbols."));
							sb.AppendLine();

							ConfirmationForm.Show(
								ConfirmationButtons.OK,
								SystemIcons.Warning,
								this.FindForm().Text,
								sb.ToString(),
								null,
								null);

							// The first file over the limit stops validation, and the mapped name
							// is not stored.
							return false;
						}
					}

					// The mapped name is written only after every file check has passed.
					this.m_database.DatabaseMappedName = this.m_tbxDbNameOnTarget.Text.Trim();

					return true;
				}
			}

			ConfirmationForm.Show(
				ConfirmationButtons.OK,
				SystemIcons.Warning,
				this.FindForm().Text,
				Global.GetString(typeof(DatabaseChangeControl), "Database name cannot be empty."),
				null,
				null);

			return false;
		}

		/// <summary>
		/// Selects database in control.
		/// </summary>
		/// <param name="database">Database to select.</param>
		public void SelectDatabase(DatabaseWrapper database)
		{
			// The current database is saved before switching. The result is ignored, so a failed
			// check shows a warning but the selection still changes.
			this.SaveData();

			int i = this.m_tbxDbNameOnSource.Properties.Items.IndexOf(database);

			// A database not in the combo leaves the selection unchanged.
			if (i >= 0)
			{
				this.m_tbxDbNameOnSource.SelectedIndex = i;
			}
		}

		/// <summary>
		/// Method use UI dialog for choose files.
		/// </summary>
		/// <param name="sender">Sender of event.</param>
		/// <param name="e">Additional data for event.</param>
		private void m_edtSource_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The target connection is opened only while browsing and closed again at the end.
			this.m_targetServer.Connect();

			if (this.m_targetServer.Connection == null)
			{
				// With no connection, the method returns before the dialog is created.
				return;
			}

			RemoteFolderDialog dialog = null;
			try
			{
				dialog = new RemoteFolderDialog();
				dialog.Text = Global.GetString(typeof(DatabaseChangeControl), "Browse for Folder");

				// инициализируем удаленную файловую систему
				dialog.Init(this.m_targetServer.Connection);

				// The dialog starts at the focused cell's current path, and OK writes the chosen
				// folder back into that cell.
				dialog.FolderName = this.m_gridView.GetFocusedDisplayText();

				// показываем диалог
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// задаем выбранную папку
					this.m_gridView.SetFocusedValue(dialog.FolderName);
				}
			}
			catch (Exception ex)
			{
				// Errors are reported through the notification manager and swallowed, so the
				// disconnect below still runs.
				NotificationManager.Exception(this, ex, true);
			}
			finally
			{
				if (dialog != null)
				{
					dialog.Dispose();
				}
			}

			this.m_targetServer.Disconnect();
		}

		/// <summary>
		/// Displays the expected database files attached on the target server.
		/// </summary>
		/// <param name="sender">Sender of event.</param>
		/// <param name="e">Additional data for event.</param>
		private void m_tbxDbNameOnSource_SelectedIndexChanged(object sender, EventArgs e)
		{
			// At this point m_database still refers to the previously shown database, so the save
			// applies to it. This happens only when ShowErrors is on, because SaveData can show
			// warnings.
			if (this.ShowErrors)
			{
				this.SaveData();
			}

			this.m_database = this.m_tbxDbNameOnSource.SelectedItem as DatabaseWrapper;

			if (this.m_database == null)
			{
				this.m_tbxDbNameOnTarget.Text = String.Empty;
				this.m_grid.DataSource = null;
				return;
			}

			// Assigning an identical Text would not raise EditValueChanged, so the handler is
			// called directly to regenerate file names.
			if (this.m_tbxDbNameOnTarget.Text == this.m_database.DatabaseMappedName)
			{
				this.m_tbxDbNameOnTarget_EditValueChanged(this.m_tbxDbNameOnTarget, EventArgs.Empty);
			}
			else
			{
				this.m_tbxDbNameOnTarget.Text = this.m_database.DatabaseMappedName;
			}

			this.m_grid.DataSource = this.m_database.DatabaseFiles;
		}

		/// <summary>
		/// Gets or sets a value indicating whether should show errors.
		/// </summary>
		public bool ShowErrors
		{
			// Read only by the selection handler, which uses it to decide whether to save the
			// outgoing database.
			get
			{
				return this.m_show;
			}

			set
			{
				this.m_show = value;
			}
		}

		/// <summary>
		/// Generating new data file and log file name if it is editing.
		/// </summary>
		/// <param name="sender">Sender of event.</param>
		/// <param name="e">Additional data for event.</param>
		private void m_tbxDbNameOnTarget_EditValueChanged(object sender, EventArgs e)
		{
			// Names are regenerated only while the user is typing in the editor or when
			// WizardParams.IdenticalServers is set. A programmatic text change on different
			// servers keeps the existing file names.
			if (this.m_tbxDbNameOnTarget.IsEditorActive || WizardParams.IdenticalServers)
			{
				if (this.m_database != null)
				{
					foreach (DatabaseFileWrapper iteratorFiles in this.m_database.DatabaseFiles)
					{
						iteratorFiles.TargetFileName = this.GenerateNewFileName(this.m_tbxDbNameOnTarget.Text, iteratorFiles.FileType);
					}

					// The source is reassigned and refreshed so the grid shows the changed
					// TargetFileName values.
					this.m_grid.DataSource = this.m_database.DatabaseFiles;
					this.m_grid.RefreshDataSource();
				}
			}
		}

		/// <summary>
		/// Method generated name of file.
		/// </summary>
		/// <param name="fileName">Required file name.</param>
		/// <param name="fileType">Required file type.</param>
		/// <returns>The re-calculated file name.</returns>
		private string GenerateNewFileName(string fileName, FileType fileType)
		{
			// The loop tries suffixes _1, _2 and so on until no file of the current database
			// already has the candidate name. For example, with "Sales", the first data file
			// becomes "Sales.mdf". If another file already holds that name, the next one becomes
			// "Sales_1.mdf". Log files become "Sales_log.ldf" and filestream files "fs_Sales".
			int i = 0;
			string result = String.Empty;

			bool isValidName = true;
			do
			{
				if (fileType == FileType.Filestream)
				{
					result = String.Format("fs_{0}{1}{2}", fileName, i == 0 ? String.Empty : String.Format("_{0}", i), string.Empty);
				}
				else
				{
					result = String.Format("{0}{1}{2}", fileName, i == 0 ? String.Empty : String.Format("_{0}", i), fileType == FileType.Data ? ".mdf" : "_log.ldf");
				}

				isValidName = true;

				// Files renamed earlier in the same pass already carry their new names, so later
				// files of the same type get distinct suffixes.
				foreach (DatabaseFileWrapper iteratorFiles in this.m_database.DatabaseFiles)
				{
					if (iteratorFiles.TargetFileName.Equals(result))
					{
						isValidName = false;
						break;
					}
				}

				i++;
			}
			while (!(isValidName));

			return result;
		}

		/// <summary>
		/// Event handler for CustomRowCellEdit event of m_gridView.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event parameters.</param>
		private void m_gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
		{
			// Only the TargetFileName column is affected. Filestream rows get the shared read-only
			// editor drawn in gray, so their name cannot be edited.
			if (e.Column == this.m_colFileSource)
			{
				DatabaseFileWrapper fileWrapper = this.m_gridView.GetRow(e.RowHandle) as DatabaseFileWrapper;

				if (fileWrapper != null && fileWrapper.FileType == FileType.Filestream)
				{
					e.RepositoryItem = this.m_nonEditCell;
					e.RepositoryItem.Appearance.ForeColor = Color.Gray;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DatabaseChangeControl));
			this.m_pnlHeader = new Panel();
			this.m_tbxDbNameOnSource = new ComboBoxEdit();
			this.m_tbxDbNameOnTarget = new TextEdit();
			this.m_lblDbTargetName = new Label();
			this.m_lblDbSourceName = new Label();
			this.m_grid = new GridControl();
			this.m_gridView = new GridView();
			this.m_colFileType = new GridColumn();
			this.m_colFileSource = new GridColumn();
			this.m_colFileTarget = new GridColumn();
			this.m_edtFile = new BaseRepositoryItemButtonEdit();
			this.m_nonEditCell = new RepositoryItemTextEdit();
			this.m_pnlHeader.SuspendLayout();
			((ISupportInitialize)this.m_tbxDbNameOnSource.Properties).BeginInit();
			((ISupportInitialize)this.m_tbxDbNameOnTarget.Properties).BeginInit();
			((ISupportInitialize)this.m_grid).BeginInit();
			((ISupportInitialize)this.m_gridView).BeginInit();
			((ISupportInitialize)this.m_edtFile).BeginInit();
			((ISupportInitialize)this.m_nonEditCell).BeginInit();
			this.SuspendLayout();

			// m_pnlHeader
			this.m_pnlHeader.Controls.Add(this.m_tbxDbNameOnSource);
			this.m_pnlHeader.Controls.Add(this.m_tbxDbNameOnTarget);
			this.m_pnlHeader.Controls.Add(this.m_lblDbTargetName);
			this.m_pnlHeader.Controls.Add(this.m_lblDbSourceName);
			resources.ApplyResources(this.m_pnlHeader, "m_pnlHeader");
			this.m_pnlHeader.Name = "m_pnlHeader";

			// m_tbxDbNameOnSource
			resources.ApplyResources(this.m_tbxDbNameOnSource, "m_tbxDbNameOnSource");
			this.m_tbxDbNameOnSource.Name = "m_tbxDbNameOnSource";
			this.m_tbxDbNameOnSource.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("m_tbxDbNameOnSource.Properties.Buttons")) });
			this.m_tbxDbNameOnSource.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.m_tbxDbNameOnSource.SelectedIndexChanged += new EventHandler(this.m_tbxDbNameOnSource_SelectedIndexChanged);

			// m_tbxDbNameOnTarget
			resources.ApplyResources(this.m_tbxDbNameOnTarget, "m_tbxDbNameOnTarget");
			this.m_tbxDbNameOnTarget.Name = "m_tbxDbNameOnTarget";
			this.m_tbxDbNameOnTarget.EditValueChanged += new EventHandler(this.m_tbxDbNameOnTarget_EditValueChanged);

			// m_lblDbTargetName
			resources.ApplyResources(this.m_lblDbTargetName, "m_lblDbTargetName");
			this.m_lblDbTargetName.Name = "m_lblDbTargetName";

			// m_lblDbSourceName
			resources.ApplyResources(this.m_lblDbSourceName, "m_lblDbSourceName");
			this.m_lblDbSourceName.Name = "m_lblDbSourceName";

			// m_grid
			resources.ApplyResources(this.m_grid, "m_grid");
			this.m_grid.EmbeddedNavigator.Buttons.Append.Visible = false;
			this.m_grid.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
			this.m_grid.EmbeddedNavigator.Buttons.Edit.Visible = false;
			this.m_grid.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
			this.m_grid.EmbeddedNavigator.Buttons.Remove.Enabled = false;
			this.m_grid.EmbeddedNavigator.Buttons.Remove.Visible = false;
			this.m_grid.LookAndFeel.Style = LookAndFeelStyle.Style3D;
			this.m_grid.LookAndFeel.UseDefaultLookAndFeel = false;
			this.m_grid.MainView = this.m_gridView;
			this.m_grid.Name = "m_grid";
			this.m_grid.RepositoryItems.AddRange(new RepositoryItem[] { this.m_edtFile, this.m_nonEditCell });
			this.m_grid.ViewCollection.AddRange(new BaseView[] { this.m_gridView });

			// m_gridView
			this.m_gridView.Columns.AddRange(new GridColumn[] { this.m_colFileType, this.m_colFileSource, this.m_colFileTarget });
			this.m_gridView.FocusRectStyle = DrawFocusRectStyle.None;
			this.m_gridView.GridControl = this.m_grid;
			this.m_gridView.Name = "m_gridView";
			this.m_gridView.OptionsCustomization.AllowFilter = false;
			this.m_gridView.OptionsCustomization.AllowGroup = false;
			this.m_gridView.OptionsDetail.AllowZoomDetail = false;
			this.m_gridView.OptionsDetail.EnableMasterViewMode = false;
			this.m_gridView.OptionsDetail.ShowDetailTabs = false;
			this.m_gridView.OptionsDetail.SmartDetailExpand = false;
			this.m_gridView.OptionsDetail.SmartDetailExpandButtonMode = DetailExpandButtonMode.CheckAllDetails;
			this.m_gridView.OptionsFilter.AllowColumnMRUFilterList = false;
			this.m_gridView.OptionsFilter.AllowMRUFilterList = false;
			this.m_gridView.OptionsMenu.EnableColumnMenu = false;
			this.m_gridView.OptionsMenu.EnableFooterMenu = false;
			this.m_gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.m_gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.m_gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.m_gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			this.m_gridView.OptionsView.ShowGroupPanel = false;
			this.m_gridView.OptionsView.ShowIndicator = false;
			this.m_gridView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
			this.m_gridView.CustomRowCellEdit += new CustomRowCellEditEventHandler(this.m_gridView_CustomRowCellEdit);

			// m_colFileType
			resources.ApplyResources(this.m_colFileType, "m_colFileType");
			this.m_colFileType.FieldName = "FileType";
			this.m_colFileType.Name = "m_colFileType";
			this.m_colFileType.OptionsColumn.AllowEdit = false;
			this.m_colFileType.OptionsColumn.AllowFocus = false;
			this.m_colFileType.OptionsColumn.AllowGroup = DefaultBoolean.False;
			this.m_colFileType.OptionsColumn.FixedWidth = true;
			this.m_colFileType.OptionsColumn.ReadOnly = true;

			// m_colFileSource
			resources.ApplyResources(this.m_colFileSource, "m_colFileSource");
			this.m_colFileSource.FieldName = "TargetFileName";
			this.m_colFileSource.Name = "m_colFileSource";
			this.m_colFileSource.OptionsColumn.ShowInCustomizationForm = false;
			this.m_colFileSource.OptionsFilter.AllowAutoFilter = false;
			this.m_colFileSource.OptionsFilter.AllowFilter = false;

			// m_colFileTarget
			resources.ApplyResources(this.m_colFileTarget, "m_colFileTarget");
			this.m_colFileTarget.ColumnEdit = this.m_edtFile;
			this.m_colFileTarget.FieldName = "TargetFilePath";
			this.m_colFileTarget.Name = "m_colFileTarget";
			this.m_colFileTarget.OptionsColumn.ShowInCustomizationForm = false;
			this.m_colFileTarget.OptionsFilter.AllowAutoFilter = false;
			this.m_colFileTarget.OptionsFilter.AllowFilter = false;

			// m_edtFile
			resources.ApplyResources(this.m_edtFile, "m_edtFile");
			this.m_edtFile.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			this.m_edtFile.Name = "m_edtFile";
			this.m_edtFile.ButtonClick += new ButtonPressedEventHandler(this.m_edtSource_ButtonClick);

			// m_nonEditCell
			resources.ApplyResources(this.m_nonEditCell, "m_nonEditCell");
			this.m_nonEditCell.Name = "m_nonEditCell";
			this.m_nonEditCell.ReadOnly = true;

			// DatabaseChangeControl
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_grid);
			this.Controls.Add(this.m_pnlHeader);
			this.Name = "DatabaseChangeControl";
			this.m_pnlHeader.ResumeLayout(false);
			((ISupportInitialize)this.m_tbxDbNameOnSource.Properties).EndInit();
			((ISupportInitialize)this.m_tbxDbNameOnTarget.Properties).EndInit();
			((ISupportInitialize)this.m_grid).EndInit();
			((ISupportInitialize)this.m_gridView).EndInit();
			((ISupportInitialize)this.m_edtFile).EndInit();
			((ISupportInitialize)this.m_nonEditCell).EndInit();
			this.ResumeLayout(false);
		}
	}
}
