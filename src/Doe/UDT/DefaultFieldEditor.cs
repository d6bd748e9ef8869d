/*
 * Drop-down editor for choosing a database default object for a user-defined type. It reads the
 * defaults for the connection and builds a sorted choice list that includes a none entry. It
 * returns the chosen EditorData, or the original value if there is nothing to choose or the user
 * does not confirm. The incoming EditorData supplies the connection and receives the list.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;

using Quest.Toad.SqlServer.Trl.Defaults;

namespace Quest.Toad.SqlServer.Doe.UDT
{
    public sealed class DefaultFieldEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
 			// A missing value, a missing connection or an edit ban leaves the value unchanged, and
 			// the list is never opened.
 			EditorData ed=value as EditorData;
			if (ed==null) return value;
            if( ed.Connection== null) return value;
            if (ed.BanEdit) return value;
            string udtDb = ed.Connection.Db().Database;

            Quest.Toad.Db.IConnection conn = ed.Connection;

            // When the grid is showing UdtProperties, its database and connection replace the ones
            // taken from the editor data.
            UdtProperties uDtProps = context.Instance as UdtProperties;
            if (uDtProps != null)
            {
                udtDb = uDtProps.UdtDb;
                conn = uDtProps.Connection;
            }

			DefaultListTrl table=DefaultListTrl.GetDefaultListTrl(conn ,udtDb );
			// A missing table or an empty table also returns the value as is.
			if (table==null) return value;
            if (table.FastTable == null) return value;
            if (table.FastTable .Rows.Count <1) return value;

            
			// The list on the incoming object is replaced even if the user later cancels.
			ed.ValuesList=new ArrayList();

            EditorData none = new EditorData(ConstStrings.None);
            none.ObjectValue = ConstStrings.None;
            none.ValuesList = new ArrayList();
            // The two empty strings mirror the schema and name pair that each real entry carries.
            none.ValuesList.Add(string.Empty);
			none.ValuesList.Add(string.Empty);
			ed.ValuesList.Add(none);


			foreach (Quest.FastData.FastRow row in table.FastTable.Rows)
			{
				// Column 1 holds the schema and column 0 the name, so schema dbo and name D1 give
				// dbo.D1.
				string schema=row[1].ToString(); 
				string name=row[0].ToString(); 
				string displayName=schema + "." + name;

				EditorData nd=new EditorData(displayName );
				nd.ObjectValue =displayName ;
				nd.ValuesList=new ArrayList();
				nd.ValuesList.Add(schema);
				nd.ValuesList.Add(name);
				ed.ValuesList.Add(nd);
			}

			DoeUtils.SortArrayList(ed.ValuesList);

            DropDownEditor<EditorData> editor=new DropDownEditor<EditorData>();
			EditorData e=(EditorData)editor.EditValue(context,provider,ed);
			// Only an OK result returns the chosen entry; any other result keeps the old value.
			if (editor.DialogResult  == System.Windows.Forms.DialogResult.OK) return e;
			else return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
