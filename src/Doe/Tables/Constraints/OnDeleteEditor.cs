/*
 * Drop-down property editor for a constraint's on-delete action. EditValue finds the edited
 * object's Connection by reflection, builds a list of options that generateED wraps as EditorData
 * items, preselects the current value and hands the list to DropDownEditor. The chosen enum comes
 * back only when that editor reports OK.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.Reflection;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
	/// <summary>
	/// Drop-down editor for the on delete action of a constraint.
	/// </summary>
	public sealed class OnDeleteEditor : UITypeEditor
	{
		/// <summary>
		/// Edit the value. 
		/// </summary>
		/// <param name="context"></param>
		/// <param name="provider"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
            EnumOnDeleteOrUpdate onDelete = ( EnumOnDeleteOrUpdate ) value;
            Connection editedConnection = null;
            
            // Scans the public properties for the first one named exactly "Connection". If there
            // is none, or its value is not a Connection, editedConnection stays null and only the
            // two basic actions are offered.
            PropertyInfo[] pinfos = context.Instance.GetType().GetProperties();
            foreach ( PropertyInfo pi in pinfos )
            {
                if ( pi.Name == "Connection" )
                {
                    editedConnection = pi.GetValue(context.Instance, null) as Connection;
                    break;
                }
            }
            
            EditorData dataIn = new EditorData();
            dataIn.ValuesList = new ArrayList();
            dataIn.ValuesList.Add( generateED( EnumOnDeleteOrUpdate.NoAction ) );
            dataIn.ValuesList.Add( generateED( EnumOnDeleteOrUpdate.Cascade ) );
            // SetNull and SetDefault are offered only when the connection's major version is 9 or
            // higher. Otherwise the current value is kept only if it is Cascade. For example,
            // SetNull on a major version 8 connection is shown as NoAction, since SetNull is not
            // in the list.
            if ( editedConnection != null && editedConnection.Version.Major >= 9 )
            {
                dataIn.ValuesList.Add( generateED( EnumOnDeleteOrUpdate.SetNull ));
                dataIn.ValuesList.Add( generateED( EnumOnDeleteOrUpdate.SetDefault ));
                dataIn.ObjectValue = generateED( onDelete );
            }
            else if ( onDelete == EnumOnDeleteOrUpdate.Cascade )
            {
                dataIn.ObjectValue = generateED( onDelete );
            }
            else
            {
                dataIn.ObjectValue = generateED( EnumOnDeleteOrUpdate.NoAction );
            }

            DropDownEditor<EditorData> editor = new DropDownEditor<EditorData>();
            EditorData dataOut = ( EditorData )editor.EditValue( context, provider, dataIn );
            
            if ( editor.DialogResult == System.Windows.Forms.DialogResult.OK )
            {
				// The selected item is itself an EditorData whose ObjectValue holds the enum. Any
				// other dialog result returns the original value unchanged.
				EditorData data = (EditorData)dataOut.ObjectValue;
				return (EnumOnDeleteOrUpdate) data.ObjectValue;
			}
			return value;
		}
        private EditorData generateED( EnumOnDeleteOrUpdate onDelete )
        {
            EditorData result = new EditorData();
            result.ObjectValue = onDelete;
            result.ToStringValue = DoeUtils.GetGlobalizedName( ( System.Enum ) onDelete );
            return result;
        }
		/// <summary>
		/// Gets the style.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
