/*
 * Holds the adjustable settings for index fragmentation analysis. These are warning and critical
 * ranges for average page space used, logical fragmentation and extent fragmentation, plus a
 * minimum page count, a ReorganizeRebuildThreshold value, fill factor and other rebuild switches,
 * and a select mode string. Each setting is a plain property over a field, and the field
 * initializer gives its starting value; the DefaultValue attributes are metadata for designers and
 * serializers and assign nothing. Saving and loading go through ISerializable, with both
 * directions handed to ModuleSettings' custom serializer and deserializer.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    /// <summary>
    /// Together with the special constructor and GetObjectData below, this attribute makes
    /// formatters that honor ISerializable use the custom path instead of default field
    /// serialization.
    /// </summary>
    [Serializable]
	public class FragmentationOptions: ISerializable
    {
        #region Ctors

        public FragmentationOptions()
        {
        }

        #endregion

        #region Properties

        #region Fragmentation Thresholds

        /// <summary>
        /// Page space used starts with a warning range of 70 to 95 and a critical range of 0 to 69.
        /// The setters accept any int, so the order and overlap of the ranges are not checked here.
        /// </summary>
        [DefaultValue(70)]
        public int AvgPageSpaceUsedWarningMin
        {
            get { return _iAvgPageSpaceUsedWarningMin; }
            set { _iAvgPageSpaceUsedWarningMin = value; }
        }
        private int _iAvgPageSpaceUsedWarningMin = 70;


        [DefaultValue(95)]
        public int AvgPageSpaceUsedWarningMax
        {
            get { return _iAvgPageSpaceUsedWarningMax; }
            set { _iAvgPageSpaceUsedWarningMax = value; }
        }
        private int _iAvgPageSpaceUsedWarningMax = 95;


        [DefaultValue(0)]
        public int AvgPageSpaceUsedCriticalMin
        {
            get { return _iAvgPageSpaceUsedCriticalMin; }
            set { _iAvgPageSpaceUsedCriticalMin = value; }
        }
        private int _iAvgPageSpaceUsedCriticalMin;

        [DefaultValue(70)]
        public int AvgPageSpaceUsedCriticalMax
        {
            get { return _iAvgPageSpaceUsedCriticalMax; }
            set { _iAvgPageSpaceUsedCriticalMax = value; }
        }
        private int _iAvgPageSpaceUsedCriticalMax = 69;


        /// <summary>
        /// Logical and extent fragmentation start alike, with warning 10 to 29 and critical 30 to
        /// 100.
        /// </summary>
        [DefaultValue(10)]
        public int LogicalFragmWarningMin
        {
            get { return _iLogicalFragmWarningMin; }
            set { _iLogicalFragmWarningMin = value; }
        }
        private int _iLogicalFragmWarningMin = 10;

        [DefaultValue(30)]
        public int LogicalFragmWarningMax
        {
            get { return _iLogicalFragmWarningMax; }
            set { _iLogicalFragmWarningMax = value; }
        }
        private int _iLogicalFragmWarningMax = 29;


        [DefaultValue(31)]
        public int LogicalFragmCriticalMin
        {
            get { return _iLogicalFragmCriticalMin; }
            set { _iLogicalFragmCriticalMin = value; }
        }
        private int _iLogicalFragmCriticalMin = 30;

        [DefaultValue(100)]
        public int LogicalFragmCriticalMax
        {
            get { return _iLogicalFragmCriticalMax; }
            set { _iLogicalFragmCriticalMax = value; }
        }
        private int _iLogicalFragmCriticalMax = 100;


        [DefaultValue(10)]
        public int ExtentFragmWarningMin
        {
            get { return _iExtentFragmWarningMin; }
            set { _iExtentFragmWarningMin = value; }
        }
        private int _iExtentFragmWarningMin = 10;

        [DefaultValue(30)]
        public int ExtentFragmWarningMax
        {
            get { return _iExtentFragmWarningMax; }
            set { _iExtentFragmWarningMax = value; }
        }
        private int _iExtentFragmWarningMax = 29;


        [DefaultValue(31)]
        public int ExtentFragmCriticalMin
        {
            get { return _iExtentFragmCriticalMin; }
            set { _iExtentFragmCriticalMin = value; }
        }
        private int _iExtentFragmCriticalMin = 30;

        [DefaultValue(100)]
        public int ExtentFragmCriticalMax
        {
            get { return _iExtentFragmCriticalMax; }
            set { _iExtentFragmCriticalMax = value; }
        }
        private int _iExtentFragmCriticalMax = 100;
        
        /// <summary>
        /// Starts at 2000. Like the other thresholds, it is stored as given without range checks.
        /// </summary>
        [DefaultValue(2000)]
        public int MinNumberPages
        {
            get { return _iMinNumberPages; }
            set { _iMinNumberPages = value; }
        }
        private int _iMinNumberPages = 2000;

        #endregion


        #region Index Rebuild or Reorganize Thresholds

        /// <summary>
        /// Starts at 30 and is stored without validation.
        /// </summary>
        [DefaultValue(30)]
        public int ReorganizeRebuildThreshold
        {
            get { return _reorganizeRebuildThreshold; }
            set { _reorganizeRebuildThreshold = value; }
        }
        private int _reorganizeRebuildThreshold = 30;

        #endregion


        #region Rebuild Options

        /// <summary>
        /// Backing id for FillFactorAdvanceEnum, starting at 1. The enum property has no field of
        /// its own and is always computed from this value.
        /// </summary>
        [DefaultValue(1)]
        public int FillFactorAdvancedEnumId
        {
            get { return _iFillFactorAdvancedListSelectionId; }
            set { _iFillFactorAdvancedListSelectionId = value; }
        }
        private int _iFillFactorAdvancedListSelectionId = 1;

        public EnumFillFactorAdvance FillFactorAdvanceEnum
        {
            get
            {
                // Looks up the enum member whose id attribute equals the stored id. When no member
                // matches, the getter returns Custom instead of failing.
                var eValue = DoeUtils.GetEnumById(typeof (EnumFillFactorAdvance), FillFactorAdvancedEnumId);

                return eValue != null ? (EnumFillFactorAdvance) eValue : EnumFillFactorAdvance.Custom;
            }
            set
            {
                // Stores the member's id attribute, so reading back gives the same member as long
                // as ids are unique within the enum.
                FillFactorAdvancedEnumId = value.GetIdAttr();
            }
        }


        [DefaultValue(80)]
        public int FillFactorCustom
        {
            get { return _iFillFactorCustom; }
            set { _iFillFactorCustom = value; }
        }
        private int _iFillFactorCustom = 80;


        [DefaultValue(true)]
        public bool UseSortInTempDb
        {
            get { return _boolUseSortInTempDb; }
            set { _boolUseSortInTempDb = value; }
        }
        private bool _boolUseSortInTempDb = true;


        [DefaultValue(true)]
        public bool UseRebuildOnline
        {
            get { return _boolUseRebuildOnline; }
            set { _boolUseRebuildOnline = value; }
        }
        private bool _boolUseRebuildOnline = true;

        #endregion


        #region Select Mode Related Properties

        /// <summary>
        /// Free text that starts as LIMITED; the setter accepts any string, including null.
        /// </summary>
        [DefaultValue("LIMITED")]
        public string SelectMode
        {
            get { return _selectedMode;}
            set { _selectedMode = value;}
        }
        private string _selectedMode = "LIMITED";

        #endregion

        #endregion

        #region ISerializable Implementation

        /// <summary>
        /// Deserialization constructor. Field initializers run before this body, so any setting the
        /// custom deserializer does not assign keeps its starting value; for example,
        /// MinNumberPages would stay 2000.
        /// </summary>
        public FragmentationOptions( SerializationInfo info, StreamingContext context )
        {
            ModuleSettings.CustomDeserializer( this, info, context );
        }

        /// <summary>
        /// Serialization is handed entirely to ModuleSettings, the counterpart of the constructor
        /// above.
        /// </summary>
        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            ModuleSettings.CustomSerializer( this, info, context );
        }

        #endregion
    }
}
