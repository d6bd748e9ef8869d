using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	/// <summary>
	/// Property-grid editor for an operator's mail addresses: opens the mail address book and
	/// puts the chosen recipients into the property.
	/// </summary>
	public sealed class SendNotificationEditor : UITypeEditor
	{
		/// <summary>
		/// Room the address book gets for the recipients it writes back.
		/// </summary>
		private const int RecipientsCapacity = 4096;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null) return value;

			try
			{
				StringBuilder caption = new StringBuilder(context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : string.Empty);
				StringBuilder recipients = new StringBuilder(value as string ?? string.Empty, RecipientsCapacity);
				Form owner = Form.ActiveForm;
				int recipientsCount;
				string errorMessage;

				bool opened = AddressBook.AddressBookDialog(caption, recipients, owner != null ? owner.Handle.ToInt32() : 0, false, out recipientsCount, out errorMessage);
				if (!opened)
				{
					MessageBox.Show(owner, errorMessage, caption.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return value;
				}
				// A cancelled dialog also reports success, but with no recipients: the value is kept.
				if (recipientsCount > 0)
					value = recipients.ToString();
			}
			catch (Exception ex)
			{
				NotificationManager.Exception(this, ex, true);
			}
			return value;
		}

		/// <summary>
		/// Modal style makes the grid show a button that opens the address book; without an
		/// instance the base style is used.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}
	}
}
