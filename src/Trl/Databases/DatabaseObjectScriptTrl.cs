using System;
using System.Diagnostics;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	/// <summary>
	/// Script of a data base.  This is an extension of BaseObjectScriptTrl
	/// </summary>
	class DatabaseObjectScriptTrl : BaseObjectScriptTrl
	{
		DatabaseSqlObject _databaseSqlObject;		// The Doe object for the database


		/// <summary>
		/// Object constructor that starts processing of the TRL. Actual processing is
		/// in BaseObjectScriptTrl
		/// </summary>
		/// <param name="trlPath">TRL object path</param>
		/// <param name="iconn">Connection interface</param>
		public DatabaseObjectScriptTrl(string trlPath, IConnection iconn) : base(trlPath, iconn)
		{
		}//DatabaseScriptTrl



		private DatabaseSqlObject SqlObject
		{
			[DebuggerStepThrough]
			get { return _databaseSqlObject; }
			[DebuggerStepThrough]
			set { _databaseSqlObject = value; }
		}


		/// <summary>
		/// Init the SQL Object (if this is an Azure SQL DB, don't create the properties object)
		/// </summary>
		/// <param name="scriptOptions"></param>
		/// <param name="bBackgroundIfCan">Should do this in the background for speed?</param>
		/// <returns>Returns state of whether this call loaded the Doe data</returns>
		protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
		{
			// The base result is combined with the readiness of the database object, so this
			// returns true only when both are loaded.
			bool bRet = base.InitDoeObject(scriptOptions, bBackgroundIfCan);

			if (!SSPlatforms.IsAzure)
			{
				// The database object is rebuilt when none exists yet or when a foreground load
				// was requested.
				if (this.SqlObject == null || !bBackgroundIfCan) //Passed true if data not loaded
					ReloadObjectProperties(bBackgroundIfCan);

				// On Azure no database object is ever created, so this readiness check is skipped
				// there.
				bRet &= this.SqlObject.IsReady;
			}
			return bRet;
		}//InitDatabaseSqlObject


		private void ReloadObjectProperties(bool bBackgroundIfCan)
		{
			if (!SSPlatforms.IsAzure)
			{
				DatabaseTrl dbTrl = (DatabaseTrl)this.BaseTrl;
				// The object is built from the database TRL location as a create-like action for
				// scripting.
				SqlObject = new DatabaseSqlObject(dbTrl.Location, EnumActionType.CreateLike, this.BaseTrl.Connection, false, false);
				SqlObject.PostInitialize(BaseTrl.Connection, true);
			}
		}//ReloadObjectProperties
		


		/// <summary>
		/// Create script for database script Trl.
		/// </summary>
		/// <returns>The ScriptClass for this TRL object</returns>
		protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
		{
			ScriptClass scriptClass = new ScriptClass();

			if (SSPlatforms.IsAzure)
			{
				//Can't change GUIDs in Azure
				scriptOptions.UseStatementEnabled = false;
				DatabasePropertiesAzure dbProperties = new DatabasePropertiesAzure(this.BaseTrl, EnumActionType.CreateLike, scriptOptions);

				scriptClass.Script = dbProperties.GetScript();
			}
			else
			{
				StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

				this.SqlObject.GetScript(sb, scriptOptions, null);

				scriptClass.Script = sb.ToString();
				scriptClass.AnsiNullsAndQIScript = ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, true, scriptOptions);
			}

			return scriptClass;
		}//GetScriptFromDoeObject

		
		

		public override ToadObjectType ObjectType
		{
			get { return ToadObjectType.Database; }
		}//ObjectType

		public override string DatabaseName
		{
			// Database scripts are always run in the context of master rather than the database
			// itself.
			get { return "master"; }
		}//DatabaseName

		public override string ObjectName
		{
			get { return this.Parser.Schema; }
		}//ObjectName

		public override string ObjectOwner
		{
			get { return null; }
		}//ObjectOwner

		public override ITrl BaseTrl
		{
			get
			{
				// A fresh database TRL is built on every read from the connection schema TRL with
				// this database name as schema.
				string trlDbSrc =
					new TrlParser(this.Connection.SchemaTrl) { Schema = this.Parser.Schema }.Trl;

				return new DatabaseTrl(trlDbSrc, this.Connection);
			}//get
		}//BaseTrl

		public override ExtendedPropsObjectInfo ExtendedPropInfo
		{
			get { return ExtendedPropsObjectInfo.GetDatabaseInfo(this.Parser.Schema); }
		}//ExtendedPropInfo


		/// <summary>
		/// Get a TRL from a TRL base object
		/// </summary>
		/// <param name="trlBaseObject"></param>
		/// <param name="connection"></param>
		/// <returns></returns>
		public static DatabaseObjectScriptTrl GetDatabaseObjectScriptTrl(string trlBaseObject, IConnection connection)
		{
			string trlLocation = GetObjectScriptTrlLocation(trlBaseObject);
			DatabaseObjectScriptTrl tableTrlA = new DatabaseObjectScriptTrl(trlLocation, connection);

			return tableTrlA;
		}//GetDatabaseObjectScriptTrl

	}//class DatabaseObjectScriptTrl
}
