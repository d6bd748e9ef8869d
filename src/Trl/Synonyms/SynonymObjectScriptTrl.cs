/*
 * Produces the creation script for a synonym. The synonym node is rebuilt from this node's parsed
 * location. That node feeds a SynonymProperties object in CreateLike mode, which carries the
 * caller's script options and whose generated text is wrapped in a ScriptClass. The location is
 * read the same way throughout: Schema is the database, Extra[1] the owning schema and
 * DatabaseObject the synonym name. The same three parts also build the extended-property info.
 */
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
    public class SynonymObjectScriptTrl : BaseObjectScriptTrl
    {
        public SynonymObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) 
        {
        
        }


        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
			// The cast requires BaseTrl to return a SynonymTrl and throws otherwise.
			Doe.Synonyms.SynonymProperties synonymProperties = new Quest.Toad.SqlServer.Doe.Synonyms.SynonymProperties((Quest.Toad.SqlServer.Trl.Synonyms.SynonymTrl)this.BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike);
			// Options must be set before GetScript, which reads them from the properties object.
			synonymProperties.ScriptOptions = scriptOptions;
            return new ScriptClass(Quest.Toad.SqlServer.Doe.Synonyms.SynonymProperties.GetScript(synonymProperties));
        }

        public override ITrl BaseTrl
        {
            get
            {
                // A new synonym node is built on every read.
                return SynonymTrl.GetSynonymTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        public override Quest.Toad.Db.ToadObjectType ObjectType
        {
			get { return ToadObjectType.Synonym; }
            
        }

        public override Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                return Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo.GetSynonymInfo(Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        protected override bool IsNeedDescriptionScript
        {
            get
            {
                return true;
            }
        }

        public static SynonymObjectScriptTrl GetSynonymObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The script location is derived from the synonym node's location string.
            string location = GetObjectScriptTrlLocation(trlBaseObject);
            SynonymObjectScriptTrl trl = new SynonymObjectScriptTrl(location, connection);
            return trl;
        }
    }
}
