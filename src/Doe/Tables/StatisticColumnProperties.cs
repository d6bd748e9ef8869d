using System;
using System.Text;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	/// <summary>
	/// This class represents all column properties.
	/// </summary>
	internal sealed class StatisticColumnProperties
	{
		private string _name = null;
		private string _type = null;
		private bool _nulls = false;
		/// <summary>
		/// -1 means unlimited. Any other value is a literal size and is shown as its number.
		/// </summary>
		private int _sz = 0;
		private bool _ident = false;
		private bool _readonly = false;

		/// <summary>
		/// Gets or sets the column name
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if ( _name != value )
				{
					_name = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the column type.
		/// </summary>
		public string Type
		{
			get { return _type; }
			set
			{
				if ( _type != value )
				{
					_type = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether column allows null values.
		/// </summary>
		public bool AllowNull
		{
			get { return _nulls; }
			set
			{
				if ( _nulls != value )
				{
					_nulls = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets the column size.
		/// </summary>
		public string Size
		{
			get
			{
				// unlimited size
				if ( _sz == -1 )
					return Global.GetString( typeof( StatisticColumnProperties ), "MAX" );

				// Both the getter and the setter compare against the same localized "MAX"
				// resource, so a size round-trips in either direction: -1 is shown as that text,
				// and typing it back stores -1.
				return _sz.ToString();
			}
			set
			{
				if ( value != Global.GetString( typeof( StatisticColumnProperties ), "MAX" ) )
				{
					// Any text other than the localized "max" string must parse as an int. A value
					// that does not, such as "abc", makes Convert.ChangeType throw, and _sz keeps
					// its old value.
					_sz = (int)Convert.ChangeType( value, typeof( int ) );
				}
				else
				{
					// unlimited size
					_sz = -1;
				}
			}
		}


		/// <summary>
		/// Gets or sets whether column is an identity column.
		/// </summary>
		public bool Identity
		{
			get { return _ident; }
			set
			{
				if ( _ident != value )
				{
					_ident = value;
				}
			}
		}


		/// <summary>
		/// Gets or sets whether column is an read-only.
		/// </summary>
		public bool ReadOnly
		{
			get { return _readonly; }
			set
			{
				if ( _readonly != value )
				{
					_readonly = value;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of StatisticColumnProperties class
		/// </summary>
		/// <param name="name">The column name</param>
		/// <param name="type">The column type</param>
		/// <param name="size">The column size</param>
		/// <param name="identity">Whether column is an identity column</param>
		/// <param name="allowNulls">Whether column allows null values.</param>
		/// <param name="readOnly">Whether column is read-only.</param>
		public StatisticColumnProperties( string name, string type, int size, bool identity, bool allowNulls, bool readOnly )
		{
			_name = name;
			_type = type;
			// Takes the raw int, so the caller passes -1 for unlimited rather than the "max" text.
			_sz = size;
			_ident = identity;
			_nulls = allowNulls;
			_readonly = readOnly;
		}

		/// <summary>
		/// Initializes a new instance of StatisticColumnProperties class
		/// </summary>
		public StatisticColumnProperties()
		{
			// Starts with empty strings rather than null, so Name and Type never return null until
			// a caller sets them to null.
			_name = string.Empty;
			_type = string.Empty;
			_sz = 0;
			_ident = false;
			_nulls = false;
			_readonly = false;
		}
	}
}
