/*
 * Drives the dialog that creates or alters a database default. It has a general page for name,
 * value and QI, pages for binding the default to table columns and to user data types, an
 * extended-properties page and a script page. All edited state lives in one DefaultProperties
 * instance built in Initialize. Each page fills its controls from that instance the first time it
 * is opened. RefreshDataFromUI copies control contents back on every page switch and before
 * Execute. Two BitVector32 masks record which pages have been opened and which data sets are
 * loaded, so each load runs once and is repeated only after Refresh or a change of database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Trl.Uddts;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
	/// <summary>
	/// Represents the dialog to create or alter a default
	/// </summary>
	public sealed partial class DefaultEditForm : SqlServerDoeForm
	{
		#region Constants

		/// <summary>
		/// Fallback schema, applied in RefreshUIData when an existing default comes back with no
		/// schema name.
		/// </summary>
		private const string c_sDefaultSchemaName = "dbo";

		#endregion

		/// <summary>
		/// Each member is a single-bit mask used as an index into _bv32DataLoaded; BitVector32's
		/// int indexer tests and sets exactly these bits.
		/// </summary>
		[Flags]
		private enum DataIDFlags
		{
			None					= 0,
			General					= 1,
			Tables					= 1 << 1,
			UDDTs					= 1 << 2,
			ExtendedProperties		= 1 << 3,
		}

		/// <summary>
		/// Single-bit masks for _bv32PagesActivated, one per page, produced from PageIndexID by
		/// ConvertFrom. None is 0, and BitVector32 reports mask 0 as set, so a page that maps to
		/// None never gets a first-activation handler.
		/// </summary>
		[Flags]
		private enum PageIndexIDFlags
		{
			None					= 0,
			General					= 1,
			BoundColumns				= 1 << 1,
			BoundUDTs				= 1 << 2,
			ExtendedProperties		= 1 << 3,
			Script					= 1 << 4,
		}

		/// <summary>
		/// Values are positions in SelectPageList and Pages. The three designer pages take 0 to 2,
		/// and the extended page added in the constructor takes 3. Show also passes these values as
		/// the page to open first.
		/// </summary>
		public enum PageIndexID
		{
			None					= -1,
			General					= 0,
			BoundColumns				= 1,
			BoundUDTs				= 2,
			ExtendedProperties		= 3,
			Script					= 4,
		}
	
		/// <summary>
		/// The control which will give focus in the case of error
		/// </summary>
		Control _MissingValueExceptionPlace;

		/// <summary>
		/// Bits set once a page's first-activation handler has run. Several refresh methods only
		/// touch a page's controls after its bit is set, because the controls hold designer blanks
		/// until then.
		/// </summary>
		private BitVector32 _bv32PagesActivated	= new BitVector32();
		/// <summary>
		/// Bits set once a data set has been loaded. Cleared by RefreshButtonExecute and by
		/// RefreshDataFromUI when the database changes, which forces a reload on next use.
		/// </summary>
		private BitVector32 _bv32DataLoaded		= new BitVector32();

		/// <summary>
		/// Runtime type of the last accepted trl from HandleType, returned by TrlType. It stays
		/// null until an accepted type arrives.
		/// </summary>
		Type _typeTrlType;

		/// <summary>
		/// Single shared model for the dialog, created in Initialize. Controls read from it when a
		/// page is first shown and write back into it in RefreshDataFromUI.
		/// </summary>
		private DefaultProperties _defaultProperties;
		/// <summary>
		/// Definition page for extended properties
		/// </summary>
		ExtendedPropertiesPage pageExtended;

		/// <summary>
		/// None acts as "not yet queried", so the database's comparison style is fetched at most
		/// once, on the first visit to the extended page.
		/// </summary>
		EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;

		#region Construction, initialisation

		/// <summary>
		/// Creates the form for creation or alteration of defaults 
		/// </summary>

		public DefaultEditForm()
		{
			// Designer setup must come first so Pages already holds the three designer pages
			// before the extended page is appended.
			InitializeComponent();
			InitializeComponentOwn();

			// Added after the designer pages, so it becomes the fourth entry in Pages, matching
			// PageIndexID.ExtendedProperties.
			pageExtended = new ExtendedPropertiesPage();
			Controls.Add(pageExtended);
			Pages.Add(pageExtended);

			//manage Help
			helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
			helpTopicProvider.SetHelpTopic(pageExtended, @"Define_Extended_Properties.htm");

			helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
			helpTopicProvider.SetHelpTopic(SqlPageControl, @"Database_Browser/SQL_Script.htm");

		}
		#endregion

		#region DoeForm Overridables

		protected override Type TrlType
		{
			// Set by HandleType. Reads null if no accepted trl has been handled yet.
			get { return _typeTrlType; }
		}

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
		{
			// Existence checks for this form always go through a default-properties trl built for
			// the given location and connection.
			return new DefaultPropertiesTrl(propertiesTrlLocation, connection);
		}

		protected override bool HandleType(ITrl trl)
		{
			// GetType gives the concrete runtime type, so the test below accepts the three default
			// trl types and any base type or interface they share.
			Type typeTrl = trl.GetType();

			if (IsAccessibleTrlToProcess(typeTrl))
			{
				// The type is recorded before the base call, so TrlType already returns it while
				// base.HandleType runs. A rejected type leaves the previous value in place.
				_typeTrlType = typeTrl;
			}

			bool bResult = base.HandleType(trl);

			return bResult;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// For Create there is no parsed object yet, so the displayed object name comes only
			// from the name control later.
			if (ActionType != EnumActionType.Create)
			{
				DatabaseObject = Trl.Parser.DatabaseObject;
			}
			// Must come after base.Initialize, which supplies Trl and ActionType to the model.
			_defaultProperties = new DefaultProperties(Trl, ActionType);

			// General data comes from the DefaultProperties constructor, so it counts as loaded
			// from the start.
			_bv32DataLoaded[(int)DataIDFlags.General] = true;

			// The extended page's closing handler is wired here, once per form.
			ActivePageChanged += OnActivePageChanged_NotInherited;
			FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// For a copy of an existing default, the name is selected so the user can type a new
			// one straight away.
			if (ActionType == EnumActionType.CreateLike)
			{
				_objectNameControlDefault.SelectAndFocusObjectName();
			}
		}

		protected override void NotifySuccess()
		{
			// Cached trls of the model are invalidated before the base class reports success.
			_defaultProperties.InvalidateOwnTrls();

			base.NotifySuccess();
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			// Captured before anything is reset. A non-empty table list means bound-column edits
			// could be discarded, so only then is the user asked. Otherwise the result stays Yes
			// and the reload proceeds silently.
			bool bReload = _defaultProperties.HashTablesList.Count > 0;
			// These three caches are dropped whatever the user answers below, so later loads query
			// the server again.
			TableListTrl.GetTableListTrl(Connection, _defaultProperties.DatabaseName).InvalidateCache();

			DefaultBoundUddtsTrl.GetDefaultBoundUddtsTrl(Connection, _defaultProperties.DatabaseName).InvalidateCache();
			UddtListTrl.GetUddtListTrl(Connection, _defaultProperties.DatabaseName).InvalidateCache();


			DialogResult confirmationResult = DialogResult.Yes;
			string sConfirmationMessage = bReload ?
				Global.GetString(typeof(DefaultEditForm), "The information about this object will be reloaded and all modified data will be lost. Do you want to continue?") :
				Global.GetString(typeof(DefaultEditForm), "The information about this object will be reloaded and some modified data can be lost. Do you want to continue?");

			if (bReload)
			{
				confirmationResult = ConfirmationForm.Show(
					ConfirmationButtons.YesNo,
					Global.GetString(typeof(DefaultEditForm), "Confirm"),
					sConfirmationMessage);
			}

			// Without a database name there is nothing to reload.
			if (!string.IsNullOrEmpty(_defaultProperties.DatabaseName))
			{
				if (confirmationResult == DialogResult.Yes || confirmationResult == DialogResult.OK)
				{
					// Both flags are cleared and tables are reloaded here. UDDTs are reloaded here
					// only when their page has already been opened.
					_bv32DataLoaded[(int)DataIDFlags.Tables] = false;
					// Tables are reloaded at once, even when the columns page has not been opened.
					// UDDTs are reloaded only if their page is open; otherwise OnPageActivated
					// reloads them on the next visit because the flag is now clear.
					_bv32DataLoaded[(int)DataIDFlags.UDDTs] = false;
					LoadTables();
					if (_bv32PagesActivated[(int)PageIndexIDFlags.BoundUDTs])
					{
						LoadUDTs();
						RefreshUIBoundUDTsList();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Adds the default to the selected column
		/// </summary>
		public static void BindDefaultToColumn(object sender, ItemClickEventArgs e)
		{
			// The default object comes from the context of the clicked menu item. The form then
			// opens with the columns page selected.
			UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
			DefaultTrl defaultTrl = (DefaultTrl)UIActionEntry.GetContextTrl(actionEntry);
			DefaultEditForm.Show(sender, e, defaultTrl, PageIndexID.BoundColumns);
		}

		/// <summary>
		/// Adds the default to the selected UDDT
		/// </summary>
		public static void BindDefaultToUDDT(object sender, ItemClickEventArgs e)
		{
			// Same as BindDefaultToColumn, but the form opens on the UDDT binding page.
			UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
			DefaultTrl defaultTrl = (DefaultTrl)UIActionEntry.GetContextTrl(actionEntry);
			DefaultEditForm.Show(sender, e, defaultTrl, PageIndexID.BoundUDTs);
		}

		public static void Show(object sender, ItemClickEventArgs e, DefaultTrl defaultTrl, PageIndexID pageIndexID)
		{
			DoeCustomTagArgs doeCustomTagArgs = new DoeCustomTagArgs();
			// The enum value is the page index the base form selects first.
			doeCustomTagArgs.PageIndexInitial = (int)pageIndexID;
			SqlServerDoeForm.Alter(sender, e, new ITrl[] { defaultTrl }, doeCustomTagArgs);
		}

		#region Button handler

		/// <summary>
		/// The flag is never read. Before scripting, the extended page must be initialised, because
		/// GenerateScript reads it.
		/// </summary>
		public ScriptInfo GetScript(bool bUnused)
		{
			EnumActionType actionType = _defaultProperties.ActionType;

			LoadExtendedProperties();

			// A non-empty value is tested by the server and may come back wrapped in quotes. The
			// text box and the model both receive the checked form, so the user sees what will be
			// scripted.
			if (!string.IsNullOrEmpty(_textEditDefaultValue.Text))
			{
				string sTempDefaultValueAfterCheck = SmartQuoteBySQLExecution(_textEditDefaultValue.Text);
				_textEditDefaultValue.Text = sTempDefaultValueAfterCheck;
				_defaultProperties.BodyScript = sTempDefaultValueAfterCheck;
			}

			ScriptInfo scriptInfo = new ScriptInfo();

			// A script is built only when no errors were added. Otherwise the returned ScriptInfo
			// carries just the errors.
			if (CheckForErrors(scriptInfo))
			{
				// The object info is set again from the current names, because the user may have
				// renamed the default since the page was loaded.
				pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetDefaultInfo(Connection, 
					_defaultProperties.DatabaseName,
					_defaultProperties.SchemaName,
					_defaultProperties.DefaultName));
				string sScriptDefaultPart = _defaultProperties.GetScript();
				// The extended-properties part is told whether the default part recreates the
				// object.
				string sScriptExtendedPropertiesPart = pageExtended.GenerateScript(_defaultProperties.IsRecreateScriptGenerated);

				StringBuilder sb = new StringBuilder(
					DefaultProperties.InitialScriptLength + 
					ExtendedPropertiesPL.InitialScriptLength);
				sb.Append(sScriptDefaultPart);
				if (!string.IsNullOrEmpty(sScriptExtendedPropertiesPart))
				{
					sb.AppendLine().Append(sScriptExtendedPropertiesPart);
				}

				NotificationInfoCollection notificationInfoCollection = _defaultProperties.CreateNotifications();
				// Only the first notification receives the combined script; the loop always stops
				// after one item. With an empty collection nothing gets the script.
				foreach (NotificationInfo notificationInfo in notificationInfoCollection)
				{
					notificationInfo.Append(sb.ToString());
					break;
				}
				scriptInfo.NotificationInfo.AddRange(notificationInfoCollection);
			}
			return scriptInfo;
		}
		#endregion

		#region Execution


		public override ScriptInfo GetScript()
		{
			// Delegates to the overload, whose argument has no effect.
			return GetScript(false);
		}

		public override bool Execute()
		{
			// On any page other than the script page, control contents are copied into the model
			// first, so the base class scripts the latest edits.
			if (PageIndex != (int)PageIndexID.Script)
			{
				RefreshDataFromUI();
			}

			bool bResult = base.Execute();

			return bResult;
		}

		#endregion

		#region isAccessibleTrlToProcess

		private static bool IsAccessibleTrlToProcess(Type typeTrl)
		{
			// Matches when the runtime type equals, or is a base of, DefaultTrl,
			// DefaultColumnChildTrl or DefaultTypeChildTrl.
			bool bIsAccessibleTrlToProcess =
				typeTrl.IsAssignableFrom(typeof(DefaultTrl)) ||
				typeTrl.IsAssignableFrom(typeof(DefaultColumnChildTrl)) ||
				typeTrl.IsAssignableFrom(typeof(DefaultTypeChildTrl));

			return bIsAccessibleTrlToProcess;
		}

		#endregion

		#region Pages

		private void InitializeComponentOwn()
		{
			// Sets the object-type caption shown by the base form.
			DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Default);
		}
		private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
		{
			// PageIndex is cast straight to PageIndexID, which relies on the page order described
			// on that enum.
			ActivatePage((PageIndexID)PageIndex);
		}

		/// <summary>
		/// Turns a page position into its single-bit mask. Any value without a case, including
		/// None, returns PageIndexIDFlags.None.
		/// </summary>
		private static PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
		{
			PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;
			switch (pageIndexID)
			{
				case PageIndexID.General:
					pageIndexIDFlags = PageIndexIDFlags.General;
					break;
				case PageIndexID.BoundColumns:
					pageIndexIDFlags = PageIndexIDFlags.BoundColumns;
					break;
				case PageIndexID.BoundUDTs:
					pageIndexIDFlags = PageIndexIDFlags.BoundUDTs;
					break;
				case PageIndexID.ExtendedProperties:
					pageIndexIDFlags = PageIndexIDFlags.ExtendedProperties;
					break;
				case PageIndexID.Script:
					pageIndexIDFlags = PageIndexIDFlags.Script;
					break;
			}
			return pageIndexIDFlags;
		}

		private void ActivatePage(PageIndexID pageIndexID)
		{
			// The page control is read back from the selected list item. The cast fails if the
			// index has no item.
			DoePageControl pageControl = (DoePageControl)((ListBoxItem)SelectPageList.Items[(int)pageIndexID]).Value;

			pageControl.Enabled = true;

			// This maps onto the order that the pages get displayed in.
			PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);
			// First-time setup and data synchronisation run before the other pages are disabled.
			OnPageActivated(pageIndexIDFlags);

			// Only the active page stays enabled. The loop disables every other entry in the page
			// list.
			for (int i = 0; i < SelectPageList.Items.Count; i++)
			{
				if (i != (int)pageIndexID)
				{
					((DoePageControl)((ListBoxItem)SelectPageList.Items[i]).Value).Enabled = false;
				}
			}
		}

		private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
		{
			// Each page's setup handler, which also attaches its event handlers, runs only on its
			// first activation. The Script page has no handler but is still marked.
			if (!_bv32PagesActivated[(int)pageIndexIDFlags])
			{
				switch (pageIndexIDFlags)
				{
					case PageIndexIDFlags.General:
						OnGeneralActivated(this, new EventArgs());
						break;
					case PageIndexIDFlags.BoundColumns:
						OnColumnsActivated(this, new EventArgs());
						break;
					case PageIndexIDFlags.BoundUDTs:
						OnUDTsActivated(this, new EventArgs());
						break;
					case PageIndexIDFlags.ExtendedProperties:
						OnExtendedPropertiesActivated(this, new EventArgs());
						break;
				}
				// Marked after the handler runs. This is why RefreshUIBoundUDTsList calls
				// ActivateControl during the first UDDT visit rather than just swapping the list.
				_bv32PagesActivated[(int)pageIndexIDFlags] = true;
			}
			// Runs on every activation, so the model picks up edits from the page being left.
			// After the first UDDT visit this also reads the control's freshly loaded list back.
			RefreshDataFromUI();
			// Catches UDDT data that was invalidated after the page's first visit, such as by a
			// database change or Refresh. On the first visit the flag is already set by
			// OnUDTsActivated, so no second load happens.
			if (pageIndexIDFlags == PageIndexIDFlags.BoundUDTs && !_bv32DataLoaded[(int)DataIDFlags.UDDTs])
			{
				LoadUDTs();
				RefreshUIBoundUDTsList();
			}
		}

		private void OnGeneralActivated(object sender, EventArgs e)
		{
			// Attached once, so each name edit updates the model and form caption while the user
			// types.
			_objectNameControlDefault.TextAnyDataChanged += OnDefaultFullNameChanged;

			// Fills the general-page controls from the model. RefreshDefaultProperties relies on
			// this having happened.
			RefreshUIData();
		}

		private void OnColumnsActivated(object sender, EventArgs e)
		{
			// Changing saves the selection for the table being left; Changed shows the saved
			// selection for the new table.
			_defaultBoundColumnsControlColumns.ObjectNameChanging += OnObjectNameChanging;
			_defaultBoundColumnsControlColumns.ObjectNameChanged += OnObjectNameChanged;

			// Loads the table choices into the columns control before its selection is drawn.
			LoadTables();

			RefreshUIBoundColumnsList();
		}

		private void OnUDTsActivated(object sender, EventArgs e)
		{
			LoadUDTs();

			RefreshUIBoundUDTsList();
			// Attached once, because this method runs only on the page's first activation.
			// Returning null accepts the value; a message rejects it.
			_defaultBoundUDTsControl.PropertyValidating += delegate(BoundUDTProperties boundUDTPropertiesPar, string sPropertyNamePar, object oNewPropertyValuePar)
			{
				string sErrorMessage = null;
				// FutureOnly may be switched on only when the binding differs from the original.
				// For example, a type still bound exactly as loaded cannot take FutureOnly = true.
				if (sPropertyNamePar == "FutureOnly" &&
					(bool)oNewPropertyValuePar &&
					boundUDTPropertiesPar.BoundUDTPropertiesStructVal == boundUDTPropertiesPar.BoundUDTPropertiesStructOriginal)
				{
					sErrorMessage = Global.GetString(typeof(DefaultEditForm), "Is not applicable for unchanged binding. Change binding before.");
				}
				return sErrorMessage;
			};
		}

		private void OnExtendedPropertiesActivated(object sender, EventArgs e)
		{
			if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
			{
				// Queried with the trl's location and the form's connection the first time only;
				// the cached value is reused on later visits.
				_enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, this.Connection);
			}

			pageExtended.ComparisonStyle = _enumCollationComparisonStyle;

			LoadExtendedProperties();
		}
		#endregion

		#region Data

		private void OnObjectNameChanging(object sender, ChangingEventArgs e)
		{
			// Stores the outgoing table's column choices in the model before the control moves to
			// another table.
			RefreshBoundColumnsList();
		}

		private void OnObjectNameChanged(object sender, EventArgs e)
		{
			// Shows the model's saved column choices for the newly selected table.
			RefreshUIBoundColumnsList();
		}

		private void RefreshUIData()
		{
			if (ActionType == EnumActionType.Create)
			{
				// Create uses the trl alone, while other actions pass the parsed schema,
				// parser.Extra[1], the object name and the action type. Both paths add the value
				// editor and QI box to the header and capture the value editor's error anchor.
				_objectNameControlDefault.ActivateControl(Trl);
				_objectNameControlDefault.AddControlToHeader(
							Global.GetString(typeof(DefaultEditForm), "&Value:"),
							_textEditDefaultValue,
							out _MissingValueExceptionPlace);
				_objectNameControlDefault.AddControlToHeader(string.Empty, _checkBoxQI);
			}
			else
			{
				ITrlParser parser = Trl.Parser;
				_objectNameControlDefault.ActivateControl(parser.Schema, parser.Extra[1],
					parser.DatabaseObject, Trl, ActionType, true);

				_objectNameControlDefault.AddControlToHeader(Global.GetString(typeof(DefaultEditForm), "&Value:"),
							_textEditDefaultValue, out _MissingValueExceptionPlace);
				_objectNameControlDefault.AddControlToHeader(string.Empty, _checkBoxQI);
			}

			// Control values are overwritten from the model after activation, so the model wins
			// over anything set by ActivateControl.
			_objectNameControlDefault.DatabaseName = _defaultProperties.DatabaseName;
			_objectNameControlDefault.ObjectName = _defaultProperties.DefaultName;
			_objectNameControlDefault.SchemaName = _defaultProperties.SchemaName;

			// An existing default with no schema is shown as, and saved under, the fallback
			// schema. For Create, an empty schema is left as is.
			if (ActionType != EnumActionType.Create && string.IsNullOrEmpty(_objectNameControlDefault.SchemaName))
			{
				_defaultProperties.SchemaName = c_sDefaultSchemaName;
				_objectNameControlDefault.SchemaName = _defaultProperties.SchemaName;
			}

			_textEditDefaultValue.Text = _defaultProperties.BodyScript;
			_checkBoxQI.Checked = _defaultProperties.QI;
		}

		private void RefreshUIBoundColumnsList()
		{
			List<DBObjectIDStruct> columnsNames = null;
			if (string.IsNullOrEmpty(_defaultBoundColumnsControlColumns.SchemaName) || string.IsNullOrEmpty(_defaultBoundColumnsControlColumns.ObjectName))
			{
				// With no table chosen, the control gets an empty list rather than null.
				columnsNames = new List<DBObjectIDStruct>(0);
			}
			else
			{
				// Bindings are keyed by table name, schema and the Table object type. A table with
				// no saved entry also gets an empty list.
				DBObjectIDStruct columnKey = new DBObjectIDStruct(_defaultBoundColumnsControlColumns.ObjectName,
													_defaultBoundColumnsControlColumns.SchemaName,
													ToadObjectType.Table);

				columnsNames = _defaultProperties.BoundColumnsNames.ContainsKey(columnKey) ? _defaultProperties.BoundColumnsNames[columnKey] : new List<DBObjectIDStruct>(0);
			}
			_defaultBoundColumnsControlColumns.BoundColumnsNames = columnsNames;
		}

		private void RefreshUIBoundUDTsList()
		{
			List<BoundUDTProperties> boundUDTPropertiesList = null;
			// Each stored binding is wrapped for the control with action Alter, whatever the
			// form's own action type.
			boundUDTPropertiesList = new List<BoundUDTProperties>(_defaultProperties.BoundUDTsProperties.Count);
			foreach (BoundUDTPropertiesStruct boundUDTPropertiesStruct in _defaultProperties.BoundUDTsProperties)
			{
				boundUDTPropertiesList.Add(new BoundUDTProperties(Common.Enums.EnumActionType.Alter, boundUDTPropertiesStruct));
			}
			// Once the page has been opened the control is only given the new list, so its
			// handlers are not attached again.
			if (_bv32PagesActivated[(int)PageIndexIDFlags.BoundUDTs])
			{
				_defaultBoundUDTsControl.UDTProperties = boundUDTPropertiesList;
				_defaultBoundUDTsControl.RefreshControl();
			}
			else
			{
				// First visit: ActivateControl sets up the control with the form's action type and
				// the list. Later calls replace the list and redraw.
				_defaultBoundUDTsControl.ActivateControl(ActionType, boundUDTPropertiesList);
			}
		}


		private void RefreshDataFromUI()
		{
			// Old names are captured before the model is overwritten so a change of database can
			// be detected.
			string sDatabaseName = _defaultProperties.DatabaseName;
			string sTableSchemaName = _defaultProperties.SchemaName;

			RefreshDefaultProperties();

			// When the database changes, UDDTs are marked for reload. Tables are marked only if
			// the schema also changed, so a move from database A to B that keeps schema dbo leaves
			// the loaded table list in place.
			if (DoeUtils.CompareDatabaseNames(sDatabaseName, _defaultProperties.DatabaseName) != 0)
			{
				_bv32DataLoaded[(int)DataIDFlags.UDDTs] = false;
				if (DoeUtils.CompareDBObjectsNames(sTableSchemaName, _defaultProperties.SchemaName) != 0)
				{
					_bv32DataLoaded[(int)DataIDFlags.Tables] = false;
				}
			}

			// Column bindings are saved before UDDT bindings. Each call does nothing until its
			// page has been opened.
			RefreshBoundColumnsList();
			RefreshBoundUDTsList();
		}

		private void RefreshDefaultProperties()
		{
			// Before the general page is opened its controls still hold designer blanks, and
			// copying them would wipe the model's names and value.
			if (_bv32PagesActivated[(int)PageIndexIDFlags.General])
			{
				_defaultProperties.BodyScript = _textEditDefaultValue.Text;
				_defaultProperties.QI = _checkBoxQI.Checked;
				_defaultProperties.DefaultName = _objectNameControlDefault.ObjectName;
				_defaultProperties.SchemaName = _objectNameControlDefault.SchemaName;
				_defaultProperties.DatabaseName = _objectNameControlDefault.DatabaseName;
			}
		}

		private void RefreshBoundColumnsList()
		{
			// Nothing is saved until the columns page has been opened and a table is selected.
			if (_bv32PagesActivated[(int)PageIndexIDFlags.BoundColumns] && !string.IsNullOrEmpty(_defaultBoundColumnsControlColumns.SchemaName) && !string.IsNullOrEmpty(_defaultBoundColumnsControlColumns.ObjectName))
			{
				DBObjectIDStruct columnKey = new DBObjectIDStruct(_defaultBoundColumnsControlColumns.ObjectName,
													_defaultBoundColumnsControlColumns.SchemaName,
													ToadObjectType.Table);
				List<DBObjectIDStruct> columnsNames = _defaultBoundColumnsControlColumns.BoundColumnsNames;

				// An empty or null selection removes the table's entry and returns. If no entry
				// existed, it falls through and, as the list is empty, does nothing.
				if ((columnsNames == null) || (columnsNames.Count <= 0))
				{
					if (_defaultProperties.BoundColumnsNames.ContainsKey(columnKey))
					{
						_defaultProperties.BoundColumnsNames.Remove(columnKey);
						return;
					}
				}

				// A non-empty selection replaces an existing entry or adds a new one, so each
				// table has at most one entry.
				if ((columnsNames != null) && (columnsNames.Count > 0))
				{
					if (_defaultProperties.BoundColumnsNames.ContainsKey(columnKey))
					{
						_defaultProperties.BoundColumnsNames[columnKey] = columnsNames;
						return;
					}

					_defaultProperties.BoundColumnsNames.Add(columnKey, columnsNames);
				}
			}
		}

		private void RefreshBoundUDTsList()
		{
			// Rebuilt from the control only after the page has been opened; before that the model
			// keeps the list it loaded.
			if (_bv32PagesActivated[(int)PageIndexIDFlags.BoundUDTs])
			{
				_defaultProperties.BoundUDTsProperties = new List<BoundUDTPropertiesStruct>(_defaultBoundUDTsControl.UDTProperties.Count);
				foreach (BoundUDTProperties boundUDTProperties in _defaultBoundUDTsControl.UDTProperties)
				{
					_defaultProperties.BoundUDTsProperties.Add(boundUDTProperties.BoundUDTPropertiesStructVal);
				}
			}
		}


		private void LoadExtendedProperties()
		{
			// Create has no stored extended properties to read. For other actions the page is
			// initialised once, with the model's current names and a trl at the default's location
			// plus "/EXTENDEDPROPERTIES".
			if (!_bv32DataLoaded[(int)DataIDFlags.ExtendedProperties] && ActionType != EnumActionType.Create)
			{
				pageExtended.Initialize(
					ActionType,
					ExtendedPropsObjectInfo.GetDefaultInfo(Trl.Connection,
						_defaultProperties.DatabaseName,
						_defaultProperties.SchemaName,
						_defaultProperties.DefaultName),
					new DefaultExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Connection));

				_bv32DataLoaded[(int)DataIDFlags.ExtendedProperties] = true;
			}
		}

		private void LoadTables()
		{

			if (!_bv32DataLoaded[(int)DataIDFlags.Tables])
			{
				// Tables are loaded for the model's current database and schema. The flag prevents
				// repeat loads until it is cleared.
				_defaultBoundColumnsControlColumns.LoadTables(Trl, _defaultProperties.DatabaseName, _defaultProperties.SchemaName, false);
				_bv32DataLoaded[(int)DataIDFlags.Tables] = true;
			}
		}

		private void LoadUDTs()
		{

			if (!_bv32DataLoaded[(int)DataIDFlags.UDDTs])
			{
				// Loads into the model, not the control; callers follow with
				// RefreshUIBoundUDTsList to show the result.
				_defaultProperties.LoadUDTs(_defaultProperties.DatabaseName);
				_bv32DataLoaded[(int)DataIDFlags.UDDTs] = true;
			}
		}

		#endregion


		#region Error check

		/// <summary>
		/// Checks for the errors and returns true if no errors were found
		/// </summary>
		bool CheckForErrors(ScriptInfo scriptInfo)
		{
			// Clearing errorProvider
			errorProvider.Clear();

			// checking for error of type "name is empty"
			if (DoeUtils.IsBlankOrEmptyString(_defaultProperties.DefaultName))
			{
				// Each failed check adds its own error and marks its control, so several errors
				// can be reported in one pass.
				string sTitle = Global.GetString(typeof(DefaultEditForm), "Missing Name");
				string sDescription = Global.GetString(typeof(DefaultEditForm), "You must specify a default name");
				ScriptError newScriptError =
					new ScriptError(sTitle, sDescription, _doePageControlGeneral,
					_objectNameControlDefault.MissingNameExceptionPlace,
					null);

				scriptInfo.Errors.Add(newScriptError);

				errorProvider.SetError(_objectNameControlDefault.MissingNameExceptionPlace, newScriptError.Description);
			}

			// The uniqueness error is raised only when the name, owner and database-name checks
			// all report false; one true value suppresses it.
			if (!(_defaultProperties.IsDefaultNameCorrect || _defaultProperties.IsDefaultOwnerCorrect || _defaultProperties.IsDefaultDatabaseNameCorrect))
			{
				ScriptError newScriptError = new ScriptError(
					Global.GetString(typeof(DefaultEditForm), "Invalid Name"),
					Global.GetString(typeof(DefaultEditForm), "This default already exists. Please specify a different default name."),
					_doePageControlGeneral,
					_objectNameControlDefault.MissingNameExceptionPlace,
					null);

				scriptInfo.Errors.Add(newScriptError);

				errorProvider.SetError(_objectNameControlDefault.MissingNameExceptionPlace, newScriptError.Description);
			}

			// checking for error of type "value is empty"
			if (DoeUtils.IsBlankOrEmptyString(_textEditDefaultValue.Text))
			{
				string sTitle = Global.GetString(typeof(DefaultEditForm), "Missing Value");
				string sDescription = Global.GetString(typeof(DefaultEditForm), "You must specify a default value");
				ScriptError newScriptError =
					new ScriptError(sTitle, sDescription, _doePageControlGeneral,
					_MissingValueExceptionPlace,
					null);

				scriptInfo.Errors.Add(newScriptError);
				// The anchor was captured in RefreshUIData when the value editor was placed in the
				// header.
				errorProvider.SetError(_MissingValueExceptionPlace, newScriptError.Description);
			}

			// Returns true only when the list holds no errors, including any already in the
			// ScriptInfo passed in.
			return scriptInfo.Errors.Count <= 0; 
		}

		#endregion

		#region Data handlers

		private void OnDefaultFullNameChanged(object sender, EventArgs e)
		{
			// Keeps the model and the base form's object name in step with each keystroke.
			_defaultProperties.DefaultName = _objectNameControlDefault.ObjectName;
			DatabaseObject = _defaultProperties.DefaultName;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Check expression, try enclosing it in quotes
		/// </summary>
		string SmartQuoteBySQLExecution(string defaultString)
		{
			// The raw text is tried first and kept if the server accepts it as an expression in
			// the default's database.
			if (DoeUtils.CheckExpression(Connection, _defaultProperties.DatabaseName, defaultString))
				return defaultString;

			// Second try: the same text enclosed as a script string without the N prefix. This
			// form is returned only if it passes the check.
			string str2 = DoeUtils.EncloseInScriptStringWithoutN(defaultString);
			if (DoeUtils.CheckExpression(Connection, _defaultProperties.DatabaseName, str2))
				return str2;
			// no difference, return first variant
			return defaultString;
		}
		#endregion
	}
}
