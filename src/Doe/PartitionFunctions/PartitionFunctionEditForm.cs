/*
 * Edits a SQL Server partition function through one shared PartitionFunctionProperties object.
 * Initialize picks the action mode, builds that object from the Trl, and hands it to the name
 * control and the general control. Name-change events write back into the same object. GetScript
 * checks the name and the boundary values and returns only errors if any check fails; otherwise it
 * wraps the script from the properties object in a notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.PartitionFunctions;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.PartitionFunctions
{
	public partial class PartitionFunctionEditForm : SqlServerDoeForm
	{
		#region Fields

		/// <summary>
		/// Stays Create unless Initialize finds the form in alter or create-like mode.
		/// </summary>
		private EnumActionType _actionType = EnumActionType.Create;
		private PartitionFunctionProperties _partitionFunctionProperties;

		#endregion

		#region Constructors

		public PartitionFunctionEditForm()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods
	
		protected override void Initialize()
		{
			base.Initialize();

			DatabaseType = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.GetGlobalizedName(Quest.Toad.Db.ToadObjectType.PartitionFunctions);

			if (this.IsAlter)
			{
				_actionType = EnumActionType.Alter;
			}

			// This check runs after the alter check, so if both flags are true the mode ends as
			// CreateLike.
			if (this.IsCreateLike)
			{
				_actionType = EnumActionType.CreateLike;
			}

			// Both controls read this object when activated, so it must exist before the
			// ActivateControl calls below.
			_partitionFunctionProperties = new PartitionFunctionProperties(this.Trl, this._actionType);

			this.objectNameControl.ActivateControl(_partitionFunctionProperties.DatabaseName, _partitionFunctionProperties.PartFuncName, this.Trl, this._actionType);
			this.generalPartFuncControl.ActivateControl(_partitionFunctionProperties);

			// The handlers are attached only after the properties object exists, so they always
			// have a target to write to.
			this.objectNameControl.ObjectNameChanged +=new EventHandler(objectNameControl_ObjectNameChanged);
			this.objectNameControl.DataBaseNameChanged +=new EventHandler(objectNameControl_DataBaseNameChanged);
		}

		protected override Type TrlType
		{
			get { return typeof(PartitionFunctionTrl); }
		}
		#endregion

		#region Events handlers

		private void objectNameControl_DataBaseNameChanged(object sender, EventArgs e)
		{
			_partitionFunctionProperties.DatabaseName = this.objectNameControl.DatabaseName;
		}

		private void objectNameControl_ObjectNameChanged(object sender, EventArgs e)
		{
			_partitionFunctionProperties.PartFuncName = this.objectNameControl.ObjectName;
			// Passes the new name to the base form as well as to the properties that build the
			// script.
			base.DatabaseObject = this.objectNameControl.ObjectName;
		}

		/// <summary>
		/// While the general control shows its calendar, a close request only hides the calendar
		/// and is cancelled. The next close goes ahead.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.generalPartFuncControl.CalendarVisible)
			{
				this.generalPartFuncControl.CalendarVisible = false;
				e.Cancel = true;
			}
			base.OnClosing(e);
		}

		#endregion

		protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, Quest.Toad.Db.IConnection connection)
		{
			return new  PartitionFunctionPropsTrl(propertiesTrlLocation, connection);
		}

		public override Toad.Doe.ScriptInfo GetScript()
		{
			// Clears the markers from the last validation so only current problems are shown.
			this.errorProvider.Clear();
			Quest.Toad.Doe.ScriptInfo scriptInfo = new Quest.Toad.Doe.ScriptInfo();

			#region Errors

			//check partition function name
			if (string.IsNullOrEmpty(_partitionFunctionProperties.PartFuncName))
			{
				string title = Global.GetString(typeof(PartitionFunctionEditForm), "Missing Name");
				string description = Global.GetString(typeof(PartitionFunctionEditForm), "You must specify a partition function name");
				Quest.Toad.Doe.ScriptError error = new Quest.Toad.Doe.ScriptError(title, description, this.doePageControlGeneral, this.objectNameControl.MissingNameExceptionPlace);
				this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}
			// In create-like mode the copy needs a new name or a new database. Matching both
			// original values is an error, while a change to either one passes.
			if (this.ActionType == EnumActionType.CreateLike && _partitionFunctionProperties.PartFuncName == _partitionFunctionProperties.OriginalProperties.PartFuncName && _partitionFunctionProperties.DatabaseName == _partitionFunctionProperties.OriginalProperties.DatabaseName)
			{
				string title = Global.GetString(typeof(PartitionFunctionEditForm), "Invalid Name");
				string description = Global.GetString(typeof(PartitionFunctionEditForm), "This partition function already exists. Please specify a different partition function name.");
				Quest.Toad.Doe.ScriptError error = new Quest.Toad.Doe.ScriptError(title, description, this.doePageControlGeneral, this.objectNameControl.MissingNameExceptionPlace);
				this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
				scriptInfo.Errors.Add(error);
			}


			//check boundaries
			List<RangeValue> rangeValues = _partitionFunctionProperties.RangeValuesList;
			// Only the first empty boundary is reported. The loop scrolls to it, marks the label
			// and stops there.
			for (int i = 0; i<rangeValues.Count; i++)
			{
				if (String.IsNullOrEmpty(rangeValues[i].RangeValueBrowsable))
				{
					string title = Global.GetString(typeof(PartitionFunctionEditForm), "Empty Boundary");
					string description = Global.GetString(typeof(PartitionFunctionEditForm), "You must specify a boundary value");
					Quest.Toad.Doe.ScriptError error = new Quest.Toad.Doe.ScriptError(title, description, this.doePageControlGeneral, this.generalPartFuncControl, this.generalPartFuncControl.LabelControl);
					this.generalPartFuncControl.ScrollTo(rangeValues[i].Id);
					this.errorProvider.SetError(this.generalPartFuncControl.LabelControl, error.Description);
					scriptInfo.Errors.Add(error);
					break;
				}
			}

			#endregion

			// If any check failed, no script is built and only the errors are returned.
			if (scriptInfo.Errors.Count > 0) return scriptInfo;

			// Only Alter reports a change. Create and CreateLike both keep None.
			Quest.Toad.Notification.ObjectActivity notificationType = Quest.Toad.Notification.ObjectActivity.None;
			if (_actionType == EnumActionType.Alter)
			{
				notificationType = Quest.Toad.Notification.ObjectActivity.Changed;
			}

			string script = _partitionFunctionProperties.GetScript();

			Quest.Toad.Doe.NotificationInfo notification = new Quest.Toad.Doe.NotificationInfo(notificationType, this.Trl);
			notification.Append(script);

			scriptInfo.NotificationInfo.Add(notification);

			return scriptInfo;
		}
		#region Properties

		/// <summary>
		/// Returns the same instance the controls edit, so its values reflect the user's latest
		/// input.
		/// </summary>
		public PartitionFunctionProperties PartitionFunctionProperties
		{
			get { return _partitionFunctionProperties; }
		}

	#endregion
	}
}
