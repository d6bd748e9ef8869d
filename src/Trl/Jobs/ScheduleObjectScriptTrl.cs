/*
 * Produces a create-like script for a job schedule. The location's parser carries the schedule
 * name in Extra[1] along with a database object, and BaseTrl resolves a ScheduleTrl from them.
 * GetScriptFromDoeObject reads that trl's schema as a numeric schedule id and fetches the matching
 * ScheduleProperties from the schedule list. It then names the schedule from this location and
 * generates the script.
 */
namespace Quest.Toad.SqlServer.Trl.Jobs {
    using Doe.Base;
    using Common;
    using Doe.Common.Enums;
    using Doe.Common.ExtendedProperties;
    using Doe.Job;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;
    using Quest.Toad.SqlServer.Doe.Common;
    
    
    internal class ScheduleObjectScriptTrl : BaseObjectScriptTrl {
        
        public ScheduleObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) {
        }
        
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {
            // int.Parse throws if the base trl's schema is not a numeric id. The schedule list is
            // fetched anew on every call.
            ScheduleProperties doeObj = ScheduleListTrl.GetScheduleListTrl(this.Connection).
                GetSchedule(int.Parse(this.BaseTrl.Parser.Schema));
            doeObj.ActionType = EnumActionType.CreateLike;
            // The name is overwritten with Extra[1] so the script uses the name from this
            // location, the same value ObjectName returns.
            doeObj.Name = this.Parser.Extra[1];
            doeObj.ScriptOptions = scriptOptions;
            return new ScriptClass(doeObj.GenerateScript(false, null));
        }
        
        public override string DatabaseName {
            get {
                return null;    //Alter command for job schedule requires the schedule name and job name, which is included in trl
            }
        }
        
        public override string ObjectName {
            get {
                return this.Parser.Extra[1];                
            }
        }
        
        public override string ObjectOwner {
            get {
                return null;
            }
        }
        
        public override ITrl BaseTrl {
            get {
                return ScheduleTrl.GetScheduleTrl(this.Connection, this.Parser.Extra[1], this.Parser.DatabaseObject);
            }
        }
        
        public override ToadObjectType ObjectType {
            get {
                return ToadObjectType.Schedule;
            }
        }
        
        public override ExtendedPropsObjectInfo ExtendedPropInfo {
            get {
                return null;
            }
        }

        public static ScheduleObjectScriptTrl GetScheduleObjectScriptTrl(string trlBaseObject, IConnection connection) {
            // The script location is derived from the base object's path by the shared helper, so
            // callers pass the schedule's own trl, not a script path.
            string traceObjectTrl = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            var retVal = new ScheduleObjectScriptTrl(traceObjectTrl, connection);
            return retVal;
        }
    }
}
