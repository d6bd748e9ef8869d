/*
 * Produces the creation script for a full-text catalog. The static factory derives a script
 * location from the base object's path and builds the instance on the same connection. When a
 * script is requested, BaseTrl re-parses that location with its Extra part set to null to get a
 * catalog object, and a properties object built on it in CreateLike mode renders the text. No
 * extended-properties information is supplied for this type.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Doe;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.FullTextCatalog;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog {
  #region FullTextCatalogObjectScriptTrl
  internal class FullTextCatalogObjectScriptTrl: BaseObjectScriptTrl {
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="trlPath">Путь</param>
    /// <param name="iconn">Соединение</param>
    public FullTextCatalogObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) { }

    /// <summary>
    /// Предоставляет скрипт объекта
    /// </summary>
    /// <returns>Класс со скриптом объекта</returns>
    protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {
      // A fresh properties object is built on every call, so each script uses the options passed
      // in this time; the false argument goes straight to GetScript.
      return new Quest.Toad.SqlServer.Common.ScriptClass(new FullTextCatalogProperties(EnumActionType.CreateLike, (FullTextCatalogTrl)BaseTrl){
        ScriptOptions = scriptOptions
      }.GetScript(false));
    }

    /// <summary>
    /// Свойства для табов DOE
    /// </summary>
    public override Quest.Toad.Trl.ITrl BaseTrl {
      // A new catalog object is built on each read from the parsed Location with Extra cleared;
      // GetScriptFromDoeObject casts this result to FullTextCatalogTrl, so it must stay that type.
      get { return new FullTextCatalogTrl(new TrlParser(Location){ Extra = null }.Trl, Connection); }
    }

    public override Quest.Toad.Db.ToadObjectType ObjectType {
      get { return ToadObjectType.FullTextCatalog; }
    }

    public override Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo {
      // Null means the base class gets no extended-properties information for full-text catalogs.
      get { return null; }
    }

    /// <summary>
    /// Создаёт трл
    /// </summary>
    /// <param name="trlBaseObject">Путь к объекту</param>
    /// <param name="connection">Соединение</param>
    public static FullTextCatalogObjectScriptTrl GetFullTextCatalogObjectScriptTrl(string trlBaseObject, IConnection connection) {
      // The script path is derived from the base object's path by the inherited helper rather than
      // passed in directly.
      string trlPath = GetObjectScriptTrlLocation(trlBaseObject);
      var fullTextCatalogObjectScriptTrl = new FullTextCatalogObjectScriptTrl(trlPath, connection);
      return fullTextCatalogObjectScriptTrl;
    }
  }
  #endregion
}
