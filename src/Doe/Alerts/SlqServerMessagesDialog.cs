/*
 * Runs a modal dialog that searches the server's message catalog and lets the user create, alter,
 * clone into another language or drop messages, keeping the grid's table in step with each server
 * change. Search values come from a property grid bound to a criterion object, and FindMessages
 * turns them into a filter, fetches a FastTable and hands it to the grid. The New, Edit and
 * Add-language buttons each open a SqlServerMessageDialog built from a properties object; when it
 * returns OK, a row in the same table is added or updated. Delete runs a drop script and removes
 * the row only if that script succeeds. A hidden pattern GridView holds the column layout and
 * options, and is copied to and from the visible view whenever the data source is replaced. On OK,
 * the focused row's message number becomes the dialog's result.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Torritix.Common.Attributes;
using Quest.FastData;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Filter;
using Quest.Toad.Notification;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.SqlServer.Trl.Logins;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    /// <summary>dialog for working with server messages</summary>
    public sealed partial class SlqServerMessagesDialog : BaseFormModal
    {
        #region Attributes

        private IConnection _connection;                                // connection with sql server
        private SqlServerMessageSearchCriterion _msgSearchCriterion;    // search criterion
        /// <summary>
        /// Holds the column layout and view options apart from the grid, so they can be reapplied
        /// after the data source changes. FindMessages copies the live view into it before swapping
        /// tables and back afterwards, and AddNewMessage applies it when a first row creates a new
        /// table.
        /// </summary>
        private GridView _patternView = null;                           // pattern for updating synchronization data for all gridviews
        /// <summary>
        /// Filled once from the server on first use and reused for every later editor; each editor
        /// receives copies of its items, not the cached objects.
        /// </summary>
        private List<LanguageCheckItem> _origlanguagesList = null;      // list with server languages
        /// <summary>
        /// Set in the constructor and again after a successful delete, so the next New press asks
        /// the server for its current highest user message number instead of stepping the cached
        /// one.
        /// </summary>
        private bool _firstTimeNewBtnPressed;                           // if buttooton "New" is pressed for the first time 
        /// <summary>
        /// Holds what AddNewMessage returned for the last New press; only a true value lets the
        /// next press advance _maxUserMsg.
        /// </summary>
        private bool _isMessageAdded;                                   // if one new message was created then we should recalull max available message number (we should call Oder refresh cach for max available message number)
        /// <summary>
        /// The number proposed to the next New dialog, kept between presses so repeated creates
        /// step forward without querying the server each time.
        /// </summary>
        private int _maxUserMsg;                                        // msgId of the last added message (for defining max user message number)
        /// <summary>
        /// Starts as the number passed to the constructor and is replaced only when OK is pressed
        /// with a row focused.
        /// </summary>
        private string _msgNumberToReturn;                              // message number returned as the result of the dialog
        #endregion

        #region Methods

        #region Form construction and initialization

        /// <summary>Dialog constructor</summary>
        /// <param name="connection">connection with sql server</param>
        /// <param name="messageNumber">message errors with which to filtrater</param>
        public SlqServerMessagesDialog(IConnection connection, string messageNumber)
        {
            // Must run first: the controls used below, including the property grid and message
            // grid, are created here.
            this.InitializeComponent();
            _connection = connection;
            // The property grid edits this object in place, so whatever the user types there is
            // what FindMessages reads; the incoming number seeds the search filter.
            _msgSearchCriterion = new SqlServerMessageSearchCriterion();
            _msgSearchCriterion.MessageNumber = messageNumber;
            this.propGridSearch.SelectedObject = this._msgSearchCriterion;
            _msgNumberToReturn = messageNumber;
            this._firstTimeNewBtnPressed = true;
            // Builds the pattern view and subscribes to row focus changes before any search fills
            // the grid.
            this.InitializeMessagesGrid();
            this.SetIcon();

            lblMsgQuantity.Text = Global.GetString(typeof(SlqServerMessagesDialog), "Total messages: 0");

            // Wired here rather than in the designer, so reading the focused row happens as part
            // of the OK click.
            this.pnlConfButtons.OKButtonClick += new System.EventHandler(this.pnlConfButtons_OKButtonClick);
            
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Alerts\\Manage_Error_Messages.htm");
        }

        /// <summary>click event to the OK button</summary>
        private void pnlConfButtons_OKButtonClick(object sender, EventArgs e)
        {
            // Reads the row focused when OK is clicked; if nothing is focused (empty grid or no
            // search run), MessageNumber keeps the value given to the constructor.
            GridView view = (GridView)gridMessages.GridControl.MainView;
            FastRow row = (FastRow)view.GetRow(view.FocusedRowHandle);
            if (row != null)
            {
                MessageNumber = row["Message"].ToString();
            }
        }
        #region Properties

        /// <summary>choosed message number - result of the dialog</summary>
        public string MessageNumber
        {
            get
            {
                return this._msgNumberToReturn;
            }
            set
            {
                this._msgNumberToReturn = value;
            }
        }
        
        #endregion // Properties

        /// <summary>initialize grid for showing messages</summary>
        private void InitializeMessagesGrid()
        {
            // Makes the method safe to call again: any earlier pattern view is released before a
            // new one replaces it.
            if (this._patternView != null)
            {
                this._patternView.Dispose();
            }

            this._patternView = new GridView();
            // set width of columns
            int gridFilledWidthPercentage = 0;
            // The five columns are bound by FieldName to the columns of the FastTable the grid
            // receives, so these names must match those created in AddNewMessage and returned by
            // the search.
            this._patternView.Columns.AddRange(new GridColumn[] 
                {   new GridColumn(), 
                    new GridColumn(), 
                    new GridColumn(), 
                    new GridColumn(), 
                    new GridColumn()});

            GridColumn col = this._patternView.Columns[0];
            col.FieldName = "Message";
            col.Caption = Global.GetString(typeof(SlqServerMessagesDialog), "Message");
            col.VisibleIndex = 0;
            // Sums the widths of the first four columns so the Description column can take what is
            // left of the grid's client width.
            gridFilledWidthPercentage += col.Width;
            SetColumnOptions(col, true);

            col = this._patternView.Columns[1];
            col.FieldName = "Severity";
            col.Caption = Global.GetString(typeof(SlqServerMessagesDialog), "Severity");
            col.VisibleIndex = 1;
            gridFilledWidthPercentage += col.Width;
            SetColumnOptions(col, true);

            col = this._patternView.Columns[2];
            col.FieldName = "MsgLanguageName";
            col.Caption = Global.GetString(typeof(SlqServerMessagesDialog), "Language");
            col.VisibleIndex = 2;
            gridFilledWidthPercentage += col.Width;
            SetColumnOptions(col, true);

            col = this._patternView.Columns[3];
            col.FieldName = "Logged";
            col.Caption = Global.GetString(typeof(SlqServerMessagesDialog), "Logged");
            col.VisibleIndex = 3;
            // The check editor below maps the column's stored values true and false to checked and
            // unchecked.
            col.UnboundType = UnboundColumnType.Object;
            gridFilledWidthPercentage += col.Width;
            RepositoryItemCheckEdit comboBox = new RepositoryItemCheckEdit();
            comboBox.ValueChecked = true;
            comboBox.ValueUnchecked = false;
            col.ColumnEdit = comboBox;
            SetColumnOptions(col, true);

            col = this._patternView.Columns[4];
            col.FieldName = "Description";
            col.Caption = Global.GetString(typeof(SlqServerMessagesDialog), "Description");
            col.VisibleIndex = 4;
            // Description fills the remaining width: for example a 600-pixel-wide grid whose first
            // four columns total 300 gives Description 300.
            col.Width = gridMessages.ClientSize.Width - gridFilledWidthPercentage;
            SetColumnOptions(col, true);

            // initialialize options and others setting of grid and view
            this.SetGridVisualSettings(this.gridMessages);
            // Copies the pattern's columns and options into the view the grid actually shows;
            // settings made on _patternView have no visible effect until this call.
            this.gridMessages.GridView.SynchronizeData(this._patternView);

            // Attaches to CurrentView, so button states follow whichever row the user focuses in
            // the shown view.
            this.gridMessages.CurrentView.FocusedRowChanged += new FocusedRowChangedEventHandler(this.OnFocusedRowChanged);
        }

        #region  Methods of "SlqServerMessagesDialog.InitializeMessagesGrid()"

        /// <summary>set property of grid's column</summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            // Every column passes true, so all columns are read-only; AllowEdit is always the
            // inverse of readOnly, keeping the two flags consistent.
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowMove = false;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
            gc.OptionsColumn.AllowSort = DefaultBoolean.True; 
        }
        
        /// <summary>set property of the grid</summary>
        private void SetGridVisualSettings(BaseGridControl grid)
        {
            // The grid-level flags are set on gridMessages directly, while the view-level options
            // go to _patternView and reach the visible view only through SynchronizeData.
            this.gridMessages.AllowGroup = Grid.SettingOverride.Disable;
            this.gridMessages.AllowCardView = false;
            this.gridMessages.AllowFooter = Grid.SettingOverride.Disable;
            this.gridMessages.ShowNavigatorPanel = Grid.SettingOverride.Disable;
            this.gridMessages.AutoBestFit = Grid.SettingOverride.Disable;
            this._patternView.ScrollStyle = ScrollStyleFlags.None;
            this._patternView.OptionsMenu.EnableColumnMenu = false;
            this._patternView.OptionsMenu.EnableFooterMenu = false;
            this._patternView.OptionsMenu.EnableGroupPanelMenu = false;
            this._patternView.OptionsBehavior.AutoSelectAllInEditor = true;
            this._patternView.FocusRectStyle = DrawFocusRectStyle.None;
            this._patternView.OptionsView.ShowIndicator = false;
            this._patternView.OptionsCustomization.AllowFilter = false;
            this._patternView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this._patternView.OptionsSelection.MultiSelect = false;
            this._patternView.OptionsNavigation.UseTabKey = true;
            this._patternView.OptionsCustomization.AllowColumnMoving = false;
            this._patternView.OptionsCustomization.AllowColumnResizing = true;
            this._patternView.OptionsCustomization.AllowSort = true;
            // Matches the read-only columns: rows are changed only through the message dialogs,
            // never by typing in the grid.
            this._patternView.OptionsBehavior.Editable = false;
        }

        /// <summary>set form's icon</summary>
        private void SetIcon()
        {
            // A null icon, meaning no image was found, leaves the base form's default icon in
            // place.
            Icon icon = this.CreateIcon();
            if (icon != null)
            {
                base.UseDefaultIcon = false;
                this.Icon = icon;
            }
        }

        /// <summary>Создает иконку для формы</summary>
        private Icon CreateIcon()
        {
            // Takes the image at index 129 of the shared image list, the same index later passed
            // to each message dialog's SetIcon.
            Image img = Global.ImageList.Images[129];
            Icon icon = null;
            if (img != null)
            {
                // The icon is created from the bitmap's handle returned by GetHicon.
                Bitmap bitmap = new Bitmap(img);
                icon = Icon.FromHandle(bitmap.GetHicon());
            }
            return icon;
        }
        #endregion
        #endregion

        #region User defined code

        #region Other methods

        /// <summary>get editor for languages list combobox</summary>
        private EditorData CreateLanguageEditor(string currLanguage, Doe.Common.Enums.EnumActionType actionType)
        {
            // get all available languages on sql server
            if (this._origlanguagesList == null)
            {
                // get scipt for getting list of all languages
                this._origlanguagesList = LanguagesListTrl.GetTrl(this._connection).LanguagesList;
            }
            // Each accepted item is copied, so changes made in an editor never reach the cached
            // list. Items are added only for CreateLike, and the default-language alias is
            // skipped; for Create and Alter the list stays empty.
            List<LanguageCheckItem> langList = new List<LanguageCheckItem>(this._origlanguagesList.Count);
            foreach (LanguageCheckItem langItem in this._origlanguagesList)
            {
                if (actionType == Doe.Common.Enums.EnumActionType.CreateLike)
                {
                    if (!langItem.Alias.Equals(ConstStrings.DEFAULT_LANGUAGE))
                    {
                        langList.Add(new LanguageCheckItem(langItem));
                    }
                }
            }
            EditorData langEditor = new EditorData();
            langEditor.ValuesList = new ArrayList(langList);
            // For CreateLike the editor starts on the first non-default language; if there is
            // none, ToStringValue stays unset. Any other action keeps the language passed in.
            if (actionType == Doe.Common.Enums.EnumActionType.CreateLike)
            {
                if (langList.Count > 0)
                {
                    // Removal depends on how LanguageCheckItem compares for equality, since a
                    // fresh item is passed rather than one taken from the list.
                    langEditor.ValuesList.Remove(new LanguageCheckItem(ConstStrings.DEFAULT_LANGUAGE));
                    langEditor.ToStringValue = langList[0].Alias;
                }
            }
            else
            {
                langEditor.ToStringValue = currLanguage;
            }
            return langEditor;
        }

        /// <summary>set the total messages qty in the label</summary>
        private void SetMessagesCounter(int msgQuantity)
        {
            // The label is cleared before the formatted total is assigned, for example "Total
            // messages: 3" after a search returns three rows.
            lblMsgQuantity.Text = string.Empty;
            // update number of messages
            lblMsgQuantity.Text = string.Format(Global.GetString(typeof(SlqServerMessagesDialog), "Total messages: {0}"), msgQuantity);
        }

        /// <summary>add the new message to FastTable</summary>
        private bool AddNewMessage(DialogResult res, SqlServerMessageProperties msgProp)
        {
            // Nothing is added when the dialog was cancelled or when the language equals
            // LANGUAGE_REPLACE. The false result is what CreateMessage stores to decide whether
            // the next proposed number advances.
            if (res != DialogResult.OK || msgProp.Language.Equals(ConstStrings.LANGUAGE_REPLACE))
            {
                return false;
            }
            FastTable gridTable = (FastTable)gridMessages.DataSource;
            // The array order must match the table's column order built below: number, severity as
            // a byte parsed from its script string, language, text, logged flag.
            Object[] data = new object[] 
                    {   msgProp.MessageNumber, 
                        byte.Parse(AttributeUtils.GetScriptString(msgProp.SeverityLevel)), 
                        msgProp.Language, 
                        msgProp.MessageText, 
                        msgProp.WriteToWindowsEventLogon
                    };
            // There is no table when no search has run yet, so one is built with the same column
            // names the grid's columns bind to.
            if (gridTable == null)
            {
                // create table with columns
                gridTable = new FastTable();
                gridTable.Columns.AddRange(new FastColumn[]
                {
                    new FastColumn("Message"),
                    new FastColumn("Severity"),
                    new FastColumn("MsgLanguageName"),
                    new FastColumn("Description"),
                    new FastColumn("Logged")
                });

                // a little hack - wrong DataType for every numeric (bit) columns should be exchanged
                gridTable.Columns[0].DataType = typeof(int);
                // Types are fixed per column after creation: int number, byte severity, two
                // strings and a bool logged flag.
                gridTable.Columns[1].DataType = typeof(byte);
                gridTable.Columns[2].DataType = typeof(string);
                gridTable.Columns[3].DataType = typeof(string);
                gridTable.Columns[4].DataType = typeof(bool);

                // give table to the grid
                this.gridMessages.DataSource = gridTable;
            }
            // add message also to original table (order of columns shold be corresponded to the grid id)
            gridTable.AddRow(data);
            // refresh the gridView
            this.gridMessages.GridControl.RefreshDataSource();
            // A single row means the table may have just been created and assigned, so the pattern
            // layout is reapplied to the main view.
            if (gridTable.Rows.Count == 1)  // so only 1 message is added
            {
                gridMessages.GridControl.MainView.SynchronizeData(_patternView);
            }
            // Focuses the newly appended last row. The buttons are then enabled, since the table
            // now has at least one row.
            this.gridMessages.GridView.FocusedRowHandle = gridTable.Rows.Count - 1;
            this.SetMessagesCounter(gridTable.Rows.Count);
            this.SetButtonsEnable(gridTable.Rows.Count > 0);
            return true;
        }
        
        /// <summary>find messages</summary>
        private void FindMessages()
        {
            // Saves the current cursor so it can be restored after the wait cursor, and Refresh
            // repaints the form before the possibly slow server query.
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            this.Refresh();

            // get severity level
            string[] scrSeverityLevel = AttributeUtils.GetScriptStrings(this._msgSearchCriterion.SeverityLevel);
            // get new filter
            SystemMessagesListTrl trl = SystemMessagesListTrl.GetSystemMessagesListTrl(this._connection);
            // An empty first severity script string means no level was chosen, so null is passed
            // and the filter skips severity.
            FilterInfo msgFilter = TrlHelper.GetSystemMessagesFilter(this._msgSearchCriterion.MessageNumber,
                                                                    this._msgSearchCriterion.MessageTextForScript,
                                                                    scrSeverityLevel[0].Length > 0 ? scrSeverityLevel : null,
                                                                    this._msgSearchCriterion.IncludeLoggedMessagesOnly,
                                                                    this._msgSearchCriterion.IncludeUserDefinedMessagesOnly);
            // synchronize data between the gridviews
            this._patternView.SynchronizeData(this.gridMessages.GridView);

            // The first argument tells GetFastTable whether a filter is present; a null filter
            // passes false.
            FastTable gridTable = trl.GetFastTable(msgFilter != null, msgFilter);
            // Assigning a new table replaces the view's columns, which is why the layout was saved
            // into _patternView just before and is restored just after.
            this.gridMessages.DataSource = gridTable;

            // sinchronize data of another gridView
            this.gridMessages.GridControl.MainView.SynchronizeData(this._patternView);

            // update messages number
            SetMessagesCounter(gridTable.Rows.Count);
            // Focusing row 0 lets the focus handler set the button state for that row; an empty
            // result disables the row buttons directly.
            if (gridTable.Rows.Count > 0)
            {
                this.gridMessages.GridView.FocusedRowHandle = 0;
            }
            else
            {
                SetButtonsEnable(false);
            }

            this.Cursor = cursor;

        }

        /// <summary>create new message add it to the table (if the message was created)</summary>
        private SqlServerMessageDialog CreateSqlServerMessageDialog(int maxUserMsg)
        {
            // Passes the default language with Create, so the editor's value list is empty and its
            // shown value is the default language.
            EditorData langEditor = this.CreateLanguageEditor(ConstStrings.DEFAULT_LANGUAGE, EnumActionType.Create);
            //create message properties with default message number - sql server will define it automatically
            SqlServerMessageProperties msgProp = new SqlServerMessageProperties(maxUserMsg,
                                                                                langEditor,
                                                                                EnumActionType.Create,
                                                                                EnumSeverityLevel.Information2,
                                                                                Global.GetString(typeof(SlqServerMessagesDialog), "User defined message"), 
                                                                                false);
            // Called on the new properties before they are handed to the dialog.
            msgProp.ActivatePropertiesValidator();

            SqlServerMessageDialog msgDialog = this.CreateSqlServerMessageDialog(msgProp,
                                                                                 this.CreateMessageForSuccessOperation(EnumActionType.Create));
            return msgDialog;
        }

        /// <summary>edit sql server message and save changed to tatble (if message was changed)</summary>
        private SqlServerMessageDialog CreateSqlServerMessageDialog(FastRow data, EnumActionType actionType)
        {
            // The row's numeric severity is mapped back to an enum member; a number with no match
            // becomes Information2.
            EnumSeverityLevel severityLevel = this.FindSeverityLevel(DoeUtils.ReadSqlInt32Field(data, "Severity"));
            int message = DoeUtils.ReadSqlInt32Field(data, "Message");
            // initialize and fill the langEditor with possible languages
            string msgLanguage =DoeUtils.ReadSqlStringField(data, "MsgLanguageName");
            SqlServerMessageProperties msgProp = null;

            // Alter keeps the row's text and logged flag. Other actions, such as CreateLike, keep
            // only the number and severity and start with placeholder text and logging off.
            if (actionType == EnumActionType.Alter)
            {
                msgProp = new SqlServerMessageProperties(message,
                                                        this.CreateLanguageEditor(msgLanguage, EnumActionType.Alter),
                                                        actionType,
                                                        severityLevel,
                                                        DoeUtils.ReadSqlStringField(data,"Description"),
                                                        DoeUtils.ReadSqlBooleanField(data, "Logged"));
            }
            else
            {
                msgProp = new SqlServerMessageProperties(message,
                                                         this.CreateLanguageEditor(msgLanguage, actionType),
                                                         actionType,
                                                         severityLevel,
                                                         Global.GetString(typeof(SlqServerMessagesDialog), "User defined message"),
                                                         false);
            }
            SqlServerMessageDialog msgDialog = this.CreateSqlServerMessageDialog(msgProp,
                                                                                 this.CreateMessageForSuccessOperation(actionType));
            return msgDialog;
        }

        /// <summary>create message dialog instance</summary>
        private SqlServerMessageDialog CreateSqlServerMessageDialog(SqlServerMessageProperties msgProps, string msgIfSuccess)
        {
            // Every message dialog gets this form's connection and the same icon index 129 used
            // for this form.
            SqlServerMessageDialog msgDialog = new SqlServerMessageDialog(msgProps, msgIfSuccess);
            //set connection property and concrete icon
            msgDialog.Connection = this._connection;
            msgDialog.SetIcon(129);
            return msgDialog;
        }

        /// <summary>create new message and add it to table (update the server)</summary>
        private void CreateMessage()
        {
            // The first press, or the first after a delete, queries the server. For example, a
            // server maximum of 50005 proposes 50006; a maximum at or above MaxUserMsgNum proposes
            // MaxUserMsgNum; no user messages (zero or less) proposes MinUserMsgNum.
            if (this._firstTimeNewBtnPressed)
            {
                this._firstTimeNewBtnPressed = false;
                MaxUserMessageNumberTrl trl =
                    MaxUserMessageNumberTrl.GetMaxUserMessageNumberTrl
                    (this._connection);
                // Clears cached results so MaxUserMessageNumber reflects the server now, not an
                // earlier read.
                trl.InvalidateCache();
                if (trl.MaxUserMessageNumber > 0)
                {
                    this._maxUserMsg = trl.MaxUserMessageNumber < DoeUtils.MaxUserMsgNum ? trl.MaxUserMessageNumber + 1 : DoeUtils.MaxUserMsgNum;
                }
                else
                {
                    this._maxUserMsg = DoeUtils.MinUserMsgNum;
                }
            }
            else if (this._isMessageAdded && this._maxUserMsg < DoeUtils.MaxUserMsgNum)
            {
                // Later presses step the proposal by one only if the previous create added a row,
                // and never past MaxUserMsgNum; a cancelled dialog reuses the same number.
                this._maxUserMsg++;
            }
            SqlServerMessageDialog msgDialog = null;
            try
            {

                msgDialog = this.CreateSqlServerMessageDialog(this._maxUserMsg);
                // ShowDialog is evaluated first, and its result with the edited properties decides
                // whether a row is added.
                this._isMessageAdded = this.AddNewMessage(msgDialog.ShowDialog(), msgDialog.MessageProperties);
            }
            catch (Exception exc)
            {
                // A failure counts as no message added, so the next New press does not skip a
                // number.
                this._isMessageAdded = false;
                NotificationManager.Exception(this, exc);
            }
            finally
            {
                if (msgDialog != null)
                {
                    // The dialog is disposed on every path, including after an exception.
                    msgDialog.Dispose();
                }
            }
        }

        /// <summary>modify sql server message and chande its representation in the messages table (update the server)</summary>
        private void ModifyMessage()
        {
            // Keeps the row handle so focus can return to the edited row after the grid is
            // refreshed.
            GridView view = (GridView)gridMessages.GridControl.MainView;
            int rowHandle = view.FocusedRowHandle;
            FastRow rowData = (FastRow)view.GetRow(rowHandle);
            if (rowData == null)
            {
                return;
            }
            // invoke the dialog
            SqlServerMessageDialog msgDialog = null;
            try
            {
                msgDialog = this.CreateSqlServerMessageDialog(rowData, EnumActionType.Alter);

                // check if user wants to change message
                if (DialogResult.OK == msgDialog.ShowDialog())
                {
                    // change table's appropriate row (sp succesfully changed server's settings)
                    rowData["MsgLanguageName"] = msgDialog.MessageProperties.Language;
                    // The row is updated only after OK, using the dialog's final properties; the
                    // message number itself is never changed here.
                    rowData["Severity"] = msgDialog.MessageProperties.SeverityLevelNumber;
                    rowData["Description"] = msgDialog.MessageProperties.MessageText;
                    rowData["Logged"] = msgDialog.MessageProperties.WriteToWindowsEventLogon;
                    // RowData is part of table which is source of gird table - so gridView will be refreshed automatic
                    this.gridMessages.GridControl.RefreshDataSource();
                    this.gridMessages.GridView.FocusedRowHandle = rowHandle;
                }
            }
            catch (Exception exc)
            {
                NotificationManager.Exception(this, exc);
            }
            finally
            {
                if (msgDialog != null)
                {
                    msgDialog.Dispose();
                }
            }
        }

        /// <summary>clone sql server message with exchenged language - new message will be added to messages table (update the server)</summary>
        private void CloneMessage()
        {
            // Works on the focused row; with none focused, nothing happens.
            GridView view = (GridView)gridMessages.GridControl.MainView;
            FastRow rowData = (FastRow)view.GetRow(view.FocusedRowHandle);
            if (rowData == null)
            {
                return;
            }
            // clone and run the dialog
            SqlServerMessageDialog msgDialog = null;
            try
            {
                msgDialog = this.CreateSqlServerMessageDialog(rowData, EnumActionType.CreateLike);
                // The row is added only if the dialog returns OK, through the same path used for
                // new messages.
                this.AddNewMessage(msgDialog.ShowDialog(), msgDialog.MessageProperties);
            }
            catch (Exception exc)
            {
                this._isMessageAdded = false;
                NotificationManager.Exception(this, exc);
            }
            finally
            {
                if (msgDialog != null)
                {
                    msgDialog.Dispose();
                }
            }
        }

        /// <summary>delete message (update the server)</summary>
        private void DeleteMessage()
        {
            // With no focused row there is nothing to drop.
            GridView view = (GridView)gridMessages.GridControl.MainView;
            FastRow rowData = (FastRow)view.GetRow(view.FocusedRowHandle);
            if (rowData == null)
            {
                return;
            }
            // The owning table is kept so the row can be removed from it after the server drop
            // succeeds.
            FastTable gridTable = rowData.Table;

            // execute script and delete the message
            SqlServerMessageProperties msgProp = new SqlServerMessageProperties(DoeUtils.ReadSqlInt32Field(rowData, "Message"),
                                                                                EnumActionType.Drop,
                                                                                DoeUtils.ReadSqlStringField(rowData, "MsgLanguageName"));
            
            // form script info structure
            ScriptInfo scriptInfo = new ScriptInfo();
            // initialize notification - it will be passed to the activity of the workflow=notification ABOUT the ACTIVITY
            NotificationInfo notification = new NotificationInfo(ObjectActivity.Delete, this._connection.TypeTrl);
            // The drop script is carried inside a Delete notification, and the script info holding
            // it is what ExecuteScript runs.
            notification.Append(msgProp.GetScript());
            scriptInfo.NotificationInfo.Add(notification);
            string successMessage = this.CreateMessageForSuccessOperation(EnumActionType.Drop);
            // The grid changes only when the script reports success; on failure the row stays and
            // nothing else changes.
            if (DoeFormExecuteScript.ExecuteScript(scriptInfo, this._connection, successMessage))
            {
                gridTable.Rows.Remove(rowData);
                this.gridMessages.GridControl.RefreshDataSource();
                this.SetMessagesCounter(gridTable.Rows.Count);
                // After a delete the cached next number may be stale, so the next New press
                // re-queries the server.
                this._firstTimeNewBtnPressed = true;
                this.SetButtonsEnable((gridTable.Rows.Count > 0));
            }
        }

        /// <summary>define the severity level by its code number</summary>
        private EnumSeverityLevel FindSeverityLevel(int sevLevelToFind)
        {
            // Information2 is returned when no enum member's script string matches.
            EnumSeverityLevel severityLevel = EnumSeverityLevel.Information2;
            Type enumType = typeof(EnumSeverityLevel);
            Array arSevLevelsInt = System.Enum.GetValues(enumType);
            foreach (EnumSeverityLevel sevLevel in arSevLevelsInt)
            {
                // Each member's script string is parsed as an integer and compared; the first
                // match wins. For example, a row severity of 16 returns the member whose script
                // string is "16".
                if ((int.Parse(AttributeUtils.GetScriptString(sevLevel)) == sevLevelToFind))
                {
                    severityLevel = sevLevel;
                    break;
                }
            }
            return severityLevel;
        }

        /// <summary>create the message which will be inserted into notification panel in case of successful execution </summary>
        private string CreateMessageForSuccessOperation(EnumActionType actionType)
        {
            // Create and CreateLike share a text. Drop and any other value fall through to the
            // "deleted" text.
            if (actionType == EnumActionType.Create || actionType == EnumActionType.CreateLike)
            {
                return Global.GetString(typeof(SlqServerMessagesDialog), "Message successfully created");
            }
            else if (actionType == EnumActionType.Alter)
            {
                return Global.GetString(typeof(SlqServerMessagesDialog), "Message successfully altered");
            }
            else
            {
                return Global.GetString(typeof(SlqServerMessagesDialog), "Message successfully deleted");
            }
        }

        /// <summary> show buttons controlling current user actions</summary>
        /// <param name="enable"></param>
        private void SetButtonsEnable(bool enable)
        {
            // Edit, Delete and Add-language move together; New and Find are never disabled here.
            this.btnAddLang.Enabled = this.btnEdit.Enabled = this.btnDelete.Enabled = enable;
        }

        #endregion

        #region Handling of the buttons events

        /// <summary>press "Find"-button in the corresponding gridview</summary> 
        private void OnFindButtonClick(object sender, EventArgs e)
        {
            this.FindMessages();
        }

        /// <summary>create new message</summary>
        private void OnNewMessageButtonClick(object sender, EventArgs e)
        {
            this.CreateMessage();
        }

        /// <summary>edit selected message</summary>
        private void OnEditMessageButtonClick(object sender, EventArgs e)
        {
            this.ModifyMessage();
        }

        /// <summary>create a message in another language and with the same severuty level and text description</summary> 
        private void OnBtnAddLangClick(object sender, EventArgs e)
        {
            this.CloneMessage();
        }

        /// <summary>delete the message</summary>
        private void OnDeleteMessageButtonClick(object sender, EventArgs e)
        {
            this.DeleteMessage();
        }

        /// <summary>refresh form before events</summary>
        private void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // A null row leaves the buttons as they are. Otherwise the row buttons are enabled
            // only for numbers at or above MinUserMsgNum, so lower-numbered messages can be viewed
            // but not edited, cloned or dropped.
            FastRow rowData = (FastRow)this.gridMessages.CurrentView.GetRow(e.FocusedRowHandle);
            if (rowData != null)
            {
                this.SetButtonsEnable(DoeUtils.ReadSqlInt32Field(rowData, "Message") >= DoeUtils.MinUserMsgNum);
            }
        }

        #endregion

        #endregion  // User defined code

        #endregion

        #region Delegates

        private delegate void HandleNotificationDelegate(string dbObject);

        #endregion
    }
}
