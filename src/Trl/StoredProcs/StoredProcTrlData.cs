/*
 * Holds three flags that describe a stored procedure and derives a folder name from one of them.
 * The type is serializable and can be cloned.
 */
using System;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
	/// <summary>
	/// Provides complimentary data for Proc tables.
	/// </summary>
	[Serializable()]
	sealed public class StoredProcTrlData : ICloneable
	{
		#region Member vars
		private bool			isCLRType;
		private bool			isSystemObject;
		private bool			isEncrypted;
		#endregion

		#region Properties
		public bool IsCLRType
		{
			get { return isCLRType; }
			set { isCLRType = value; }
		}
		public bool IsSystemObject
		{
			get { return isSystemObject; }
			set { isSystemObject = value; }
		}
		public bool IsEncrypted
		{
			get { return isEncrypted; }
			set { isEncrypted = value; }
		}

		public string FolderName
		{
			get
			{
				// Only system objects get a folder name, the shared system folder string; every
				// other object gets null.
				if (IsSystemObject == true)
					return Quest.Toad.Trl.ObjectTrl.SystemFolderString;
				return null;
			}
		}
		#endregion

		#region Public Methods
		public object Clone()
		{
			// Copies the three flags into a new instance, so the clone shares no state with the
			// original.
			StoredProcTrlData _newClone = new StoredProcTrlData();
			_newClone.IsCLRType			= this.IsCLRType;
			_newClone.IsEncrypted		= this.IsEncrypted;
			_newClone.IsSystemObject	= this.IsSystemObject;

			return _newClone;
		}
		#endregion
	}
}
