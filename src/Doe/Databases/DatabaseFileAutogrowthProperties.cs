/*
 * Holds a database file's autogrowth settings for a property grid and turns them into the
 * MAXSIZE/FILEGROWTH part of a database script. The three flag setters raise a properties-updated
 * notification on change, and CalculateEditable derives from those flags which numeric fields can
 * be edited. A registered validator rejects non-positive numbers. SetInitialState stores a clone
 * as the baseline, and GenerateScript compares the current values against it to decide which
 * clauses to emit. That makes SetInitialState a required step before any GenerateScript call.
 */
using System;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    /// <summary>
    /// Class represents grow properties of database file.
    /// </summary>
    internal sealed class DatabaseFileAutogrowthProperties : BaseGlobalizedObject, ICloneable
    {
        #region Private member variables

        /// <summary>
        /// Defaults: grow on, 10 MB or 10 percent steps, unrestricted size, and a 100 MB cap used
        /// only when growth is restricted.
        /// </summary>
        private bool automaticallyGrow = true;
        private EnumDatabaseFileGrowType growType;
        private int autoGrowInMegabytes = 10;
        private int autoGrowInPercents = 10;
        private bool unrestrictedFileGrow = true;
        private int maxFileGrow = 100;
        /// <summary>
        /// Baseline snapshot from SetInitialState; GenerateScript dereferences it, so it must be
        /// set first.
        /// </summary>
        private DatabaseFileAutogrowthProperties initProps;

        #endregion

        #region Properties Visible In Grid  ==========================================================================

        [Browsable(true)]
        [GlobalizedCategory(" General")]
        [GlobalizedName("Automatically grow file")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool AutomaticallyGrow
        {
            get
            {
                return automaticallyGrow;
            }
            set
            {
                // Notifies only on a real change, because this flag changes which other properties
                // are editable.
                if (automaticallyGrow != value)
                {
                    automaticallyGrow = value;
                    Update();
                }
            }
        }

        [GlobalizedName("Growth type")]
        [GlobalizedCategory("File Growth")]
        [Browsable(true)]
        [PropertyOrder(10)]
        public EnumDatabaseFileGrowType GrowType
        {
            get
            {
                return growType;
            }
            set
            {
                if (growType != value)
                {
                    growType = value;
                    Update();
                }
            }
        }

        [PropertyOrder(20)]
        [GlobalizedName("In megabytes")]
        [TypeConverter(typeof(Int32ConverterWValidation))]
        [Browsable(true)]
        [GlobalizedCategory("File Growth")]
        public int AutoGrowInMegabytes
        {
            get
            {
                return autoGrowInMegabytes;
            }
            // Numeric values are stored without an update notification; limits are checked by
            // OnValidateValue.
            set
            {
                autoGrowInMegabytes = value;
            }
        }

        [GlobalizedName("By percent")]
        [TypeConverter(typeof(Int32ConverterWValidation))]
        [Browsable(true)]
        [PropertyOrder(30)]
        [GlobalizedCategory("File Growth")]
        public int AutoGrowInPercents
        {
            get
            {
                return autoGrowInPercents;
            }
            set
            {
                autoGrowInPercents = value;
            }
        }

        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedName("Unrestricted file growth")]
        [TypeConverter(typeof(BoolConverter))]
        [Browsable(true)]
        [PropertyOrder(10)]
        [GlobalizedCategory("Maximum File Size")]
        public bool UnrestrictedFileGrow
        {
            get
            {
                return unrestrictedFileGrow;
            }
            set
            {
                if (unrestrictedFileGrow != value)
                {
                    unrestrictedFileGrow = value;
                    Update();
                }
            }
        }

        [TypeConverter(typeof(Int32ConverterWValidation))]
        [Browsable(true)]
        [PropertyOrder(20)]
        [GlobalizedCategory("Maximum File Size")]
        [GlobalizedName("Maximum file size (MB)")]
        public int MaxFileGrow
        {
            get
            {
                return maxFileGrow;
            }
            set
            {
                maxFileGrow = value;
            }
        }
        #endregion
        /// <summary>
        /// Creation of class
        /// </summary>
        /// <param name="scriptOptions">Script options</param>
        public DatabaseFileAutogrowthProperties(ScriptOptions scriptOptions)
        {
            ScriptOptions = scriptOptions;
            // Subscribing here means every instance, including clones, validates values from
            // construction on.
            ActivatePropertiesValidator();
        }

        /// <summary>
        /// Return the status string for the grow properties.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // With the default strings, growth on at 10 MB and unrestricted gives "By 10 MB,
            // unrestricted file growth"; growth off gives just "None".
            if (!AutomaticallyGrow)
                return Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), "None");

            string sSufBeG;
            if (GrowType == EnumDatabaseFileGrowType.InMegabytes)
                sSufBeG = Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), "By {0} MB", AutoGrowInMegabytes);
            else
                sSufBeG = Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), "By {0} percent", AutoGrowInPercents);

            if (UnrestrictedFileGrow)
                sSufBeG += Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), ", unrestricted file growth");
            else
                sSufBeG += Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), ", restricted growth to {0} MB", MaxFileGrow);

            return sSufBeG;
        }

        /// <summary>
        /// Calculate editable
        /// </summary>
        protected override void CalculateEditable()
        {
            // Example: growth on, type ByPercent, restricted, makes GrowType, AutoGrowInPercents,
            // UnrestrictedFileGrow and MaxFileGrow editable but not AutoGrowInMegabytes. Turning
            // growth off leaves only AutomaticallyGrow editable.
            base.CalculateEditable();
            SetEditable("AutomaticallyGrow", true);
            SetEditable("GrowType", AutomaticallyGrow);
            SetEditable("AutoGrowInMegabytes", AutomaticallyGrow && GrowType == EnumDatabaseFileGrowType.InMegabytes);
            SetEditable("AutoGrowInPercents", AutomaticallyGrow && GrowType == EnumDatabaseFileGrowType.ByPercent);
            SetEditable("UnrestrictedFileGrow", AutomaticallyGrow);
            SetEditable("MaxFileGrow", AutomaticallyGrow && !UnrestrictedFileGrow);
        }

        /// <summary>
        /// Calculate visible
        /// </summary>
        protected override void CalculateVisible()
        {
            // DefaultVisible is set before the base computes visibility.
            DefaultVisible = true;
            base.CalculateVisible();
        }

        /// <summary>
        /// Set file grow properties
        /// </summary>
        /// <param name="p">DatabaseFileAutogrowthProperties</param>
        public void SerProperties(DatabaseFileAutogrowthProperties p)
        {
            // Copies every setting through the public setters, so a flag that changes raises the
            // updated notification; the baseline in initProps is not copied.
            this.AutoGrowInMegabytes = p.AutoGrowInMegabytes;
            this.AutoGrowInPercents = p.AutoGrowInPercents;
            this.AutomaticallyGrow = p.AutomaticallyGrow;
            this.GrowType = p.GrowType;
            this.MaxFileGrow = p.MaxFileGrow;
            this.UnrestrictedFileGrow = p.UnrestrictedFileGrow;
        }

        /// <summary>
        /// For saving initial state
        /// </summary>
        public void SetInitialState()
        {
            // Records the current values as the baseline that GenerateScript treats as unchanged.
            this.initProps = this.Clone() as DatabaseFileAutogrowthProperties;
        }

        /// <summary>
        /// Notify object has been updated
        /// </summary>
        void Update()
        {
            // Passes a null sender and empty args to the inherited update event.
            OnPropertiesUpdated(null, EventArgs.Empty);
        }

        #region Property validation

        /// <summary>
        /// Add handlers for property validation
        /// </summary>
        public override void ActivatePropertiesValidator()
        {
            // Remove-then-add keeps exactly one subscription however often this is called.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }

        /// <summary>
        /// Validate property value
        /// </summary>
        /// <param name="oSender"></param>
        /// <param name="propName">Property name</param>
        /// <param name="oValueActual">Actual value</param>
        /// <param name="oValueOld">Old value</param>
        /// <param name="cancelEventArgs"></param>
        /// <returns></returns>
        static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
        {
            // Returns null when the value is accepted, or an error message when it is rejected;
            // properties not named in the switch are never rejected here.
            string sError = null;
            int val = (int)oValueActual;
            switch (propName)
            {
                case "AutoGrowInMegabytes":
                case "AutoGrowInPercents":
                case "MaxFileGrow":
                    {
                        // Zero and negative values are rejected, for example 0 for MaxFileGrow;
                        // the message names the value and the property's display name.
                        if (val <= 0)
                        {
                            sError = Toad.Util.Global.GetString(typeof(DatabaseFileAutogrowthProperties), "'{0}' is invalid. Value  of '{1}' option should be positive'",
                                oValueActual, ((GlobalizedObject)oSender).GetProperty(propName).DisplayName);
                        }

                        break;
                    }
            }

            return sError;
        }

        /// <summary>
        /// Dispose of member variables and release memory.
        /// </summary>
        /// <param name="bDisposing">FALSE if releasing memory after being dereferenced.</param>
        protected override void Dispose(bool bDisposing)
        {
            // To do any disposal from within this class, you must first check
            // to see if the framework is disposing or just garbage collecting.
            if (bDisposing == true)
            {
                // Detaches the validator, but only during explicit disposal.
                ValueValidating -= OnValidateValue;
            }
            base.Dispose(bDisposing);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Return copy of object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is built through the setters after its own constructor has activated
            // validation, and it has no baseline of its own.
            DatabaseFileAutogrowthProperties p = new DatabaseFileAutogrowthProperties(ScriptOptions)
            {
                AutoGrowInMegabytes = AutoGrowInMegabytes,
                AutoGrowInPercents = AutoGrowInPercents,
                AutomaticallyGrow = AutomaticallyGrow,
                GrowType = GrowType,
                MaxFileGrow = MaxFileGrow,
                UnrestrictedFileGrow = UnrestrictedFileGrow
            };

            return p;
        }

        #endregion

        #region Script generation
        /// <summary>
        /// Generate properties script
        /// </summary>
        /// <param name="action">Script generation context</param>
        /// <returns>Part of ALTER DATABASE script</returns>
        public string GenerateScript(EnumActionType action)
        {
            // MAXSIZE is emitted when growth is on and the unrestricted flag changed, or when
            // growth is on, restricted, and the cap changed. It is also emitted whenever growth is
            // on and restricted and the action is not CreateDatabase, or when ScriptForScriptPage
            // is set. Example: CreateDatabase with the cap changed from 100 to 200 gives "MAXSIZE
            // = 200 MB".
            string res = String.Empty;

            //MAXSIZE
            if (((automaticallyGrow == true) && ((unrestrictedFileGrow != initProps.unrestrictedFileGrow) ||
                ((unrestrictedFileGrow == false) && (maxFileGrow != initProps.maxFileGrow)))) ||
                ((action != EnumActionType.CreateDatabase) && (automaticallyGrow == true) && (unrestrictedFileGrow == false)) ||
                ScriptOptions.ScriptForScriptPage)
            {
                if (unrestrictedFileGrow == true)
                    res = "MAXSIZE = UNLIMITED";
                else
                    res = String.Format("MAXSIZE = {0} MB", maxFileGrow);
            }

            // FILEGROWTH is emitted when the grow flag changed, or growth is on and its type or
            // the active step changed, or for any action other than CreateDatabase. So on
            // CreateDatabase with nothing changed no clause is added.
            if ((automaticallyGrow != initProps.automaticallyGrow) ||
                ((automaticallyGrow == true) && (GrowType != initProps.GrowType)) ||
                ((automaticallyGrow == true) && (GrowType == EnumDatabaseFileGrowType.ByPercent) && (autoGrowInPercents != initProps.AutoGrowInPercents)) ||
                ((automaticallyGrow == true) && (GrowType == EnumDatabaseFileGrowType.InMegabytes) && (AutoGrowInMegabytes != initProps.AutoGrowInMegabytes)) ||
                (action != EnumActionType.CreateDatabase))
            {
                // The separator is added only when a MAXSIZE clause precedes, giving for example
                // "MAXSIZE = UNLIMITED, FILEGROWTH = 10MB".
                if (res != String.Empty) res += ", ";
                if (automaticallyGrow == false)
                {
                    // Turning growth off is scripted as a zero percent growth step.
                    res += "FILEGROWTH = 0%";
                }
                else
                {
                    if (GrowType == EnumDatabaseFileGrowType.InMegabytes)
                    {
                        res += String.Format("FILEGROWTH = {0}MB", AutoGrowInMegabytes);
                    }
                    else
                    {
                        if (GrowType == EnumDatabaseFileGrowType.ByPercent)
                        {
                            res += String.Format("FILEGROWTH = {0}%", AutoGrowInPercents);
                        }
                    }
                }
            }


            // The result is empty when neither condition held; otherwise it holds one or both
            // clauses for the caller to embed.
            return res;
        }
        #endregion
    }
}
