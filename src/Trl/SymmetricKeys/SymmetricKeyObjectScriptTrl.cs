/*
 * Scripts a symmetric key as a create-like statement. The static factory passes the given trl
 * straight to the constructor without converting it to a script trl location. BaseTrl builds a
 * fresh SymmetricKeyTrl from the connection's TypeTrl plus this parser's Type, Schema and
 * DatabaseObject. GetScriptFromDoeObject applies the caller's options, forces schema qualification
 * and wraps the script in a ScriptClass.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.SymmetricKeys;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
    class SymmetricKeyObjectScriptTrl : BaseObjectScriptTrl
    {
        #region CTOR

        public SymmetricKeyObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        { 
        }

        #endregion
      
        #region BaseObjectScriptTrl overridden members 

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            SymmetricKeyProperties sktProperties = new SymmetricKeyProperties(BaseTrl as SymmetricKeyTrl, Doe.Common.Enums.EnumActionType.CreateLike);
            sktProperties.ScriptOptions = scriptOptions;
            // Schema qualification is turned on whatever the caller asked for.
            sktProperties.ScriptOptions.SchemaQualifyEnabled = true;
            return new ScriptClass(sktProperties.GetScript(false));
        }

        public override ITrl BaseTrl
        {
            get
            {
                // Only Type, Schema and DatabaseObject are copied into the new parser; any Extra
                // parts of this trl are left out.
                return new SymmetricKeyTrl(new TrlParser(Connection.TypeTrl) { Type = Parser.Type, Schema = Parser.Schema, DatabaseObject = Parser.DatabaseObject }.Trl, Connection);
            }
        }

        public override Quest.Toad.Db.ToadObjectType ObjectType
        {
            get
            {
                return Quest.Toad.Db.ToadObjectType.SymmetricKey;
            }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            // No extended-property info is supplied for symmetric keys.
            get { return null; }
        }

        public static SymmetricKeyObjectScriptTrl GetSymmetricKeyObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            return new SymmetricKeyObjectScriptTrl(trlBaseObject, connection);
        }
        #endregion
    }
}
