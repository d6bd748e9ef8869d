/*
 * Lets a property grid edit the backup's file and file-group selection in a modal dialog. The
 * dialog is seeded from the general properties' ListFileGroups, and on OK its ListFileGroups is
 * wrapped in an EditorData and returned as the new value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.BackupDatabase;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
	internal class FilesAndFileGroupsEditor : UITypeEditor 
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object valueReturn = value;
			SelectFilesAndFileGroupsEditForm test = null;
			try
			{
				// For any other instance, or when the dialog is cancelled, the incoming value is
				// returned unchanged.
				if (context.Instance is BackupDatabaseGeneralProperties)
				{
					test = new SelectFilesAndFileGroupsEditForm(((BackupDatabaseGeneralProperties) (context.Instance)).ListFileGroups);
					if (test.ShowDialog() == DialogResult.OK)
					{
						valueReturn = new EditorData { ObjectValue = test.ListFileGroups };
					}
				}
			}
			finally
			{
				if (test != null)
				{
					test.Dispose();
				}
			}
			return valueReturn;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
