/*
 * Lets a property grid replace a property's value with the result of a public static method on the
 * edited object's own type. AttributesUtils supplies pairs for that type, keyed by property name,
 * that give the method's name. The method receives the instance, and its return becomes the new
 * value. If any step throws, the error is reported and the incoming value is kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Reflection;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    /// <summary>
    /// CallTypeEditor.
    /// </summary>
    /// <remarks>This class handle the edition of the call type properties.</remarks>
    public sealed class CallTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Edits the value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without an instance there is no type to look up, so the value passes through
            // unchanged.
            if (context == null || context.Instance == null)
            {
                return value;
            }
            try
            {
                Type type = context.Instance.GetType();
                IDictionary<string, string> dictionary =
                    AttributesUtils.GeRelatedPropertiesPairsDictionary(type);
                string methodName = null;
                // A property with no pair, or with an empty method name, is left as it is.
                if (!dictionary.TryGetValue(context.PropertyDescriptor.Name, out methodName) ||
                    string.IsNullOrEmpty(methodName))
                {
                    return value;
                }
                // Only a public static method that takes exactly one parameter of the instance's
                // type matches.
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static, null,
                                    new Type[] { type }, null);
                value = method.Invoke(null, new object[] { context.Instance });
            }
            catch (Exception ex)
            {
                Quest.Toad.Notification.NotificationManager.Exception(this, ex, true);
            }

            return value;
        }

        /// <summary>
        /// Gets the edit style.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal style makes the grid offer a button that opens EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
