using System;
using Torritix.Common.Attributes;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    /// <summary>
    /// Represents one server language; the language name is kept in Name and its alias in
    /// Description.
    /// </summary>
    public class LanguageTrl : BaseTrl, ITrlComment, ICloneable
    {
        private LanguageTrl(string trl, IConnection conn, string languageId, string alias)
            : base(trl, conn)
        {
            this.Name = languageId;
            this.Description = alias;
        }

        public String Alias
        {
            get
            {
                return this.Description;
            }
        }

        #region ITrlComment Members

        public string Comment
        {
            get
            {
                return this.Alias;
            }
        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            LanguageTrl ltrl = new LanguageTrl(this.Location, this.Connection, Name, Description);
            return ltrl;
        }

        public static string GetTrlLocation(IConnection conn, int nId)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "LANGUAGE";
            // The invariant culture keeps the id digits the same on every locale, so the same id
            // always gives the same location.
            parser.Schema = nId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return parser.Trl;
        }

        /// <summary>
        /// Get a Language trl.
        /// </summary>
        /// <param name="conn">A Connection object.</param>
        /// <param name="nId">The id of the language.</param>
        /// <param name="languageId">The name of the language.</param>
        /// <param name="alias">The alias of the language.</param>
        /// <returns>A LanguageTrl object.</returns>
        public static LanguageTrl GetTrl(IConnection conn, int nId, string languageId, string alias)
        {
            return new LanguageTrl(GetTrlLocation(conn, nId), conn, languageId, alias);
        }

        /// <summary>
        /// Get a language trl of the server default language.
        /// </summary>
        /// <param name="iconnection">A Connection object.</param>
        /// <returns>A LanguageTrl object.</returns>
        /// <remarks>When no default language set, return the trl of the built-in default language.</remarks>
        public static LanguageTrl GetServerDefaultLanguageTrl(IConnection iconnection)
        {
            LanguagesListTrl languagesListTrl = LanguagesListTrl.GetTrl(iconnection);
            
            TrlParser parser = TrlHelper.GetParser(iconnection);
            parser.Type = "SERVER-PROPERTIES";
            ServerProperties.ServerPropertiesTrl serverPropertiesTrl =
                    new ServerProperties.ServerPropertiesTrl(parser.Trl, iconnection);

            //Get the default_language_id of the server
            string nameInScript = AttributeUtils.GetScriptString(EnumServerConfigureOptions.default_language);
            FastData.FastRow fastRow = DoeUtils.FindRecord(serverPropertiesTrl.FastTable, 0, nameInScript);
            // A missing option row or an unreadable value both fall back to 0, which selects the
            // built-in default language.
            int defaultID = fastRow == null ? 0 : DoeUtils.ReadIntField(fastRow, "RunValue", 0);
            LanguageTrl trl = (defaultID == 0) ? 
                GetTrl(iconnection, 0, ConstStrings.DEFAULT_LANGUAGE_ID, ConstStrings.DEFAULT_LANGUAGE) :
                languagesListTrl.GetLanguageTrl(defaultID, false);
            return trl;
        }

        #endregion
    }
}
