using System;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.SQLParser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.FirewallRules
{
    /// <summary>
    /// The firewall rule properties class
    /// </summary>
    public sealed class FirewallRuleProperties : BaseSqlObjectProperties, ICloneable
    {
        /// <summary>
        /// The initial capacity of a string builder that is used to generate the object script.
        /// </summary>
        public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

        public const string RuleName_PropertyName = "RuleName";

        public const string StartIPAddress_PropertyName = "StartIPAddress";

        public const string EndIPAddress_PropertyName = "EndIPAddress";

        string _sStartIPAddress;
        string _sEndIPAddress;
        private EnumActionType _enumActionType = EnumActionType.CreateLike;

        /// <summary>
        /// Create a new instance of the <see cref="FirewallRuleProperties"/> class.
        /// </summary>
        public FirewallRuleProperties()
        {
            DefaultEditable = true;
            DefaultVisible = true;    
        }

        /// <summary>
        /// Gets or sets the type of a current action with firewall rule.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _enumActionType; }
            set { _enumActionType = value; }
        }

        /// <summary>
        /// Gets or sets the RuleName property of the object.
        /// </summary>
        [GlobalizedCategory("General")]
        [GlobalizedName("Rule name")]
        [PropertyOrder(20)]
        public string RuleName
        {
            get { return ObjectId.ObjectName; }
            set
            {
                // ObjectId is copied, changed and assigned back as a whole, so the setter of
                // ObjectId runs. Change notifications fire only when the name really differs.
                DBObjectIDStruct objectId = ObjectId;
                if (objectId.ObjectName != value)
                {
                    objectId.ObjectName = value;
                    ObjectId = objectId;

                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the StartIPAddress property of the object.
        /// </summary>
        [GlobalizedCategory("General")]
        [GlobalizedName("The lowest IP address in the range")]
        [PropertyOrder(40)]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        public string StartIPAddress
        {
            // These setters raise no change notification, unlike RuleName.
            get { return _sStartIPAddress; }
            set { _sStartIPAddress = value; }
        }

        /// <summary>
        /// Gets or sets the EndIPAddress property of the object.
        /// </summary>
        [GlobalizedCategory("General")]
        [GlobalizedName("The highest IP address in the range")]
        [PropertyOrder(50)]
        [TypeConverter(typeof(EditCollectionStringConverter))]
        public string EndIPAddress
        {
            get { return _sEndIPAddress; }
            set { _sEndIPAddress = value; }
        }

        /// <summary>
        /// Calculate value that indicates whether property "Editable" modify. 
        /// If property "Editable" is changed - fired PropertyChanged event.
        /// </summary>
        protected override void CalculateEditable()
        {
            // The rule name is read-only while an existing rule is altered, because the name
            // identifies the rule. It stays editable for other actions such as CreateLike.
            SetEditable(RuleName_PropertyName, ActionType != EnumActionType.Alter);
        }

        /// <summary>
        /// Activate validator of properties.
        /// </summary>
        public override void ActivatePropertiesValidator()
        {
            // Removing the handler before adding it keeps it attached only once, however many
            // times activation is called.
            ValueValidating -= OnValidateValue;
            ValueValidating += OnValidateValue;
        }
    
        /// <summary>
        /// A raised when the value of the property has been selected.
        /// </summary>
        /// <param name="oSender">Sender object.</param>
        /// <param name="propName">Name of property which value is selected.</param>
        /// <param name="oValueActual">Selected value of property. It is valid one if parameter <paramref name="e"/> return false. 
        /// If parameter <paramref name="e"/> returns true then property value will be changed to <paramref name="oValueOld"/>.
        /// </param>
        /// <param name="oValueOld">Previous value of the property.</param>
        /// <param name="cancelEventArgs">If sets true then the value can not be selected. In this case an event <see cref="ValueValidating"/> must be stopped.</param>
        private static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
        {
            string sResult = null;
            // Only the start and end IP properties are normalized; the cast assumes the edited
            // value is a string, and any other property returns null (no error).
            string sValue = (string)oValueActual;
            FirewallRuleProperties UdtProperties = (FirewallRuleProperties)oSender;

            switch (propName)
            {
                case StartIPAddress_PropertyName:
                case EndIPAddress_PropertyName:
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        // Pass one keeps at most 12 digits and 4 dots, and accepts a dot only when
                        // it follows 3 or fewer digits. Example: "1a92.168..1" becomes
                        // "192.168..1".
                        char[] chars = sValue.ToCharArray();
                        System.Collections.Generic.List<char> list = new System.Collections.Generic.List<char>(chars.Length);
                        int digits_qty = 0;
                        int dots_qty = 0;
                        int next_index = 0;

                        for (int i = 0; i < chars.Length; i++)
                        {
                            char ch = chars[i];
                            if ((char.IsDigit(ch) && (digits_qty < 12)) || ((ch == '.') && (dots_qty < 4) && (next_index <= 3)))
                            {
                                list.Add(ch);

                                // next_index counts the digits since the last dot, so it resets to
                                // 0 on each dot.
                                next_index = (ch == '.') ? 0 : next_index + 1;

                                if (ch == '.')
                                    dots_qty++;
                                else
                                    digits_qty++;
                            }
                        }

                        chars = list.ToArray();

                        list = new System.Collections.Generic.List<char>(16);
                        next_index = 0;
                        int result_chars_qty = 0;

                        // Pass two inserts a dot after any run of three digits that is followed by
                        // another digit. Example: "19216801" becomes "192.168.01", and "1234"
                        // becomes "123.4".
                        foreach (char ch in chars)
                        {
                            if ((next_index >= 3) && (ch != '.'))
                            {
                                list.Add('.');
                                result_chars_qty++;

                                next_index = 0;
                            }

                            list.Add(ch);
                            result_chars_qty++;

                            next_index = (ch == '.') ? 0 : next_index + 1;
                        }

                        // The normalized text is written back through the ref parameter, so the
                        // property receives the reformatted value even when it later fails the
                        // format check.
                        oValueActual = new string(list.ToArray());

                        sValue = (string)oValueActual;
                        // Input from which every character was filtered out ends up empty and gets
                        // no error message.
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            if (!SQLParser.CheckIPAddress(sValue))
                            {
                                sResult = Global.GetString(typeof(FirewallRuleProperties), "Invalid format of IP address");
                            }
                        }
                    }
                    break;
            }

            return sResult;
        }


        /// <summary>
        /// Determines whether two FirewallRuleProperties objects have the same value.
        /// </summary>
        public static bool Equals(FirewallRuleProperties storedProc1, FirewallRuleProperties storedProc2)
        {
            bool fResult = DoeUtils.EqualsByProperties(storedProc1, storedProc2);

            return fResult;
        }

        /// <summary>
        /// Create a deep copy of an object.
        /// </summary>
        /// <returns>Deep copy of an object.</returns>
        public override BaseGlobalizedObject CloneDeep()
        {
            // MemberwiseClone copies the fields, and AssingAllPropertiesFrom then assigns every
            // property again so the copy does not share values that need their own copy.
            FirewallRuleProperties retValue = (FirewallRuleProperties)MemberwiseClone();
            retValue.AssingAllPropertiesFrom(this);

            return retValue;
        }

        /// <summary>
        /// Determines whether two FirewallRuleProperties objects have the same value.
        /// </summary>
        public bool Equals(FirewallRuleProperties other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Creates a new System.Object that is a copy of the current instance. Use <see cref="CloneDeep"/> instead this method.
        /// </summary>
        /// <returns>A new System.Object that is a copy of this instance.</returns>
        public object Clone()
        {
            return CloneDeep();
        }
    }
}
