/*
 * Generic property-grid editor that opens a dialog of type TForm and connects it to the edited
 * object through reflection. ModalTypeEditorArgsAttribute supplies the property names. The one on
 * the edited property names the instance's context, connection and behavior properties. The one on
 * TForm names the matching form properties and the property that holds the result. Context,
 * connection and behavior are copied in that order, because the behavior step must know whether a
 * connection reached the form.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Editors {
    using Quest.Toad.Db;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Common.Attributes;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing.Design;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// TForm needs a public parameterless constructor so the editor can create it; TContext is the
    /// type of both the shared context property and the form's result property.
    /// </summary>
    public class ModalTypeEditor<TForm, TContext> : UITypeEditor where TForm : Form, new() {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            try {
                ModalTypeEditorArgsAttribute modalContextTypeEditorInfo = null;

                string instanceContextPropName = null;
                string instanceConnectionPropName = null;
                string instanceBehaviorPropName = null;

                // Only the first ModalTypeEditorArgsAttribute on the edited property counts;
                // without one, all instance-side names stay null and every copy step below is
                // skipped.
                foreach (Attribute rawAttribute in context.PropertyDescriptor.Attributes) {
                    modalContextTypeEditorInfo = rawAttribute as ModalTypeEditorArgsAttribute;
                    if (modalContextTypeEditorInfo != null) {
                        instanceContextPropName = modalContextTypeEditorInfo.ContextPropertyName;
                        instanceConnectionPropName = modalContextTypeEditorInfo.ConnectionPropertyName;
                        instanceBehaviorPropName = modalContextTypeEditorInfo.BehaviorPropertyName;

                        break;
                    }
                }

                string formContextPropName = null;
                string formReturnValuePropName = null;
                string formConnectionPropName = null;
                string formBehaviorPropName = null;
                // Attributes are read from TForm including inherited ones, and again only the
                // first is used; the result property name comes only from this side.
                foreach (Attribute rawAttribute in typeof(TForm).GetCustomAttributes(typeof(ModalTypeEditorArgsAttribute), true)) {
                    modalContextTypeEditorInfo = (ModalTypeEditorArgsAttribute)rawAttribute;
                    formContextPropName = modalContextTypeEditorInfo.ContextPropertyName;
                    formReturnValuePropName = modalContextTypeEditorInfo.ReturnValuePropertyName;
                    formConnectionPropName = modalContextTypeEditorInfo.ConnectionPropertyName;
                    formBehaviorPropName = modalContextTypeEditorInfo.BehaviorPropertyName;

                    break;
                }

                using (TForm form = new TForm()) {
                    // 1) Context
                    PropertyInfo pi;
                    if (instanceContextPropName != null && formContextPropName != null) {
                        // GetProperty with a return type matches only a property of exactly that
                        // type, so a wrong name or type leaves pi null and the context is silently
                        // not copied.
                        pi = context.Instance.GetType().GetProperty(instanceContextPropName, typeof(TContext));
                        if (pi != null) {
                            TContext instanceContext = (TContext)pi.GetValue(context.Instance, null);

                            pi = typeof(TForm).GetProperty(formContextPropName, typeof(TContext));
                            if (pi != null) {
                                pi.SetValue(form, instanceContext, null);
                            }
                        }
                    }

                    bool cancel = false;
                    // 2) Connection
                    IConnection conn = null;
                    if (instanceConnectionPropName != null && formConnectionPropName != null) {
                        pi = context.Instance.GetType().GetProperty(instanceConnectionPropName, typeof(IConnection));
                        if (pi != null) {
                            conn = (IConnection)pi.GetValue(context.Instance, null);
                            pi = typeof(TForm).GetProperty(formConnectionPropName, typeof(IConnection));
                            if (pi != null) {
                                pi.SetValue(form, conn, null);
                            } else {
                                // A connection counts as present only when the form can receive
                                // it. For example, if the instance has a connection but TForm
                                // lacks the named property, conn ends null, and a
                                // RequireConnection behavior then cancels the edit.
                                conn = null;
                            }
                        }
                    }

                    // 3) Behavior
                    // 3.1) Established connection is Required
                    if (instanceBehaviorPropName != null && formBehaviorPropName != null) {
                        pi = context.Instance.GetType().GetProperty(instanceBehaviorPropName, typeof(EnumModalTypeEditorBehavior));
                        if (pi != null) {
                            EnumModalTypeEditorBehavior behavior = (EnumModalTypeEditorBehavior)pi.GetValue(context.Instance, null);

                            // Behavior is a flag set, so RequireConnection is tested by masking,
                            // whatever other flags are set with it.
                            if ((behavior & EnumModalTypeEditorBehavior.RequireConnection) != 0) {
                                if (conn == null) {
                                    cancel = true;
                                }
                            }

                            if (!cancel) {
                                pi = typeof(TForm).GetProperty(formBehaviorPropName, typeof(EnumModalTypeEditorBehavior));
                                if (pi != null) {
                                    pi.SetValue(form, behavior, null);
                                }
                            }
                        }
                    }

                    // 4) Form`s dialog result
                    if (!cancel) {
                        pi = null;
                        if (formReturnValuePropName != null) {
                            // The result is looked up as TContext, so the edited value is replaced
                            // by an object of the context type.
                            pi = typeof(TForm).GetProperty(formReturnValuePropName, typeof(TContext));
                        }

                        // Any result other than OK, or a missing result property, leaves value as
                        // it came in.
                        if (form.ShowDialog() == DialogResult.OK) {
                            if (pi != null) {
                                value = pi.GetValue(form, null);
                            }
                        }

                    }

                }
            } catch (Exception ex) {
                // Any failure during the edit is reported to the notification manager instead of
                // propagating, and the incoming value is returned.
                NotificationManager.Exception(this, ex);
            }

            return value;
        }

        /// <summary>
        /// Modal style makes the property grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
