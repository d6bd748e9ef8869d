/*
 * Holds the WITH options of an index or key and turns them into T-SQL, leaving out options that
 * the target server version or Azure does not get. GenerateScript writes the clause from the
 * fields, and CalculateVisible applies matching rules to which properties the grid shows. Once
 * ActivatePropertiesValidator has attached it, the validator rejects fill factors outside 0 to
 * 100. majorVersion drives both script and visibility: above 8 the full option list is used,
 * otherwise only the fill factor.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.Key {
    public sealed class IndexOptions : BaseSqlObjectProperties, ICloneable {
        #region Constants

        /// <summary>
        /// These names are passed to SetVisible and compared in the validator, so each must equal
        /// the name of the property it stands for.
        /// </summary>
        public const string FillFactor_PropertyName = "FillFactor";
        public const string PadIndex_PropertyName = "PadIndex";
        public const string IgnoreDupKeys_PropertyName = "IgnoreDupKeys";
        public const string StatisticsNoRecompute_PropertyName = "StatisticsNoRecompute";
        public const string AllowRowLocks_PropertyName = "AllowRowLocks";
        public const string AllowPageLocks_PropertyName = "AllowPageLocks";

        #endregion

        #region Data

        /// <summary>
        /// Left at 0 by the parameterless constructor, which selects the older form that scripts at
        /// most a fill factor.
        /// </summary>
        private int majorVersion;
        private bool padIndex;
        private int fillFactor;
        private bool ignoreDupKeys;
        private bool statNoRecompute;
        private bool allowRowLocks;
        private bool allowPageLocks;

        #endregion

        [Browsable(false)]
        public int MajorVersion {
            get { return majorVersion; }
            set { majorVersion = value; }
        }


        /// <summary>
        /// Starts from the same defaults as the parameterless constructor and then sets the version.
        /// </summary>
        public IndexOptions(int sqlServerVersion) : this() {
            majorVersion = sqlServerVersion;
        }

        /// <summary>
        /// The defaults script nothing: fill factor 0 is left out, and row and page locks are
        /// scripted only when turned off.
        /// </summary>
        public IndexOptions() {
            padIndex = false;
            fillFactor = 0;
            ignoreDupKeys = false;
            statNoRecompute = false;
            allowRowLocks = true;
            allowPageLocks = true;
            DefaultVisible = true;
            DefaultEditable = true;
        }

        /// <summary>
        /// scriptOptions is dereferenced, so callers must pass one. For example, version 9, not
        /// Azure, padding on, fill factor 80 and the rest at defaults gives WITH (PAD_INDEX = ON,
        /// FILLFACTOR = 80); with nothing set, nothing is appended.
        /// </summary>
        public StringBuilder GenerateScript(StringBuilder sbScript, ScriptOptions scriptOptions) {
            var s = String.Empty;
            // On Azure, padding, fill factor and the lock options are left out, while the
            // duplicate-key and statistics options are still written.
            bool showAll = !scriptOptions.SSPlatforms.IsAzure;
            if (majorVersion > 8) {
                var l = new System.Collections.Generic.List<string>();
                if (showAll && padIndex) {
                    l.Add("PAD_INDEX = ON");
                }
                if (showAll && fillFactor != 0) {
                    l.Add(String.Format("FILLFACTOR = {0}", fillFactor));
                }
                if (ignoreDupKeys) {
                    l.Add("IGNORE_DUP_KEY = ON");
                }
                if (statNoRecompute) {
                    l.Add("STATISTICS_NORECOMPUTE = ON");
                }
                if (showAll && !allowRowLocks) {
                    l.Add("ALLOW_ROW_LOCKS = OFF");
                }
                if (showAll && !allowPageLocks) {
                    l.Add("ALLOW_PAGE_LOCKS = OFF");
                }

                // The first entry opens the clause and later ones are joined with a comma, so an
                // empty list leaves s empty and no brackets are written.
                foreach (var x in l) {
                    if (s == String.Empty) {
                        s = "WITH (";
                    } else {
                        s += ", ";
                    }
                    s += x;
                }

                if (s != String.Empty) {
                    s += ")";
                }
            }
            else if (showAll && fillFactor != 0) {
                s = String.Format("WITH FILLFACTOR = {0}", fillFactor);
            }

            sbScript.Append(s);

            return sbScript;
        }

        
        [Browsable(false)]
        public bool Enabled
        {
            get
            {
                // Enabled is another view of DefaultEditable, and each set raises
                // OnPropertiesUpdated even when the value is unchanged.
                return DefaultEditable;
            }

            set
            {
                DefaultEditable = value;
                OnPropertiesUpdated(this, null);
            }
        }
        

        #region Properties
        [GlobalizedName("Index padding")]
        [Browsable(true)]
        [PropertyOrder(10)]
        [GlobalizedCategory("Options")]
        public bool PadIndex {
            get { return padIndex; }
            set {
                padIndex = value;
            }
        }

        [PropertyOrder(20)]
        [Browsable(true)]
        [TypeConverter(typeof (Int32ConverterWValidation))]
        [GlobalizedCategory("Options")]
        [GlobalizedName("Fill factor")]        
        public int FillFactor {
            // The 0 to 100 range is enforced by OnValidateValue, not by this setter.
            get { return fillFactor; }
            set {
                fillFactor = value;
            }
        }

        [GlobalizedName("Ignore duplicate key values")]
        [Browsable(true)]
        [PropertyOrder(30)]
        [GlobalizedCategory("Options")]
        public bool IgnoreDupKeys {
            get { return ignoreDupKeys; }
            set {
                ignoreDupKeys = value; 
            }
        }

        [Browsable(true)]
        [GlobalizedName("Statistics are not recomputed")]
        [PropertyOrder(40)]
        [GlobalizedCategory("Options")]
        public bool StatisticsNoRecompute {
            get { return statNoRecompute; }
            set { statNoRecompute = value; }
        }
        [PropertyOrder(50)]
        [Browsable(true)]
        [GlobalizedName("Row locks are allowed")]
        [GlobalizedCategory("Options")]
        public bool AllowRowLocks {
            get { return allowRowLocks; }
            set { allowRowLocks = value; }
        }
        [Browsable(true)]
        [GlobalizedName("Page locks are allowed")]
        [PropertyOrder(60)]
        [GlobalizedCategory("Options")]
        public bool AllowPageLocks {
            get { return allowPageLocks; }
            set { allowPageLocks = value; }
        }

        #endregion

        protected override void CalculateVisible() {
            base.CalculateVisible();
            // Visibility mirrors GenerateScript but reads the Azure flag from this object's
            // SSPlatforms rather than from script options; fill factor is shown on every version
            // except Azure.
            var isAzure = SSPlatforms.IsAzure;
            SetVisible(FillFactor_PropertyName, !isAzure);

            var sql2k5 = majorVersion > 8;
            SetVisible(IgnoreDupKeys_PropertyName, sql2k5);
            SetVisible(StatisticsNoRecompute_PropertyName, sql2k5);
            SetVisible(PadIndex_PropertyName, sql2k5 && !isAzure);
            SetVisible(AllowRowLocks_PropertyName, sql2k5 && !isAzure);
            SetVisible(AllowPageLocks_PropertyName, sql2k5 && !isAzure);
        }

        public override void ActivatePropertiesValidator() {
            // Removing before adding keeps repeated activation from attaching the handler twice.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        private static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, System.ComponentModel.CancelEventArgs cancelEventArgs) {
            string sRes = null;
            // Returns null when the value is accepted and a localized message otherwise. Only
            // FillFactor is checked, so 150 or -1 gives the message while 80 passes.
            if (propName == FillFactor_PropertyName) {
                var iVal = (int)oValueActual;
                if (iVal < 0 || iVal > 100) {
                    sRes = Global.GetString(typeof(IndexOptions), "'{0}' is not valid value for 'Fill Factor' option", oValueActual);
                }
            }

            return sRes;
        }

        protected override void Dispose(bool bDisposing) {
            if (bDisposing) {
                // Detaches the validator attached by ActivatePropertiesValidator.
                ValueValidating -= OnValidateValue;
            }
            base.Dispose(bDisposing);
        }

        #region ICloneable Members

        public object Clone() {
            // The version goes through the constructor and the option fields are copied; editable
            // and visible state come from the constructor's defaults, not from this instance.
            return new IndexOptions(majorVersion) {
                                                      padIndex = padIndex, fillFactor = fillFactor, ignoreDupKeys = ignoreDupKeys,
                                                      StatisticsNoRecompute = statNoRecompute, AllowRowLocks = allowRowLocks, AllowPageLocks = allowPageLocks
                                                  };
        }

        #endregion
    }
}
