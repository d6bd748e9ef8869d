/*
 * Produces the script for a DML trigger defined on a view. Each property that describes the
 * trigger (the base locator, the CLR and encryption flags, the extended-property info) rebuilds a
 * trigger locator on every read from the schema, Extra slots 1 and 3 and the object name.
 * GetScriptFromDoeObject creates trigger properties in create-like mode, sets the script-page bit
 * of the format flags to the caller's choice, and returns both the trigger script and the
 * ANSI_NULLS and QUOTED_IDENTIFIER preamble. The factory builds its locator from that of a base
 * object.
 */
using System.Diagnostics;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Triggers;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.Collections.Specialized;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.Trl.Views
{
	public class ViewTriggerObjectScriptTrl : BaseObjectScriptTrl
	{
        /// <summary>
        /// Creates new instance of 'ViewTriggerObjectScriptTrl'
        /// </summary>
        public ViewTriggerObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn)
        {
        }
        /// <summary>
        /// DOE object initializatiuon
        /// </summary>
        protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
        {
            bool bRc = base.InitDoeObject(scriptOptions, bBackgroundIfCan);
            return bRc;
        }
        /// <summary>
        /// Process script for STCRIPT PAGE
        /// </summary>
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            TriggerProperties doe = new TriggerProperties(BaseTrl, EnumActionType.CreateLike);
            // BitVector32 indexed by an int uses it as a mask, so only the lowest bit of the
            // format flags changes: flags 6 with ScriptForScriptPage true become 7, and flags 7
            // with it false become 6.
            BitVector32 bits = new BitVector32((int)scriptOptions.ScriptFormatType);
            bits[1] = scriptOptions.ScriptForScriptPage;
            scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)bits.Data;
            // The options, with the flag just written back, go to the trigger properties, so the
            // script it produces follows the script-page setting.
            doe.ScriptOptions = scriptOptions;

            ScriptClass scResult = new ScriptClass()
            {
                Script = doe.GetScript(null, null),
                AnsiNullsAndQIScript = doe.GetAnsiNullsQuotedIdentifierScript()
            };
            return scResult;
        }

        /// <summary>
        /// Returns current instance of BaseTrl
        /// </summary>
        public override ITrl BaseTrl
        {
            get
            {
                return Quest.Toad.SqlServer.Trl.Triggers.DMLTriggersTrl.GetDMLTriggerChildTrl(
                    Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject);
            }
        }

        /// <summary>
		/// CLR flag
		/// </summary>
		public override bool? IsCLR
        {
            get
            {
                // The cast expects GetDMLTriggerChildTrl to return a DMLTriggerChildTrl; any other
                // type makes it throw InvalidCastException.
                return ((Quest.Toad.SqlServer.Trl.Triggers.DMLTriggerChildTrl)Quest.Toad.SqlServer.Trl.Triggers.DMLTriggersTrl.GetDMLTriggerChildTrl(
                    Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject)).IsCLR;
            }
        }

        /// <summary>
        /// ENCRYPTED flag
        /// </summary>
        public override bool? IsEncrypted
        {
            get
            {
                return ((Quest.Toad.SqlServer.Trl.Triggers.DMLTriggerChildTrl)Quest.Toad.SqlServer.Trl.Triggers.DMLTriggersTrl.GetDMLTriggerChildTrl(
                    Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject)).IsEncrypted;
            }
        }

        public override ToadObjectType ObjectType
        {
            get
            {
                return ToadObjectType.DmlTrigger;
            }
        }

		/// <summary>
		/// Information about extended properties
		/// </summary>
		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get
			{
				// Uses the same four locator parts as BaseTrl, so the extended properties belong
				// to the same trigger on the same view.
				return ExtendedPropsObjectInfo.GetViewTriggerInfo(Connection,
					Parser.Schema, Parser.Extra[1], Parser.Extra[3], Parser.DatabaseObject);
			}
		}

        public static ViewTriggerObjectScriptTrl GetViewTriggerObjectScriptTrl(
            string trlBaseObject, IConnection connection)
        {
            string trlLocation = GetObjectScriptTrlLocation(trlBaseObject);

            ViewTriggerObjectScriptTrl result = new ViewTriggerObjectScriptTrl(trlLocation, connection);

            return result;
        }
	}
}
