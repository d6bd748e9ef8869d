/*
 * Produces a create-like script for an extended stored procedure from a script node's locator.
 * BaseTrl rebuilds the procedure's own locator by keeping only the first two extra segments.
 * GetScriptFromDoeObject builds properties from that node with the CreateLike action and the given
 * ScriptOptions, then wraps the generated text in a ScriptClass. Extended property info is looked
 * up from the schema part, the second extra segment and the object part of this node's locator.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.ExtendedStoredProcedure;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
    internal class ExtendedStoredProcObjectScriptTrl : BaseObjectScriptTrl
    {
        #region Private/Internal class variables

            private string _extendedStoredProcMainTrl = string.Empty;

        #endregion

        #region Constructor

        public ExtendedStoredProcObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        #endregion

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {            
            // Casting Input 'BaseTRL' to 'ExtendedStoredProcTrl'.
            ExtendedStoredProcTrl doeObject = (ExtendedStoredProcTrl)BaseTrl;
            // BaseTrl builds a fresh procedure node on each read, so this call works against a
            // newly constructed node.
            string unevalScript = new ExtendedSPProperties(doeObject, EnumActionType.CreateLike) { ScriptOptions = scriptOptions }.GenerateScript();
            return new ScriptClass(unevalScript);
        }

        public override ITrl BaseTrl
        {
            get 
            { 
                TrlParser builder = new TrlParser(Location);
                // Keeping only the first two extra segments drops any further ones so the locator
                // names the procedure itself; Extra needs at least two elements, or the indexing
                // throws.
                builder.Extra = new string[] { builder.Extra[0], builder.Extra[1] };
                return new ExtendedStoredProcTrl(builder.Trl, Connection); 
            }
        }

        public override ToadObjectType ObjectType
        {
            get 
            { 
                return ToadObjectType.ExtendedSP; 
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                return ExtendedPropsObjectInfo.GetExProcedureInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }


        /// <summary>
        /// Factory that simply forwards to the constructor.
        /// </summary>
        public static ExtendedStoredProcObjectScriptTrl GetExtendedStoredProcObjectScriptTrl(string trl, IConnection connection)
        {
            return new ExtendedStoredProcObjectScriptTrl(trl, connection);
        }
    }
}
