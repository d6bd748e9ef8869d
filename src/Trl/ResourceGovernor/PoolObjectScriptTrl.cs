/*
 * Produces the script page text for one resource pool. It writes the pool's CREATE script from
 * PoolProperties, then the script of every workload group found under the pool's WORKLOAD
 * location, and last the resource governor RECONFIGURE keyword followed by a semicolon and batch
 * separator. BaseTrl resolves the pool from the parsed Schema segment on each read, so its two
 * reads in GetScriptFromDoeObject each go through PoolTrl.GetTrl.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.ResourceGovernor;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor {
    /// <summary>
    /// Handles script for resource pool objects.
    /// </summary>
    public class PoolObjectScriptTrl : BaseObjectScriptTrl {

        public PoolObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) { }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {

            StringBuilder sqlScript = new StringBuilder();

            PoolProperties pool = new PoolProperties(BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike);
            pool.ScriptOptions = scriptOptions;
            // Passwords are kept out of the pool script, and the script is produced in its script
            // page form.
            pool.ScriptOptions.ShowPasswordOpenly = false;
            pool.ScriptOptions.ScriptForScriptPage = true;
            sqlScript.Append(pool.GetScript());
             
            WorkLoadTrl trl =
                new WorkLoadTrl(BaseTrl.Location + "/WORKLOAD", BaseTrl.Connection);

            TrlCollection trls = trl.GetTrls();
            
            foreach (ITrl t in trls) {
                // Each child of the workload trl is cast with as to WorkLoadChildTrl. Each group
                // script is followed by the AppendGo output and a line break.
                sqlScript.Append((t as WorkLoadChildTrl).GetScript(scriptOptions));
                ScriptUtils.AppendGo(sqlScript, scriptOptions);
                sqlScript.AppendLine();
            }

            sqlScript.Append(Doe.Common.ConstStrings.SqlKeyWord_ALTER_RESOURCE_GOVERNOR_RECONFIGURE);
            ScriptUtils.AppendSemicolumnAndGo(sqlScript, scriptOptions);

            return new ScriptClass(sqlScript);
            
        }

        public override string DatabaseName {
            get {
                return null;
            }
        }

        public override ITrl BaseTrl {
            get {
                return PoolTrl.GetTrl(Connection, Parser.Schema);
            }
        }

        public override ToadObjectType ObjectType {
            get { return ToadObjectType.RESOURCE_POOL; }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo {
            get { return null; }
        }

        public static PoolObjectScriptTrl GetTrl(string baseTrlLocation, IConnection connection) {
            return new PoolObjectScriptTrl(
                  baseTrlLocation + "/SCRIPT", connection);
        }
   
    }
}
