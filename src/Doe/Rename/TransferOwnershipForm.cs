using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Data;
using System.Text;
using System.Linq;

using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Trl.Users;

namespace Quest.Toad.SqlServer.Doe.Rename
{
	public partial class TransferOwnershipForm : SqlServerDoeForm
	{
		#region -    Members    -

		/// <summary>
		/// Message shown after a successful run; it is only used when no custom script is set.
		/// </summary>
		private string _successText = String.Empty;
		/// <summary>
		/// Target name picked in the combo: a schema when moving objects, or a role or user when
		/// changing a schema's owner. It stays empty until the drop-down is closed with a
		/// selection.
		/// </summary>
		private string _newOwnerName = String.Empty;
		private string _customScript = String.Empty;
		#endregion

		#region ==========   CONSTRUCTOR   ==========

		public TransferOwnershipForm()
		{
			// The UI stays disabled until OnLoad, after the connection and trl data have been
			// initialized.
			DisableUI(); // enable when connection info and trl info is initialized
			//Setting this to false to allow design mode to work as the InitializeComponent method is called within the constructor
			AllowBackgroundExecute = false;

			InitializeComponent();
		}


		#endregion

		#region -	Overriden Methods		-

		protected override bool HandleType(ITrl trl)
		{
			return (trl.Connection == Connection);
		}

		//******************
		/// <summary>
		/// Generate the alter schema .. transfer statment or alter authorization on schema statement
		/// </summary>
		/// <returns></returns>
		public override ScriptInfo GetScript()
		{
			// The DOE options are taken without USE statements, because this script writes its own
			// database switches.
			ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(Connection);
			options.UseStatementEnabled = false;

			ScriptInfo info = new ScriptInfo();
			// A single Modified notification for the first trl holds the whole script; each trl
			// also gets its own Dropped notification.
			NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.Modified, Trls[0]);

			StringBuilder scriptBuilder = new StringBuilder();
			string currentDatabase = string.Empty;

			bool firstScript = true;

			// Without a selected owner no script is built, and the returned info holds only the
			// error.
			if (CheckForErrors(info) == false)
				return info;

			foreach (ITrl trl in Trls)
			{
				// Get Database Type
				ToadObjectType dbType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(trl);

				// Get Database Name
				string databaseName = trl.Parser.Extra == null ? String.Empty : trl.Parser.Extra[1];
				// For non-schema objects, databaseName comes from Extra[1] and serves as the
				// object's current schema in the TRANSFER target.
				string objName = trl.Parser.DatabaseObject;

				//Write the database switch
				if (string.IsNullOrEmpty(currentDatabase) == false && currentDatabase != trl.Parser.Schema)
				{
					scriptBuilder.AppendFormat("USE {0};\n", DoeUtils.EncloseInSquareBrackets(trl.Parser.Schema));
					scriptBuilder.Append(SqlServerSettings.Instance.BatchSeparator);
					scriptBuilder.AppendLine();
					firstScript = false;
				}
				else if (firstScript == true)
				{
					scriptBuilder.AppendFormat("USE {0};\n", DoeUtils.EncloseInSquareBrackets(trl.Parser.Schema));
					scriptBuilder.Append(SqlServerSettings.Instance.BatchSeparator);
					scriptBuilder.AppendLine();
					firstScript = false;
				}

				switch (dbType)
				{
					// A schema or an assembly keeps its place and changes only its owner; every
					// other type is moved into the chosen schema.
					case ToadObjectType.Schema:
						scriptBuilder.AppendFormat("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1}"
							, DoeUtils.EncloseInSquareBrackets(objName)
							, DoeUtils.EncloseInSquareBrackets(_newOwnerName));
						break;
					case ToadObjectType.SqlServerAssembly:
						scriptBuilder.AppendFormat("ALTER AUTHORIZATION ON ASSEMBLY::{0} TO {1}"
							, DoeUtils.EncloseInSquareBrackets(objName)
							, DoeUtils.EncloseInSquareBrackets(_newOwnerName));
						break;
					case ToadObjectType.XMLSchemaCollection:
						scriptBuilder.AppendFormat("ALTER SCHEMA {0} TRANSFER {1}"
							, DoeUtils.EncloseInSquareBrackets(_newOwnerName)
							, String.Format("XML Schema Collection::{0}.{1}", DoeUtils.EncloseInSquareBrackets(databaseName)
							, DoeUtils.EncloseInSquareBrackets(objName)));
						break;
					case ToadObjectType.UserDefineType:
						scriptBuilder.AppendFormat("ALTER SCHEMA {0} TRANSFER {1}"
							, DoeUtils.EncloseInSquareBrackets(_newOwnerName)
							, String.Format("type::{0}.{1}", DoeUtils.EncloseInSquareBrackets(databaseName)
							, DoeUtils.EncloseInSquareBrackets(objName)));
						break;
					default:
						scriptBuilder.AppendFormat("ALTER SCHEMA {0} TRANSFER {1}"
							, DoeUtils.EncloseInSquareBrackets(_newOwnerName)
							, String.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(databaseName)
							, DoeUtils.EncloseInSquareBrackets(objName)));
						break;
				}

