/*
 * Property-grid model for choosing where a database backup goes: a media type, then a file name, a
 * tape or a backup device. The constructor fixes the offered media types from the device type:
 * Disk offers File, and any other device type offers Tape, with BackupDevice offered in both
 * cases. CalculateVisible then shows only the picker that matches the current device and media
 * type. All three pickers write the chosen name into the shared _mediaName, so the last one set
 * decides MediaName. Changing the media type clears earlier selections. The tape and device list
 * nodes are built on demand from the parent node's Location and Connection.
 */
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;


using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.SqlServer.Trl.BackupDevice;

using Quest.Toad.Trl;


namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
	/// <summary>
	/// Provides select tape/medie name.
	/// </summary>
    [RelatedPropertiesPair("BackupMediaTypeBrowsable", "ObjectMediaTypeItems")]
	public sealed class BackupDatabaseMediaSelectProperties: BaseGlobalizedObject
	{
		/// <summary>
		/// Raised with a null sender after the media type changes and whenever a tape, device or
		/// file name is set.
		/// </summary>
		public event System.EventHandler OnPropertiesSet;

		/// <summary>
		/// Parent node that supplies Location, used to build the child list paths, and Connection.
		/// ListBackupDevices, ListTapes and Connection all dereference it.
		/// </summary>
		private ITrl _trl;

		/// <summary>
		/// For example, Disk gives the item list [File, BackupDevice] with File preselected, and
		/// Tape gives [Tape, BackupDevice] with Tape preselected.
		/// </summary>
		public BackupDatabaseMediaSelectProperties(ITrl trl, EnumBackupDeviceType backupDeviceType)
		{
            _backupDeviceType   = backupDeviceType;
			_trl				= trl;

            var listBackupDeviceType= new List<EnumBackupMedia>();
            if (backupDeviceType == EnumBackupDeviceType.Disk)
            {
                listBackupDeviceType.Add(EnumBackupMedia.File);
                _backupMediaType= EnumBackupMedia.File;
            }
            else
            {
                listBackupDeviceType.Add(EnumBackupMedia.Tape);
                _backupMediaType = EnumBackupMedia.Tape;
            }
            listBackupDeviceType.Add(EnumBackupMedia.BackupDevice);
            // Exposed as ObjectMediaTypeItems, which the class-level RelatedPropertiesPair
            // attribute pairs with BackupMediaTypeBrowsable.
            _listMediaTypeItems = listBackupDeviceType;
		}// BackupDatabaseMediaSelectProperties

		/// <summary>
		/// Node picked through DevicesBrowsable. It is null until a device is picked and again
		/// after the media type changes.
		/// </summary>
		private ITrl _listBackupDevicesDisk;

		/// <summary>
		/// Node picked through TapeBrowsable. It is reset to null when the media type changes.
		/// </summary>
		private ITrl _listTapes;

        private EnumBackupMedia _backupMediaType;

        private EnumBackupDeviceType _backupDeviceType;

        #region Properties
		/// <summary>
		/// Exposes the enum as an int for editing through EnumThrowIntConverter.
		/// RefreshProperties.All makes the grid re-read all properties, so visibility follows the
		/// new media type.
		/// </summary>
		[GlobalizedName("Type media"),
        PropertyOrder(0),
		GlobalizedCategory("Options")
        ,RefreshProperties(RefreshProperties.All)
        ,TypeConverter(typeof(EnumThrowIntConverter<EnumBackupMedia>))
        ]
        public int BackupMediaTypeBrowsable
        {
            get 
            {
                return  (int)BackupMediaType;
            }
            set 
            {
                // An int that is not a defined EnumBackupMedia value is ignored without any
                // notice.
                if (Enum.IsDefined(typeof(EnumBackupMedia), value))
                {
                    var eBackupMedia = (EnumBackupMedia)value;
                    // Choosing the same type again is a no-op, so the current selection survives.
                    if (BackupMediaType != eBackupMedia)
                    {
                        BackupMediaType = eBackupMedia;
                        // The old name and both list selections belong to the previous media type,
                        // so all three are cleared.
                        _mediaName = string.Empty;
                        _listBackupDevicesDisk = null;
                        _listTapes = null;
                        // The base update notification is called before external OnPropertiesSet
                        // subscribers are told.
                        OnPropertiesUpdated(this, new System.EventArgs());
                        if (OnPropertiesSet != null)
                        {
                            OnPropertiesSet(null, new System.EventArgs());
                        }
                    }
                }
            }
        }

		/// <summary>
		/// TrlEditorAttribute names ListBackupDevices, the property that builds the list node this
		/// editor picks from.
		/// </summary>
		[TrlEditorAttribute("ListBackupDevices",TrlDisplayType.Name,false,false)]
		[GlobalizedName("Backup device"),
        PropertyOrder(20)
		,Editor(typeof(TrlEditor), typeof(System.Drawing.Design.UITypeEditor))
		,GlobalizedCategory("Options")
        ]
		public ITrl DevicesBrowsable
		{
			get
			{
				return _listBackupDevicesDisk;
			}
			set
			{   
				_listBackupDevicesDisk = value;
			    // The media name follows the picked node's Name, and clearing the pick empties it.
			    if (_listBackupDevicesDisk != null)
                {
					_mediaName = _listBackupDevicesDisk.Name;
			    }
			    else
			    {
				    _mediaName = string.Empty;
			    }

			    // The order is the reverse of the media type setter: subscribers are told first,
			    // then the base update runs.
			    if (OnPropertiesSet != null)
			    {
				    OnPropertiesSet(null, new System.EventArgs());
			    }

				OnPropertiesUpdated();

			}
		}

		/// <summary>
		/// Unlike DevicesBrowsable, this setter does not call OnPropertiesUpdated.
		/// </summary>
		[Editor(typeof(TrlEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[GlobalizedName("Tape"),
        PropertyOrder(15),
		GlobalizedCategory("Options")
        ,TrlEditorAttribute("ListTapes", TrlDisplayType.Name, false, false)
        ]
		
		public ITrl TapeBrowsable
		{
			get
			{
				return _listTapes;
			}
			set
			{
				_listTapes = value;
                // Same naming rule as the device picker: a null node gives an empty name.
                _mediaName = _listTapes != null ? _listTapes.Name : string.Empty;

			    if (OnPropertiesSet != null)
			    {
				    OnPropertiesSet(null, new System.EventArgs());
			    }
			}
		}

        /// <summary>
        /// File name typed or browsed with BackupDatabaseFileEditor. It reads and writes the same
        /// _mediaName as the tape and device pickers.
        /// </summary>
        [GlobalizedName("File name"),
        PropertyOrder(10),
        GlobalizedCategory("Options")
        ,Editor(typeof(BackupDatabaseFileEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]

        public String MediaSourceFileEditor
        {
            get
            {
                return _mediaName;
            }
            set
            {
                // Goes through MediaName, which writes _mediaName with no events of its own.
                MediaName = value;    

                if (OnPropertiesSet != null)
                {
                    OnPropertiesSet(null, new System.EventArgs());
                }
            }
        }

        private String _mediaName;

        /// <summary>
        /// Raw access with no clearing and no events. CalculateVisible reads the same backing
        /// field.
        /// </summary>
        [Browsable(false)]
        public EnumBackupMedia BackupMediaType
        {
            get
            {
                return _backupMediaType;
            }
            set
            {
                _backupMediaType = value;
            }
        }

        /// <summary>
        /// Starts as the list the constructor built and is swapped only when a different reference
        /// is assigned.
        /// </summary>
        private IList _listMediaTypeItems;
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList ObjectMediaTypeItems
        {
            get { return _listMediaTypeItems; }
            set 
            { 
                if(_listMediaTypeItems != value)
                {
                    _listMediaTypeItems = value;
                }
            }
        }

        
        /// <summary>
        /// Direct access to the shared name field, without raising OnPropertiesSet.
        /// </summary>
        [Browsable(false)]
        public String MediaName 
        { 
            get{return _mediaName;} 
            set{_mediaName= value;}
        }

        /// <summary>
        /// Changing this after construction does not rebuild ObjectMediaTypeItems. It does change
        /// visibility and the device type passed to the devices list.
        /// </summary>
        [Browsable(false)]
        public EnumBackupDeviceType BackupDeviceType
        {
            get
            {
                return _backupDeviceType;
            }
            set
            {
                _backupDeviceType = value;
            }
        }

		/// <summary>
		/// Builds a new node on each read. For example, a parent Location of "X" gives
		/// "X/RESTOREDATABASEDEVICESLIST", created with the current device type and connection.
		/// </summary>
		[Browsable(false)]
		public ITrl ListBackupDevices
		{
			get
			{
				return  new RestoreDatabaseDevicesListTrl(_trl.Location + "/RESTOREDATABASEDEVICESLIST",
                    _backupDeviceType, this.Connection);
			}
		}

	    /// <summary>
	    /// Builds a new node on each read at the parent Location plus "/BACKUPDEVICESTAPELIST".
	    /// </summary>
	    [Browsable(false)]
		public ITrl ListTapes
		{
			get
			{
				return  new BackupDevicesTapeListTrl(_trl.Location + "/BACKUPDEVICESTAPELIST", this.Connection);
			}
		}

		/// <summary>
		/// Read from the parent node on each access and not cached.
		/// </summary>
		[Browsable(false)]
		public IConnection Connection
		{
			get
			{
				return _trl.Connection ;
			}
		}
        #endregion

		/// <summary>
		/// All four pickers are editable at all times, and only their visibility changes.
		/// </summary>
		protected override void CalculateEditable () 
		{
			SetEditable("BackupMediaTypeBrowsable", true);
            SetEditable("TapeBrowsable", true);
            SetEditable("MediaSourceFileEditor", true);
			SetEditable("DevicesBrowsable", true);
		}

		/// <summary>
		/// Worked cases: Disk with File shows the file name, Tape with Tape shows the tape picker,
		/// and BackupDevice shows the device picker for either device type. The media type selector
		/// is always shown.
		/// </summary>
		protected override void CalculateVisible () 
		{
		    SetVisible("BackupMediaTypeBrowsable", true);
			SetVisible("TapeBrowsable", (_backupDeviceType == EnumBackupDeviceType.Tape) && (_backupMediaType == EnumBackupMedia.Tape) );
			SetVisible("MediaSourceFileEditor", (_backupDeviceType == EnumBackupDeviceType.Disk) && (_backupMediaType == EnumBackupMedia.File));
			
			SetVisible("DevicesBrowsable", _backupMediaType == EnumBackupMedia.BackupDevice);
		}
	}
}
