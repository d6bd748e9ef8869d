using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

using Quest.Toad.Db;

using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Sequences;
using Quest.Toad.SqlServer.Doe.Common.Editors;

using Quest.Toad.SqlServer.Doe.Utils;

using EditorData = Quest.Toad.SqlServer.Doe.Common.Editors.EditorData;

using IConnection = Quest.Toad.Db.IConnection;

namespace Quest.Toad.SqlServer.Doe.Tables.Columns {
	/// <summary>
	/// A UI TypeEditor for the ColumnDefault.
	/// </summary>
	public sealed class ColumnDefaultEditor : UITypeEditor {
		/// <summary>
		/// Invoked by the <see cref="PropertyGrid"/>
		/// control to edit the value of the
		/// specified object using the editor style
		/// indicated by <see cref="GetEditStyle"/>.
		/// </summary>
		/// <param name="context">
		/// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that represents the context in which the control is used.
		/// </param>
		/// <param name="provider">
		/// An <see cref="System.IServiceProvider"/> that represents the service provider in which the control is being used.
		/// </param>
		/// <param name="value">
		/// The <see cref="object"/> that represents the value of the column default to edit.
		/// </param>
		/// <returns>
		/// A <see cref="object"/> that represents the new value of the column default.
		/// </returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			TableColumnProperties colProps = context.Instance as TableColumnProperties;
			if (colProps == null) {
				return value;
			}

			// Connection and database come from the parent table, so the list shows objects of the
			// table's database, not the connection's current one.
			IConnection conn = colProps.ParentTableProperties.Connection;
			string conDatabase = colProps.ParentTableProperties.TableDatabase;

			DefaultListTrl defaultListTrl = DefaultListTrl.GetDefaultListTrl(conn, conDatabase);

			if (defaultListTrl == null) {
				return value;
			}

			// A missing or empty default list means no drop-down at all on servers that have no
			// sequences to offer.
			if (defaultListTrl.FastTable == null && conn.Version.Major < 11) {
				return value;
			}

			if (defaultListTrl.FastTable != null && defaultListTrl.FastTable.Rows.Count < 1 && conn.Version.Major < 11) {
				return value;
			}

			EditorData data = new EditorData();
			data.ValuesList = new ArrayList();

			if (defaultListTrl.FastTable != null)
			foreach (FastData.FastRow row in defaultListTrl.FastTable.Rows) {
				// Column 1 holds the owner and column 0 the name; for owner dbo and name d1 the
				// entry reads "dbo.d1".
				string owner = row[1].ToString();
				string name = row[0].ToString();

				string strName = owner + "." + name;

				EditorData d = new EditorData(strName);
				d.ObjectValue = strName;
				d.ValuesList = new ArrayList();
				d.ValuesList.Add(owner);
				d.ValuesList.Add(name);
				// The third item tags the entry's kind and is read back after selection to decide
				// whether owner and name are stored.
				d.ValuesList.Add(ToadObjectType.Default);

				data.ValuesList.Add(d);
			}

			// Only the defaults are sorted; sequences are appended afterwards, so they always
			// follow the defaults.
			DoeUtils.SortArrayList(data.ValuesList);

			// add Sequences To the list if this is a SQL 2012
			if (conn.Version.Major >= 11) {
				SequenceListTrl sequenceListTrl = SequenceListTrl.GetSequenceListTrl(conn, conDatabase);

				foreach (ITrl iTrl in sequenceListTrl.GetTrls()) {
					string owner = iTrl.Parser.Extra[1];
					string name = iTrl.Parser.DatabaseObject;

					// Closing brackets are doubled so the quoted identifiers stay valid; owner a]b
					// gives [a]]b].
					string strName = string.Format("NEXT VALUE FOR [{0}].[{1}]", owner.Replace("]", "]]"), name.Replace("]", "]]"));

					EditorData d = new EditorData(strName);
					d.ObjectValue = strName;
					d.ValuesList = new ArrayList();
					d.ValuesList.Add(owner);
					d.ValuesList.Add(name);
					d.ValuesList.Add(ToadObjectType.Sequence);
					data.ValuesList.Add(d);
				}
			}

			if (data.ValuesList.Count < 1) {
				return value;
			}

			// Preselection is built only when both owner and name are set, and always as a
			// default, never a sequence.
			if (!string.IsNullOrEmpty(colProps.DefaultOwner) && !string.IsNullOrEmpty(colProps.DefaultName)) {
				string strName = colProps.DefaultOwner + "." + colProps.DefaultName;
				EditorData d = new EditorData(strName);
				d.ObjectValue = strName;
				d.ValuesList = new ArrayList();
				d.ValuesList.Add(colProps.DefaultOwner);
				d.ValuesList.Add(colProps.DefaultName);
				d.ValuesList.Add(ToadObjectType.Default);
				data.ObjectValue = d;
			}

			DropDownEditor<EditorData> editor = new DropDownEditor<EditorData>();
			EditorData editorData = (EditorData) editor.EditValue(context, provider, data);

			if (editor.DialogResult == System.Windows.Forms.DialogResult.OK) {
				EditorData selection = editorData.ObjectValue as EditorData;
				ToadObjectType selectionType = ToadObjectType.Default;

				// A missing or non-type third item falls back to treating the choice as a default.
				if (selection.ValuesList.Count > 2 && selection.ValuesList[2] is ToadObjectType) {
					selectionType = (ToadObjectType)selection.ValuesList[2];
				}
				if (selectionType == ToadObjectType.Default) {
					colProps.DefaultOwner = selection.ValuesList[0].ToString();
					colProps.DefaultName = selection.ValuesList[1].ToString();
				}
				else {
					colProps.DefaultOwner = string.Empty;
					colProps.DefaultName = string.Empty;
				}
				// The returned text is the entry's display string, either "owner.name" or the NEXT
				// VALUE FOR expression.
				return selection.ToString();
			}

			return value;
		}

		/// <summary>
		/// Gets the editor style used by the <see cref="IEditManager.EditValue"/>
		/// method.
		/// </summary>
		/// <param name="context">
		/// An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that represents the context in which the control is used.
		/// </param>
		/// <returns>
		/// A <see cref="System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the
		/// style of editor used by <see cref="IEditManager.EditValue"/>. If the UITypeEditor does not
		/// support this object, UITypeEditor will return <paramref name="UITypeEditorEditStyle.None"/>
		/// by default.
		/// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
