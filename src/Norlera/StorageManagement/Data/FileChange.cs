/*
 * Serializable record of a single file change: a change type plus the record before and after the
 * change, held in plain get/set properties that do no checks.
 */
using System;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
	/// <summary>
	/// Being serializable, all three fields, including both records, become part of the serialized
	/// form.
	/// </summary>
	[Serializable()]
	public class FileChange
	{
		private FileChangesTypes _changingType;
		private DiskListRecord _originalRecord;
		private DiskListRecord _changedRecord;
		public DiskListRecord ChangedRecord
		{
			[DebuggerStepThrough]
			get
			{
				return this._changedRecord;
			}
			[DebuggerStepThrough]
			set
			{
				this._changedRecord = value;
			}
		}
		public FileChangesTypes ChangingType
		{
			[DebuggerStepThrough]
			get
			{
				return this._changingType;
			}
			[DebuggerStepThrough]
			set
			{
				this._changingType = value;
			}
		}
		public DiskListRecord OriginalRecord
		{
			[DebuggerStepThrough]
			get
			{
				return this._originalRecord;
			}
			[DebuggerStepThrough]
			set
			{
				this._originalRecord = value;
			}
		}
	}
}