				scriptBuilder.AppendLine(";");
				scriptBuilder.Append(SqlServerSettings.Instance.BatchSeparator);
				scriptBuilder.AppendLine();

				if (checkEditKeepPermissions.Checked)
				{
					MainPermissionsProperties permissionsInfo = new MainPermissionsProperties(trl, EnumActionType.CreateLike);
					permissionsInfo.ScriptOptions = options;

					string tempPermissions = permissionsInfo.GetPermissionsScript();

					//Need to cleanup the Old Schema name from the permissions script and insert the new name
					if (string.IsNullOrEmpty(tempPermissions) == false)
					{
						// The permissions script still names the old schema. For example,
						// "[dbo].[" becomes "[sales].[" when moving from dbo to sales.
						string searchString = DoeUtils.EncloseInSquareBrackets(databaseName) + ".[";
						string newName = DoeUtils.EncloseInSquareBrackets(_newOwnerName) + ".[";
						tempPermissions = tempPermissions.Replace(searchString, newName);
						// This keeps the next statement on its own line without adding a blank
						// line when the script already ends in a newline.
						if (tempPermissions.EndsWith(Environment.NewLine) || tempPermissions.EndsWith("\n"))
						{
							scriptBuilder.Append(tempPermissions);
						}
						else
						{
							scriptBuilder.AppendLine(tempPermissions);
						}
					}
				}

