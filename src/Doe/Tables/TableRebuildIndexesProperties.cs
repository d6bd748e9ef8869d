/*
 * Holds the options for rebuilding a table's indexes and turns them into a DBCC DBREINDEX script.
 * The user can keep each index's existing fill factor or pick a percentage, which is editable only
 * when that first option is off. All state lives in static fields: each new instance resets them
 * to defaults, and the static GetScript reads whatever the last-used instance set, so an instance
 * must exist and be edited before GetScript is called.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Text;
using Quest.Toad.SqlServer.Common;
using System.Resources;

namespace Quest.Toad.SqlServer.Doe.Tables
{
    /// <summary>
    /// <p>Properties for the rebuild indexes form
    /// <p>Properties goaded to object:
    /// <ul>
    /// <li><see cref="UseExistingFillFactor"/></li>
    /// <li><see cref="FillFactorValueBrowsable"/></li>
    /// </ul>
    /// <p>NonBrowsable properties:
    /// <ul>
    /// <li><see cref="FillFactorValue"/></li>
    /// </ul>
    /// </summary>
    public sealed class TableRebuildIndexesProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// private fields
        /// </summary>
        private static bool _useExistingFillFactor;
        /// <summary>
        /// Shared by every instance rather than kept per object, and overwritten by each
        /// constructor call.
        /// </summary>
        private static EnumFillfactor _fillFactorPercenage;
        private static ScriptOptions _scriptOptions;

        /// <summary>
        /// Constructor
        /// </summary>
        public TableRebuildIndexesProperties()
        {
            _useExistingFillFactor = true;
            _fillFactorPercenage = EnumFillfactor._50;
            // The instance's ScriptOptions is copied into the static field so that the static
            // GetScript can pass it to AppendGoCommand.
            _scriptOptions = ScriptOptions;
        }

        /// <summary>
        /// Browsable property - editable
        /// Use existing fill factor, bool true/false
        /// </summary>
        [GlobalizedCategory("Options")]
        [GlobalizedName("Use existing fill factor")]
        [PropertyOrder(0)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool UseExistingFillFactor
        { 
            get { return _useExistingFillFactor; }
            set
            {
                _useExistingFillFactor = value; 
                // Raises OnPropertiesUpdated after the change; CalculateEditable bases the
                // fill-factor field's editability on this flag.
                OnPropertiesUpdated(this, new EventArgs()); 
            }
        }


        /// <summary>
        /// Browsable property - editable
        /// Fillfactor percentage - from 0 to 99
        /// </summary>
        [GlobalizedCategory("Options")]
        [GlobalizedName("Fill factor percentage")]
        [PropertyOrder(10)]
        [Editor(typeof(FillFactorEditor), typeof(UITypeEditor))]
        public string FillFactorValueBrowsable
        {
            // Shows the enum value by its globalized display name.
            get { return DoeUtils.GetGlobalizedName(FillFactorValue); }
            set 
            {
                // Writing back the same text is ignored; other text goes to
                // DoeUtils.CheckFillfactorString with the current value and EnumActionType.Create,
                // and the result becomes FillFactorValue.
                if (value != FillFactorValueBrowsable)
                {
                    FillFactorValue = DoeUtils.CheckFillfactorString(value, FillFactorValue, EnumActionType.Create);
                }
            }
        }

        
        /// <summary>
        /// NON Browsable property
        /// Fillfactor percentage - from 0 to 99
        /// </summary>
        [Browsable(false)]
        public EnumFillfactor FillFactorValue
        {
            get { return _fillFactorPercenage; }
            set
            {
                // Unlike UseExistingFillFactor, this setter raises no update event.
                if (value != _fillFactorPercenage)
                {
                    _fillFactorPercenage = value;
                }                    
            }
        }


        /// <summary>
        /// Calculate enable/disable
        /// </summary>
        protected override void CalculateEditable()
        {        
            SetEditable("UseExistingFillFactor", true);
            // The percentage can be edited only while UseExistingFillFactor is false.
            SetEditable("FillFactorValueBrowsable", true && !UseExistingFillFactor);            
        }
        
        /// <summary>
        /// Calculate show/nonshow
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("UseExistingFillFactor", true);
            SetVisible("FillFactorValueBrowsable", true);
        }


        public static string GetScript(ITrl trl)
        {
            var script = new StringBuilder();
            // Switches to the database named by the TRL's Schema part, and
            // ScriptUtils.AppendGoCommand with the shared options follows this statement and the
            // rebuild.
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, _scriptOptions);
            // The table is a string literal of the bracketed Extra[1] and DatabaseObject, and the
            // empty N'' index name rebuilds all indexes. A fill factor of 0 (UseExistingFillFactor
            // true) keeps each index's stored value; otherwise the chosen percentage's display
            // name is used.
            script.AppendFormat("dbcc dbreindex({0}, N'', {1})", 
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}",
                    DoeUtils.EncloseInSquareBrackets(trl.Parser.Extra[1]),
                    DoeUtils.EncloseInSquareBrackets(trl.Parser.DatabaseObject))),
                (_useExistingFillFactor ? "0" : DoeUtils.GetGlobalizedName(_fillFactorPercenage)));
            ScriptUtils.AppendGoCommand(script, _scriptOptions);

            return script.ToString();
        }
    }
}
