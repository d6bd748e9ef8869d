/*
 * Holds a database's two non-transacted FILESTREAM settings as a property-grid object, with
 * display attributes, edit-state rules and value validation. Construction stores the script
 * options and a platform helper built from the connection, marks properties editable and visible
 * by default, then hooks the validator. CalculateEditable locks the directory name while access is
 * Off, and for system objects defers each property to DatabaseProperties' per-database rule.
 * Changing the access level raises the properties-updated notification, while the directory name
 * setter only assigns. Cloning goes through the base deep clone.
 */
using System.Text;
using System.Data;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using System.IO;
using System;
using Quest.Toad.Util;
using System.ComponentModel;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	/// <summary>
	/// This class corresponds to Filestream page
	/// </summary>
	internal sealed class FilestreamProperties : BaseSqlObjectProperties, IValueEditing, ICloneable
	{

		#region Filestream group on Details section
		public const string NonTransactedAccess_PropertyName = "NonTransactedAccess";
		private EnumNonTransactedAccess _enumNonTransactedAccess;
		[GlobalizedName("Non-transacted access")]
		[Browsable(true),
		GlobalizedCategory("Non-transacted access"),
		GlobalizedDescription("Set the level of non-transactional FILESTREAM access to the database."),
		PropertyOrder(300)
		]
		public EnumNonTransactedAccess NonTransactedAccess
		{
			get { return _enumNonTransactedAccess; }
			set
			{
				_enumNonTransactedAccess = value;
				// Notifies listeners after the change; the directory name's edit state in
				// CalculateEditable depends on this value.
				OnPropertiesUpdated();
			}
		}

		public const string NonTransactedDirectoryName_PropertyName = "NonTransactedDirectoryName";
		private string _sNonTransactedDirectoryName;
		[PropertyOrder(310), GlobalizedCategory("Non-transacted access"), GlobalizedName("Directory name"), GlobalizedDescription("Specify unique windows-compatible directory name."), TypeConverter(typeof(EditCollectionStringConverterWDefault)), Browsable(true)]
		public string NonTransactedDirectoryName
		{
			get { return _sNonTransactedDirectoryName; }
			// Plain assignment with no update notification; when edited through the validator the
			// value has already been normalised by OnValidateValue.
			set { _sNonTransactedDirectoryName = value; }
		}
		#endregion

		/// <summary>
		/// ScriptOptions and SSPlatforms are set before Init and the validator hookup;
		/// IsEditableProperty later passes SSPlatforms on for system databases.
		/// </summary>
		public FilestreamProperties(IConnection iconnection, EnumActionType actionType, ScriptOptions scriptOptions, bool bIsSnapshot)
		{

			ScriptOptions = scriptOptions;
			SSPlatforms = new SSSqlPlatforms(iconnection);
			Init();
			OnInit_End(iconnection);
		}

		public FilestreamProperties(IConnection iconnection, EnumActionType actionType, bool bIsSnapshot)
			: this(iconnection, actionType, new ScriptOptions(), bIsSnapshot)
		{
		}
		private void Init()
		{
			DefaultEditable = true;
			DefaultVisible = true;
		}
		private void OnInit_End(IConnection iconnection)
		{
			ActivatePropertiesValidator();
		}
		/// <summary>
		/// Non-system objects are always editable here; for a system object the answer comes from
		/// DatabaseProperties.IsEditablePropertySystemDB, keyed by the database name, property name
		/// and platform.
		/// </summary>
		private bool IsEditableProperty(string sPropertyName)
		{
			bool fIsEditable = true;
			if (SystemObject)
			{
				fIsEditable = DatabaseProperties.IsEditablePropertySystemDB(ObjectId.ObjectName, sPropertyName, SSPlatforms);
			}
			return fIsEditable;
		}
		/// <summary>
		/// The access setting depends only on the system-database rule; fEditable then turns false
		/// when access is Off, so the directory name locks. Example: a user database with access
		/// Off gives an editable access field and a read-only directory name.
		/// </summary>
		protected override void CalculateEditable()
		{
			base.CalculateEditable();
			bool fEditable = true;
			//NonTransactedAccess
			base.SetEditable(NonTransactedAccess_PropertyName, fEditable && IsEditableProperty(NonTransactedAccess_PropertyName));
			fEditable &= NonTransactedAccess != EnumNonTransactedAccess.Off;

			// NonTransactedDirectoryName
			base.SetEditable(NonTransactedDirectoryName_PropertyName, fEditable && IsEditableProperty(NonTransactedDirectoryName_PropertyName));
		}

		/// <summary>
		/// Removing before adding means a repeated call does not attach a second handler.
		/// </summary>
		public override void ActivatePropertiesValidator()
		{
			ValueValidating -= OnValidateValue;
			ValueValidating += OnValidateValue;
		}

		/// <summary>
		/// Returns null to accept or a message to reject; oValueActual is passed by ref so a case
		/// can replace the value being stored.
		/// </summary>
		private static string OnValidateValue(object oSender, string propName, ref object oValueActual,
	   object oValueOld, CancelEventArgs cancelEventArgs)
		{
			string sErrorMessage = null;
			switch (propName)
			{
				case "TwoDigitalYearCutoff":
					int iTwoDigitalYearCutoff = (int)oValueActual;
					// Example: 1752 or 10000 yields a message with the value, the property's
					// display name and the bounds 1753 and 9999; 2049 passes.
					if (1753 > iTwoDigitalYearCutoff || iTwoDigitalYearCutoff > 9999)
					{
						sErrorMessage = Global.GetString(typeof(FilestreamProperties), "'{0}' is invalid. Value  of '{1}' option should be between '{2}' and '{3}'",
															 new Object[] { oValueActual, ((GlobalizedObject)oSender).GetProperty(propName).DisplayName, 1753, 9999 });
					}
					break;
				case NonTransactedDirectoryName_PropertyName:
					// The directory name is rewritten with TextUtils.CorrectFileNameToValid rather
					// than rejected, so this case never returns an error.
					oValueActual = TextUtils.CorrectFileNameToValid((string)oValueActual);
					break;
			}
			return sErrorMessage;
		}
		
		#region IValueEditing Members
		[Browsable(false)]
		public IsEditableValue IsEditableValueDelegate
		{
			get
			{
				// Built once on first get and cached; it answers true only for the directory name
				// and false for every other property.
				if (_bIsEditableValueDelegate == null)
				{
					_bIsEditableValueDelegate = delegate(string propName)
					{
						bool bEditable = false;
						switch (propName)
						{
							case NonTransactedDirectoryName_PropertyName:
								bEditable = true;
								break;

						}
						return bEditable;
					};
				}
				return _bIsEditableValueDelegate;
			}

		}
		private IsEditableValue _bIsEditableValueDelegate;

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// Deep copy comes from the base CloneDeep; the cast only confirms the type.
			FilestreamProperties fp = (FilestreamProperties)CloneDeep();
			return fp;
		}

		#endregion
	}
}