				info.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Dropped, trl));

				// Remembered so the next trl gets a USE line only when its database differs.
				currentDatabase = trl.Parser.Schema;
			}

			notificationInfo.Append(scriptBuilder.ToString());
			info.NotificationInfo.Add(notificationInfo);

			return info;
		}

		//******************
		/// <summary>
		/// Check For Errors in the DOE
		/// </summary>
		/// <param name="script"></param>
		/// <returns></returns>
		private bool CheckForErrors(ScriptInfo script)
		{
			// Earlier marks are cleared so a fixed field no longer shows a stale error.
			errorProvider.Clear();

			if (cmbSchema.SelectedItem == null)
			{
				// The error is tied to the header label control created by DOEHeaderControl.Add in
				// Initialize, so this check assumes Initialize has already run.
				ScriptError error = new ScriptError(Global.GetString(typeof(TransferOwnershipForm), "Missing Owner"), Global.GetString(typeof(TransferOwnershipForm), "You must specify a new owner"), this.doeGeneralPageControl, _missingNewSchemaName, null);
				this.errorProvider.SetError(_missingNewSchemaName, error.Description);
				script.Errors.Add(error);
			}

			return script.Errors.Count <= 0;
		}

		protected virtual void cmbSchema_TextSchemaChanged(object sender, ClosedEventArgs e)
		{
			TrlComboBoxEditWithImages trlCombo = ((TrlComboBoxEditWithImages)sender);
			object item = trlCombo.SelectedItem;
			// This runs on Closed, so the name updates only when the drop-down closes; closing
			// with nothing selected resets it to empty.
			_newOwnerName = item != null ? item.ToString() : string.Empty;
		}

		#region ==========   PROPERTIES   ==========

		[Browsable(false)]
		protected override bool HandleMultipleTrls
		{
			// Several selected objects are handled in one script.
			get { return true; }
		}

		/// <summary>
		/// Set up the header, the list of new owners and the permissions option
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			//********************
			// Initialize DatabaseObject
			if (Trls.Count > 1)
			{
				DatabaseObject = string.Format(Global.GetString(typeof(TransferOwnershipForm), "{0} objects"), Trls.Count);
			}
			else
			{
				DatabaseObject = Trls[0].Parser.DatabaseObject;
			}

			cmbSchema.Properties.CaseSensitiveSearch = true;
			cmbSchema.Properties.AutoComplete = false;

            // The out control is the label that CheckForErrors later marks with the missing-owner
            // error.
            DOEHeaderControl.Add(Global.GetString(typeof(TransferOwnershipForm), "&New Owner:"), cmbSchema, out _missingNewSchemaName);

			// Load Roles or Schemas 
			if (Trl is SchemaListTrl || Trl is Quest.Toad.SqlServer.Trl.Assemblies.AssemblyListTrl)
			{
				Operation = Global.GetString(typeof(TransferOwnershipForm), "Change Owner for");
				LoadRoles(Trl, Trl.Parser.Schema);
				checkEditKeepPermissions.Visible = false;
			}
			else
			{
				// Adding empty header is not a bug. Neccessary for alignment
				this.DOEHeaderControl.Add(string.Empty, this.checkEditKeepPermissions);
				LoadSchemas(Trl, Trl.Parser.Schema);
				Operation = Global.GetString(typeof(TransferOwnershipForm), "Change Schema for");
			}

			//Get the Type for the HeaderControl from the first trl
			DatabaseType = DoeUtils.GetGlobalizedName(Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(Trls[0]));

			_successText = Global.GetString(typeof(TransferOwnershipForm), "Successfully transfered.");
			// Keeping permissions is on by default.
			checkEditKeepPermissions.Checked = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EnableUI(); // after initializing
		}

		protected override void NotifySuccess()
		{
			// When a custom script is set, the default success message is suppressed.
			if (string.IsNullOrEmpty(_customScript))
			{
				NotifySuccess(_successText);
			}
		}

		/// <summary>
		/// Utility high level for control name.Items.Clear() and control name.Text = string.Empty
		/// </summary>
		/// <param name="Combo"></param>
		protected void ClearControl(DevExpress.XtraEditors.ComboBoxEdit Combo)
		{
			// Each part is reset only when it holds something, so unchanged controls are not
			// touched.
			if (Combo.Text != string.Empty)
				Combo.Text = string.Empty;
			if (Combo.Properties.Items.Count > 0)
				Combo.Properties.Items.Clear();
		}

		/// <summary>
		/// Load Schemas for current user in current database
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="dataBaseName"></param>
		protected void LoadSchemas(ITrl trl, string dataBaseName)
		{
			if (null == trl)
			{
				return;
			}

			cmbSchema.Trls = new TrlCollection() 
			{ 
				SchemaListTrl.GetSchemaListTrl(trl.Connection, dataBaseName)
			};
		}

		/// <summary>
		/// Load All Roels and users for current database.. 
		/// this is change owner of schema.. which mast be assigned to another Schema Owner
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="dataBaseName"></param>
		protected void LoadRoles(ITrl trl, string dataBaseName)
		{
			if (null == trl)
			{
				return;
			}

			cmbSchema.Trls = new TrlCollection() 
			{
				RoleListTrl.GetRoleListTrl(trl.Connection, dataBaseName),
				UserListTrl.GetUserListTrl(trl.Connection, dataBaseName)			
			};
		}

		protected override void RefreshButtonExecute()
		{
			base.RefreshButtonExecute();
			// Refresh reloads roles and users when the form changes a schema's or an assembly's owner,
			// as Initialize loads them, else the schema list.
			if (Trl is SchemaListTrl || Trl is Quest.Toad.SqlServer.Trl.Assemblies.AssemblyListTrl)
				LoadRoles(Trl, Trl.Parser.Schema);
			else
				LoadSchemas(Trl, Trl.Parser.Schema);
		}

		public static void IdleDelegate(BarItem item)
		{
			ITrl itemTrl = DoeUtils.GetDataOrContextTrl(item);

			// The command is shown and enabled only on major version 9 or later; on older servers
			// it is hidden.
			if (itemTrl.Connection.Version.Major >= 9)
			{
				item.Enabled = true;
				item.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
			}
			else
			{
				item.Enabled = false;
				item.Visibility = BarItemVisibility.Never;
			}
		}

		#endregion
	}

	#endregion
}
