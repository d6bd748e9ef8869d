/*
 * An attribute for a single property that carries a lower and an upper fill-factor bound for an
 * editor to read. Both bounds are stored exactly as passed and exposed read-only.
 */
using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FillFactorEditorAttribute :
        Attribute
    {
        /// <summary>
        /// These initial values are always replaced, because the only constructor assigns both
        /// fields.
        /// </summary>
        private EnumFillfactorBrief m_minValue = EnumFillfactorBrief._10;
        private EnumFillfactorBrief m_maxValue = EnumFillfactorBrief._H100;

        public FillFactorEditorAttribute(EnumFillfactorBrief minValue, EnumFillfactorBrief maxValue)
        {
            m_minValue = minValue;
            m_maxValue = maxValue;
        }

        /// <summary>
        /// Gets min value
        /// </summary>
        public EnumFillfactorBrief MinValue
        {
            get { return m_minValue; }
        }

        /// <summary>
        /// Gets max value
        /// </summary>
        public EnumFillfactorBrief MaxValue
        {
            get { return m_maxValue; }
        }
    }
}
