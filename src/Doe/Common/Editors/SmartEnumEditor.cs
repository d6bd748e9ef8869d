using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Text;
using Quest.Toad.Util;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using System.Collections;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// Implements an editor based on a dropdown list for smart enums.  This editor class will work with
    /// any enumeration object type and present the enumeration value strings as list elements in
    /// the displayed list.
    /// </summary>
    public sealed class SmartEnumEditor : UITypeEditor
    {
        /// <summary>
        /// Pairs an enum value with its display string; the dropdown shows ToString, and the chosen
        /// entry's enumValue is what gets returned.
        /// </summary>
        private sealed class myObject
        {
            private object _o;
            private string _s = "";

            public myObject(object o, string s)
            {
                _o = o;
                _s = s;
            }

            public object enumValue
            {
                get { return _o; }
            }
            public override string ToString()
            {
                return _s;
            }
        }

        #region constructors
        /// <summary>
        /// Constructs the editor.
        /// </summary>
        public SmartEnumEditor() : base()
        {
        }

        #endregion

        /// <summary>
        /// Returns the original value when it is null, when it is not an int-backed enum value,
        /// when the dropdown is cancelled, or when the selection is not a list entry.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value == null) return value;

            EditorData ed = prepareEData(context, value);
            if (ed == null) return value;

            
            #region get ActionType
            // Finds a property named ActionType on the edited instance, case- and
            // whitespace-insensitively, and stops at the first match. A failed cast is swallowed,
            // so a missing or mistyped ActionType never blocks editing.
            foreach (PropertyInfo info in context.Instance.GetType().GetProperties())
            {
                if (info.Name.Trim().ToUpper() == "ACTIONTYPE")
                {
                    object p1 = info.GetValue(context.Instance, null);
                    try
                    {
                        Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType eat = (Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType)p1;
                    }
                    catch
                    {
                    }
                    break;
                }
            }
            #endregion
                        
            // remove the excluded value
            int pos = -1;
            // Removes at most one entry: the first whose raw enum name matches the comparer's
            // excluded value. The match uses the enum name, not the localized display string.
            for (int i = 0; i < ed.ValuesList.Count; i++)
            {
                myObject mo = ed.ValuesList[i] as myObject;
                if (mo != null && Quest.Toad.SqlServer.Doe.Common.Converters.ExcludingDefaultStringValueComparer.SingletonInstance.Equals(mo.enumValue.ToString().Trim()))
                {
                    pos = i;
                    break;
                }
            }
            if (pos >= 0)
            {
                ed.ValuesList.RemoveAt(pos);
            }

            // The returned EditorData is read only after the OK check, so a cancelled dropdown
            // never changes the value.
            DropDownEditor<EditorData> edt = new DropDownEditor<EditorData>(); EditorData result = (EditorData)edt.EditValue(context, provider, ed);
            if (edt.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                myObject mo = result.ObjectValue as myObject;
                if (mo == null) return value;

                return mo.enumValue;
            }
            else
            {
                return value;
            }
            
        }


        /// <summary>
        /// Returns the UITypeEditorEditStyle for this editor, which is DropDown for this editor.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <returns>UITypeEditorEditStyle.DropDown</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }


        #region internal helper methods
        /// <summary>
        /// Builds the editor data with the globalized strings for the enums based on
        /// the type of the enum object.  If the value cannot be converted to an integer, returns null.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <param name="value">Object instance.</param>
        /// <returns>Editor data holding the globalized values.</returns>
        private EditorData prepareEData(ITypeDescriptorContext context, object value)
        {
            // Unboxing to int succeeds only for int-backed enums; enums with other underlying
            // types, and non-enum values, make this method return null so the editor leaves the
            // value unchanged.
            bool b = false;
            try { int i = (int)value; b = true; }
            catch { b = false; }
            if (b)
            {
                EditorData ed = new EditorData();
                // get all the possible enums and the globalized strings form the type
                ed.ValuesList = new System.Collections.ArrayList();

                string s = "";
                myObject mo = null;

                // The list is rebuilt on each edit, one entry per declared enum value in
                // Enum.GetValues order, so EditValue can remove the excluded entry without
                // touching any shared state.
                foreach (object o in Enum.GetValues(value.GetType()))
                {
                    s = getGlobalizedName(context, o);
                    mo = new myObject(o, s);
                    ed.ValuesList.Add(mo);
                }

                // The current value gets its own entry object, separate from the list entries, so
                // the preselected item is found by display text, not by reference.
                s = getGlobalizedName(context, value);
                mo = new myObject(value, s);

                ed.ToStringValue = s;
                ed.ObjectValue = mo;

                return ed;
            }
            else
            return null;

        }


        /// <summary>
        /// Returns the localized string for the object, using a type descriptor
        /// context.
        /// </summary>
        /// <param name="context">Type descriptor context.</param>
        /// <param name="value">Object value.</param>
        /// <returns>Globalized string value.</returns>
        private string getGlobalizedName(ITypeDescriptorContext context, object value)
        {
            if (value == null)
            {
                return Global.GetString(typeof(SmartEnumEditor), "(none)");
            }

            StringBuilder valueBuilder = new StringBuilder();

            if (context != null)
            {
                bool flags = false;
                // Flags comes from the property's attributes, not from the enum type, so a flags
                // enum without FlagsAttribute on the property is named as a single value.
                foreach (Attribute attr in context.PropertyDescriptor.Attributes)
                {
                    if (attr is FlagsAttribute)
                    {
                        flags = true;
                        break;
                    }
                }

                int val = (int)value;
                bool found = false;

                // Now iterate through all of the fields in the type.  Before we even try fetching the
                // attribute, we'll see if the field is a literal for the value we have.  If so,
                // we'll grab its attribute.
                //
                FieldInfo[] fi = value.GetType().GetFields();
                foreach (FieldInfo f in fi)
                {
                    if (!f.IsStatic || f.IsSpecialName)
                    {
                        continue;
                    }
                    int fieldValue = (int)f.GetValue(null);
                    // With flags, every nonzero field whose bits are all set in the value is
                    // listed. For example, fields 1 and 4 with a value of 5 give two names joined
                    // by a comma. A zero field can only match a zero value.
                    if (fieldValue == val || (flags && (fieldValue & val) == fieldValue) && fieldValue != 0)
                    {
                        bool foundAttribute = false;
                        foreach (Attribute a in f.GetCustomAttributes(true))
                        {
                            GlobalizedNameAttribute gna = a as GlobalizedNameAttribute;
                            if (gna != null)
                            {
                                if (valueBuilder.Length > 0)
                                {
                                    valueBuilder.Append(", ");
                                }

                                // The resource type is looked up per field, so names can come from
                                // a resource on the declaring type rather than from
                                // SmartEnumEditor.
                                Type resType = GlobalizedPropertyDescriptor.FindAttributeType(context.PropertyDescriptor.PropertyType, f.Name, typeof(GlobalizedNameAttribute));
                                valueBuilder.Append(Global.GetString(resType, gna.Value));
                                foundAttribute = true;
                            }
                        }

                        if (!foundAttribute)
                        {
                            // Fields without a globalized name fall back to the raw field name. In
                            // flags mode no separator is added before it, so it runs on from the
                            // previous text.
                            valueBuilder.Append(f.Name);
                        }

                        found = true;

                        if (!flags)
                        {
                            break;
                        }
                    }
                }

                if (found)
                {
                    return valueBuilder.ToString();
                }
                else
                {
                    return Global.GetString(typeof(SmartEnumEditor), "(none)");
                }
            }
            else
            {
                // Without a context there are no attributes to read, so the plain enum name is
                // returned; this is null for values that are not defined in the enum.
                return Enum.GetName(value.GetType(), value);
            }
        }
        #endregion
    }
}
