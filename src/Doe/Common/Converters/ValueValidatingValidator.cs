/*
 * Lets the object being edited check or change a value that a type converter has just produced for
 * one of its properties. The instance must implement IValueValidatingInvoker, or nothing is
 * checked. It is passed the property name, the converted value by reference and the current value.
 */
using System.ComponentModel;

using Quest.Toad.SqlServer.Doe.Utils.Interfaces;

namespace Quest.Toad.SqlServer.Doe.Common.Converters
{
	public class ValueValidatingValidator
	{
		public static string ValidateValue( ITypeDescriptorContext context, ref object oValueActualConverted )
		{
			string errorMessage = null;
			IValueValidatingInvoker invoker = context.Instance as IValueValidatingInvoker;

			if ( invoker != null )
			{
				string propertyName = context.PropertyDescriptor.Name;
				object oldValue = context.PropertyDescriptor.GetValue( invoker );
				CancelEventArgs args = new CancelEventArgs();

				// The invoker may replace oValueActualConverted through the ref parameter. It may
				// also set args.Cancel to reject the value.
				errorMessage = invoker.ValueValidatingInvoke( context.Instance, propertyName, ref oValueActualConverted, oldValue, args );

				if ( args.Cancel )
				{
					// A cancelled edit hands the caller back the property's current value instead
					// of the converted one.
					oValueActualConverted = oldValue;
				}
			}

			// Stays null when the instance does not implement IValueValidatingInvoker, so in that
			// case the value passes unchecked.
			return ( errorMessage );
		}
	}
}
