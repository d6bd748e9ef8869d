/*
 * Property-grid object for one job's use of an operator. The job name and three notification
 * conditions (e-mail, net send, pager) are edited in the Target value inherited from
 * ObjectUseOperatorProperties. Read-only localized texts describe each condition, and the job name
 * serves as the display string.
 */
using System.ComponentModel;

using  Quest.Toad.SqlServer.Doe.Common.Enums;
using  Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	public sealed class JobUseOperatorProperties : ObjectUseOperatorProperties< JobUseOperatorPropertiesStruct>
	{
		public
		JobUseOperatorProperties(EnumActionType actionType, JobUseOperatorPropertiesStruct jobUseOperatorPropertiesStruct) : base(actionType, jobUseOperatorPropertiesStruct)
		{
		}

		public
		JobUseOperatorProperties(EnumActionType actionType) : base(actionType)
		{
		}

		public
		JobUseOperatorProperties()
		{
		}

		/// <summary>
		/// Hidden aliases of the base Target and Original, exposed under struct-specific names.
		/// </summary>
		[Browsable(false)]
		public JobUseOperatorPropertiesStruct		JobUseOperatorPropertiesStructVal
		{
			get { return (Target); }
			set { Target = value; }
		}

		[Browsable(false)]
		public JobUseOperatorPropertiesStruct		JobUseOperatorPropertiesStructOriginal
		{
			get { return ((Original)); }
			set { Original = value; }
		}


		public string JobName
		{
			get { return (_tvalueTarget.JobName); }
			// Writes through the protected field rather than the Target property, so the change
			// lands in the stored value even when it is a value type; equal values are not
			// reassigned.
			set { if (_tvalueTarget.JobName != value) _tvalueTarget.JobName = value; }
		}

		public				EnumNotifyWhen
		EmailWhen
		{
			get { return (_tvalueTarget.EmailWhen); }
			set { if (_tvalueTarget.EmailWhen != value) _tvalueTarget.EmailWhen = value; }
		}
		public				EnumNotifyWhen
		NetSendWhen
		{
			get { return (_tvalueTarget.NetSendWhen); }
			set { if (_tvalueTarget.NetSendWhen != value) _tvalueTarget.NetSendWhen = value; }
		}
		public				EnumNotifyWhen
		EmailPagerWhen
		{
			get { return (_tvalueTarget.EmailPagerWhen); }
			set { if (_tvalueTarget.EmailPagerWhen != value) _tvalueTarget.EmailPagerWhen = value; }
		}


		/// <summary>
		/// Localized names of the enum values obtained through DoeUtils, hidden from the grid.
		/// </summary>
		[Browsable(false)]
		public string		EmailWhenString
		{
			get { return (DoeUtils.GetGlobalizedName(EmailWhen)); }
		}
		[Browsable(false)]
		public string		NetSendWhenString
		{
			get { return (DoeUtils.GetGlobalizedName(NetSendWhen)); }
		}
		[Browsable(false)]
		public string		EmailPagerWhenString
		{
			get { return (DoeUtils.GetGlobalizedName(EmailPagerWhen)); }
		}


		public override string ToString()
		{
			return (JobName);
		}
	}
}
