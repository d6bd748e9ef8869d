/*
 * A property-grid editor that runs an action instead of editing a value: when the grid opens it on
 * a GeneralProperties instance, EditValue calls ExecuteTestNetSendRecipient and returns the
 * incoming value unchanged, so the property itself never changes.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Notification;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.AgentProperties;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public sealed class TestNetSendRecipient : UITypeEditor
    {
        /// <summary>
        /// For an instance of any other type nothing runs, and the value still comes back as given.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            GeneralProperties generalProperties = context.Instance as GeneralProperties;
            if (generalProperties != null)
            {
                generalProperties.ExecuteTestNetSendRecipient();    
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
