/*
 * Produces the create script for a server-level trigger. GetScriptFromDoeObject builds a
 * properties object from BaseTrl in create-like mode and adjusts the format flags on the passed
 * options. It then returns both the trigger script and a separate ANSI_NULLS/QUOTED_IDENTIFIER
 * script. IsCLR and IsEncrypted come from a properties Trl fetched again on each access for the
 * same connection and schema.
 */
using System.Collections.Specialized;

using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.ServerTriggers;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Sequences;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{
    public class ServerTriggerObjectScriptTrl : BaseObjectScriptTrl
    {
		public ServerTriggerObjectScriptTrl(string trlPath, IConnection iconn)
			: base(trlPath, iconn)
        {
        }

		protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
		{
			bool bstarted = base.InitDoeObject(scriptOptions,bBackgroundIfCan);
			
			return bstarted;
		}
  
		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
			ScriptClass resObj = new ScriptClass();
			ServerTriggerProperties sTrigProps = new ServerTriggerProperties(this.BaseTrl, EnumActionType.CreateLike);

			// The BitVector32 indexer with mask 1 overwrites only the lowest bit of the format
			// type with ScriptForScriptPage. For example, a value of 6 with the flag true becomes
			// 7, and a value of 7 with it false becomes 6. The result is written back into the
			// caller's scriptOptions, so the change persists after this method returns.
			BitVector32 currentScriptVariant = new BitVector32((int)scriptOptions.ScriptFormatType); //storing the current state of the format type
			currentScriptVariant[1] = scriptOptions.ScriptForScriptPage; //we want the ANSI_NULLs and QUOTED_IDENTIFIERs script in case of script page, we don't want it elsewhere
			scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)currentScriptVariant.Data; //restoring the old value, the mainpart of the format type remained the same, but in case of endless trigger body we don't want a go statement at the end

			sTrigProps.ScriptOptions = scriptOptions;
			
			resObj.Script = sTrigProps.GetScript();
			resObj.AnsiNullsAndQIScript = sTrigProps.GetAnsiNullsQuotedIdentifierScript();

			return resObj;
		}

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.ServerTrigger; }
        }

		public override ITrl BaseTrl
		{
			get
			{
				// Built anew from the connection and the parsed schema on every access.
				return ServerTriggerTrl.GetServerTriggerTrl(this.Connection, this.Parser.Schema);
			}
		}

		public override bool? IsCLR
		{
			get 
			{
				// A new properties Trl is fetched on each read, and IsEncrypted below does the
				// same.
				ServerTriggerPropertiesTrl propTrl = ServerTriggerPropertiesTrl.GetServerTriggerPropertiesTrl(this.Connection, this.Parser.Schema);
				return propTrl.IsCLRType;
			}
		}

		public override bool? IsEncrypted
		{
			get
			{
				ServerTriggerPropertiesTrl propTrl = ServerTriggerPropertiesTrl.GetServerTriggerPropertiesTrl(this.Connection, this.Parser.Schema);
				return propTrl.IsEncrypted;
			}
		}

		public override string DatabaseName
		{
			// Reported as master whatever the Trl path holds.
			get { return "master"; }
		}

		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get { return null; }
		}

		protected override bool IsNeedDescriptionScript
		{
			get { return true; }
		}
		
		public static ServerTriggerObjectScriptTrl GetServerTriggerObjectScriptTrl(string trl, IConnection connection)
		{
			return new ServerTriggerObjectScriptTrl(trl, connection);
		}
    }
}
