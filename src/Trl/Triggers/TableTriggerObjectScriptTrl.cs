/*
 * Produces the CREATE script of a table trigger for the SQL editor. The trigger is located through
 * DMLTriggersTrl from the parsed database, Extra[1], Extra[3] and object name. BaseTrl, IsCLR,
 * IsEncrypted and ExtendedPropInfo all resolve from those same parser parts.
 * GetScriptFromDoeObject feeds that trigger into TriggerProperties in CreateLike mode and returns
 * both its script and its ANSI_NULLS/QUOTED_IDENTIFIER script.
 */
using System.Collections.Specialized;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Triggers;

namespace Quest.Toad.SqlServer.Trl.Triggers
{
	//===============================================================================================
	// Table trigger object for scripting to the SQL editor window
	//===============================================================================================
	public class TableTriggerObjectScriptTrl : BaseObjectScriptTrl
	{
		public TableTriggerObjectScriptTrl(string trlPath, IConnection iconn) :
			base(trlPath, iconn)
		{
		}

		//override the base class with triggers as the basis
		public override ITrl BaseTrl
		{
			get { return DMLTriggersTrl.GetDMLTriggerChildTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject); }
		}

        public override bool? IsCLR
        {
            get 
            {
                // Each read resolves the trigger again and casts it to DMLTriggerChildTrl to read
                // the flag; IsEncrypted below does the same.
                return ((DMLTriggerChildTrl)DMLTriggersTrl.GetDMLTriggerChildTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject)).IsCLR;
            }
        }

        public override bool? IsEncrypted
        {
            get
            {
                return ((DMLTriggerChildTrl)DMLTriggersTrl.GetDMLTriggerChildTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject)).IsEncrypted;
            }

        }

		public override ToadObjectType ObjectType { get { return ToadObjectType.TableTrigger; } }

		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get { return ExtendedPropsObjectInfo.GetTableTriggerInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject); }
		}

        public static TableTriggerObjectScriptTrl GetTableTriggerObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The script locator is derived from the locator of the trigger it scripts.
            string strTrlLocation = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            TableTriggerObjectScriptTrl tableTrl = new TableTriggerObjectScriptTrl(strTrlLocation, connection);
            return tableTrl;
        }

		protected override bool IsNeedDescriptionScript
		{
			get { return true; }
		}

		protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
		{
			bool bRes = base.InitDoeObject(scriptOptions, bBackgroundIfCan);
			return bRes;
		}

		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
			TriggerProperties trgProps = new TriggerProperties(this.BaseTrl, EnumActionType.CreateLike);
            // BitVector32 indexed by an int treats it as a mask, so bv[1] sets or clears only the
            // lowest bit of the format flags. A format value of 6 becomes 7 when
            // ScriptForScriptPage is true, and 7 becomes 6 when it is false. The result is written
            // back into scriptOptions before TriggerProperties reads it.
            BitVector32 bv = new BitVector32((int)scriptOptions.ScriptFormatType);
            bv[1] = scriptOptions.ScriptForScriptPage;
            scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)bv.Data;

            trgProps.ScriptOptions = scriptOptions;
            return new ScriptClass() { Script = trgProps.GetScript(null, null), AnsiNullsAndQIScript = trgProps.GetAnsiNullsQuotedIdentifierScript() };
		}
	}
}
