using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.UDT
{
	#region PopupEditor
	/// <summary>
	/// Property-grid drop-down editor that offers a "none" entry plus every rule of the
	/// connection's current database, each carrying its schema and rule name in ValuesList.
	/// </summary>
	public sealed class RuleFieldEditor : UITypeEditor
	{
        /// <summary>
        /// Edits the specified object's value using the editor style indicated by the
        /// <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> method.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain
        /// additional context information.</param>
        /// <param name="provider">An <see cref="T:System.IServiceProvider"/> that this editor can use
        /// to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>The new value of the object. If the value of the object has not changed,
        /// this should return the same object it was passed.</returns>
        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            EditorData editorData = (value as EditorData);
            if (editorData == null) return value;

            // Without a connection there is no database to list rules from, so the value is
            // returned unchanged.
            if (null == editorData.Connection) return value; //connection doesn't exist

            if (editorData.BanEdit) return value; //forbid edit;
            RuleListTrl ruleTrl = RuleListTrl.GetRuleListTrl(editorData.Connection, editorData.Connection.Db().Database);
            if (null == ruleTrl) return value; //rule trl doesn't exist

            // The incoming list is replaced on every open, so rules added or dropped since the
            // last edit are picked up.
            editorData.ValuesList = new ArrayList();
            // The "none" entry keeps the same two-slot ValuesList shape as real rules, with empty
            // schema and name, so callers can read slots 0 and 1 without special-casing it.
            EditorData dataNone = new EditorData(ConstStrings.None);
            dataNone.ObjectValue = ConstStrings.None;
            dataNone.ValuesList = new ArrayList();
            dataNone.ValuesList.Add(String.Empty); //schema
            dataNone.ValuesList.Add(String.Empty); //ruleName
            editorData.ValuesList.Add(dataNone);
            foreach (ITrl trl in ruleTrl.GetTrls())
            {
                // Extra[1] is read as the schema; the display text is "schema.rule", e.g. "dbo"
                // and "r1" give "dbo.r1".
                string schema = trl.Parser.Extra[1];
                string ruleName = trl.Parser.DatabaseObject;
                // Schema.RuleName
                string qualifiedName = schema + "." + ruleName;
                EditorData data = new EditorData(qualifiedName);
                data.ObjectValue = qualifiedName;
                data.ValuesList = new ArrayList();
                data.ValuesList.Add(schema);
                data.ValuesList.Add(ruleName);
                editorData.ValuesList.Add(data);
            }
            // Sorting runs after "none" is added, so its position depends on the sort rather than
            // on insertion order.
            DoeUtils.SortArrayList(editorData.ValuesList);
            using (DropDownEditor<EditorData> dropDownEditor = new DropDownEditor<EditorData>())
            {
                EditorData d = (EditorData)dropDownEditor.EditValue(context, provider, editorData);
                // Only an OK close returns the picked item; a cancelled drop-down hands back the
                // original value.
                if (dropDownEditor.DialogResult == System.Windows.Forms.DialogResult.OK)
                    return d;
                else
                    return value;
            }
        }

        /// <summary>
        /// Returnes the edit style
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain
        /// additional context information.</param>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
	}
	#endregion
}
