/*
 * Describes one backup media entry for a categorized property grid: the backup type, the media
 * sequence and creation time, and the media set's name, description and family count. Attributes
 * give each property a localized name, a category and an order value; the values restart at 0 in
 * each category. The calculate overrides keep all six of these properties visible and pass false
 * for each to SetEditable, so they are shown read-only.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public class RestoreDatabaseBackupMediaProperties : BaseGlobalizedObject
    {
        #region Backup Type
        private string _typeBackup;

        [PropertyOrder(0), GlobalizedName("Type"), GlobalizedCategory("Backup Type")]
        public string TypeBackup
        {
            get { return _typeBackup; }
            set { _typeBackup = value; }
        }
        #endregion

        #region Media
        private string _mediaSequence;
        private DateTime _created;

        [PropertyOrder(0), GlobalizedName("Media sequence"), GlobalizedCategory("Media")]
        public string MediaSequence
        {
            get { return _mediaSequence; }
            set { _mediaSequence = value; }
        }

        [PropertyOrder(10), GlobalizedName("Created on"), GlobalizedCategory("Media")]
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }
        #endregion

        #region Media Set
        private string _name;
        private string _description;
        private Int32 _mediaFamilyCount;

        [PropertyOrder(0), GlobalizedName("Name"), GlobalizedCategory("Media Set")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        [PropertyOrder(10), GlobalizedName("Description"), GlobalizedCategory("Media Set")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [GlobalizedCategory("Media Set")]
        [PropertyOrder(20), GlobalizedName("Media family count")]
        public Int32 MediaFamilyCount
        {
            get { return _mediaFamilyCount; }
            set { _mediaFamilyCount = value; }
        }
        #endregion

        #region Source
        /// <summary>
        /// Has no grid attributes and is not named in CalculateEditable or CalculateVisible.
        /// </summary>
        private List<RestoreDatabaseSourceProperties> _sourseProperties;

        public List<RestoreDatabaseSourceProperties> SourseProperties
        {
            get { return _sourseProperties; }
            set { _sourseProperties = value; }
        }
        #endregion

        /// <summary>
        /// Properties are named by string here, so renaming one of them means updating these calls
        /// as well.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("MediaSequence", false);
            SetEditable("Created", false);
            SetEditable("Name", false);
            SetEditable("Description", false);
            SetEditable("MediaFamilyCount", false);
            SetEditable("TypeBackup", false);
        }

        /// <summary>
        /// Lists the same six names as CalculateEditable.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("MediaSequence", true);
            SetVisible("Created", true);
            SetVisible("Name", true);
            SetVisible("Description", true);
            SetVisible("MediaFamilyCount", true);
            SetVisible("TypeBackup", true);
        }
    }
}
