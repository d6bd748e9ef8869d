/*
 * Property-grid editor that tests the Net Send address of the OperatorProperties being edited: it
 * sends a test message and returns a display value of Failed or Successful.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	public sealed class TestNetSendEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null) return value;

			OperatorProperties operProp = context.Instance as OperatorProperties;
			if (operProp == null) return value;
			try
			{
				if (DoeUtils.IsBlankOrEmptyString(operProp.NetSendAddress))
					return value;

				// The value becomes Failed before sending, so a false result or an exception
				// leaves Failed displayed; a blank address returns the value unchanged without
				// sending.
				value = new EditorData(DoeUtils.GetGlobalizedName(EnumTestResult.Failed));

				if( NetSend.SendTestNetSend(operProp.NetSendAddress) )
					((EditorData)value).ToStringValue = DoeUtils.GetGlobalizedName(EnumTestResult.Successful);
			}
			catch( Exception ex )
			{
				NotificationManager.Exception(this, ex, true);
			}
			return value;
		}

		/// <summary>
		/// Modal style makes the grid offer the button that calls EditValue, but only while an
		/// object is being edited.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}
	}
}
