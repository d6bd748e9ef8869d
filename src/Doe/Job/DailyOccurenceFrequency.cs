/*
 * Holds one interval of a daily job schedule, a count plus a time unit, as an object shown in a
 * property grid. Equality and hashing compare the object's properties through DoeUtils while
 * skipping PropertiesEnabled. As a result, two instances with the same Value and Type are equal
 * whether or not they are locked for editing. Changing Value notifies the owning object, and
 * PropertiesEnabled drives CalculateEditable, which makes both visible properties read-only
 * together.
 */
using System.ComponentModel;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using System;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using DevExpress.XtraEditors.Repository;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// Interval selector
    /// </summary>
    sealed class DailyOccurenceFrequency : BaseGlobalizedObject, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The parent may be null; it is used only to pass Value changes upward.
        /// </summary>
        public DailyOccurenceFrequency(BaseGlobalizedObject parent, int value, EnumDailyOccurenceTimeInterval type)
        {
            this.value = value;
            this.type = type;
            this.m_parent = parent;
            this.DefaultVisible = true;
        }
        #endregion
        #region Overriden
        public override string ToString()
        {
            // For example, Value 3 yields "3 " followed by the globalized name of the interval
            // type.
            return value.ToString() + " " + DoeUtils.GetGlobalizedName(type);
        }

        public override bool Equals(object oDailyOccurenceFrequency)
        {
            bool ret = false;
            DailyOccurenceFrequency dsf = oDailyOccurenceFrequency as DailyOccurenceFrequency;
            // This goes through the overloaded != and therefore object.Equals, so a null or a
            // non-DailyOccurenceFrequency argument makes Equals return false.
            ret = dsf != default(DailyOccurenceFrequency);
            if (ret)
                ret = DoeUtils.EqualsByProperties(this, dsf, CompareIgnorePropertyNames);
            return ret;
        }

        public override int GetHashCode()
        {
            int ret = DoeUtils.GetHashCodeByProperties(this, CompareIgnorePropertyNames);
            return ret;
        }

        public static bool operator ==(DailyOccurenceFrequency dailyOccurenceFrequencySource, DailyOccurenceFrequency dailyOccurenceFrequencyTarget)
        {
            // object.Equals returns true for two nulls and false for one null before it ever calls
            // the Equals override, so these operators never dereference null.
            return object.Equals(dailyOccurenceFrequencySource, dailyOccurenceFrequencyTarget);
        }

        public static bool operator !=(DailyOccurenceFrequency dailyOccurenceFrequencySource, DailyOccurenceFrequency dailyOccurenceFrequencyTarget)
        {
            return !(dailyOccurenceFrequencySource == dailyOccurenceFrequencyTarget);
        }
        #endregion
        #region ICloneable Members
        public object Clone()
        {
            // Returns whatever CloneDeep produces for this instance.
            return this.CloneDeep();
        }

        private static List<string> s_ilstCompareIgnorePropertyNames = null;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public static IList<string> CompareIgnorePropertyNames
        {
            get
            {
                // Built lazily on first read and shared by all instances. It names the one
                // property that comparison and hashing leave out.
                if (s_ilstCompareIgnorePropertyNames == null)
                {
                    s_ilstCompareIgnorePropertyNames = new List<string>(new string[] { "PropertiesEnabled" });
                }
                return s_ilstCompareIgnorePropertyNames;
            }
        }
        #endregion
        #region Fields
        private BaseGlobalizedObject m_parent;
        private bool propertiesEnabled = true;

        private int value;
        private EnumDailyOccurenceTimeInterval type;
        #endregion
        #region PlarformProperties
        [GlobalizedCategory("General"), GlobalizedName("Value"), PropertyOrder(10)]
        [Browsable(true)]
        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Only Value reports changes to the parent; assigning Type just sets the field.
                if (this.m_parent != null)
                    this.m_parent.OnPropertiesUpdated();
            }
        }

        [Browsable(true), PropertyOrder(20)]
        [GlobalizedCategory("General"), GlobalizedName("Interval type")]
        public EnumDailyOccurenceTimeInterval Type
        {
            get { return type; }
            set { type = value; }
        }
        #endregion
        #region Custom Properties for Control
        [Browsable(false)]
        public bool PropertiesEnabled
        {
            get
            {
                return this.propertiesEnabled;
            }
            set
            {
                this.propertiesEnabled = value;
                // Raised on this object itself, not on the parent.
                this.OnPropertiesUpdated(null, EventArgs.Empty);
            }
        }

        protected override void CalculateEditable()
        {
            // Both properties follow the single propertiesEnabled flag, and the base class applies
            // its own rules afterwards.
            SetEditable("Value", this.propertiesEnabled);
            SetEditable("Type", this.propertiesEnabled);
            base.CalculateEditable();
        }
        #endregion
    }
}
