namespace Quest.Toad.SqlServer.Trl.AsymmetricKeys
{
    using System;
    using  Trl = Quest.Toad.Trl;
    using  Db = Quest.Toad.Db;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.AsymmetricKeys;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Users;
    using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
    using Quest.Toad.SqlServer.Doe.Common;

    internal class AsymmetricKeyObjectScriptTrl : BaseObjectScriptTrl
    {
        #region Constructor...
        public AsymmetricKeyObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {

        }
        #endregion Constructor...

        #region AsymmetricKeyObjectScriptTrl Member...
        /// <summary>
        /// Builds the script through the CreateLike properties of the key, using the trimmed path
        /// from BaseTrl.
        /// </summary>
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            AsymmetricKeyProperties props = new AsymmetricKeyProperties(BaseTrl, EnumActionType.CreateLike);
            props.ScriptOptions = scriptOptions;

            string astring = props.GetScript(false);
            return new ScriptClass(astring);
            
        }
        #endregion AsymmetricKeyObjectScriptTrl Member...

        /// <summary>
        /// This Doe request the AsymmetricKey trl without the /SCRIPT/SAVE part, because the panelDdl
        /// in charge to ask for this information, is asking for a trl that contain this at the end. And
        /// the parser crash because he can't recognize the end of trl!!!
        /// </summary>
        public override ITrl BaseTrl
        {
            get
            {
                // Only type, schema and object are copied, so any trailing segments of the script
                // path are left out of the rebuilt path.
                TrlParser parser = new TrlParser(Connection.TypeTrl);
                parser.Type = Parser.Type;
                parser.Schema = Parser.Schema;
                parser.DatabaseObject = Parser.DatabaseObject;                
                return new AsymmetricKeyTrl(parser.Trl, Connection);

            }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.AsymmetricKey; }
        }

        public override Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            //No extended properties in AsymmetricKeys
            get { return null; }
        }

        public static AsymmetricKeyObjectScriptTrl GetAsymmetricKeyObjectScriptTrl(string trl, IConnection connection)
        {
            return new AsymmetricKeyObjectScriptTrl(trl, connection);
        }

    }
}
