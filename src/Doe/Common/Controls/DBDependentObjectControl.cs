/*
 * Lets the user pick a database, schema and parent table or view for a dependent object, plus the
 * object's name. ActivateControl stores the trl and sets _loading, then fills the fields and
 * registers the header rows. For Create and CreateLike it loads the lists; for Drop it locks every
 * field. OnAcivated runs last and clears _loading. After that, changing the database or pressing
 * the Table or View button reloads the parent list through LoadContainers. The Table and View
 * buttons also raise ContainerTypeChanged.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Filter;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
	/// <summary>
	/// Summary description for DBDependentObjectControl.
	/// </summary>
	public sealed class DBDependentObjectControl : ObjectNameControl
	{
		#region private members

		/// <summary>
		/// Requered designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Decides whether the View button may be enabled. Turning it off while views are shown
		/// switches the parent list back to tables.
		/// </summary>
		private bool _allowView = true;
		#endregion

		#region public custom events

		/// <summary>
		/// Raised with this control as sender and null arguments each time the parent list switches
		/// between tables and views.
		/// </summary>
		public EventHandler ContainerTypeChanged;

		#endregion

		/// <summary>
		/// Selects which list the parent combo shows. It starts as Table and becomes Views only
		/// when activated with a Views parent or when the View button is pressed.
		/// </summary>
		private ToadObjectType _containerType = ToadObjectType.Table;

		public DBDependentObjectControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Derived from the trl of the selected parent item. It is Undefined when EditValue is not
		/// a TrlComboBoxRepositoryItem, for example when nothing is selected.
		/// </summary>
		public ToadObjectType CurrentObjectType
		{
			get
			{
				ToadObjectType type = ToadObjectType.Undefined;
				TrlComboBoxRepositoryItem item = cmbEditContainerName.EditValue as TrlComboBoxRepositoryItem;
				if (item != null)
					type = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(item.Trl);

				return type;
			}
		}

		public bool AllowView
		{
			get { return _allowView; }
			// The switch back to tables happens before the new value is stored. The View button is
			// enabled only when views are allowed and the Table button is enabled, so after Drop
			// activation it stays disabled.
			set
			{
				// If we don't have views support than we should
				// always view tables instead of them.
				if (!value && ContainerType == ToadObjectType.Views)
				{
					_containerType = ToadObjectType.Table;
					LoadContainers(_trl, DatabaseName);
					RiseEventContainerTypeChanged();
				}

				_allowView = value;
                btnView.Enabled = _allowView && btnTable.Enabled;
			}
		}

		public ToadObjectType ContainerType
		{
			get { return _containerType; }
		}

		/// <summary>
		/// The current database, schema and parent are saved before the caches are invalidated and
		/// the lists reloaded. They are then assigned back, because reloading the combos could
		/// otherwise leave a different selection.
		/// </summary>
		public override void RefreshData()
		{
			String schemaName = this.SchemaName;
			String databaseName = this.DatabaseName;
			ITrl selectedTrl = cmbEditContainerName.SelectedTrl;
			TableTrl tableTrl = _trl as TableTrl;
			ViewTrl viewTrl = _trl as ViewTrl;

			if (tableTrl != null)
				tableTrl.InvalidateCache();
			if (viewTrl != null)
				viewTrl.InvalidateCache();

			// The user list and schema list are refreshed for the database text in the combo, not
			// for the saved name.
			UserListTrl userListTrl = UserListTrl.GetUserListTrl(_trl.Connection, comboBoxDatabase.Text);
			userListTrl.InvalidateCache();

			DoeUtils.RefreshSchemaListTrl(_trl.Connection, comboBoxDatabase.Text);

			this.LoadDatabases(databaseName);
			this.LoadContainers(this._trl, databaseName);

			this.DatabaseName = databaseName;
			this.SchemaName = schemaName;
			if (selectedTrl != null)
			{
				this.ContainerNameAssign(selectedTrl);
			}
		}

		public void ActivateControl(ITrl trl, ToadObjectType parentType)
		{
			// A trl keeps the database in Parser.Schema and the schema in Extra[1]; the new object
			// name starts empty and the action is always Create.
			this.ActivateControl(trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject,
					string.Empty, trl, EnumActionType.Create, parentType);
		}

		/// <summary>
		/// _loading stays true until OnAcivated, so the database TextChanged handler does not
		/// reload parents while these fields are being set.
		/// </summary>
		public void ActivateControl(String databaseName, String schemaName, String tableName, String objectName,
									ITrl trl, EnumActionType action, ToadObjectType parentObjectType)
		{
			this._trl = trl;
			_loading = true;

            // Any other parent type keeps the current container type, which starts as Table.
            if (parentObjectType == ToadObjectType.Views)
				this._containerType = ToadObjectType.Views;
			this.WhatToShow();

			if (!String.IsNullOrEmpty(databaseName))
				this.DatabaseName = databaseName;

			if (!String.IsNullOrEmpty(schemaName))
				this.SchemaName = schemaName;

			if (!String.IsNullOrEmpty(tableName))
				this.ContainerNameInitialize(parentObjectType, tableName);

			if (!String.IsNullOrEmpty(objectName))
				this.ObjectName = objectName;


            String parentString = Global.GetString(typeof(DBDependentObjectControl), "&Parent:");
            pnlButtonsForContainerCombo.Visible = true;

			this.btnTable.Click += new EventHandler(this.btnTable_Click);
			this.btnView.Click += new EventHandler(this.btnView_Click);

            String ownerString = Global.GetString(typeof(DBDependentObjectControl), "&Schema:");
			if (this._WhatToShowField == EnumNecessaryObjects.Logins)
				ownerString = Global.GetString(typeof(DBDependentObjectControl), "&Owner:");
			else if (this._WhatToShowField == EnumNecessaryObjects.Users)
				ownerString = Global.GetString(typeof(DBDependentObjectControl), "&Owner:");
			else if (this._WhatToShowField == EnumNecessaryObjects.UsersAndRoles)
                ownerString = Global.GetString(typeof(DBDependentObjectControl), "&Owner:");

            // The parent and name rows also hand back values into the _Missing…Place fields.
            DOEHeaderControl.Add("&Database:", this.comboBoxDatabase);
            DOEHeaderControl.Add(parentString, this.pnlContainerObjectLine, out _MissingContainerNameExceptionPlace);
            DOEHeaderControl.Add("&Name:", this.textEditName, out _MissingNameExceptionPlace);

			if (action == EnumActionType.CreateLike || action == EnumActionType.Create)
			{
				this.LoadDatabases(databaseName);
				this.LoadSchemas(trl, databaseName, true);
				this.LoadContainers(trl, databaseName);

                // A major version of 9 or higher gets a custom SQL filter on the parent list. It
                // drops objects whose schema is sys, compared in lower case.
                if (trl.Connection.Version.Major >= 9)
                {
                    String filter = "LOWER(SCHEMA_NAME(obj.schema_id)) NOT LIKE N'sys' AND LOWER(SCHEMA_NAME(obj.schema_id)) NOT LIKE N'INFORMATION_SCHEMA'";
                    SqlServer2005FilterInfo newFilter = new SqlServer2005FilterInfo();
                    newFilter.UseCustomSql = true;
                    newFilter.CustomSql = filter;
                    this.ContainerFilter(newFilter);
                }
			}
			else if (action == EnumActionType.Drop)
			{
				// Drop shows an existing object. Every field becomes read-only, the combos use the
				// standard edit style, and both type buttons are disabled so the parent type
				// cannot change.
				this.textEditName.Properties.ReadOnly = true;

				this.comboBoxDatabase.Properties.ReadOnly = true;
				this.comboBoxDatabase.Properties.TextEditStyle = TextEditStyles.Standard;

				this.cmbSchema.Properties.ReadOnly = true;
				this.cmbSchema.Properties.TextEditStyle = TextEditStyles.Standard;

				this.cmbEditContainerName.Properties.ReadOnly = true;
				this.cmbEditContainerName.Properties.TextEditStyle = TextEditStyles.Standard;

				this.btnTable.Enabled = false;
				this.btnView.Enabled = false;
			}

			// Must stay last: it focuses the name field for Create and CreateLike and clears
			// _loading.
			this.OnAcivated(action);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBDependentObjectControl));
            this.SuspendLayout();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Does nothing when views are already shown; otherwise reloads the parent list for the
		/// current database and notifies listeners.
		/// </summary>
		private void btnView_Click(object sender, EventArgs e)
		{
			if (this.ContainerType != ToadObjectType.Views)
			{
				this._containerType = ToadObjectType.Views;
				this.LoadContainers(this._trl, DatabaseName);
				RiseEventContainerTypeChanged();
			}
		}

		/// <summary>
		/// Mirrors btnView_Click for tables.
		/// </summary>
		private void btnTable_Click(object sender, EventArgs e)
		{
			if (this.ContainerType != ToadObjectType.Table)
			{
				this._containerType = ToadObjectType.Table;
				this.LoadContainers(this._trl, DatabaseName);
				RiseEventContainerTypeChanged();
			}
		}

		protected override TrlCollection OnLoadSchemas()
		{
			// Schema owners come from the current database, chosen according to _WhatToShowField.
			return DatabaseObjectsLoader.GetObjectOwnerNamesList(_trl.Connection, _currentDataBase, _WhatToShowField, true);
		}

		private void RiseEventContainerTypeChanged()
		{
			// The control repaints before listeners are told about the new container type.
			this.Refresh();
			if (this.ContainerTypeChanged != null)
				this.ContainerTypeChanged(this, null);
		}

		protected override void OnAcivated(EnumActionType action)
		{
			if (action == EnumActionType.CreateLike || action == EnumActionType.Create)
			{
				this.DoFocus(textEditName);
			}

			_loading = false;
		}

		private void LoadContainers(ITrl trl, String databaseName)
		{
			// Skips loading when the database name equals the combo's fetching-busy text, since
			// that text is not a real database.
			if (TrlComboBoxEdit.FetchingBusyMessage == databaseName)
				return;

			// The local filter is saved before the list trl is swapped and assigned back
			// afterwards, so a filter such as the one set in ActivateControl also applies to the
			// new list.
			FilterInfo filterInfo = cmbEditContainerName.LocalFilterinfo;
			if (this.ContainerType == ToadObjectType.Views)
			{
				ViewListTrl viewListTrl = ViewListTrl.GetViewListTrl(this._trl.Connection, databaseName);
				cmbEditContainerName.Trl = viewListTrl;
			}
			else
			{
				TableListTrl tableListTrl = TableListTrl.GetTableListTrl(this._trl.Connection, databaseName);
				cmbEditContainerName.Trl = tableListTrl;
			}

			cmbEditContainerName.LocalFilterinfo = filterInfo;
		}

		protected override void comboBoxDatabase_TextChanged(object sender, EventArgs e)
		{
			// The base handling runs first; parents are reloaded only after activation has
			// finished.
			base.comboBoxDatabase_TextChanged(sender, e);

			if (!_loading)
				LoadContainers(this._trl, DatabaseName);
		}
	}
}
