/*
 * Combo-box item for image combo editors whose text form is its Description and which can be built
 * from arbitrary values. ConvertFrom is the entry point: it passes through items already of the
 * requested type and otherwise asks the virtual NewInstance overloads, dispatched on the target
 * type, to wrap the value. Of the IConvertible members only ToString and ToType can return a
 * result; ToType defers to the OnConvertToType hook, and the others throw InvalidCastException.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using DevExpress.XtraEditors.Controls;

namespace Quest.Toad.SqlServer.Common.Base.XtraEditors
{
	public class BaseImageComboBoxItem : ImageComboBoxItem, System.IConvertible
	{
		public const int NoIcon_IconIndex = -1;

		public BaseImageComboBoxItem()
			: base()
		{
		}

		public BaseImageComboBoxItem([Localizable(true)]string description, object value, int imageIndex)
			: base(description, value, imageIndex)
		{
		}

		public BaseImageComboBoxItem([Localizable(true)]string description, object value)
			: base(description, value)
		{
		}

		public BaseImageComboBoxItem(object value, int imageIndex)
			: base(value, imageIndex)
		{
		}

		public BaseImageComboBoxItem([Localizable(true)]string description, int imageIndex)
			: base(description, imageIndex)
		{
		}

		public BaseImageComboBoxItem(int imageIndex)
			: base(imageIndex)
		{
		}

		public BaseImageComboBoxItem(object value)
			: base(value)
		{
		}

		public BaseImageComboBoxItem([Localizable(true)]string description)
			: base(description)
		{
		}

		/// <summary>
		/// Wraps a value in a new item. Another ImageComboBoxItem has its description, value and
		/// image index copied. Anything else becomes an item whose description and value are both
		/// its ToString text, so 5 yields description "5" and value "5". A null value throws at
		/// ToString, but ConvertFrom never passes null.
		/// </summary>
		protected virtual BaseImageComboBoxItem NewInstance(object value)
		{
			BaseImageComboBoxItem result;
			var imageComboBoxItem = value as ImageComboBoxItem;
			if (imageComboBoxItem == null)
			{
				string str = value.ToString();
				result = NewInstance(str, str);
			}
			else
			{
				result = NewInstance(imageComboBoxItem.Description, imageComboBoxItem.Value, imageComboBoxItem.ImageIndex);
			}
			return result;
		}

		/// <summary>
		/// Factory hook that subclasses override so that NewInstance(object) and ConvertFrom build
		/// instances of their own type.
		/// </summary>
		protected virtual BaseImageComboBoxItem NewInstance([Localizable(true)]string description, object value)
		{
			return new BaseImageComboBoxItem(description, value);
		}

		/// <summary>
		/// Same hook as above for the overload that also carries an image index.
		/// </summary>
		protected virtual BaseImageComboBoxItem NewInstance([Localizable(true)]string description, object value, int imageIndex)
		{
			return new BaseImageComboBoxItem(description, value, imageIndex);
		}

		public static void Test()
		{
		}

		/// <summary>
		/// Returns null for null, the value itself when it already is a TItem, and otherwise a new
		/// item from NewInstance. The uninitialized TItem only serves to dispatch the virtual
		/// NewInstance to TItem's override; no constructor runs on it, and it is then dropped. If
		/// TItem does not override NewInstance to return a TItem, the base creates a plain
		/// BaseImageComboBoxItem and the cast throws InvalidCastException.
		/// </summary>
		public static TItem ConvertFrom<TItem>(object value) where TItem : BaseImageComboBoxItem
		{
			TItem result;

			result = default(TItem);
			if (value != null)
			{
				result = value as TItem;
				if (result == null)
				{
					TItem newObject = (TItem)FormatterServices.GetUninitializedObject(typeof(TItem));
					result = (TItem)newObject.NewInstance(value);
				}
			}
			return result;
		}

		#region System.IConvertible
		/// <summary>
		/// The text form is the Description, reached through the IConvertible overload below.
		/// </summary>
		public override string ToString()
		{
			return ToString((System.IFormatProvider)null);
		}

		public System.TypeCode GetTypeCode()
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public bool ToBoolean(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public byte ToByte(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public char ToChar(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public System.DateTime ToDateTime(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public decimal ToDecimal(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public double ToDouble(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public short ToInt16(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public int ToInt32(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public long ToInt64(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public sbyte ToSByte(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public float ToSingle(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public string ToString(System.IFormatProvider provider)
		{
			return Description;
		}

		/// <summary>
		/// Subclasses opt into conversions by overriding OnConvertToType. A null result from it
		/// means the type is unsupported and becomes an InvalidCastException.
		/// </summary>
		public object ToType(System.Type conversionType, System.IFormatProvider provider)
		{
			object result = OnConvertToType(conversionType, provider);
			if (result == null)
			{
				throw new System.InvalidCastException("The method or operation is not implemented.");
			}
			return result;
		}

		public ushort ToUInt16(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public uint ToUInt32(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		public ulong ToUInt64(System.IFormatProvider provider)
		{
			throw new System.InvalidCastException("The method or operation is not implemented.");
		}

		/// <summary>
		/// Returning null here declines every conversion.
		/// </summary>
		protected virtual object OnConvertToType(System.Type conversionType, System.IFormatProvider provider)
		{
			return null;
		}
		#endregion
	} 
}
