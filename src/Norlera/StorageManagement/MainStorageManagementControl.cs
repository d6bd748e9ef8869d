/*
 * Hosts the Drives, Databases and Objects tab pages, each holding one page control driven through
 * IPageControl, and keeps currentControl on the selected page. A connection is accepted only for
 * major version 9 or later that is neither Azure nor Express. The current page gets it at once if
 * the control has loaded, otherwise on Load; other pages get it when their tab is selected. When
 * the database list object raises Updated, the image map is rebuilt, and if the list changed the
 * user is asked whether to refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using IEditControl=Quest.Toad.Gui.IEditControl;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
	public partial class MainStorageManagementControl : DocumentForm, IEditControl, IEditControlOpen, IChangeConnection
	{
	    /// <summary>
	    /// Maps each database name (Parser.Schema) to its image index. FillDbImages rebuilds it and
	    /// GetDatabaseImageIndex reads it.
	    /// </summary>
	    private Dictionary<string, int> _dbImages = new Dictionary<string, int>();

		public MainStorageManagementControl()
		{
           
			InitializeComponent();
			CanRefresh = true;
			Caption = Quest.Toad.Util.Global.GetString(typeof(MainStorageManagementControl), "Storage Management");
		    storageManagementControl.ObjectSended += new Action<string>(storageManagementControl_ObjectSended);
		    storageManagementControl.StorageManagementContainer = this;
            storageManagementDiskListControl1.StorageManagementContainer = this;
             // The designer selects Drives, so the disk list starts as the current page. The cast
             // requires each page's first control to be an IPageControl.
             currentControl = (IPageControl)tabControl.SelectedTabPage.Controls[0];
            Load+=new EventHandler(StorageManagementContainerControlLoad);
            helpTopicProvider.SetHelpFile(this, "ts20.chm");
            helpTopicProvider.SetHelpTopic(this, "2011");

		}

	    private void StorageManagementContainerControlLoad(object sender, EventArgs e)
	    {
	        // The setter skips Init while loaded is false, so a connection set before Load is
	        // applied here.
	        if(currentControl != null && _connection != null)
	        {
	            currentControl.Init(_connection);
	        }
	        loaded = true;
	    }

	    private void storageManagementControl_ObjectSended(string obj)
	    {
	        // Init runs before the tab switch, so the SelectedPageChanged handler finds the page
	        // already bound to this connection and does not initialize it again.
	        storageManagementObjectListControl.Init(_connection);
	        storageManagementObjectListControl.SetSelectedDatabase(obj);
            tabControl.SelectedTabPage = objectList;
	    }
	    /// <summary>
	    /// Snapshot of name to image index from the last CheckForUpdateDbList call, used to spot
	    /// changes.
	    /// </summary>
	    private Dictionary<string, int> _databaseList = new Dictionary<string, int>();

	    protected override void Dispose(bool disposing)
	    {
	        if (disposing && _dbListTrl != null)
	        {
                // Detaches the handler so later Updated events do not reach a disposed control.
                _dbListTrl.Updated -= DbListTrlUpdated;
	        }
	        base.Dispose(disposing);
	    }

	    private void tabControl_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
		{
			// The current page is only tracked and initialized while a connection is set.
			if (this._connection != null)
			{
			    currentControl = (IPageControl)tabControl.SelectedTabPage.Controls[0];
                if (currentControl != null)
                {
                    // Reinitializes a page that was never initialized or that still holds an
                    // earlier connection, such as after Connection changed while another tab was
                    // shown.
                    if (!currentControl.Initialized || currentControl.Connection != _connection)
                    {
                        currentControl.Init(_connection);
                    }
                }
			}
		}

        void DbListTrlUpdated(object sender, EventArgs e)
        {
            // The event can arrive after disposal or before the handle exists; it is ignored then.
            if (!IsDisposed && IsHandleCreated)
            {
                FillDbImages(Connection);
                if (CheckForUpdateDbList() || (currentControl != null && currentControl.WaitingForRefresh))
                {
                    // The flag stops a second prompt from opening while one is pending;
                    // afterShowSlider clears it.
                    if (!_sliderShowing)
                    {
                        _sliderShowing = true;
                        string message = Global.GetString(GetType(), "Database list was updated. Do you want to refresh data?");
                        string title = Global.GetString(GetType(), "Warning");
                        ConfirmationForm.Show(ConfirmationButtons.YesNo, SystemIcons.Warning, title, message, this, afterShowSlider);
                    }
                }
            }
        }
        private bool _sliderShowing;
        /// <summary>
        /// Runs when the prompt closes; only Yes refreshes the current page.
        /// </summary>
        private void afterShowSlider(DialogResult dialogResult)
        {
            _sliderShowing = false;
            if (dialogResult == DialogResult.Yes)
            {
                DoRefresh();
            }
        }

        /// <summary>
        /// The snapshot is replaced on every call, so an unchanged list reports false the next
        /// time. Example: old {A:1, B:2} and new {A:1, B:3} is true through B's image; new {A:1}
        /// alone is true through the count check. Duplicate names make Add throw.
        /// </summary>
        private bool CheckForUpdateDbList()
        {
            bool Changed = false;
            Dictionary<string, int> tempDB = new Dictionary<string, int>();
            foreach (DatabaseTrl trl in _dbListTrl.GetTrls())
            {
                tempDB.Add(trl.Parser.Schema, trl.ImageIndex);
                if (!_databaseList.ContainsKey(trl.Parser.Schema) || 
                    _databaseList.ContainsKey(trl.Parser.Schema) && _databaseList[trl.Parser.Schema] != trl.ImageIndex)
                {
                    Changed = true;
                }
            }
            // Catches removed databases, which the loop over the current list cannot see.
            if (tempDB.Count != _databaseList.Count)
            {
                Changed = true;
            }
            _databaseList = tempDB;
            return Changed;
        }

	    private void FillDbImages(IConnection connection)
        {
            if (_dbListTrl != null)
            {
                // Detaches from the previous list object before replacing it, so the handler is
                // not attached twice.
                _dbListTrl.Updated -= DbListTrlUpdated;
            }
		    _dbListTrl = DatabaseListTrl.GetDatabaseListTrl(connection);
		    _dbListTrl.Updated += DbListTrlUpdated;
			_dbImages.Clear();
		    foreach (DatabaseTrl trl in _dbListTrl.GetTrls())
		    {
		        _dbImages.Add(trl.Parser.Schema,trl.ImageIndex);
		    }
        }

		public int GetDatabaseImageIndex(string database)
		{
            if (_dbImages.ContainsKey(database))
            {
                return _dbImages[database];
            }
		    // Names missing from the map fall back to the fixed index 206.
		    return 206;
        }


		/// <summary>
		/// Only the visible page refreshes; other pages are left as they are.
		/// </summary>
		public override void DoRefresh()
		{
            if (currentControl != null)
            {
                currentControl.DoRefresh();
            }
        }

		/// <summary>
		/// Always true, whatever the constructor assigns.
		/// </summary>
		public override bool CanRefresh
		{
			get
			{
				return true;
			}
		}

		public override void DoPrint(bool prompt)
		{
		    // The Drives page has no print branch, so printing there does nothing.
		    if (tabControl.SelectedTabPage == objectList)
			{
				storageManagementObjectListControl.Print();
			}
			else if (tabControl.SelectedTabPage == storageManagement)
			{
				storageManagementControl.Print();
			}
		}

		public override void DoPrintPreview()
		{
		    if (tabControl.SelectedTabPage == objectList)
			{
				storageManagementObjectListControl.ShowPrintPreview();
			}
			else if (tabControl.SelectedTabPage == storageManagement)
			{
				storageManagementControl.ShowPrintPreview();
			}
		}

		public override PrintDocument GetPrintDocument()
		{
			return null;
		}


		/// <summary>
		/// The accessors store nothing, so subscribers are never called.
		/// </summary>
		event EventHandler IEditControl.StatusChanged
		{
			add{}
			remove{}
		}

        /// <summary>
        /// Test is the connection for sql 2000/2005/azure versions.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="withShowErrorMessage"></param>
        public bool TestAcceptabilityConnection(IConnection connection, bool withShowErrorMessage)
        {
            bool res = true;
            // Major version 8 or lower and Azure are rejected. Unlike the Connection setter,
            // Express passes this check.
            if (connection.Version.Major <= 8)
            {
                res = false;
                if (withShowErrorMessage)
                    ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation,
                                          DatabaseCMTrl.GetTrl(connection).Name,
                                          Global.GetString(typeof (AllDatabaseListControl), "SQL Server 2000 and earlier are not supported."), null
                        , null);
            }
            else
            {
                if (Utils.IsAzure(connection))
                {
                    res = false;  
                    if (withShowErrorMessage)
                        ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation,
                                              DatabaseCMTrl.GetTrl(connection).Name,
                                              Global.GetString(typeof (AllDatabaseListControl), "Azure Server is not supported."), null
                            , null);
                }
            }
            return res;
        }

		public override IConnection Connection
		{
			get
			{
				return _connection;
			}
			set
			{
                // A non-null connection that fails these checks leaves _connection and the pages
                // unchanged, yet it still reaches base.Connection below.
                if(value != null && value.Version.Major >= 9 && !Utils.IsAzure(value) && !Utils.IsSqlExpress(value))
                {
                    _connection = value;
                    FillDbImages(value);
                    // Before Load, the Load handler performs this Init instead.
                    if (currentControl != null && loaded)
                    {
                        currentControl.Init(value);
                    }
                }
                else if (value == null)
                {
                    _connection = null;
                    // Clearing a null connection empties every page, not only the current one.
                    foreach (DevExpress.XtraTab.XtraTabPage page in tabControl.TabPages)
                    {
                        IPageControl control = page.Controls[0] as IPageControl;
                        if (control != null)
                        {
                            control.Clear();
                        }
                    }
                }
                base.Connection = value;
			}
        }

	    public static void StorageManagement(object sender, ItemClickEventArgs e)
	    {
	        UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(e.Item);
	        // Does nothing when the clicked item has no context object.
	        ITrl contextTrl = UIActionEntry.GetContextTrl(uiActionEntry);
            if (contextTrl != null)
                StorageManagement(sender, new [] {contextTrl});
	    }

        public static void StorageManagement(object sender, ITrl[] trls)
        {
            // Only the first object's connection is used to open the document.
            if (trls != null && trls.Length > 0)
                CreateDocument(typeof(MainStorageManagementControl), trls[0].Connection);
        }

        public static void AllowStartStorageManagementIdle(BarItem item)
        {
            try
            {
                // An exception during the version test disables the item rather than propagating.
                item.Enabled = DoeUtils.TestTrlsForVersion(item, 9, false, false);
            }
            catch
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Set by the Load handler and never reset.
        /// </summary>
        private bool loaded; // true, if container loaded and initialized
    }
}
