/*
 * Scripts a CLR server trigger. ServerTriggerTrlData is a serializable holder of a single CLR
 * flag. The script class gets its base from the server trigger found through the schema of its
 * parsed path and always reports master as its database. InitDoeObject creates a properties loader
 * and subscribes to its LoadDone event, which calls Update. GetScriptFromDoeObject and
 * GetIfExistsClause both read that loader, so InitDoeObject must run before them.
 */
using System;
using System.Data.SqlTypes;
using System.Text;
using System.Data.SqlClient;
using System.Windows;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.ServerTriggers;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers {
  /// <summary>
  /// Данные трла
  /// </summary>
  [Serializable]
  public sealed class ServerTriggerTrlData {
    private bool isCLRType;

    /// <summary>
    /// Флаг, является ли CLR триггером
    /// </summary>
    public bool IsCLRType {
      get { return isCLRType; }
      set { isCLRType = value; }
    }
  }

  /// <summary>
  /// Работа со скриптом Server Trigger
  /// </summary>
  public class ServerTriggerCLRObjectScriptTrl: BaseObjectScriptTrl {

    #region Приватные поля

    /// <summary>
    /// Set by InitDoeObject and read by both the script and the existence clause.
    /// </summary>
    private ServerTriggerCLRProperties _serverTriggerCLRProperties;
    #endregion

    #region Конструктор
    public ServerTriggerCLRObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn) {}
    #endregion

    /// <summary>
    /// Создает TRL
    /// </summary>
    /// <param name="trlBaseObject">Для какого объекта</param>
    /// <param name="connection">Соединение</param>
    public static ServerTriggerCLRObjectScriptTrl GetServerTriggerCLRObjectScriptTrl(string trlBaseObject,
                                                                                     IConnection connection) {
      string trlPath = GetObjectScriptTrlLocation(trlBaseObject);
      return new ServerTriggerCLRObjectScriptTrl(trlPath, connection);
    }

    /// <summary>
    /// Тип объекта
    /// </summary>
    public override ToadObjectType ObjectType {
      get { return ToadObjectType.CLRServerTrigger; }
    }

    /// <summary>
    /// Базовый трл для таба
    /// </summary>
    public override ITrl BaseTrl {
      get { return ServerTriggerTrl.GetServerTriggerTrl(Connection, Parser.Schema); }
    }

    /// <summary>
    /// Имя базы данных
    /// </summary>
    public override string DatabaseName {
      // Fixed to master whatever the parsed path holds.
      get { return "master"; }
    }

    public override Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo {
      get { return null; }
    }

    protected override bool IsNeedDescriptionScript {
      get { return true; }
    }

    /// <summary>
    /// Инициализирует объекты DOE
    /// </summary>
    /// <param name="bBackgroundIfCan">Если можно, то выполнять в асинхронном режиме</param>
    protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan) {
      base.InitDoeObject(scriptOptions, bBackgroundIfCan);
      // A new loader is made when none exists or when a foreground load is asked for; a background
      // request with a loader already present reuses it.
      if ((_serverTriggerCLRProperties == null) || !bBackgroundIfCan) {
        if (_serverTriggerCLRProperties != null) {
          // Unsubscribing first keeps a replaced loader's later LoadDone from calling Update.
          _serverTriggerCLRProperties.LoadDone -= OnProperties_LoadDone ;
        }
        // Location and connection both come from the base trl, the action is CreateLike, and the
        // background flag is forwarded.
        _serverTriggerCLRProperties = new ServerTriggerCLRProperties(((ServerTriggerTrl)BaseTrl).Location, EnumActionType.CreateLike, BaseTrl.Connection, bBackgroundIfCan, false);
        _serverTriggerCLRProperties.LoadDone += OnProperties_LoadDone;
      }
      // False means the load is still running; LoadDone then calls Update when it finishes.
      return _serverTriggerCLRProperties.IsReady;
    }

    /// <summary>
    /// Предоставляет скрипт объекта
    /// </summary>
    /// <returns>Класс со скриптом объекта</returns>
    protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions) {
      // Reads the loader made by InitDoeObject, so this needs that call to have run first.
      string script = _serverTriggerCLRProperties.GetScript(null, scriptOptions, null);

      // Both the ANSI_NULLS and QUOTED_IDENTIFIER settings are scripted as on.
      return new Quest.Toad.SqlServer.Common.ScriptClass(script) {
        AnsiNullsAndQIScript = ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, true, scriptOptions)
      };
    }

    /// <summary>
    /// Условие существования триггера
    /// </summary>
    protected override StringBuilder GetIfExistsClause(StringBuilder sb) {
      // The existence test uses the object ID and database version held by the loaded properties.
      return ServerTriggerCLRProperties.GetIfExistsClause(sb, _serverTriggerCLRProperties.ServerTriggerCLRPropertiesDataTarget.ObjectID, _serverTriggerCLRProperties.DatabaseVersionVal);
    }

    private void OnProperties_LoadDone(object sender, RoutedEventArgs e) {
      Update();
    }

  }
}
