using System;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel;
using System.Reflection;
using Quest.Toad.SqlServer.Common.Base.XtraEditors;
using Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes.Controls
{
	/// <summary>
	/// The item of combo box. It is used for dropping down DataType values.
	/// </summary>
	public class DataTypeComboBoxItem : BaseImageComboBoxItem
	{
		public DataTypeComboBoxItem()
		{
		}

		public DataTypeComboBoxItem( [Localizable( true )] string description, object value, int imageIndex ) : base( description, value, imageIndex )
		{
		}

		public DataTypeComboBoxItem( string description, object value )
			: base( description, value )
		{
		}

		public DataTypeComboBoxItem( object value, int imageIndex )
			: base( value, imageIndex )
		{
		}

		public DataTypeComboBoxItem( string description, int imageIndex )
			: base( description, imageIndex )
		{
		}

		public DataTypeComboBoxItem( int imageIndex )
			: base( imageIndex )
		{
		}

		public DataTypeComboBoxItem( object value )
			: base( value )
		{
		}

		public DataTypeComboBoxItem( string description )
			: base( description )
		{
		}

		/// <summary>
		/// Accepts an existing item, a data type string or a DataTypeClass2 and always returns a
		/// DataTypeComboBoxItem, falling back to the base conversion when none of these applies.
		/// </summary>
		protected override BaseImageComboBoxItem NewInstance( object value )
		{
			DataTypeComboBoxItem item = value as DataTypeComboBoxItem;

			// There are items [ "varchar (MAX)", DataTypeClass("varchar (MAX)") ] and [ "varchar(MAX)", DataTypeClass("varchar (MAX)") ] at DataTypeClass.Templates2005
			// We have to use one item instead of two others if we come across similar items since they are equal each other from DataTypeClass2.Equals(object obj) responsibility
			// and we cannot select one of them from combobox.
			// Therefore we convert item[2] to item[1] item.
			if ( item == null )
			{
				DevExpress.XtraEditors.Controls.ImageComboBoxItem imageComboBoxItem = value as DevExpress.XtraEditors.Controls.ImageComboBoxItem;

				if (imageComboBoxItem == null)
				{
					string dataTypeStr = value as string;
					DataTypeClass2 dataTypeClass = value as DataTypeClass2;

					if ( dataTypeClass == null && dataTypeStr != null )
					{
						// A string is parsed into a DataTypeClass2 so that spellings differing
						// only in spacing end up with the same value object.
						dataTypeClass = new DataTypeClass2( null, null, null, true, dataTypeStr );

						if ( !dataTypeClass.RecognitionSuccess )
						{
							// Unrecognised strings map to the shared Empty instance rather than
							// null, so an item is still built for them.
							dataTypeClass = DataTypeClass2.Empty;
						}
					}

					if ( dataTypeClass != null )
					{
						int dataTypeClassImageIndex = -1;
						// Empty is compared by reference; it gets no image and keeps the original
						// string as its description.
						if ( !ReferenceEquals( dataTypeClass, DataTypeClass2.Empty ) )
						{
							dataTypeClassImageIndex = dataTypeClass.ImageIndex;
							if ( dataTypeClassImageIndex < 0 )
							{
								// Any negative image index is normalised to -1, meaning no image.
								dataTypeClassImageIndex = -1;
							}

							if ( dataTypeStr == null )
							{
								// A DataTypeClass2 passed without text takes its displayed
								// description from DataTypeStrBrowsable.
								dataTypeStr = dataTypeClass.DataTypeStrBrowsable;
							}
						}
						item = (DataTypeComboBoxItem)NewInstance( dataTypeStr, dataTypeClass, (dataTypeClassImageIndex >= 0) ? dataTypeClassImageIndex : -1 );
					}
				}
			}

			if ( item == null )
			{
				item = (DataTypeComboBoxItem)base.NewInstance( value );
			}

			return item;
		}

		protected override BaseImageComboBoxItem NewInstance( [Localizable( true )] string description, object value )
		{
			return new DataTypeComboBoxItem( description, value );
		}

		protected override BaseImageComboBoxItem NewInstance( [Localizable( true )] string description, object value, int imageIndex )
		{
			return new DataTypeComboBoxItem( description, value, imageIndex );
		}

		/// <summary>
		/// Only DataTypeClass2 (or a base of it) is supported as a target; every other type yields
		/// null. The cast throws if Value holds something else.
		/// </summary>
		protected override object OnConvertToType( Type conversionType, IFormatProvider provider )
		{
			object retType = null;

			if ( typeof( DataTypeClass2 ).IsAssignableFrom( conversionType ) )
			{
				retType = (DataTypeClass2)Value;
			}

			return retType;
		}
	}
}
