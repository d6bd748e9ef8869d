/*
 * Produces the CREATE script for one database-level trigger. The trigger's database comes from
 * Parser.Schema and its name from Parser.DatabaseObject. GetScriptFromDoeObject builds a
 * ServerTriggerProperties wrapper around BaseTrl. It sets one bit of the caller's script format
 * from ScriptForScriptPage, then collects both the main script and the
 * ANSI_NULLS/QUOTED_IDENTIFIER script. The IsCLR, IsEncrypted and ExtendedPropInfo properties each
 * build a fresh lookup object on every read, from the same database and trigger name.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Q = Quest.Toad.SqlServer.Query.DatabaseTriggers.DatabaseTriggers;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.ServerTriggers;

using System.Collections.Specialized;


namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
   #region Database Trigger Object
   /// <summary>
   /// Description of DatabaseTriggerObjectScriptTrl, this object script trl should be called by all features that script sql objects
   /// </summary>
   public class DatabaseTriggerObjectScriptTrl : BaseObjectScriptTrl
   {
      public DatabaseTriggerObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn)
      {
      }

    protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
    {
      // For some reason we get called while we are still active when we have an SQL editor open,
      // but we only lookup or scripts, we do not need to lock here

      bool retval = base.InitDoeObject(scriptOptions, bBackgroundIfCan);

      // Returns the base result unchanged.
      return retval;
    }


      protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
      {
         ScriptClass results = new ScriptClass();

         // Get the script and assign it to the Result
         ServerTriggerProperties oDbTriggerWrapper = new ServerTriggerProperties(
               BaseTrl,
               EnumActionType.CreateLike
            );

         // BitVector32 with an int argument treats the indexer argument as a bit mask, so index 1
         // below is the lowest bit of the format value.
         BitVector32 ScriptFormat = new BitVector32((int)scriptOptions.ScriptFormatType);

         // Sets or clears only the lowest bit and leaves the others alone. For example, a format
         // of 6 (110) becomes 7 when ScriptForScriptPage is true, and a format of 7 becomes 6 when
         // it is false.
         ScriptFormat[1] = scriptOptions.ScriptForScriptPage;

         // The adjusted format is written back into the passed scriptOptions before the wrapper
         // receives them.
         scriptOptions.ScriptFormatType = (EnumScriptFormatTypes)ScriptFormat.Data;
         oDbTriggerWrapper.ScriptOptions = scriptOptions;
         results.Script = oDbTriggerWrapper.GetScript();
         // Stored separately from Script, so callers can place the SET-options script apart from
         // the trigger body.
         results.AnsiNullsAndQIScript = oDbTriggerWrapper.GetAnsiNullsQuotedIdentifierScript();

         return results;
      }

      public override ToadObjectType ObjectType
      {
         get
         {
            return ToadObjectType.DatabaseTrigger;
         }
      }

      public override ITrl BaseTrl
      {
         get
         {
            // Each read builds a new trigger Trl, passing Parser.Schema as the database and
            // Parser.DatabaseObject as the trigger name.
            return DatabaseTriggerTrl.GetDatabaseTriggerTrl(Connection, Parser.Schema, Parser.DatabaseObject);
         }
      }

      public override bool? IsCLR
      {
         get
         {
            // Each read constructs a new properties Trl. Its IsCLRType getter loads the properties
            // before answering.
            return DatabaseTriggerPropertiesTrl.GetDatabaseTriggerPropsTrl(Connection, Parser.Schema, Parser.DatabaseObject).IsCLRType;
         }
      }

      public override bool? IsEncrypted
      {
         get
         {
            // As with IsCLR, a new properties Trl is built on every read, so a repeated check
            // creates another object each time.
            return DatabaseTriggerPropertiesTrl.GetDatabaseTriggerPropsTrl(Connection, Parser.Schema, Parser.DatabaseObject).IsEncrypted;
         }
      }

      public override global::Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
      {
         get
         {
            return global::Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(this.Parser.Schema,
                  this.Parser.DatabaseObject);
         }
      }

      #region DatabaseTriggerObjectScriptHelper Function

      public static DatabaseTriggerObjectScriptTrl GetDatabaseTriggerObjectScriptTrl(string trl, IConnection connection)
      {
         return new DatabaseTriggerObjectScriptTrl(trl, connection);
      }
      #endregion
   }
   #endregion
}
