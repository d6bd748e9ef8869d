using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl
{
	/// <summary>
	/// Describes a fake trl used to display explorer information.
	/// </summary>
	public class VirtualChildTrl : ITrl, ITrlImages
	{
		private string 			_name;
		private string 			_description;
		private object 			_tag;
		private IConnection 	_iconnection;
		/// <summary>
		/// Default image index, used when a constructor is given none.
		/// </summary>
		private int 			_imageIndex = 694;


		/// <summary>
		/// initializes an object instance
		/// </summary>
		/// <param name="iconnection">Current connection</param>
		/// <param name="name">Name of the node</param>
		public VirtualChildTrl(IConnection iconnection, string name)
		{
			_iconnection = iconnection;
			SetName(name);
		}

		/// <summary>
		/// initializes an object instance
		/// </summary>
		/// <param name="iconnection">Current connection</param>
		/// <param name="name">Name of the node</param>
		/// <param name="tag">Tag for reference back to data</param>
		public VirtualChildTrl(IConnection iconnection, string name, object tag)
		{
			_iconnection = iconnection;
			SetName(name);
			_tag = tag;
		}

		public VirtualChildTrl(IConnection iconnection, string name, int imageIndex)
		{
			_iconnection = iconnection;
			SetName(name);
			_imageIndex = imageIndex;
		}

		/// <summary>
		/// initializes an object instance
		/// </summary>
		/// <param name="iconnection">Current connection</param>
		/// <param name="name">Name of the node</param>
		/// <param name="imageIndex">image index</param>
		/// <param name="tag">Tag for reference back to data</param>
		public VirtualChildTrl(IConnection iconnection, string name, int imageIndex, object tag)
		{
			_iconnection = iconnection;
			SetName(name);
			_imageIndex = imageIndex;
			_tag = tag;
		}

		/// <summary>
		/// The description always starts out equal to the name. Either one can later be changed on
		/// its own through its property.
		/// </summary>
		private void SetName(string name)
		{
			_name = name;
			_description = name;

		}

		#region ITrl Members

		public ITrlParser Parser
		{
			get
			{
				// A new parser is built on every call, so Location always reflects the current
				// name.
				return new TrlParser
				{
					BaseTrl = "VIRTUAL://",
					Type = "VIRTUALLIST",
					Schema = "VIRTUALCHILD",
					DatabaseObject = _name
				};
			}
		}

		#endregion

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		#region ITrl Members

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public string Location
		{
			get
			{
				return Parser.Trl;
			}
		}

		public IConnection Connection
		{
			get
			{
				return _iconnection;
			}
			set
			{
				_iconnection = value;
			}
		}

		public bool Disposed
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region ITrlImages Members

		public virtual int ImageIndex
		{
			get
			{
				return _imageIndex;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		public int StateImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		#endregion

		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

        public static VirtualChildTrl GetTrl(IConnection conn, object value)
        {
            VirtualChildTrl returnVal = null;

            if (value is Enum)
            {
                Enum e = (Enum)value;

                string description = DoeUtils.GetGlobalizedName(e);
                int image = e.IconIndex();

                // An enum value with no icon (a negative index) falls back to image 255, the same
                // image used for values that are not enums.
                if (image < 0)
                    image = 255;

                // The enum value itself is kept as the tag so the node can point back to it. The
                // text shown comes from the enum's localized name.
                returnVal = new VirtualChildTrl(conn, description, image, e);
            }
            else
            {
                // A null value gives a node with an empty name and a null tag.
                string tempDescription = value == null ? string.Empty : value.ToString();
                returnVal = new VirtualChildTrl(conn, tempDescription, 255, value);
            }

            return returnVal;
        }
	}
}
