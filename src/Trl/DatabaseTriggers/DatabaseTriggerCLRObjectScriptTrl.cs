/*
 * Produces the CREATE script for a CLR database trigger by loading a properties object for the
 * trigger and asking it for script text. InitDoeObject builds or reuses that object, keeps it in a
 * field and reports whether loading has finished. When a load completes, the LoadDone handler
 * calls Update so the node refreshes. GetScriptFromDoeObject and GetIfExistsClause read the same
 * field, so both rely on InitDoeObject having created it first.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.ServerTriggers;

namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
	public class DatabaseTriggerCLRObjectScriptTrl : BaseObjectScriptTrl
	{
		/// <summary>
		/// Null until InitDoeObject runs, and replaced whenever a foreground load is requested.
		/// </summary>
		private ServerTriggerCLRProperties _serverTriggerCLRProperties;

		#region Constructor
		public DatabaseTriggerCLRObjectScriptTrl(string trlPath, IConnection iconn)
			: base(trlPath, iconn)
		{ 
		}
		#endregion

		#region Static methods

		public static DatabaseTriggerCLRObjectScriptTrl GetDatabaseTriggerCLRObjectScriptTrl(string trlBaseObject, IConnection connection)
		{
			// Derives this script node's location from the trigger node's location.
			string trl = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
			DatabaseTriggerCLRObjectScriptTrl res = new DatabaseTriggerCLRObjectScriptTrl(trl, connection);
			return res;
		}		
		#endregion

		#region Properties
		public override ToadObjectType ObjectType { get { return ToadObjectType.DatabaseCLRTrigger; } }		
		/// <summary>
		/// Rebuilt from the parser's database and trigger name on each access, so every use creates
		/// a new trigger node.
		/// </summary>
		public override ITrl BaseTrl	{  get { return DatabaseTriggerTrl.GetDatabaseTriggerTrl(Connection, Parser.Schema, Parser.DatabaseObject);  } }

		public override ExtendedPropsObjectInfo ExtendedPropInfo { get { return ExtendedPropsObjectInfo.GetDatabaseTriggerObjectInfo(Parser.Schema, Parser.DatabaseObject); } }

		#endregion

		#region "Overridden Methods"
		protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
		{
			base.InitDoeObject(scriptOptions, bBackgroundIfCan);
			// A new properties object is made the first time and again for each foreground
			// request; a background request reuses the existing one, which may still be loading.
			if (_serverTriggerCLRProperties == null || !bBackgroundIfCan)
			{
				if (_serverTriggerCLRProperties != null)
				{
					// Unsubscribing the replaced instance stops its late LoadDone from calling
					// Update.
					_serverTriggerCLRProperties.LoadDone -= OnProperties_LoadDone;
				}
				// BaseTrl is cast to DatabaseTriggerTrl to reach its Location; the cast holds
				// because BaseTrl above always builds that type.
				_serverTriggerCLRProperties = new ServerTriggerCLRProperties(((DatabaseTriggerTrl)BaseTrl).Location, EnumActionType.CreateLike, BaseTrl.Connection, bBackgroundIfCan, true);
				_serverTriggerCLRProperties.LoadDone += OnProperties_LoadDone;
			}

			// False tells the caller the script is not ready yet; OnProperties_LoadDone refreshes
			// once loading ends.
			return _serverTriggerCLRProperties.IsReady;

		}

		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
			string source = _serverTriggerCLRProperties.GetScript(null, scriptOptions, null);
			ScriptClass sqlOut = new ScriptClass(source);
			return sqlOut;
		}

		protected override StringBuilder GetIfExistsClause(StringBuilder sb)
		{
			return ServerTriggerCLRProperties.GetIfExistsClause(sb, _serverTriggerCLRProperties.ServerTriggerCLRPropertiesDataTarget.ObjectID, _serverTriggerCLRProperties.DatabaseVersionVal);
		}


		#endregion
		#region Events
		private void OnProperties_LoadDone(object sender, System.Windows.RoutedEventArgs e)
		{
			Update();
		}
		#endregion
	}
}
