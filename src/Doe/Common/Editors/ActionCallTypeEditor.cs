/*
 * Works as a modal property-grid editor that opens no dialog: it reads a
 * ModalTypeEditorArgsAttribute from the edited property and calls a public static method of TClass
 * by name, returning that method's result as the new value. The call's arguments come from an
 * object[] property on the edited instance, and a behavior property on the instance can cancel the
 * call when RequireArguments is set and no arguments were found. Any exception is passed to
 * NotificationManager, and the value is then returned as it stood.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public class ActionCallTypeEditor<TClass> : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                ModalTypeEditorArgsAttribute modalTypeEditorArgsAttribute = null;
                string sContextPropertyName = null;
                string sBehaviorPropertyName = null;
                string sMethodName = null;
                // Only the first ModalTypeEditorArgsAttribute found is used; if the property has
                // none, all three names stay null and nothing is invoked.
                foreach (Attribute attribute in context.PropertyDescriptor.Attributes)
                {
                    modalTypeEditorArgsAttribute = attribute as ModalTypeEditorArgsAttribute;
                    if (modalTypeEditorArgsAttribute != null)
                    {
                        sContextPropertyName = modalTypeEditorArgsAttribute.ContextPropertyName;
                        sBehaviorPropertyName = modalTypeEditorArgsAttribute.BehaviorPropertyName;
                        sMethodName = modalTypeEditorArgsAttribute.MethodName;
                        break;
                    }
                }

                bool bCallMethod = !string.IsNullOrEmpty(sMethodName);
                if (bCallMethod)
                {
                    object[] args = null;

                    if (sContextPropertyName != null)
                    {
                        // GetProperty with a return type matches only a property typed object[];
                        // if it is missing or typed otherwise, args stays null and the method is
                        // invoked with no arguments.
                        PropertyInfo contextPropertyInfo = context.Instance.GetType().GetProperty(sContextPropertyName, typeof(object[]));
                        if (contextPropertyInfo != null)
                        {
                            args = (object[])contextPropertyInfo.GetValue(context.Instance, null);
                        }
                    }

                    if (sBehaviorPropertyName != null)
                    {
                        PropertyInfo behaviorPropertyInfo = context.Instance.GetType().GetProperty(sBehaviorPropertyName, typeof(EnumModalTypeEditorBehavior));
                        if (behaviorPropertyInfo != null)
                        {
                            EnumModalTypeEditorBehavior typeEditorBehavior = (EnumModalTypeEditorBehavior)behaviorPropertyInfo.GetValue(context.Instance, null);
                            // Only the RequireArguments flag is tested, so other flags in the enum
                            // value do not stop the call.
                            if ((typeEditorBehavior & EnumModalTypeEditorBehavior.RequireArguments) != 0 && args == null)
                            {
                                bCallMethod = false;
                            }
                        }
                    }

                    if (bCallMethod)
                    {
                        // FlattenHierarchy also finds public static methods inherited from a base
                        // of TClass. An unknown name leaves value unchanged, and an overloaded
                        // name makes GetMethod throw AmbiguousMatchException, which lands in the
                        // catch below.
                        MethodInfo methodInfo = typeof(TClass).GetMethod(sMethodName, BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public);
                        if (methodInfo != null)
                        {
                            value = methodInfo.Invoke(null, args);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                NotificationManager.Exception(this, exc);
            }
            return value;
        }
        /// <summary>
        /// The Modal style makes the grid show an ellipsis button, and pressing it calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
