// Stand-in for the host IDE's object-editor form: builds an editor for an action, lists its pages, shows its SQL and runs its script.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe
{
	/// <summary>The pages of an editor, in list order.</summary>
	public class DoePageCollection : List<DoePageControl>
	{
		private readonly BaseDoeForm _owner;

		public DoePageCollection(BaseDoeForm owner)
		{
			_owner = owner;
		}

		public new void Add(DoePageControl page)
		{
			if (page == null || Contains(page)) return;
			base.Add(page);
			_owner.OnPagesChanged();
		}

		public void AddRange(DoePageControl[] pages)
		{
			foreach (DoePageControl page in pages)
			{
				if (page != null && !Contains(page)) base.Add(page);
			}
			_owner.OnPagesChanged();
		}

		public new bool Remove(DoePageControl page)
		{
			bool removed = base.Remove(page);
			if (removed) _owner.OnPagesChanged();
			return removed;
		}
	}

	/// <summary>
	/// The host's object editor. The static Create/Alter/CreateLike methods build the form an action names (through its
	/// parameterless constructor), give it its Trls and connection, call its Initialize and show it. OK runs Execute:
	/// GetScript, ScriptModifier, then the script engine.
	/// </summary>
	public class BaseDoeForm : BaseDialogForm, Quest.Toad.Doe.Testing.IDoeFormTesting
	{
		#region Fields

		private static readonly object s_refreshClicked = new object();
		private static readonly object s_activePageChanged = new object();
		private static readonly object s_connectionChanged = new object();

		private readonly DoePageCollection _pages;
		private readonly ImageListBoxControl _pageList;
		private readonly Panel _buttonPanel;
		private readonly SimpleButton _btnOK;
		private readonly SimpleButton _btnCancel;
		private readonly SimpleButton _btnRefresh;
		private readonly ProgressBar _progressBar;
		private readonly Label _progressLabel;
		private ScriptPageControl _sqlPage;
		private GroupExecutionPageControl _groupExecutionPage;
		private DoePageControl _activePage;
		private Panel _selectPagePanel;

		private ITrl _trl;
		private TrlCollection _trls = new TrlCollection();
		private IConnection _connection;
		private ActionEntry _action;
		private bool _isCreate;
		private bool _isAlter;
		private bool _isCreateLike;
		private object _customModeTag;
		private bool _showSqlPage = true;
		private bool _showRefresh;
		private bool _showPageList = true;
		private bool _showGroupExecutionPage;
		private bool _allowBackgroundExecute = true;
		private bool _scriptCashing = true;
		private int _pageIndex;
		private int _redrawSuspended;
		private bool _loaded;
		private bool _initialized;
		private bool _shown;
		private bool _hostRun;
		private string _operation = string.Empty;
		private string _databaseType = string.Empty;
		private string _databaseObject = string.Empty;
		private bool _isDatabaseObjectNameEmpty;
		private ScriptInfo _cachedScript;
		protected ComponentToolTipManager componentToolTipManager;

		#endregion

		#region Constructors

		public BaseDoeForm()
		{
			_pages = new DoePageCollection(this);
			componentToolTipManager = new ComponentToolTipManager(components);

			FormBorderStyle = FormBorderStyle.Sizable;
			MaximizeBox = true;
			Size = new Size(720, 540);

			_buttonPanel = new Panel();
			_buttonPanel.Dock = DockStyle.Bottom;
			_buttonPanel.Height = 40;

			_btnOK = CreateButton("OK", DialogResult.None);
			_btnOK.Click += delegate { OnOkClicked(); };
			_btnCancel = CreateButton("Cancel", DialogResult.Cancel);
			_btnCancel.Click += delegate { Close(); };
			_btnRefresh = CreateButton("Refresh", DialogResult.None);
			_btnRefresh.Visible = false;
			_btnRefresh.Click += delegate { OnRefreshClicked(EventArgs.Empty); };

			_progressLabel = new Label();
			_progressLabel.AutoSize = true;
			_progressLabel.Location = new Point(8, 12);
			_progressLabel.Visible = false;
			_progressBar = new ProgressBar();
			_progressBar.Style = ProgressBarStyle.Marquee;
			_progressBar.SetBounds(8, 10, 160, 20);
			_progressBar.Visible = false;

			_buttonPanel.Controls.Add(_btnRefresh);
			_buttonPanel.Controls.Add(_btnOK);
			_buttonPanel.Controls.Add(_btnCancel);
			_buttonPanel.Controls.Add(_progressBar);
			_buttonPanel.Controls.Add(_progressLabel);
			_buttonPanel.Resize += delegate { LayoutButtons(); };

			_pageList = new ImageListBoxControl();
			_pageList.Dock = DockStyle.Left;
			_pageList.Width = 160;
			_pageList.ImageList = Quest.Toad.Controls.GlobalImageListManager.ImageList;
			_pageList.SelectedIndexChanged += delegate
			{
				if (_pageList.SelectedIndex >= 0 && _pageList.SelectedIndex < _pageList.Items.Count)
				{
					ImageListBoxItem item = _pageList.Items[_pageList.SelectedIndex];
					DoePageControl page = item == null ? null : item.Value as DoePageControl;
					if (page != null) ActivatePage(page);
				}
			};

			Controls.Add(_pageList);
			Controls.Add(_buttonPanel);
			AcceptButton = null;
			CancelButton = _btnCancel;
		}

		private SimpleButton CreateButton(string text, DialogResult result)
		{
			SimpleButton button = new SimpleButton();
			button.Text = text;
			button.DialogResult = result;
			button.Size = new Size(80, 24);
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			return button;
		}

		private void LayoutButtons()
		{
			int x = _buttonPanel.ClientSize.Width - 8;
			foreach (SimpleButton button in new SimpleButton[] { _btnCancel, _btnOK, _btnRefresh })
			{
				if (!button.Visible) continue;
				x -= button.Width;
				button.Location = new Point(x, 8);
				x -= 6;
			}
		}

		#endregion

		#region Events

		/// <summary>Raised when the user clicks Refresh.</summary>
		public event EventHandler RefreshClicked
		{
			add { Events.AddHandler(s_refreshClicked, value); }
			remove { Events.RemoveHandler(s_refreshClicked, value); }
		}

		/// <summary>Raised when another page is brought forward.</summary>
		public event EventHandler ActivePageChanged
		{
			add { Events.AddHandler(s_activePageChanged, value); }
			remove { Events.RemoveHandler(s_activePageChanged, value); }
		}

		/// <summary>Raised when the editor's connection changes.</summary>
		public event ConnectionChangedEventHandler ConnectionChanged
		{
			add { Events.AddHandler(s_connectionChanged, value); }
			remove { Events.RemoveHandler(s_connectionChanged, value); }
		}

		protected virtual void OnRefreshClicked(EventArgs e)
		{
			_cachedScript = null;
			EventHandler handler = (EventHandler)Events[s_refreshClicked];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnActivePageChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[s_activePageChanged];
			if (handler != null) handler(this, e);
		}

		#endregion

		#region Properties

		/// <summary>The Trl the editor works on: the object altered, or the list an object is created in.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITrl Trl
		{
			get { return _trl; }
			set
			{
				_trl = value;
				if (value != null && _connection == null)
				{
					Connection = value.Connection;
				}
			}
		}

		/// <summary>All the Trls the editor was opened on.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual TrlCollection Trls
		{
			get { return _trls; }
			set { _trls = value ?? new TrlCollection(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection
		{
			get { return _connection; }
			set
			{
				if (_connection == value) return;
				_connection = value;
				_cachedScript = null;
				ConnectionChangedEventHandler handler = (ConnectionChangedEventHandler)Events[s_connectionChanged];
				if (handler != null) handler(this, new ConnectionEventArgs(value));
			}
		}

		/// <summary>The action the editor was opened by.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ActionEntry Action
		{
			get { return _action; }
			set { _action = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsCreate
		{
			get { return _isCreate; }
			set
			{
				_isCreate = value;
				if (value) _isAlter = false;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAlter
		{
			get { return _isAlter; }
			set
			{
				_isAlter = value;
				if (value)
				{
					_isCreate = false;
					_isCreateLike = false;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsCreateLike
		{
			get { return _isCreateLike; }
			set
			{
				_isCreateLike = value;
				if (value) _isAlter = false;
				else if (!_isCreate) _isAlter = true; // an action type of Alter is handed on as neither create nor create-like, this last
			}
		}

		/// <summary>The context the opening action was invoked in (the view or object behind its menu item), or null.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected object ActionSenderContext
		{
			get
			{
				UIActionEntry entry = Action as UIActionEntry;
				return entry == null ? null : entry.Instance;
			}
		}

		/// <summary>The caller's tag that selects a special mode of the editor.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object CustomModeTag
		{
			get { return _customModeTag; }
			set { _customModeTag = value; }
		}

		/// <summary>The editor's pages (the SQL page is added when the form loads).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DoePageCollection Pages
		{
			get { return _pages; }
		}

		/// <summary>The page list at the editor's left.</summary>
		[Browsable(false)]
		protected ImageListBoxControl SelectPageList
		{
			get { return _pageList; }
		}

		/// <summary>The page that shows the script.</summary>
		[Browsable(false)]
		public DoePageControl SqlPageControl
		{
			get
			{
				if (_sqlPage == null)
				{
					_sqlPage = new ScriptPageControl();
					_sqlPage.Name = "SqlPageControl";
					_sqlPage.Description = "SQL";
					_sqlPage.Visible = false;
					_sqlPage.Dock = DockStyle.Fill;
				}
				return _sqlPage;
			}
		}

		[DefaultValue(true)]
		public bool ShowSqlPage
		{
			get { return _showSqlPage; }
			set
			{
				_showSqlPage = value;
				if (_loaded) UpdatePageList();
			}
		}

		[DefaultValue(false)]
		public bool ShowRefresh
		{
			get { return _showRefresh; }
			set
			{
				_showRefresh = value;
				_btnRefresh.Visible = value;
				LayoutButtons();
			}
		}

		[DefaultValue(true)]
		public bool ShowPageList
		{
			get { return _showPageList; }
			set
			{
				_showPageList = value;
				_pageList.Visible = value;
			}
		}

		/// <summary>Whether a page to run the script on a group of servers is added before the SQL page.</summary>
		[DefaultValue(false)]
		public bool ShowGroupExecutionPage
		{
			get { return _showGroupExecutionPage; }
			set
			{
				_showGroupExecutionPage = value;
				if (value && _groupExecutionPage == null)
				{
					_groupExecutionPage = new GroupExecutionPageControl();
					_groupExecutionPage.Description = "Group Execution";
					_groupExecutionPage.Dock = DockStyle.Fill;
					_groupExecutionPage.Visible = false;
					Controls.Add(_groupExecutionPage);
					_groupExecutionPage.BringToFront();
				}
				if (_groupExecutionPage != null) _groupExecutionPage.ShowPage = value;
				if (_loaded) UpdatePageList();
			}
		}

		/// <summary>Whether Execute may run the script on a background thread.</summary>
		[DefaultValue(true)]
		public bool AllowBackgroundExecute
		{
			get { return _allowBackgroundExecute; }
			set { _allowBackgroundExecute = value; }
		}

		/// <summary>Whether the SQL page keeps the script it built until another page, where something may change, is shown.</summary>
		[DefaultValue(true)]
		public bool ScriptCashing
		{
			get { return _scriptCashing; }
			set { _scriptCashing = value; }
		}

		/// <summary>The caption of the OK button, which is widened to show it whole.</summary>
		public string OKButtonText
		{
			get { return _btnOK.Text; }
			set { _btnOK.Text = value; _btnOK.Width = Math.Max(80, TextRenderer.MeasureText(value, _btnOK.Font).Width + 16); LayoutButtons(); }
		}

		/// <summary>The operation shown in the caption, e.g. "Create".</summary>
		public string Operation
		{
			get { return _operation; }
			set { _operation = value ?? string.Empty; UpdateCaption(); }
		}

		/// <summary>The object type shown in the caption, e.g. "Table".</summary>
		public string DatabaseType
		{
			get { return _databaseType; }
			set { _databaseType = value ?? string.Empty; UpdateCaption(); }
		}

		/// <summary>The object name shown in the caption.</summary>
		public string DatabaseObject
		{
			get { return _databaseObject; }
			set { _databaseObject = value ?? string.Empty; UpdateCaption(); }
		}

		/// <summary>Whether the caption shows no object name.</summary>
		public bool IsDatabaseObjectNameEmpty
		{
			get { return _isDatabaseObjectNameEmpty; }
			set { _isDatabaseObjectNameEmpty = value; UpdateCaption(); }
		}

		/// <summary>The page in front.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DoePageControl ActivePage
		{
			get { return _activePage; }
			set { if (value != null) ActivatePage(value); }
		}

		/// <summary>The index (among the listed pages) of the page in front.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int PageIndex
		{
			get { return _pageIndex; }
			set
			{
				_pageIndex = value;
				if (_loaded && value >= 0 && value < _pageList.Items.Count)
				{
					_pageList.SelectedIndex = value;
				}
			}
		}

		/// <summary>The background colour of the button panel.</summary>
		[Browsable(false)]
		public Color ButtonPanelBackColor
		{
			get { return _buttonPanel.BackColor; }
		}

		/// <summary>Whether one editor handles all the Trls it is opened on (otherwise one editor opens per Trl).</summary>
		protected virtual bool HandleMultipleTrls
		{
			get { return false; }
		}

		/// <summary>The Trl class the editor is for.</summary>
		protected virtual Type TrlType
		{
			get { return null; }
		}

		#endregion

		#region Opening editors

		private static ActionEntry ResolveAction(object sender)
		{
			ActionEntry action = sender as ActionEntry;
			if (action != null) return action;
			BarItem item = sender as BarItem;
			if (item != null) return UIActionEntry.GetUIActionEntry(item);
			ItemClickEventArgs e = sender as ItemClickEventArgs;
			if (e != null) return UIActionEntry.GetUIActionEntry(e.Item);
			return null;
		}

		/// <summary>Builds, through its parameterless constructor, the editor the action names, without showing it.</summary>
		public static BaseDoeForm CreateForm(ActionEntry action, ITrl[] trls, bool isCreate, bool isAlter, bool isCreateLike, object customModeTag)
		{
			if (action == null || action.Invoker == null || action.Invoker.ActionType == null)
			{
				throw new ArgumentException("The action names no editor form.", "action");
			}
			BaseDoeForm form = (BaseDoeForm)Activator.CreateInstance(action.Invoker.ActionType);
			form.Action = action;
			trls = trls ?? new ITrl[0];
			TrlCollection collection = new TrlCollection();
			foreach (ITrl trl in trls)
			{
				if (trl != null) collection.Add(trl);
			}
			form._trls = collection;
			if (collection.Count > 0)
			{
				form.Connection = collection[0].Connection;
				form.Trl = (form.HandleMultipleTrls ? UIActionEntry.GetContextTrl(action) : null) ?? collection[0]; // an editor of several rows edits in their context
			}
			form.IsCreate = isCreate;
			form.IsAlter = isAlter;
			form.IsCreateLike = isCreateLike;
			form.CustomModeTag = customModeTag;
			// A caller's tag can name the page the editor opens at.
			Quest.Toad.Doe.Base.DoeCustomTagArgs tagArgs = customModeTag as Quest.Toad.Doe.Base.DoeCustomTagArgs;
			if (tagArgs != null) form.PageIndex = tagArgs.PageIndexInitial;
			return form;
		}

		/// <summary>Builds an editor for a test run: an Alter editor of the Trl, initialized but not shown.</summary>
		public static BaseDoeForm CreateForm(Quest.Toad.Doe.Testing.DoeTest test, ActionEntry action, ITrl trl)
		{
			BaseDoeForm form = CreateForm(action, new ITrl[] { trl }, false, true, false, test);
			form.PreShowInitialize();
			return form;
		}

		/// <summary>Opens the editors: one for all Trls, or one per Trl when the editor handles one at a time.</summary>
		private static void Open(ActionEntry action, ITrl[] trls, bool isCreate, bool isAlter, bool isCreateLike, object customModeTag)
		{
			if (action == null) return;
			trls = trls ?? new ITrl[0];
			BaseDoeForm first = CreateForm(action, trls, isCreate, isAlter, isCreateLike, customModeTag);
			List<ITrl> handled = new List<ITrl>();
			foreach (ITrl trl in trls)
			{
				if (trl != null && first.HandleType(trl)) handled.Add(trl);
			}
			if (trls.Length > 0 && handled.Count == 0)
			{
				handled.AddRange(trls);
			}

			if (first.HandleMultipleTrls || handled.Count <= 1)
			{
				first._trls = new TrlCollection();
				foreach (ITrl trl in handled)
				{
					// An editor of several rows asked to create on the object it works in (not on rows of it) has no rows selected.
					if (!(isCreate && first.HandleMultipleTrls && trl.Equals(first.Trl))) first._trls.Add(trl);
				}
				ShowEditor(first);
				return;
			}
			first.Dispose();
			foreach (ITrl trl in handled)
			{
				ShowEditor(CreateForm(action, new ITrl[] { trl }, isCreate, isAlter, isCreateLike, customModeTag));
			}
		}

		private static void ShowEditor(BaseDoeForm form)
		{
			try
			{
				form.PreShowInitialize();
			}
			catch (Exception ex)
			{
				form.Dispose();
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Application.ProductName, ex.Message);
				return;
			}
			// An editor with nothing to edit closes itself in Initialize.
			if (!form.IsDisposed) form.Show();
		}

		public static void Create(ActionEntry action, ITrl trl)
		{
			Create(action, trl, null);
		}

		public static void Create(ActionEntry action, ITrl trl, object customModeTag)
		{
			Open(action, trl == null ? new ITrl[0] : new ITrl[] { trl }, true, false, false, customModeTag);
		}

		public static void Create(object sender, ITrl trl)
		{
			Create(ResolveAction(sender), trl, null);
		}

		public static void Create(object sender, ITrl[] trls)
		{
			Open(ResolveAction(sender), trls, true, false, false, null);
		}

		public static void Create(object sender, ItemClickEventArgs e)
		{
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			Open(action, action == null ? null : action.UIInvocationPoint.GetDataTrls(), true, false, false, null);
		}

		public static void Alter(ActionEntry action, ITrl trl)
		{
			Open(action, trl == null ? new ITrl[0] : new ITrl[] { trl }, false, true, false, null);
		}

		public static void Alter(ActionEntry action, ITrl[] trls)
		{
			Open(action, trls, false, true, false, null);
		}

		public static void Alter(object sender, ITrl[] trls)
		{
			Open(ResolveAction(sender), trls, false, true, false, null);
		}

		public static void Alter(object sender, ITrl[] trls, object customModeTag)
		{
			Open(ResolveAction(sender), trls, false, true, false, customModeTag);
		}

		public static void Alter(object sender, ActionEntry action, ITrl[] trls, object customModeTag)
		{
			Open(action ?? ResolveAction(sender), trls, false, true, false, customModeTag);
		}

		public static void Alter(object sender, ItemClickEventArgs e)
		{
			Alter(sender, e, null);
		}

		public static void Alter(object sender, ItemClickEventArgs e, object customModeTag)
		{
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			Open(action, action == null ? null : action.UIInvocationPoint.GetDataTrls(), false, true, false, customModeTag);
		}

		public static void Alter(object sender, ItemClickEventArgs e, ITrl[] trls, object customModeTag)
		{
			Open(UIActionEntry.GetUIActionEntry(e.Item), trls, false, true, false, customModeTag);
		}

		public static void CreateLike(object sender, ItemClickEventArgs e)
		{
			UIActionEntry action = UIActionEntry.GetUIActionEntry(e.Item);
			Open(action, action == null ? null : action.UIInvocationPoint.GetDataTrls(), false, false, true, null);
		}

		public static void CreateLike(ActionEntry action, ITrl trl)
		{
			Open(action, trl == null ? new ITrl[0] : new ITrl[] { trl }, false, false, true, null);
		}

		#endregion

		#region Overridables

		/// <summary>Whether the editor edits this Trl: by default, Trls of TrlType.</summary>
		protected virtual bool HandleType(ITrl trl)
		{
			Type type = TrlType;
			return trl != null && (type == null || type.IsInstanceOfType(trl));
		}

		/// <summary>Runs Initialize for an editor built directly (not through Create/Alter), before it is shown; else showing it does.</summary>
		public void PreShowInitialize()
		{
			_initialized = true;
			Initialize();
		}

		/// <summary>Called once the Trls, connection and mode are set, before the form is shown.</summary>
		protected virtual void Initialize()
		{
			UpdateCaption();
		}

		/// <summary>Builds the editor's script and its validation errors.</summary>
		public virtual ScriptInfo GetScript()
		{
			return new ScriptInfo();
		}

		/// <summary>Builds the script for a test run (by default GetScript).</summary>
		protected virtual ScriptInfo GenerateScript(Quest.Toad.Processing.Callbacks.ICallBack callback)
		{
			return GetScript();
		}

		ScriptInfo Quest.Toad.Doe.Testing.IDoeFormTesting.GenerateTestScript(Quest.Toad.Processing.Callbacks.ICallBack callback)
		{
			return GenerateScript(callback);
		}

		/// <summary>Whether the editor can record tests.</summary>
		protected virtual bool SupportTesting
		{
			get { return false; }
		}

		/// <summary>The controller that records and replays the editor's tests.</summary>
		protected virtual Quest.Toad.Doe.Testing.IDoeTestController GetTestController()
		{
			return null;
		}

		/// <summary>Changes the script before it runs (for example to wrap it in a job).</summary>
		protected virtual ScriptInfo ScriptModifier(ScriptInfo originalScript)
		{
			return originalScript;
		}

		/// <summary>A last check of the script before it runs; false stops the run.</summary>
		protected virtual bool CheckOnExecute(ScriptInfo info)
		{
			return true;
		}

		/// <summary>Creates the engine that runs the script on the editor's connection.</summary>
		protected virtual ScriptEngine CreateScriptEngine()
		{
			// A script run in the background gets a connection of its own, apart from the editor's own queries meanwhile.
			System.Data.IDbConnection db = RunsInBackground ? Connection.Db(ConnectionType.Background) : Connection.Db();
			// The script runs in the database of the Trl the editor works on, when that lies in one (a USE of its own goes on from there).
			if (Trl != null && Trl.InSchema() && !string.IsNullOrEmpty(Trl.Parser.Schema)) Connection.ChangeSchema(db, Trl.Parser.Schema);
			return new ScriptEngine((Connection)Connection, db);
		}

		/// <summary>Whether Execute runs the script on a worker thread: a shown editor that allows it.</summary>
		private bool RunsInBackground
		{
			get { return _allowBackgroundExecute && IsHandleCreated && Visible; }
		}

		/// <summary>Called after every statement ran without error.</summary>
		protected virtual void ScriptSuccessfull(ScriptEngine engine, List<CommandResult> results)
		{
		}

		/// <summary>Called on the form's thread when a background run ends.</summary>
		protected virtual void BackgroundExecutionFinished(object sender, ScriptEngineDoneArgs e)
		{
			StopProgressBar();
			EnableUI();
			if (e.Exception != null)
			{
				FormExecuteExceptionHandler(e.Exception);
				return;
			}
			Finish((ScriptEngine)sender, e.Results == null ? new List<CommandResult>() : new List<CommandResult>(e.Results));
		}

		/// <summary>Shows an error the script raised.</summary>
		protected virtual void FormExecuteExceptionHandler(Exception exc)
		{
			ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Text, exc.Message);
		}

		/// <summary>Tells the user the script ran.</summary>
		protected virtual void NotifySuccess()
		{
		}

		protected virtual void RefreshButtonExecute()
		{
		}

		/// <summary>Validates the script, then runs it. True when the script ran (or there was nothing to run).</summary>
		public virtual bool Execute()
		{
			_hostRun = true;
			ScriptInfo info = GetScript();
			if (info == null) return false;
			if (info.Errors.Count > 0)
			{
				ShowErrors(info.Errors);
				return false;
			}
			if (!CheckOnExecute(info)) return false;
			info = GetScript(); // the check may change what the script is built from (a job's last step)
			info = ScriptModifier(info) ?? info;
			string script = info.Script;
			_cachedScript = info;

			if (string.IsNullOrEmpty(script.Trim()))
			{
				return true;
			}

			// The shared session goes back to the database it was in once the script ran here (the editor's Trl, or a USE of the
			// script, may move it), as the lists' queries and the actions do.
			string previous = RunsInBackground ? null : Connection.Db().Database;
			ScriptEngine engine = CreateScriptEngine();
			if (RunsInBackground)
			{
				DisableUI();
				StartProgressBar("Executing...");
				Thread thread = new Thread(delegate()
				{
					List<CommandResult> results = null;
					Exception error = null;
					try
					{
						results = Run(engine, script);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					engine.Connection.Release(engine.DbConnection);
					ScriptEngineDoneArgs args = new ScriptEngineDoneArgs(results, error);
					try
					{
						BeginInvoke((MethodInvoker)delegate { BackgroundExecutionFinished(engine, args); });
					}
					catch (InvalidOperationException)
					{
						// The form was closed meanwhile.
					}
				});
				thread.IsBackground = true;
				thread.Start();
				return true;
			}

			List<CommandResult> done;
			try
			{
				done = Run(engine, script);
			}
			catch (Exception ex)
			{
				FormExecuteExceptionHandler(ex);
				return false;
			}
			finally
			{
				((Connection)Connection).ReturnToSchema(engine.DbConnection, previous);
			}
			Finish(engine, done);
			return true;
		}

		private static List<CommandResult> Run(ScriptEngine engine, string script)
		{
			List<CommandResult> results = new List<CommandResult>();
			foreach (CommandResult result in engine.ExecuteScript(script))
			{
				results.Add(result);
				if (result != null && result.Exceptions.Count > 0)
				{
					throw result.Exceptions[0];
				}
			}
			return results;
		}

		private void Finish(ScriptEngine engine, List<CommandResult> results)
		{
			ScriptSuccessfull(engine, results);
			if (_cachedScript != null)
			{
				foreach (NotificationInfo info in _cachedScript.NotificationInfo)
				{
					if (info == null || !info.Enabled) continue;
					NotificationManager.DBObjectAlert(this, info.Trl, info.Activity, info.CreateStatement, info.AlterStatement, info.Data);
					foreach (ITrl extra in info.ExtraTrls)
					{
						NotificationManager.DBObjectAlert(this, extra, info.Activity, null, info.AlterStatement, info.Data);
					}
				}
			}
			_cachedScript = null;
			NotifySuccess();
			if (Modal)
			{
				DialogResult = DialogResult.OK;
			}
			else
			{
				Close();
			}
		}

		/// <summary>True when the script has no errors; otherwise shows the first one.</summary>
		protected bool CheckErrors(ScriptInfo info)
		{
			if (info == null) return false;
			if (info.Errors.Count == 0) return true;
			ShowErrors(info.Errors);
			return false;
		}

		/// <summary>Shows the first error: brings its page forward, focuses its control and tells the user.</summary>
		protected void ShowErrors(IList<ScriptError> errors)
		{
			if (errors == null || errors.Count == 0) return;
			ScriptError error = errors[0];
			error.Show();
			ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Warning, error.Title ?? Text, error.Description);
		}

		#endregion

		#region Page handling

		/// <summary>Called when the page collection changes.</summary>
		internal void OnPagesChanged()
		{
			foreach (DoePageControl page in _pages)
			{
				page.Dock = DockStyle.Fill;
				if (page.Parent == null) Controls.Add(page);
				page.ShowPageChanged -= Page_ShowPageChanged;
				page.ShowPageChanged += Page_ShowPageChanged;
			}
			if (_loaded) UpdatePageList();
		}

		private void Page_ShowPageChanged(object sender, EventArgs e)
		{
			if (_loaded) UpdatePageList();
		}

		/// <summary>Adds the page of type T (when value is true) or removes it (false); null leaves it. Returns true when the page was newly added.</summary>
		protected bool? ShowOrHidePage<T>(bool? value, string description, int? imageIndex, ref bool? field, ref T page) where T : DoePageControl, new()
		{
			field = value;
			if (value == true)
			{
				if (page == null)
				{
					page = new T();
					if (description != null) page.Description = description;
					if (imageIndex.HasValue) page.ImageIndex = imageIndex.Value;
					page.Dock = DockStyle.Fill;
					page.Visible = false;
					Controls.Add(page);
					page.BringToFront();
					_pages.Add(page);
					return true;
				}
				page.ShowPage = true;
				if (_loaded) UpdatePageList();
				return false;
			}
			if (value == false && page != null)
			{
				page.ShowPage = false;
				if (_loaded) UpdatePageList();
			}
			return false;
		}

		/// <summary>Shows or hides a part of the group execution page.</summary>
		protected void ShowOrHidePartOfGroupExecutionPage(GroupExecutionPageControl.Parts part, bool show)
		{
			if (_groupExecutionPage != null)
			{
				_groupExecutionPage.ShowPart(part, show);
			}
		}

		/// <summary>Adds (once) a sub-panel of the given height under the page list; false when there is no page list.</summary>
		protected bool SetSelectPagePanelSubpanel(ref Panel panel, int height)
		{
			if (!_showPageList) return false;
			if (_selectPagePanel == null)
			{
				_selectPagePanel = new Panel();
				_selectPagePanel.Dock = DockStyle.Bottom;
				_pageList.Controls.Add(_selectPagePanel);
			}
			if (panel == null)
			{
				panel = _selectPagePanel;
			}
			panel.Height = height;
			panel.Visible = height > 0;
			return true;
		}

		private IEnumerable<DoePageControl> ListedPages()
		{
			foreach (DoePageControl page in _pages)
			{
				if (page.ShowPage) yield return page;
			}
			if (_showGroupExecutionPage && _groupExecutionPage != null && !_pages.Contains(_groupExecutionPage))
			{
				yield return _groupExecutionPage;
			}
			if (_showSqlPage)
			{
				yield return SqlPageControl;
			}
		}

		private void UpdatePageList()
		{
			DoePageControl active = _activePage;
			_pageList.BeginUpdate();
			try
			{
				_pageList.Items.Clear();
				foreach (DoePageControl page in ListedPages())
				{
					if (page.Parent == null)
					{
						page.Dock = DockStyle.Fill;
						Controls.Add(page);
						page.BringToFront();
					}
					_pageList.Items.Add(new ImageListBoxItem(page, page.ImageIndex));
				}
			}
			finally
			{
				_pageList.EndUpdate();
			}
			foreach (DoePageControl page in _pages)
			{
				if (!page.ShowPage) page.Visible = false;
			}
			if (!_showSqlPage && _sqlPage != null) _sqlPage.Visible = false;

			// The first page is brought forward when the editor is shown, once its own OnLoad has run.
			if (active == null && !_shown) return;
			List<DoePageControl> listed = new List<DoePageControl>(ListedPages());
			DoePageControl target = null;
			if (active != null && listed.Contains(active))
			{
				target = active;
			}
			else if (listed.Count > 0)
			{
				target = listed[Math.Min(Math.Max(_pageIndex, 0), listed.Count - 1)];
			}
			if (target != null)
			{
				if (target == _activePage)
				{
					target.Visible = true;
					SelectInList(target);
				}
				else
				{
					ActivatePage(target);
				}
			}
		}

		private void SelectInList(DoePageControl page)
		{
			for (int i = 0; i < _pageList.Items.Count; i++)
			{
				ImageListBoxItem item = _pageList.Items[i];
				if (item != null && item.Value == page)
				{
					if (_pageList.SelectedIndex != i) _pageList.SelectedIndex = i;
					return;
				}
			}
		}

		private void ActivatePage(DoePageControl page)
		{
			if (page == _activePage) return;
			page.ShowPage = true; // a page brought forward is listed, as one the editor hid until then (the job's History)
			SuspendLayout();
			try
			{
				foreach (Control control in Controls)
				{
					DoePageControl other = control as DoePageControl;
					if (other != null && other != page) other.Visible = false;
				}
				if (page.Parent == null)
				{
					page.Dock = DockStyle.Fill;
					Controls.Add(page);
					page.BringToFront();
				}
				page.Visible = true;
				_activePage = page;
				int index = 0;
				foreach (DoePageControl listed in ListedPages())
				{
					if (listed == page) { _pageIndex = index; break; }
					index++;
				}
			}
			finally
			{
				ResumeLayout(true);
			}
			SelectInList(page);
			if (page != _sqlPage)
			{
				_cachedScript = null; // what is changed on another page is scripted anew when the SQL page is shown again
			}
			page.OnPageShown(EventArgs.Empty);
			OnActivePageChanged(EventArgs.Empty);
			if (page == _sqlPage)
			{
				ShowScript(); // after the editor read the page left into its model, on the page change
			}
		}

		/// <summary>Puts the current script (or its first error) on the SQL page.</summary>
		private void ShowScript()
		{
			string text;
			try
			{
				ScriptInfo info = (_scriptCashing && _cachedScript != null) ? _cachedScript : GetScript();
				if (info == null)
				{
					text = string.Empty;
				}
				else if (info.Errors.Count > 0)
				{
					text = "-- " + info.Errors[0].ToString();
				}
				else
				{
					info = ScriptModifier(info) ?? info;
					text = info.Script;
					if (_scriptCashing) _cachedScript = info;
				}
			}
			catch (Exception ex)
			{
				text = "-- " + ex.Message;
			}
			((ScriptPageControl)SqlPageControl).Script = text;
		}

		#endregion

		#region UI state

		public void SuspendRedraw()
		{
			_redrawSuspended++;
			SuspendLayout();
		}

		public void ResumeRedraw()
		{
			if (_redrawSuspended > 0) _redrawSuspended--;
			ResumeLayout(true);
			if (_redrawSuspended == 0) Invalidate(true);
		}

		/// <summary>Makes the editor inert while it works.</summary>
		public void DisableUI()
		{
			foreach (Control control in Controls)
			{
				if (control != _buttonPanel) control.Enabled = false;
			}
			_btnOK.Enabled = false;
			_btnRefresh.Enabled = false;
		}

		public void EnableUI()
		{
			foreach (Control control in Controls)
			{
				control.Enabled = true;
			}
			_btnOK.Enabled = true;
			_btnRefresh.Enabled = true;
		}

		/// <summary>Shows a running progress bar with a message in the button panel.</summary>
		public void StartProgressBar(string message)
		{
			_progressLabel.Text = message ?? string.Empty;
			_progressLabel.Visible = !string.IsNullOrEmpty(message);
			_progressBar.Left = _progressLabel.Visible ? _progressLabel.Right + 6 : 8;
			_progressBar.Visible = true;
		}

		public void StopProgressBar()
		{
			_progressBar.Visible = false;
			_progressLabel.Visible = false;
		}

		private void UpdateCaption()
		{
			List<string> parts = new List<string>();
			if (!string.IsNullOrEmpty(_operation)) parts.Add(_operation);
			if (!string.IsNullOrEmpty(_databaseType)) parts.Add(_databaseType);
			string caption = string.Join(" ", parts.ToArray());
			if (!_isDatabaseObjectNameEmpty && !string.IsNullOrEmpty(_databaseObject))
			{
				caption = caption.Length > 0 ? caption + " - " + _databaseObject : _databaseObject;
			}
			if (caption.Length > 0)
			{
				Text = caption;
			}
		}

		/// <summary>Runs the editor; an error its script building or run throws is shown, and the editor stays open. An editor whose
		/// own Execute did its work without the host's run (sent its script to the SQL editor, say) and returned true is closed here,
		/// as the host's run closes its editor when it ends.</summary>
		private void OnOkClicked()
		{
			try
			{
				_hostRun = false;
				if (Execute() && !_hostRun)
				{
					if (Modal) DialogResult = DialogResult.OK;
					else Close();
				}
			}
			catch (Exception ex)
			{
				ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Text, ex.Message);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!_initialized) PreShowInitialize();
			base.OnLoad(e);
			_loaded = true;
			foreach (DoePageControl page in _pages)
			{
				page.Dock = DockStyle.Fill;
				if (page.Parent == null) Controls.Add(page);
				page.BringToFront(); // a page fills what the page list and the buttons leave, also one added by the designer
				page.ShowPageChanged -= Page_ShowPageChanged;
				page.ShowPageChanged += Page_ShowPageChanged;
			}
			UpdatePageList();
			LayoutButtons();
		}

		protected override void OnShown(EventArgs e)
		{
			_shown = true;
			if (_activePage == null) UpdatePageList();
			base.OnShown(e);
		}

		#endregion
	}

	/// <summary>Sets tool tips of components (controls) of an editor.</summary>
	public class ComponentToolTipManager : Component
	{
		private readonly ToolTip _toolTip = new ToolTip();

		public ComponentToolTipManager()
		{
		}

		public ComponentToolTipManager(IContainer container)
		{
			if (container != null) container.Add(this);
		}

		public void SetComponentToolTip(Component component, object toolTip)
		{
			Control control = component as Control;
			if (control != null)
			{
				_toolTip.SetToolTip(control, toolTip == null ? null : toolTip.ToString());
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
