/*
 * Represents one certificate as a left-hand tree node whose name is the parser's DatabaseObject
 * part. Expanding it yields properties, grants and script tabs. Both source properties delegate to
 * the certificate script TRL, each with different script options, while the drop statement is
 * built locally. The static helpers build the locator from a database name and a certificate name.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Certificates
{
    /// <summary>
    /// Summary description for CertificateTrl
    /// </summary>
    internal sealed class CertificateTrl : LhsObjectTrl, ITrlSource, ITrlDrop
    {
        #region Constructors
        public CertificateTrl (string trl, IConnection conn) : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }
        #endregion

        #region LhsObjectTrl stuff
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trlCollection = new TrlCollection();
            trlCollection.Add(new CertificatePropsTrl(Location + "/PROPERTIES", Connection));
            trlCollection.Add(new CertificateGrantsTrl(Location + "/GRANTS", Connection));
            trlCollection.Add(new CertificateObjectScriptTrl(Location + "/SCRIPT", Connection));
            return trlCollection;
        }

        protected override int GetImageIndex()
        {
            return (int)AppImages.Certificate;
        }
        #endregion

        #region ILocatable Members

        public override string Description
        {
            // Shows the localized word for Certificate, followed by the parser's Schema and
            // DatabaseObject joined with a dot.
            get { return Strings.GetLocalizedName("{0} {1}.{2}", (Strings.GetLocalizedName("Certificate")), Parser.Schema, Parser.DatabaseObject); }
            // The setter ignores assignments, so the description is always derived from the
            // location.
            set {  }
        }

        #endregion

        #region ISource Members

        /// <summary>
        /// Get the sql source
        /// </summary>
        public string Source
        {
            get
            {
                // The options come from this TRL, so Source can differ from RecreateSource, which
                // uses the fixed recreate options.
                return CertificateObjectScriptTrl.GetCertificateObjectScriptTrl(Location, Connection).GetScript(ScriptOptions.GetScriptOptionsForSource(this));
            }
        }


        /// <summary>
        /// How to recreate the object, unless we cannot create it at all
        /// </summary>
        public string RecreateSource
        {
            get
            {
                return CertificateObjectScriptTrl.GetCertificateObjectScriptTrl(Location, Connection).GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        #endregion

        #region IDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // Doubles closing brackets so the name stays inside the delimited identifier; for
            // example, a]b gives DROP CERTIFICATE [a]]b];.
            return "DROP CERTIFICATE [" + Name.Replace(@"]", @"]]") + @"];";
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Dropping a certificate adds no further TRLs to drop.
            return null;
        }

        #endregion

        #region static methods
        public static string GetTrlLocator(IConnection iconnection, string databaseName, string certificateName)
        {
            TrlParser parser = TrlHelper.GetParser(iconnection, databaseName, certificateName);
            // Type must be set before Trl is read so the locator names a certificate object.
            parser.Type = ObjectTypesEnum.CERTIFICATE.ToString();
            return parser.Trl;
        }

        public static CertificateTrl GetTrl(IConnection iconnection, string databaseName, string certificateName)
        {
            string trlLocator = GetTrlLocator(iconnection, databaseName, certificateName);
            CertificateTrl trl = new CertificateTrl(trlLocator, iconnection);
            return trl;
        }
        #endregion
    }
}
