/*
 * One object row in DDL script generation: type, database, owner and name, a checked flag, and a
 * link back to the DDLScriptProperties whose ObjectsList holds all rows. ObjectNameBrowsable and
 * SlyChecked scan that list. The first adds ScheduleId to the name of jobs that share a name; the
 * second checks or unchecks every row of the same object type. Id forms a key from the type and
 * name fields.
 */
using System;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;


namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
    public class ObjectRecord
    {
        #region private members
        string _id = System.Guid.NewGuid().ToString();
        private int _imageIndex;
        private string _objectName = string.Empty;
        private string _objectOwner = string.Empty;
        private ToadObjectType _objectType;
        private string _objectDatabase = string.Empty;
        /// <summary>
        /// Stays "-1" until assigned; ObjectNameBrowsable shows it for jobs that share a name.
        /// </summary>
        private string _schedule_id = "-1";
        private bool _checked;
        private DDLScriptProperties _ddlScriptProperties;
        private bool _expanded;
        private bool _bIsCLR;
        private object[] _extra;
        #endregion

        #region constructor

        /// <summary>
        /// Leaves DDLScriptProperties null, so ObjectNameBrowsable returns the plain name and
        /// SlyChecked returns false and ignores writes.
        /// </summary>
        public ObjectRecord()
        {

        }
        /// <summary>
        /// constructor
        /// </summary>
        public ObjectRecord(DDLScriptProperties ddlScriptProperties, ToadObjectType objectType, string databaseName, string objectOwner, string objectName, bool checkedIndicator)
        {
            _ddlScriptProperties = ddlScriptProperties;
            _objectType = objectType;
            _objectName = objectName;
            _objectOwner = objectOwner;
            _objectDatabase = databaseName;
            _checked = checkedIndicator;
        }

        public ObjectRecord(DDLScriptProperties ddlScriptProperties, ToadObjectType objectType, string databaseName, string objectOwner, string objectName, bool checkedIndicator, object[] extra)
            : this(ddlScriptProperties, objectType, databaseName, objectOwner, objectName, checkedIndicator)
        {
            _extra = extra;
        } 
        #endregion

    #region properties
        public ToadObjectType ObjectType      
        {
            get { return _objectType; }
            set { _objectType = value; }
        }
        
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }
        
        public string ObjectTypeBrowsable
        {
            // Display text for the object type, taken from DoeUtils.
            get { return DoeUtils.GetGlobalizedName(ObjectType); }
        }            

        public string ObjectDatabase
        {
            get { return _objectDatabase; }
            set { _objectDatabase = value; }
        }

        public string ObjectOwner
        {
            get { return _objectOwner; }
            set { _objectOwner = value; }
        }

        public string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        public string ObjectNameBrowsable
        {
            get
            {
                // Matching compares names only, not types, and this row counts itself if it is in
                // the list; counting stops at 2. Two jobs named "Backup" show as "Backup (id=5)"
                // for a ScheduleId of "5".
                if (this.ObjectType == ToadObjectType.DbJobSqlOperatingSystem)
                { // it might happen that more jobs with same name - than we will identify them by ID
                    int jobsWithSameName = 0;
                    if (this.DDLScriptProperties != null)
                    {
                        foreach (ObjectRecord record in this.DDLScriptProperties.ObjectsList)
                        {
                            if (record.ObjectName == ObjectName)
                                jobsWithSameName++;

                            if (jobsWithSameName > 1)
                                break;
                        }
                    }

                    if (jobsWithSameName > 1)
                    { // adding ID for more jobs at once
                        return string.Format("{0} (id={1})", ObjectName, ScheduleId);
                    }
                    else
                        return ObjectName;
                }
                else
                    return ObjectName;
            }
        }

        public bool Checked 
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
            }
        }

        public string Id
        {
            // The enum text, database, owner and name are joined with no separators, and null
            // parts are treated as empty.
            get { return _objectType + (_objectDatabase != null ? _objectDatabase : String.Empty) + (_objectOwner != null ? _objectOwner : String.Empty) + (_objectName != null ? _objectName : String.Empty); }
        }

        public string ScheduleId
        {
            get { return _schedule_id; }
            set { _schedule_id = value;}
        } 

        public DDLScriptProperties DDLScriptProperties
        {
            get { return _ddlScriptProperties; }
            set { _ddlScriptProperties = value; }
        }

        public Boolean? SlyChecked
        {
            get 
            {
                // With no owning properties this reports false; otherwise the tri-state value for
                // this object type comes from GetSlyChecked.
                if(_ddlScriptProperties == null)
                    return false;
                else
                    return _ddlScriptProperties.GetSlyChecked(this.ObjectType);
            }
            set 
            {
                // Only true checks rows; false and null both uncheck every row of this type, this
                // row included.
                bool check = false;
                if (value == true)
                {
                    // true - everything will be check
                    // false and null - nothing is checked
                    check = true;
                }

                if (_ddlScriptProperties != null)
                {
                    foreach (ObjectRecord record in _ddlScriptProperties.ObjectsList)
                    {
                        if (record.ObjectType == ObjectType)
                            record.Checked = check;
                    }
                }
            }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set { _expanded = value; }
        }


        public bool IsCLR
        {
            get { return _bIsCLR; }
            set { _bIsCLR = value; }
        }

        public object[] Extra
        {
            // Set only by the constructor that takes extra; null for rows built any other way.
            get { return _extra; }
        }

        #endregion
    }
}
