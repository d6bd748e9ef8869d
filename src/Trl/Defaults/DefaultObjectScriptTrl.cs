/*
 * Produces the script of a default object for the object-script node. BaseTrl and ExtendedPropInfo
 * both rebuild the target from this Trl's parser, passing Schema, the second Extra entry and
 * DatabaseObject, so the parser's Extra must hold at least two entries. GetScriptFromDoeObject
 * loads DefaultProperties for that base Trl in CreateLike mode and applies the caller's
 * ScriptOptions. It then returns both the main script and the quoted-identifier script.
 */
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Defaults;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
   public class DefaultObjectScriptTrl : BaseObjectScriptTrl
   {
      public DefaultObjectScriptTrl( string trlPath, IConnection iconn )
         : base( trlPath, iconn )
      {
      }

      protected override bool InitDoeObject( ScriptOptions scriptOptions, bool bBackgroundIfCan )
      {
         bool bResult = base.InitDoeObject( scriptOptions, bBackgroundIfCan );
         return bResult;
      }

      protected override ScriptClass GetScriptFromDoeObject( ScriptOptions scriptOptions )
      {
         ScriptClass sciptRes = new ScriptClass();

         DefaultProperties doeDefault = new DefaultProperties( this.BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike );
         // The options are applied before either script is generated.
         doeDefault.ScriptOptions = scriptOptions;


         sciptRes.Script = doeDefault.GetScript();
         sciptRes.AnsiNullsAndQIScript = doeDefault.GetQuotedIdentifierScript();
         return sciptRes;
      }

      public override ITrl BaseTrl
      {
         get
         {
            return DefaultTrl.GetDefaultTrl( this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject );
         }
      }

      public override ToadObjectType ObjectType
      {
         get
         {
            return ToadObjectType.Default;
         }
      }

      public override ExtendedPropsObjectInfo ExtendedPropInfo
      {
         get
         {
            return ExtendedPropsObjectInfo.GetDefaultInfo( Connection, Parser.Schema, Parser.Extra[ 1 ], Parser.DatabaseObject );
         }
      }

      protected override bool IsNeedDescriptionScript
      {
         get
         {
            return true;
         }
      }

      public static DefaultObjectScriptTrl GetDefaultObjectScriptTrl( string trlBaseObject, IConnection connection )
      {
         // The script node's location is derived from the base object's Trl path by
         // GetObjectScriptTrlLocation.
         string loc = GetObjectScriptTrlLocation( trlBaseObject );
         DefaultObjectScriptTrl trl = new DefaultObjectScriptTrl( loc, connection );
         return trl;
      }
   }
}
