/*
 * A property-grid editor that sends a test notification e-mail for an operator. It reads the
 * recipient address from the property paired with the one being edited and runs an extended stored
 * procedure over the operator's connection. It then returns an EditorData that reports success or
 * failure. If the context, the operator, its connection, the pairing or the address is missing,
 * the value comes back unchanged.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.Collections.Generic;
using Quest.Toad.Doe;
using System.Windows.Forms;
using Quest.Toad.Util;
using System.Reflection;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    public sealed class TestEmailEditor : UITypeEditor
    {
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if (context == null)
            {
                return value;
            }

            OperatorProperties op = context.Instance as OperatorProperties;
            if (op == null)
            {
                return value;
            }

            try
            {
                if (op.ITrlVal == null || op.ITrlVal.Connection == null)
                {
                    return value;
                }

                // The edited property must map, through its related-property attributes, to the
                // name of a string property that holds the recipient address.
                IDictionary<string, string> propertyPairList = AttributesUtils.GeRelatedPropertiesPairsDictionary(op.GetType());                    
                string relPropName = null;

                if (!propertyPairList.TryGetValue(context.PropertyDescriptor.Name, out relPropName) || string.IsNullOrEmpty(relPropName))
                {
                    return value;
                }

                Type operatorType = op.GetType();
                PropertyInfo propertyInfo = operatorType.GetProperty(relPropName, typeof(string));

                string recipientEmailStr = (string)propertyInfo.GetValue(op, null);

                if (DoeUtils.IsBlankOrEmptyString(recipientEmailStr))
                {
                    return value;
                }

                // The result is preset to Failed, so a false return or an exception from here on
                // still shows a failed test.
                value = new EditorData(DoeUtils.GetGlobalizedName(EnumTestResult.Failed));

                // The address goes through DuplicateQuotas before it is placed inside the N'...'
                // literal.
                string command = "EXECUTE [master].[dbo].[xp_sqlagent_notify] 'N', NULL, NULL, NULL, 'E', N'" + DoeUtils.DuplicateQuotas(recipientEmailStr) + "'";

                if (ScriptEngineHelper.ExecuteWNotification(ref command, op.ITrlVal.Connection, this, new NotificationInfoCollection()))
                {
                    ((EditorData)value).ToStringValue = DoeUtils.GetGlobalizedName(EnumTestResult.Successful);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to the user, and whatever value has been set so far is
                // returned.
                NotificationManager.Exception(this, ex, true);
            }

            return value;
        }

        /// <summary>
        /// Modal makes the property grid show a button that calls EditValue; without an instance,
        /// the base style is used.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.Modal;
            }

            return base.GetEditStyle(context);
        }
    }
}
