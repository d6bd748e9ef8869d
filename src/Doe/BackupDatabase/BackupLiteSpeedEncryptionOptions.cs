/*
 * Holds the encryption settings of a database backup as a property-grid object: the encryption
 * switch, password, confirmation and encryption level. The flags form a chain. UseLiteSpeed reads
 * true only when Enabled and its own stored flag are both set, and BackupDeviceWithEncryption only
 * when UseLiteSpeed also holds, so switching off an outer flag masks the inner ones without
 * clearing them. Each flag setter recomputes visibility and editability, then notifies both this
 * object and the parent general properties. Clone copies every field but keeps the same parent.
 */
namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
	#region Using

	using System;
	using System.ComponentModel;
	using System.Drawing.Design;

	using Quest.Toad.SqlServer.Doe.Common.Converters;
	using Quest.Toad.SqlServer.Doe.Common.Editors;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.GlobalizedProperties;
	using Quest.Toad.Util;
	using Global = Quest.Toad.Util.Global;

	#endregion

	/// <summary>
	/// Encryption Options
	/// </summary>
	public class BackupLiteSpeedEncryptionOptions : BaseGlobalizedObject, ICloneable
	{
		#region Fields

		private bool m_enabled = true;
		private bool m_useLiteSpeed = false;
		private bool _backupDeviceWithEncryption = false;
		private string _password = string.Empty;
		private string _confirmPassword = string.Empty;
		private EnumEncryptionLevelLiteSpeed _encryptionLevel = EnumEncryptionLevelLiteSpeed.AESbit128;
		private BackupDatabaseGeneralProperties m_parent;
		
		#endregion

		#region Constructors

		/// <summary>
		/// The parent is stored as given and is called on every flag change, so it must not be null
		/// by the time a flag setter runs.
		/// </summary>
		public BackupLiteSpeedEncryptionOptions(BackupDatabaseGeneralProperties parent)
		{
			m_parent = parent;
			this._backupDeviceWithEncryption = false;
			this._password = string.Empty;
			this._confirmPassword = string.Empty;
			this._encryptionLevel = EnumEncryptionLevelLiteSpeed.AESbit128;
		}

		#endregion

		#region Publics

		/// <summary>
		/// Encryption level
		/// </summary>
		[PropertyOrder(05)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Encryption level")]
		[DefaultValue(EnumEncryptionLevelLiteSpeed.AESbit128)]
		public EnumEncryptionLevelLiteSpeed EncryptionLevel
		{
			get { return this._encryptionLevel; }
			set { this._encryptionLevel = value; }
		}

		/// <summary>
		/// Encryption password
		/// </summary>
		[PropertyOrder(10)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Password")]
		[PasswordPropertyText(true)]
		public string Password
		{
			get { return _password; }
			set { this._password = value; }
		}

		/// <summary>
		/// Password confirmation field
		/// </summary>
		[PropertyOrder(15)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Confirm password")]
		[PasswordPropertyText(true)]
		public string ConfirmPassword
		{
			get { return _confirmPassword; }
			set { this._confirmPassword = value; }
		}

		/// <summary>
		/// Use encryption while backup
		/// </summary>
		[Browsable(false)]
		[GlobalizedCategory("Backup with LiteSpeed")]
		[GlobalizedName("Secure backup device with encryption")]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		public bool BackupDeviceWithEncryption
		{
			// The getter reads through UseLiteSpeed, so it reports false while the outer flags are
			// off; the stored value is kept and shows again once they are back on.
			get { return UseLiteSpeed && this._backupDeviceWithEncryption; }
			set 
			{ 
				this._backupDeviceWithEncryption = value;
				this.CalculateVisible();
				this.CalculateEditable();
				this.OnPropertiesUpdated();
				m_parent.OnPropertiesUpdated();
			}
		}

		/// <summary>
		/// This is the outermost switch: when it is false, UseLiteSpeed and
		/// BackupDeviceWithEncryption read false whatever is stored.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				m_enabled = value;
				CalculateVisible();
				CalculateEditable();
				OnPropertiesUpdated();
				m_parent.OnPropertiesUpdated();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseLiteSpeed
		{
			get { return m_enabled && m_useLiteSpeed; }
			set
			{
				m_useLiteSpeed = value;
				CalculateVisible();
				CalculateEditable();
				OnPropertiesUpdated();
				m_parent.OnPropertiesUpdated();
			}
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The new instance gets the same parent, so changes on the clone also notify the
			// original's parent.
			BackupLiteSpeedEncryptionOptions opts = new BackupLiteSpeedEncryptionOptions(m_parent);

			opts.m_enabled = m_enabled;
			opts.m_useLiteSpeed = m_useLiteSpeed;
			opts._backupDeviceWithEncryption = _backupDeviceWithEncryption;			
			opts._confirmPassword = _confirmPassword;
			opts._encryptionLevel = _encryptionLevel;
			opts._password = _password;			

			return opts;
		}

		/// <summary>
		/// Editability cascades: the encryption toggle is editable only while UseLiteSpeed holds,
		/// and the password, confirmation and level only while encryption is effectively on.
		/// </summary>
		protected override void CalculateEditable()
		{
			this.SetEditable("BackupDeviceWithEncryption", UseLiteSpeed);
			this.SetEditable("Password", BackupDeviceWithEncryption);
			this.SetEditable("ConfirmPassword", BackupDeviceWithEncryption);
			this.SetEditable("EncryptionLevel", BackupDeviceWithEncryption);
		}

		/// <summary>
		/// All four properties stay visible in every state; only their editability follows the
		/// flags.
		/// </summary>
		protected override void CalculateVisible()
		{
			this.SetVisible("BackupDeviceWithEncryption", true);
			this.SetVisible("Password", true);
			this.SetVisible("ConfirmPassword", true);
			this.SetVisible("EncryptionLevel", true);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gives True followed by the level's localized name in parentheses when encryption is
		/// effectively on, otherwise False.
		/// </summary>
		public override string ToString()
		{
			return (this.BackupDeviceWithEncryption) ?
				string.Format("{0} ({1})", this.BackupDeviceWithEncryption, DoeUtils.GetGlobalizedName(this._encryptionLevel)) :
				this.BackupDeviceWithEncryption.ToString();
		}

		#endregion
	}
}
