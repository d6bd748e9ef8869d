/*
 * Builds the check-database script for the selected database and opens it in a script editor on
 * the same connection, instead of running it. CheckDatabase opens the form from a menu click.
 * CheckDatabaseIdle decides whether that menu item is enabled, based on the names of the selected
 * database objects.
 */
using System;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Plugin;
using Quest.Toad.SqlServer.Doe.Action;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    public class CheckDatabaseForm : ActionEditForm
    {
        public CheckDatabaseForm(TrlCollection trlCollection, IConnection connection)
            : base(trlCollection, connection, EnumActionRHSType.CheckDatabase)
        {
            // The OK button is relabeled because Execute opens the generated script in an editor
            // rather than running it against the server.
            OKButtonText = "Send to Editor";
        }

        public override bool Execute()
        {
            try
            {
                ScriptInfo scriptInfo = GetScript();
                // Any exception while generating or opening the script is swallowed, and the
                // method reports failure by returning false.
                Plugin.Plugin.OpenScriptInEditor(scriptInfo.ToString(), Connection);
                return true;
            }
            catch
            {
                
                return false;
            }
            
         }

        protected override void NotifySuccess()
        {
            //Do nothing - a script window is expected to be shown
        }

        
        public static void CheckDatabase(Object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = ActionEditForm.GetTrlCollection(e);
            IConnection connection = ActionEditForm.GetCurrentConnection(trlCollection);
          
            // The form is opened only when there is a current connection and at least one selected
            // object; otherwise the click does nothing.
            if(connection == null || trlCollection.Count <1)
                return;

            CheckDatabaseForm frm = new CheckDatabaseForm(trlCollection,ActionEditForm.GetCurrentConnection(trlCollection));
            frm.Show();
        }

   
        public static void CheckDatabaseIdle(BarItem item)
        {
            if (!DoeUtils.IsValidTrlType(item, "DATABASE"))
            {
                item.Enabled = false;
                return;
            }
            // The item starts disabled, so a selection that holds no DatabaseTrl leaves it off.
            item.Enabled = false;
            UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
            ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
            
            foreach (ITrl trl in trls)
            {

                if (trl is DatabaseTrl)
                {
                    // An empty-result exception while reading a name is ignored, so Enabled keeps
                    // whatever value the previous database object left.
                    try
                    {
                        // Each database must have a non-empty name; the first empty one disables
                        // the item and ends the loop.
                        item.Enabled = !String.IsNullOrEmpty(((DatabaseTrl) trl).Name);

                        if(!item.Enabled)
                            break;
                    }
                    catch (Quest.Toad.SqlServer.Trl.TrlHasEmptyResultSetException)
                    {
                    }
                    
                }

            }
        }

        
    }
}
