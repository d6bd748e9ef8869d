/*
 * Represents one asymmetric key as a TRL node with property, grant and script child nodes, a
 * localized description, create scripts and a DROP statement. Source and RecreateSource each build
 * a fresh script TRL at this node's location and differ only in the script options they pass. The
 * static GetTrlLocator stamps the ASYMMETRICKEY type onto a parser built from a connection,
 * database and key name, and GetTrl constructs the node from that location.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.AsymmetricKeys
{
    sealed class AsymmetricKeyTrl : LhsObjectTrl, ITrlSource, ITrlDrop
    {
        public AsymmetricKeyTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The key name is the DatabaseObject segment of the location, and GetDropSql quotes
            // it.
            Name = Parser.DatabaseObject;
        }

        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();
            trls.Add(new AsymmetricKeyPropsTrl(Location + "/PROPERTIES", Connection));
            trls.Add(new AsymmetricKeyGrantsTrl(Location + "/GRANTS", Connection));
            trls.Add(new AsymmetricKeyObjectScriptTrl(Location + "/SCRIPT", Connection));
            return trls;
        }

        #region Virtual Methods

        protected override int GetImageIndex()
        {
            return 438;
        }

        #endregion

        public override string Description
        {
            get
            {
                // Formats the localized label, a space, then schema and key name joined by a dot.
                return Strings.GetLocalizedName("{0} {1}.{2}",
                    Strings.GetLocalizedName("Asymmetric Key"),
                    Parser.Schema,
                    Parser.DatabaseObject);
            }
            set { }
        }

        #region ITrlSource Members

        public string Source
        {
            get { return AsymmetricKeyObjectScriptTrl.GetAsymmetricKeyObjectScriptTrl(Location, Connection).GetScript(Doe.Base.ScriptOptions.GetScriptOptionsForSource(this)); }
        }

        public string RecreateSource
        {
            get { return AsymmetricKeyObjectScriptTrl.GetAsymmetricKeyObjectScriptTrl(Location, Connection).GetScript(Doe.Base.ScriptOptions.ScriptOptionsForRecreateSource); }
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // Each ] in the name is doubled so it stays inside the bracketed identifier, e.g. a]b
            // becomes DROP ASYMMETRIC KEY [a]]b];.
            return "DROP ASYMMETRIC KEY [" + Name.Replace("]", "]]") + "];";
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Returns null rather than an empty array.
            return null;
        }

        #endregion

        // Statics
        public static string GetTrlLocator(IConnection iconnection, string databaseName, string asymmetricKeyName)
        {
            TrlParser parser = TrlHelper.GetParser(iconnection, databaseName, asymmetricKeyName);
            parser.Type = "ASYMMETRICKEY";
            return parser.Trl;
        }

        public static AsymmetricKeyTrl GetTrl(IConnection iconnection, string databaseName, string asymmetricKeyName)
        {
            string trlLocation = GetTrlLocator(iconnection, databaseName, asymmetricKeyName);
            AsymmetricKeyTrl trl = new AsymmetricKeyTrl(trlLocation, iconnection);
            return trl;
        }
    }
}
