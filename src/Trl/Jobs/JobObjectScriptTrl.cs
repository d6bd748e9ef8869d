/*
 * Produces a create-like script for a job. BaseTrl rebuilds a JobTrl from this location's schema
 * and database object. GetScriptFromDoeObject wraps that trl in JobProperties in CreateLike mode
 * with the caller's script options and returns the generated text. Database name, owner and
 * extended property info are reported as null.
 */
namespace Quest.Toad.SqlServer.Trl.Jobs {
    using Doe.Base;
    using Common;
    using Doe.Common.Enums;
    using Doe.Common.ExtendedProperties;
    using Doe.Job;
    using System;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;
    using Quest.Toad.SqlServer.Doe.Common;
    
    
    internal class JobObjectScriptTrl : BaseObjectScriptTrl {
        
        public JobObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) {
            
        }
        
        /// <summary>
        /// The cast relies on BaseTrl below, which always returns a JobTrl.
        /// </summary>
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {
            var sp = (JobTrl)this.BaseTrl;
            JobProperties doeObj = new JobProperties(sp, EnumActionType.CreateLike);
            doeObj.ScriptOptions = scriptOptions;
            return new ScriptClass(doeObj.GenerateScript());
        }
        
        public override string DatabaseName {
            get {
                return null;
            }
        }
        
        public override string ObjectOwner {
            get {
                return null;
            }
        }
        
        public override ITrl BaseTrl {
            get {
                // A new JobTrl is built on every read, copying only type, schema and database
                // object from this parser. Other parts of the path are not carried over.
                return new JobTrl(new TrlParser(this.Connection.TypeTrl) { Type = "JOB", Schema = this.Parser.Schema, DatabaseObject = this.Parser.DatabaseObject}.Trl, this.Connection);
            }
        }
        
        public override ToadObjectType ObjectType {
            get {
                return ToadObjectType.Job;
            }
        }
        
        public override ExtendedPropsObjectInfo ExtendedPropInfo {
            get {
                return null;
            }
        }

        /// <summary>
        /// The trl path is used exactly as given, unlike the schedule variant, which derives its
        /// location from a base object path.
        /// </summary>
        public static JobObjectScriptTrl GetJobObjectScriptTrl(string trl, IConnection connection) {
            return new JobObjectScriptTrl(trl, connection);
        }
    }
}
