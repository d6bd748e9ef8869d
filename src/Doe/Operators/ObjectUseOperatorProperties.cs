/*
 * Generic editable-properties base that keeps a Target value being edited and, for actions other
 * than Create, an Original snapshot of it.
 */
using System.ComponentModel;

using  Quest.Toad.SqlServer.Doe.Base;
using  Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	public class ObjectUseOperatorProperties<TValue> : BaseGlobalizedObject
	{
		/// <summary>
		/// Target is assigned before Init, so a non-Create action snapshots the supplied value into
		/// Original.
		/// </summary>
		public
		ObjectUseOperatorProperties(EnumActionType actionType, TValue jobUseOperatorPropertiesStruct)
		{
			_tvalueTarget = jobUseOperatorPropertiesStruct;
			Init(actionType);
		}

		/// <summary>
		/// Without a supplied value, a non-Create action snapshots the default TValue.
		/// </summary>
		public
		ObjectUseOperatorProperties(EnumActionType actionType)
		{
			Init(actionType);
		}

		public
		ObjectUseOperatorProperties()
		{
		}

		[Browsable(false)]
		public EnumActionType		ActionType
		{
			get { return (_actionType); }
			// Assigning re-runs Init, which re-snapshots the current Target unless the new type is
			// Create.
			set { Init(value); }
		}

		[Browsable(false)]
		public TValue		Target
		{
			get { return (_tvalueTarget); }
			set { _tvalueTarget = value; }
		}

		[Browsable(false)]
		public TValue		Original
		{
			get { return ((_tvalueOriginal)); }
			set { _tvalueOriginal = value; }
		}


		private void Init(EnumActionType actionType)
		{
			this._actionType = actionType;
			// Create leaves Original untouched; any other action copies Target into it.
			if (this._actionType != EnumActionType.Create)
			{
				Original = Target;
			}
		}

		protected TValue		_tvalueTarget;
		protected TValue		_tvalueOriginal;
		private EnumActionType		_actionType = EnumActionType.Create;
	}

}
