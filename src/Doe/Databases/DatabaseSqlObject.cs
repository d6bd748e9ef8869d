/*
 * Represents one database as an editable node and produces the T-SQL that creates it or brings an
 * existing database to its edited state. Loading runs through StartLoadTrls. If no target
 * properties exist yet, InitializeProperties builds them from a TRL, which is either the existing
 * database (Alter and CreateLike) or the database list. For Alter and CreateLike it also pulls the
 * database properties TRL through GetTrl, LoadTrl and OnPropertiesLoaded. It then deep-clones the
 * containment and FILESTREAM targets as their originals. The static GetScript compares each target
 * value with its initial or original value and emits statements for the differences. The option
 * statements are collected in a second builder and appended after the file and filegroup
 * statements. Every ALTER DATABASE statement is built through GetAlterScript.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Windows;

using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Schemas;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	/// <summary>
	/// Top node representing database.
	/// </summary>
	internal sealed class DatabaseSqlObject :
		BaseSqlObjectScripts<DatabaseProperties>,
		IToadObjectTyped
	{
		/// <summary>Target DatabaseContainmentStatus</summary>
		public static readonly DependencyProperty ContainmentTargetProperty = DependencyProperty.Register("ContainmentTarget", typeof(ContainmentProperties), typeof(DatabaseSqlObject));
		/// <summary>Original DatabaseContainmentStatus</summary>
		public static readonly DependencyProperty ContainmentOriginalProperty = DependencyProperty.Register("ContainmentOriginal", typeof(ContainmentProperties), typeof(DatabaseSqlObject));

		/// <summary>Target FILESTREAM information object.</summary>
		public static readonly DependencyProperty FilestreamTargetProperty = DependencyProperty.Register("FilestreamTarget", typeof (FilestreamProperties), typeof (DatabaseSqlObject));
		/// <summary>Initial FILESTREAM information object.</summary>
		public static readonly DependencyProperty FilestreamOriginalProperty = DependencyProperty.Register("FilestreamOriginal", typeof (FilestreamProperties), typeof (DatabaseSqlObject));

		/// <summary>
		/// Set only by the constructor; InitializeProperties passes it to the DatabaseProperties
		/// constructor whenever the main properties are recreated.
		/// </summary>
		private bool			_bIsSnapshot;

		#region Nested Classes

		/// <summary>
		/// Enumerate TRLs that should be loaded. <br />
		/// </summary>
		[Flags]
		public enum EnumTrls
		{
			/// <summary>No database property TRL to load.</summary>
			None					= 0,
			/// <summary>Load database properties TRL.</summary>
			DatabaseProperties		= 1 << 0,
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Chains to the full constructor with no connection and foreground loading, so properties
		/// are built later by StartLoadTrls or PostInitialize.
		/// </summary>
		public DatabaseSqlObject(string sLocation, EnumActionType actionType, bool bIsSnapshot)
			: this(sLocation, actionType, null, false, bIsSnapshot)
		{

		}
		/// <summary>Constructor.</summary>
		/// <param name="sLocation">Location of the object, e.g. "root.Databases.mydatabase"</param> 
		/// <param name="iconnection">Connection.</param>
		/// <param name="bBackground">Background load.</param>
		/// <param name="bIsSnapshot">Database is snapshot</param>
		public DatabaseSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground, bool bIsSnapshot)
			: base(typeof(System.Workflow.Activities.SequenceActivity), sLocation, actionType, iconnection, bBackground)
		{
			// Kept for InitializeProperties, which runs after construction and may run again
			// through PostInitialize.
			_bIsSnapshot = bIsSnapshot;
		}
		#endregion
		#region Properties

		#region ContainmentInfo
		/// <summary>Gets/Sets Target DatabaseContainmentProperties object.</summary>
		public ContainmentProperties ContainmentTarget
		{
			get
			{
				// Null until InitializeProperties assigns it, because the dependency property is
				// registered without metadata; GetValue and SetValue belong to the dispatcher
				// thread that owns this object.
				return (ContainmentProperties)GetValue(ContainmentTargetProperty);
			}
			set
			{
				// InitializeProperties replaces this object on every call, so references held
				// elsewhere go stale after a reload.
				SetValue(ContainmentTargetProperty, value);
			}
		}

		/// <summary>Gets/Sets Original DatabaseContainmentProperties object.</summary>
		public ContainmentProperties ContainmentOriginal
		{
			get
			{
				return (ContainmentProperties)GetValue(ContainmentOriginalProperty);
			}
			set
			{
				SetValue(ContainmentOriginalProperty, value);
			}
		}
		#endregion

		#region FilestreamProperties

		/// <summary>Gets/Sets Target Database FilestreamProperties object.</summary>
		public FilestreamProperties FilestreamTarget
		{
			get
			{
				return (FilestreamProperties)GetValue(FilestreamTargetProperty);
			}
			set
			{
				SetValue(FilestreamTargetProperty, value);
			}
		}

		/// <summary>Gets/Sets Initial Database FilestreamProperties object.</summary>
		public FilestreamProperties FilestreamOriginal
		{
			get
			{
				return (FilestreamProperties)GetValue(FilestreamOriginalProperty);
			}
			set
			{
				SetValue(FilestreamOriginalProperty, value);
			}
		}
		#endregion
		#region IToadObjectTyped Members
		/// <summary>Returns type of toad object.</summary>
		public ToadObjectType ObjectType
		{
			get
			{
				// Fixed for every instance; callers use it to tell this node from other object
				// types without a type check.
				return ToadObjectType.Database;
			}
		}
		#endregion
		#endregion

		#region Public Methods

		/// <summary>
		/// Continues post initialization as needed.
		/// </summary>
		/// <param name="iconnection">IConnection to use.</param>
		/// <param name="bRecreateMainProperties">Flag indicates whether to try keep old main properties.</param>
		public void PostInitialize(IConnection iconnection, bool bRecreateMainProperties)
		{
			// With bRecreateMainProperties false, the current PropertiesTarget is kept, but the
			// containment and FILESTREAM targets and their originals are rebuilt; PropertiesTarget
			// must already exist, since InitializeProperties reads its ObjectId.
			InitializeProperties(iconnection, bRecreateMainProperties);
		}

		/// <summary>
		/// Defines the trls to load when the SqlObject is loaded from the ViewTrl
		/// </summary>
		protected override Enum DefineTrlsToLoad(
			BaseSqlObject<DatabaseProperties>.EnumStates enumStates, IConnection iconnection)
		{
			// Always returns None, so a load driven from the view asks for no TRL; the database
			// properties TRL is instead loaded inside InitializeProperties, and only for Alter and
			// CreateLike.
			DatabaseSqlObject.EnumTrls enumTrlsMaskToReturn = DatabaseSqlObject.EnumTrls.None;
			return enumTrlsMaskToReturn;
		}
		/// <summary>Starts loading TRLs in specified connection either asynchronously (SYNCH) or synchronously.</summary>
		/// <param name="enumTrlsMaskToLoad">Mask of trls to load</param>
		/// <param name="iconnection">Connection.</param>
		/// <param name="bBackground">Is Background load neccesary</param>
		public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
		{
			// The dependency-property getters and setters used below require the owner thread, so
			// a call from any other thread is redirected there.
			if (!CheckAccess())
			{
				// Dispatcher.Invoke blocks until the re-entered call finishes on the owner thread;
				// the return stops the body from also running on the calling thread.
				Dispatcher.Invoke(new Action<Enum, IConnection, bool>(StartLoadTrls), enumTrlsMaskToLoad, iconnection, bBackground);
				return;
			}
			// Builds properties lazily on the first load; passing true creates a fresh
			// DatabaseProperties rather than keeping an existing one.
			if (PropertiesTarget == null)
			{
				InitializeProperties(iconnection, true);
			}

			// Runs only after the targets exist, so any TRL that base loading hands to LoadTrl has
			// a ContainmentTarget and FilestreamTarget to fill.
			base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
		}

		/// <summary>
		/// Initialize this sql object and if bBackground is true, load TRLs in background, otherwise load TRLs synchronously.
		/// </summary>
		/// <param name="iconnection">IConnection object to use.</param>
		/// <param name="enumStatesToLoad">Mask of states to load.</param>
		/// <param name="bBackground">Determines whether to load trl in background (true) or synchronously (false).</param>
		/// <returns>Mask of trls to load in background.</returns>
		protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
		{
			// Adds nothing to the base behavior; the returned mask comes from the base class
			// unchanged.
			Enum m = base.Initialize(iconnection, enumStatesToLoad, bBackground);
			return m;
		}

		/// <summary>
		/// Called at the end of initialization.
		/// </summary>
		protected override void OnInitializationEnd()
		{
		}
		#endregion

		#region Private Methods
		/// <summary>Initializes DatabaseProperties object from provided connection object.</summary>
		/// <param name="iconnection">Connection to load trl from.</param>
		/// <param name="bRecreateMainProperties">Flag indicates whether to try keep old main properties.</param>
		private void InitializeProperties(IConnection iconnection, bool bRecreateMainProperties)
		{
			// Parses this node's own location; its Schema value names the database and is used
			// both for the ObjectId and for the auxiliary parser in the Alter branch.
			ITrlParser trlParser = new TrlParser(BaseLocation);

			DatabaseTrl databaseTrl = null;
			ITrl trlDataProvider = null;

			// Alter and CreateLike read settings from the existing database by combining the
			// connection's schema TRL location with this node's database name; Create instead uses
			// the list of all databases as its data provider.
			if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
			{
				//Get settings from existing database
				ITrlParser trlParserAux = new TrlParser(iconnection.SchemaTrl.Location);
				// FileLocation is not important in this connection, because in DatabaseTrl there is only one trl which is DatabasePropertiesTrl 
				// which doesn't have File Location
				trlParserAux.Schema = trlParser.Schema;
				
				//Get existing database
				databaseTrl = new DatabaseTrl(trlParserAux.Trl, iconnection);

				// The same DatabaseTrl serves as the data provider here and is read again further
				// down for ContainmentStatus.
				trlDataProvider = databaseTrl;
			}
			else
			{
				// Get list of all databases
				trlDataProvider = DatabaseListTrl.GetDatabaseListTrl(iconnection);
			}

			// When false, the existing PropertiesTarget is kept as it is, and it must be non-null
			// because the containment and FILESTREAM targets copy its ObjectId.
			if (bRecreateMainProperties)
			{
				PropertiesTarget = new DatabaseProperties(trlDataProvider, ActionType, _bIsSnapshot);
				PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
				// One ObjectId, built from the parsed database name, is shared below by the
				// containment and FILESTREAM targets so all three describe the same database;
				// GetTrl later reads its ObjectName.
				DBObjectIDStruct iDBObjectIDStruct = new DBObjectIDStruct(trlParser.Schema, ToadObjectType.Database);
				PropertiesTarget.ObjectId = iDBObjectIDStruct;
				PropertiesTarget.ActionType = ActionType;
			}

			// Containment reads from the same provider as the main properties, while FILESTREAM
			// needs only the provider's connection; both start with the third constructor argument
			// false.
			ContainmentTarget = new ContainmentProperties(trlDataProvider, ActionType, false);
			ContainmentTarget.ObjectId = PropertiesTarget.ObjectId;

			// A fresh FILESTREAM target on each call discards earlier edits; its values stay at
			// their constructed defaults unless the Alter or CreateLike load below overwrites
			// them.
			FilestreamTarget = new FilestreamProperties(trlDataProvider.Connection, ActionType, false);
			FilestreamTarget.ObjectId = PropertiesTarget.ObjectId;

			// databaseTrl is assigned only for these two action types, so it is non-null exactly
			// when this branch runs.
			if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
			{
				ContainmentTarget.ContainmentStatus = databaseTrl.ContainmentStatus;
				// GetTrl fetches the properties TRL by database name and LoadTrl routes it to
				// OnPropertiesLoaded, which fills languages, trigger, noise-word, cutoff and
				// FILESTREAM values before the originals are cloned.
				LoadTrl(EnumTrls.DatabaseProperties, GetTrl(EnumTrls.DatabaseProperties, iconnection));
			}

			// The originals are cloned only after loading, so they hold the loaded state;
			// GetScript emits a containment or FILESTREAM statement only where target and original
			// differ, or for every value on CreateLike.
			ContainmentOriginal = (ContainmentProperties)ContainmentTarget.CloneDeep();

			FilestreamOriginal = (FilestreamProperties)FilestreamTarget.CloneDeep();
			// DatabaseProperties don't support new DE properties (typically though, we want it anyway)

			BitVector32 bitVector32Aux = new BitVector32((int)this.States);
			// The enum value is used as a bit mask: setting it to false through the BitVector32
			// indexer clears every bit the mask contains and leaves all other state bits as they
			// were.
			bitVector32Aux[(int)EnumStates.SupportsNewDEProperties] = false;
			this.States = (EnumStates)bitVector32Aux.Data;
				
		}

		/// <summary>
		/// Gets the trl for the specified connection.
		/// </summary>
		/// <param name="enumTrls">Trl indicator.</param>
		/// <param name="iconnection">Connection to use.</param>
		/// <returns>Instance of trl.</returns>
		protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
		{
			BaseSqlTrl baseSqlTrl = null;
			// A disposed object yields null instead of querying the connection.
			if (IsDisposed) return baseSqlTrl;
			DatabaseSqlObject.EnumTrls enumTrlsAux = (DatabaseSqlObject.EnumTrls)enumTrls;
			if (enumTrlsAux == EnumTrls.DatabaseProperties)
			{
				// Any other flag value, including None, falls through and returns null.
				baseSqlTrl = DatabasePropertiesTrl.GetTrl(iconnection, PropertiesTarget.ObjectId.ObjectName);
			}
			return baseSqlTrl;
		}
		/// <summary>
		/// Loads iformation to object from specified trl.
		/// </summary>
		/// <param name="enumTrls">Trl identifier.</param>
		/// <param name="baseSqlTrl">The trl.</param>
		protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
		{
			if (IsDisposed) return;
			DatabaseSqlObject.EnumTrls enumTrlsAux = (DatabaseSqlObject.EnumTrls)enumTrls;
			// Other identifiers are ignored; this class defines no other TRL to load.
			if (enumTrlsAux != EnumTrls.DatabaseProperties) return;
			// The cast requires the TRL built by GetTrl for DatabaseProperties; a different TRL
			// type throws here.
			OnPropertiesLoaded((DatabasePropertiesTrl)baseSqlTrl);
		}

		/// <summary>
		/// Fills containment and FILESTREAM information from the loaded database properties trl.
		/// </summary>
		/// <param name="databasePropertiesTrl">Loaded database properties trl.</param>
		private void OnPropertiesLoaded(DatabasePropertiesTrl databasePropertiesTrl)
		{
			ContainmentProperties containmentProperties = ContainmentTarget;

			// A Create, or a database with no stored language id, takes the server's default
			// language from the connection; otherwise the stored id is copied. The full-text
			// language below follows the same rule.
			if (ActionType == EnumActionType.Create || !databasePropertiesTrl.DefaultLanguageId.HasValue)
			{
				containmentProperties.DefaultLanguage = LanguageTrl.GetServerDefaultLanguageTrl(databasePropertiesTrl.Connection);
			}
			else
			{
				containmentProperties.DefaultLanguageId = databasePropertiesTrl.DefaultLanguageId.Value;
			}

			if (ActionType == EnumActionType.Create || !databasePropertiesTrl.DefaultFulltextLanguageId.HasValue)
			{
				containmentProperties.DefaultLanguageFulltext = LanguageTrl.GetServerDefaultLanguageTrl(databasePropertiesTrl.Connection);
			}
			else
			{
				containmentProperties.DefaultLanguageFulltextId = databasePropertiesTrl.DefaultFulltextLanguageId.Value;
			}

			// These two flags are copied unconditionally, so they always reflect the loaded
			// database.
			containmentProperties.NestedTriggersEnabled = databasePropertiesTrl.NestedTriggersEnabled;
			containmentProperties.TransformNoiseWordsEnabled = databasePropertiesTrl.TransformNoiseWordsEnabled;
			// Without a stored cutoff, the value already on the containment target is left
			// unchanged.
			if (databasePropertiesTrl.TwoDigitalYearCutoff.HasValue)
			{
				containmentProperties.TwoDigitalYearCutoff = databasePropertiesTrl.TwoDigitalYearCutoff.Value;
			}

			FilestreamProperties filestreamProperties = FilestreamTarget;
			// FILESTREAM non-transacted settings are taken straight from the loaded TRL and become
			// the original values once cloned.
			filestreamProperties.NonTransactedAccess = databasePropertiesTrl.NonTransactedAccess;
			filestreamProperties.NonTransactedDirectoryName = databasePropertiesTrl.NonTransactedDirectoryName;
		}

		/// <summary>
		/// Builds the database script.
		/// </summary>
		/// <param name="sbScript">Script to populate with mainScript</param>
		public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// Passes null for the extended-properties script; StringBuilder.Append of a null
			// string adds nothing, so no extended properties are scripted through this overload.
			GetScript(this, sbScript, scriptOptions, null);
		}

		/// <summary>
		/// Builds the database script.
		/// </summary>
		/// <param name="sbScript">Script to populate with mainScript</param>
		public void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions, string extPropertiesScript)
		{
			// Lets the caller supply an extended-properties script, which is appended among the
			// option statements after the owner change.
			GetScript(this, sbScript, scriptOptions, extPropertiesScript);
		}

		/// <summary>
		/// Builds the script of the specified database object.
		/// </summary>
		public static void GetScript(DatabaseSqlObject databaseSqlObject, StringBuilder mainScr, ScriptOptions scriptOptions, string extPropertiesScript)
		{
			// A disposed object contributes nothing to the builder.
			if (databaseSqlObject.IsDisposed) return;

			DatabaseProperties databaseProperties = databaseSqlObject.PropertiesTarget;
			ContainmentProperties containmentTarget = databaseSqlObject.ContainmentTarget;
			ContainmentProperties containmentOriginal = databaseSqlObject.ContainmentOriginal;

			// CreateLike forces every option statement out regardless of whether it differs from
			// the initial value, because the new database must copy all settings.
			bool bDbOptionsChanged = databaseSqlObject.ActionType == EnumActionType.CreateLike;
			// Create forces only ANSI_NULLS and QUOTED_IDENTIFIER to be scripted even when
			// unchanged.
			bool bSetContainmentFlagFromClient = databaseSqlObject.ActionType == EnumActionType.Create;

			// Set true only in the Alter branch, where the critical FILESTREAM options are emitted
			// early; it stops them from being emitted a second time in the option section.
			bool bSetFGPropertiesBeforeFilestreamFG = false;
			
			// Collects the option, compatibility, full-text, owner, extended-property and schema
			// statements; the whole buffer is appended to mainScr at the end, so these run after
			// the CREATE or file and filegroup changes.
			StringBuilder checkForEnableFilestream = new StringBuilder();
			
			// Set when compatibility level, full-text or owner statements are added; together with
			// a non-script-page output it causes the USE wrapping near the end.
			bool bChangedSetOption = false;

			// Leaving read-only is scripted first so the following alters can modify the database,
			// while entering read-only is scripted last. Example: initial ReadOnly True, target
			// False produces a SET READ_WRITE at the top.
			if (databaseProperties.ReadOnly != databaseProperties.InitialProperties.ReadOnly &&
				databaseProperties.ReadOnly != EnumBoolTriplicate.True)
			{
				mainScr.AppendLine(GetOptionScript(databaseProperties, "READ_WRITE"));
			}

			// Alter order: existing filegroups made read-write, critical FILESTREAM options, added
			// filegroups, renames, file changes, read-only and default flags, file removals,
			// filegroup removals, collation, containment.
			if (databaseSqlObject.ActionType == EnumActionType.Alter)
			{
				// scripting with filestream transaction access should alter only those filegroups, which are non-filestream
				foreach (FilegroupProperties fileGroup in databaseProperties.FileGroupsAll)
				{
					if (fileGroup.IsReadOnlyChanged)
					{
						if (fileGroup.ObjectState == EnumObjectState.Unchanged || fileGroup.ObjectState == EnumObjectState.Altered)
						{
							// Existing filegroups that become read-write are switched first so
							// that the file changes scripted afterwards can touch their files.
							if (!fileGroup.ReadOnly) // If a FG is about to be made read-write, we need to do this first (STCR 1112314)
							{
								// The name is bracket-enclosed through DoeUtils; GetAlterScript
								// prefixes ALTER DATABASE with the database name and terminates
								// the statement.
								GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} READWRITE", DoeUtils.EncloseInSquareBrackets(fileGroup.Name))).AppendLine();
							}
						}
					}
				}

				SSSqlPlatforms platform = databaseProperties.SSPlatforms;

				if (platform.Is2005OrLater)
				{
					// Snapshot isolation options go before any FILESTREAM filegroup changes on
					// 2005 or later platforms.
					GetCriticalFilestreamOptions(databaseSqlObject, databaseProperties, mainScr);
				}

				// Prevents the option section from repeating the critical FILESTREAM options for
				// this Alter.
				bSetFGPropertiesBeforeFilestreamFG = true;

				foreach (FilegroupProperties fileGroup in databaseProperties.FileGroupsAll)
				{
					if (fileGroup.ObjectState == EnumObjectState.Added)
					{
						// Each newly added filegroup scripts its own ADD clause.
						GetAlterScript(databaseProperties, mainScr, false, fileGroup.GenerateAddScript()).AppendLine();
					}
				}
				foreach (FilegroupProperties fileGroup in databaseProperties.FileGroupsAll)
				{
					// Renames go from the original name in InitProp to the current one; added
					// filegroups are skipped because they were already created under their current
					// name.
					if (fileGroup.IsNameChanged && fileGroup.ObjectState != EnumObjectState.Added)
					{
						GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} NAME = {1}", DoeUtils.EncloseInSquareBrackets(fileGroup.InitProp.Name), DoeUtils.EncloseInSquareBrackets(fileGroup.Name))).AppendLine();
					}
				}

				foreach (FileProperties file in databaseProperties.Files)
				{
					// Each file decides its own script for the action type; an empty or null
					// result means that file needs no statement.
					string text = file.GenerateScript(databaseProperties.ActionType);
					if (!String.IsNullOrEmpty(text))
					{
						GetAlterScript(databaseProperties, mainScr, false, text).AppendLine();
					}	
				}
				
				foreach (FilegroupProperties fileGroup in databaseProperties.FileGroupsAll)
				{
					if(fileGroup.IsReadOnlyChanged)
					{
						// Skips the existing filegroups already made read-write in the first loop;
						// everything else with a changed flag gets READONLY or READWRITE here.
						if((fileGroup.ObjectState == EnumObjectState.Unchanged || fileGroup.ObjectState == EnumObjectState.Altered) && fileGroup.ReadOnly == false)
							continue;
						GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} {1}", DoeUtils.EncloseInSquareBrackets(fileGroup.Name), fileGroup.ReadOnly ? "READONLY" : "READWRITE")).AppendLine();
					}

					// Because && binds tighter than ||, either a non-FILESTREAM default whose
					// default flag changed, or a FILESTREAM default whose original name differs
					// from the original default FILESTREAM filegroup, is marked DEFAULT.
					if (fileGroup.Default && !fileGroup.Filestream && fileGroup.IsDefaultChanged || 
						fileGroup.Default && fileGroup.Filestream && fileGroup.InitProp.Name != databaseProperties.OriginalDefaultFilestreamFg)
					{
						GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} DEFAULT", DoeUtils.EncloseInSquareBrackets(fileGroup.Name))).AppendLine();
					}
				}
				
				// Deleted files are found in the initial file list, and their original logical
				// names are used in REMOVE FILE.
				foreach (FileProperties fileProperties in databaseProperties.InitialProperties.Files)
				{
					if (fileProperties.ObjectState == EnumObjectState.Deleted)
					{
						GetAlterScript(databaseProperties, mainScr, false, String.Format("REMOVE FILE {0}", DoeUtils.EncloseInSquareBrackets(fileProperties.InitProps.LogicalName))).AppendLine();
					}
				}
				
				// Holds the removal of the original default FILESTREAM filegroup so it can be
				// emitted after all other filegroup removals.
				string changeDefaultScript = string.Empty;

				StringBuilder fgScript = null;
				foreach (FilegroupProperties fileGroup in databaseProperties.InitialProperties.FileGroupsAll)
				{
					if (fileGroup.ObjectState == EnumObjectState.Deleted)
					{
						// Each removal is built in its own builder so it can be appended at once
						// or held back.
						fgScript = new StringBuilder(64);
						GetAlterScript(databaseProperties, fgScript, false, String.Format("REMOVE FILEGROUP {0}", DoeUtils.EncloseInSquareBrackets(fileGroup.InitProp.Name)));
						string temp = fgScript.ToString();
						// Only the filegroup whose original name matches the original default
						// FILESTREAM filegroup is deferred.
						if (fileGroup.InitProp.Name == databaseProperties.OriginalDefaultFilestreamFg)
						{
							changeDefaultScript = temp;
						}
						else
						{
							mainScr.AppendLine(temp);
						}
					}
				}
				// The deferred removal runs after every other REMOVE FILEGROUP statement and
				// before the collation and containment changes.
				if (!string.IsNullOrEmpty(changeDefaultScript)) //This should be always the last command in original connection script
				{
					mainScr.AppendLine(changeDefaultScript);
				}

				// Collation is scripted only when it changed and collation scripting is enabled in
				// the options.
				if (databaseProperties.InitialProperties.Collation != databaseProperties.Collation && databaseProperties.ScriptOptions.ScriptCollationEnabled)
				{
					GetAlterScript(databaseProperties, mainScr, false, ConstStrings.SqlKeyWord_COLLATE, databaseProperties.Collation).AppendLine();
				}

				// Containment is scripted with an assignment, giving the form SET CONTAINMENT =
				// value.
				if (containmentOriginal.ContainmentStatus != containmentTarget.ContainmentStatus)
				{
					GetOptionScript(databaseProperties, mainScr, ConstStrings.SqlKeyWord_CONTAINMENT, containmentTarget.ContainmentStatus.GetScriptString(), true).AppendLine();
				}
				
			}
			else
			{
				// Create and CreateLike path; with existence checking on, the CREATE statement is
				// wrapped in IF NOT EXISTS … BEGIN … END; using the clause built from the database
				// TRL.
				if (databaseProperties.ScriptOptions.CheckForExistenceEnabled)
				{
					mainScr.Append("IF NOT EXISTS ");
					mainScr.AppendLine(ScriptUtils.GetIfExistsClause(databaseProperties.Trl));
					mainScr.AppendLine("BEGIN");
				}
				
				// The CREATE DATABASE header is followed by an optional CONTAINMENT clause and
				// then ON with the data files.
				mainScr.Append(ConstStrings.SqlKeyWord_CREATE).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_DATABASE);
				mainScr.Append(ConstStrings.SqlDelimiter_Blank).AppendLine(DoeUtils.EncloseInSquareBrackets(databaseProperties.DatabaseName));
				// The containment clause is omitted for NONE.
				if (containmentTarget.ContainmentStatus != EnumDatabaseContainmentStatus.NONE)
				{
					mainScr.Append(ConstStrings.SqlKeyWord_CONTAINMENT).Append(ConstStrings.SqlDelimiter_Blank);
					mainScr.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
					mainScr.AppendLine(AttributeUtils.GetScriptString(containmentTarget.ContainmentStatus));
				}
				mainScr.AppendLine(ConstStrings.SqlKeyWord_ON);
				// A sorted copy leaves the order of databaseProperties.Files unchanged;
				// SortInFGOrder puts primary files first, so PRIMARY heads the ON list.
				List<FileProperties> filesCopy = new List<FileProperties>(databaseProperties.Files);
				filesCopy.Sort(databaseSqlObject.SortInFGOrder);
				string filegroupName = null;
				bool fileExists = false;
				// Data files come first, separated by commas and newlines. A filegroup header is
				// written whenever the filegroup name changes between consecutive files, so files
				// of one filegroup must be adjacent in the sorted copy.
				foreach (FileProperties file in filesCopy)
				{
					if (file.Type != EnumDatabaseFileType.Log)
					{
						// fileExists is false only before the first data file, so no comma
						// precedes the first file.
						if (fileExists)
						{
							mainScr.Append(",");
							mainScr.Append(Environment.NewLine);
						}
						
						// Snapshots get no filegroup headers; each file is listed directly.
						if (!databaseProperties.IsSnapshot && filegroupName != file.Filegroup.Name)
						{
							filegroupName = file.Filegroup.Name;
							// The primary filegroup is recognised by comparing ToString results,
							// and it is written as PRIMARY instead of FILEGROUP [name].
							if (file.Filegroup.ToString() == databaseProperties.PrimaryFilegroup.ToString())
							{
								mainScr.AppendLine("PRIMARY");
							}
							else
							{
								mainScr.AppendFormat("FILEGROUP {0}{1}", DoeUtils.EncloseInSquareBrackets(filegroupName), file.Filegroup.Filestream ? " CONTAINS FILESTREAM" : string.Empty);
								mainScr.AppendLine();
							}
						}
						mainScr.Append(file.GenerateScript(databaseSqlObject.ActionType));
						fileExists = true;
					}
				}
				
				// The LOG ON section is built separately so it can be dropped when no log file
				// exists; snapshots never get it.
				if (!databaseProperties.IsSnapshot)
				{
					StringBuilder logFilesScript = new StringBuilder();
					logFilesScript.AppendLine();
					logFilesScript.AppendLine("LOG ON");
					// The length after the header is the baseline; the section is appended only if
					// log files added text past it.
					int lenBeforeLogFile = logFilesScript.Length;

					fileExists = false;
					foreach (FileProperties file in filesCopy)
					{
						if (file.Type == EnumDatabaseFileType.Log)
						{
							if (fileExists)
							{
								logFilesScript.Append(",");
								logFilesScript.Append(Environment.NewLine);
							}
							logFilesScript.Append(file.GenerateScript(databaseSqlObject.ActionType));
							fileExists = true;
						}
					}
					if (logFilesScript.Length > lenBeforeLogFile)
					{
						mainScr.Append(logFilesScript);
					}
				}
				// A snapshot ends with AS SNAPSHOT OF followed by the bracketed Owner value and
				// takes no COLLATE clause.
				if (databaseProperties.IsSnapshot)
				{
					mainScr.AppendLine().Append("AS SNAPSHOT OF ").Append(DoeUtils.EncloseInSquareBrackets(databaseProperties.Owner));
				}
				else if (!string.IsNullOrEmpty(databaseProperties.Collation) && databaseProperties.InitialProperties.Collation != databaseProperties.Collation && databaseProperties.ScriptOptions.ScriptCollationEnabled)
				{
					// COLLATE is added only for a non-empty collation that differs from the
					// initial one and only when collation scripting is enabled.
					mainScr.AppendLine().Append(String.Format("COLLATE {0}", databaseProperties.Collation));
				}

				// The terminating semicolon and newline follow the script options.
				ScriptUtils.AppendSemicolumn(mainScr, databaseProperties.ScriptOptions).AppendLine();

				if (databaseProperties.ScriptOptions.CheckForExistenceEnabled)
				{
					mainScr.AppendLine("END;");
				}
				
				// The separator comes after the CREATE so the following ALTER statements run in a
				// separate batch.
				ScriptUtils.AppendGoCommand(mainScr, databaseProperties.ScriptOptions);
				
				if (!databaseProperties.IsSnapshot)
				{
					// Filegroups are declared inside CREATE only through their files, so a
					// filegroup with no files must be added afterwards with ADD FILEGROUP.
					foreach (FilegroupProperties filegroup in databaseProperties.FileGroupsAll)
					{
						if (filegroup.FilesCount == 0)
						{
							GetAlterScript(databaseProperties, mainScr, false, String.Format("ADD FILEGROUP {0}{1}", DoeUtils.EncloseInSquareBrackets(filegroup.Name), filegroup.Filestream ? " CONTAINS FILESTREAM" : string.Empty)).AppendLine();
						}
					}
					
					// Default filegroups are touched only when the primary filegroup is not the
					// default, or when FILESTREAM is enabled and the primary FILESTREAM filegroup
					// exists but is not the default.
					if (!databaseProperties.PrimaryFilegroup.Default || (databaseProperties.FileStreamEnabled && databaseProperties.PrimaryFilegroupForFileStream != null && !databaseProperties.PrimaryFilegroupForFileStream.Default))
					{
						foreach (FilegroupProperties fg in databaseProperties.FileGroupsAll)
						{
							if (fg.Default)
							{
								// A non-FILESTREAM default is marked when the primary is not
								// default; a FILESTREAM default is marked under the FILESTREAM
								// condition above.
								if (!fg.Filestream && !databaseProperties.PrimaryFilegroup.Default ||
									(databaseProperties.FileStreamEnabled && fg.Filestream && databaseProperties.PrimaryFilegroupForFileStream != null && !databaseProperties.PrimaryFilegroupForFileStream.Default))
								{
									GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} DEFAULT", DoeUtils.EncloseInSquareBrackets(fg.Name))).AppendLine();
								}
							}
						}
					}
					// Read-only filegroups are switched last, after files and defaults are in
					// place.
					foreach (FilegroupProperties fg in databaseProperties.FileGroupsAll)
					{
						if (fg.ReadOnly)
						{
							GetAlterScript(databaseProperties, mainScr, false, String.Format("MODIFY FILEGROUP {0} READONLY", DoeUtils.EncloseInSquareBrackets(fg.Name))).AppendLine();
						}
					}
				}
			}

			// Database properties are changed if this is a new database, otherwise database properties are changed when
			// the database is altered only.
			if (!databaseProperties.IsSnapshot)
			{
				// From here each option is written to the option buffer when it differs from its
				// initial value; on CreateLike most of them are written even when unchanged.
				if (databaseProperties.InitialProperties.CompatibilityLevel != databaseProperties.CompatibilityLevel)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;
					// On 2008 or later the level is set with SET COMPATIBILITY_LEVEL =; earlier
					// platforms call sp_dbcmptlevel, with quotes in the database name doubled.
					if (platform.Is2008OrLater)
					{
						GetOptionScript(databaseProperties, checkForEnableFilestream, "COMPATIBILITY_LEVEL", databaseProperties.CompatibilityLevel.GetScriptString(), true).AppendLine();
					}
					else
					{
						checkForEnableFilestream.AppendLine(String.Format("EXEC {0}.sp_dbcmptlevel @dbname=N'{1}', @new_cmptlevel={2};",
							ScriptUtils.SysOrDbo(databaseProperties.Trl),
							DoeUtils.DuplicateQuotas(databaseProperties.DatabaseName),
							databaseProperties.CompatibilityLevel.GetScriptString()));
					}
					ScriptUtils.AppendGoCommand(checkForEnableFilestream, databaseProperties.ScriptOptions);
					bChangedSetOption = true;
				}

				// Full-text is also scripted on every CreateLike for the script page, even when
				// unchanged.
				if (databaseProperties.InitialProperties.UseFullTextIndexes !=
				    databaseProperties.UseFullTextIndexes || (databaseSqlObject.ActionType == EnumActionType.CreateLike && databaseProperties.ScriptOptions.ScriptForScriptPage))
				{
					checkForEnableFilestream.AppendLine("IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))");
					checkForEnableFilestream.AppendLine("BEGIN");
					// Only True enables full-text; False and any third value both produce disable.
					checkForEnableFilestream.AppendLine(String.Format("EXEC [{0}].[sp_fulltext_database] @action = '{1}'", ScriptUtils.SysOrDbo(databaseProperties.Trl), databaseProperties.UseFullTextIndexes == EnumBoolTriplicate.True ? "enable" : "disable"));
					checkForEnableFilestream.AppendLine("END;");
					ScriptUtils.AppendGoCommand(checkForEnableFilestream, databaseProperties.ScriptOptions);
					bChangedSetOption = true;
				}

				// The EnumBoolTriplicate overload writes ON only for True and OFF otherwise, so an
				// undetermined value is scripted as OFF.
				if (databaseProperties.AnsiNullsDefault != databaseProperties.InitialProperties.AnsiNullsDefault || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "ANSI_NULL_DEFAULT", databaseProperties.AnsiNullsDefault));
				}
				// ANSI_NULLS and QUOTED_IDENTIFIER are the two options also forced on a plain
				// Create.
				if (databaseProperties.AnsiNullsEnabled != databaseProperties.InitialProperties.AnsiNullsEnabled || bDbOptionsChanged || bSetContainmentFlagFromClient)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "ANSI_NULLS", databaseProperties.AnsiNullsEnabled));
				}
				if (databaseProperties.AnsiPadding != databaseProperties.InitialProperties.AnsiPadding || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "ANSI_PADDING", databaseProperties.AnsiPadding));
				}
				if (databaseProperties.AnsiWarning != databaseProperties.InitialProperties.AnsiWarning || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "ANSI_WARNINGS", databaseProperties.AnsiWarning));
				}
				if (databaseProperties.ArithAbort != databaseProperties.InitialProperties.ArithAbort || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "ARITHABORT", databaseProperties.ArithAbort));
				}
				if (databaseProperties.AutoClose != databaseProperties.InitialProperties.AutoClose || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "AUTO_CLOSE", databaseProperties.AutoClose));
				}
				if (databaseProperties.AutoCreateStatistics != databaseProperties.InitialProperties.AutoCreateStatistics || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "AUTO_CREATE_STATISTICS", databaseProperties.AutoCreateStatistics));
				}
				if (databaseProperties.AutoShrink != databaseProperties.InitialProperties.AutoShrink || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "AUTO_SHRINK", databaseProperties.AutoShrink));
				}
				if (databaseProperties.AutoUpdateStatistics != databaseProperties.InitialProperties.AutoUpdateStatistics || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "AUTO_UPDATE_STATISTICS", databaseProperties.AutoUpdateStatistics));
				}
				if (databaseProperties.CloseCursorOnCommit != databaseProperties.InitialProperties.CloseCursorOnCommit || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "CURSOR_CLOSE_ON_COMMIT", databaseProperties.CloseCursorOnCommit));
				}
				if (databaseProperties.DefaultCursor != databaseProperties.InitialProperties.DefaultCursor || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "CURSOR_DEFAULT", databaseProperties.DefaultCursor.GetScriptString()));
				}
				if (databaseProperties.ConcatNullYields != databaseProperties.InitialProperties.ConcatNullYields || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "CONCAT_NULL_YIELDS_NULL", databaseProperties.ConcatNullYields));
				}
				if (databaseProperties.NumericRoundAbort != databaseProperties.InitialProperties.NumericRoundAbort || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "NUMERIC_ROUNDABORT", databaseProperties.NumericRoundAbort));
				}
				// in SQL Server 2005 QUOTED_IDENTIFIER is ON and cannot be changed.
				if (databaseProperties.UseQuotedIdentifiers != databaseProperties.InitialProperties.UseQuotedIdentifiers || bDbOptionsChanged || bSetContainmentFlagFromClient)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "QUOTED_IDENTIFIER", databaseProperties.UseQuotedIdentifiers));
				}
				if (databaseProperties.UseRecursiveTriggers != databaseProperties.InitialProperties.UseRecursiveTriggers || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "RECURSIVE_TRIGGERS", databaseProperties.UseRecursiveTriggers));
				}

				// The service broker state's script string is the entire option text, so no option
				// name is prefixed.
				if (databaseProperties.ServiceBrokerState != databaseProperties.InitialProperties.ServiceBrokerState || bDbOptionsChanged)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;
					
					if(platform.Is2005OrLater)
					{
						// Written only on 2005 or later platforms; on earlier ones a change is
						// silently not scripted.
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, databaseProperties.ServiceBrokerState.GetScriptString()));
					}
				}

				// Like the other 2005-only options, this one needs both a change or CreateLike and
				// a 2005 or later platform.
				if (databaseProperties.AutoUpdateStatisticsAsync != databaseProperties.InitialProperties.AutoUpdateStatisticsAsync || bDbOptionsChanged)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;

					if (platform.Is2005OrLater)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "AUTO_UPDATE_STATISTICS_ASYNC", databaseProperties.AutoUpdateStatisticsAsync));
					}
				}

				if (databaseProperties.DateCorrelationOptimization != databaseProperties.InitialProperties.DateCorrelationOptimization || bDbOptionsChanged)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;

					if (platform.Is2005OrLater)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "DATE_CORRELATION_OPTIMIZATION", databaseProperties.DateCorrelationOptimization));
					}
				}

				// Reused for the Trustworthy, critical FILESTREAM, and 2012 checks below.
				SSSqlPlatforms platforms = databaseProperties.SSPlatforms;

				if (platforms.Is2005OrLater)
				{
					if (databaseProperties.Trustworthy != databaseProperties.InitialProperties.Trustworthy || bDbOptionsChanged)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "TRUSTWORTHY", databaseProperties.Trustworthy));
					}
				}

				// FILESTREAM options
				if (platforms.Is2005OrLater && !bSetFGPropertiesBeforeFilestreamFG)
				{
					// Reached only on Create or CreateLike, since Alter already emitted these
					// options near the start of the script.
					GetCriticalFilestreamOptions(databaseSqlObject, databaseProperties, checkForEnableFilestream);
				}

				// The parameterization value is scripted through its script string after the
				// option name.
				if (databaseProperties.Parameterization != databaseProperties.InitialProperties.Parameterization || bDbOptionsChanged)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;
					
					if(platform.Is2005OrLater)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "PARAMETERIZATION", databaseProperties.Parameterization.GetScriptString()));
					}
				}

				if (databaseProperties.RecoveryType != databaseProperties.InitialProperties.RecoveryType || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "RECOVERY", databaseProperties.RecoveryType.GetScriptString()));
				}

				// Precedence makes this (changed and >= 0) or (CreateLike and > 0). Example:
				// initial 0 and target 60 gives SET TARGET_RECOVERY_TIME = 60 SECONDS; a negative
				// value is never scripted, and neither is 0 on an unchanged CreateLike.
				if (databaseProperties.RecoveryTime != databaseProperties.InitialProperties.RecoveryTime && databaseProperties.RecoveryTime >= 0 || bDbOptionsChanged && databaseProperties.RecoveryTime > 0)
				{
					GetOptionScript(databaseProperties, checkForEnableFilestream, "TARGET_RECOVERY_TIME", "= " + databaseProperties.RecoveryTime + " SECONDS", false).AppendLine();
				}
				// The restrict-access script string is the whole option, like the service broker
				// state.
				if (databaseProperties.RestrictAccess != databaseProperties.InitialProperties.RestrictAccess || bDbOptionsChanged)
				{
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, databaseProperties.RestrictAccess.GetScriptString()));
				}
				// Page verification is scripted as PAGE_VERIFY on 2005 or later platforms, and as
				// a TORN_PAGE_DETECTION ON or OFF switch before that.
				if (databaseProperties.PageVerifyType != databaseProperties.InitialProperties.PageVerifyType || bDbOptionsChanged)
				{
					SSSqlPlatforms platform = databaseProperties.SSPlatforms;
					if(platform.Is2005OrLater)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "PAGE_VERIFY", databaseProperties.PageVerifyType.GetScriptString()));
					}
					else
					{
						// Any type other than TORN_PAGE_DETECTION produces OFF on older platforms.
						GetOptionScript(databaseProperties, checkForEnableFilestream, "TORN_PAGE_DETECTION", databaseProperties.PageVerifyType == EnumDatabasePageVerifyType.TORN_PAGE_DETECTION, false).AppendLine();
					}
				}

				SSSqlPlatforms platform2 = databaseProperties.SSPlatforms;
			
				if(platform2.Is2005OrLater)
				{
					if (databaseProperties.DbOwnershipChaining != databaseProperties.InitialProperties.DbOwnershipChaining || bDbOptionsChanged)
					{
						checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "DB_CHAINING", databaseProperties.DbOwnershipChaining));
					}
				}
				
				// Containment-related options and FILESTREAM non-transacted settings are scripted
				// only on 2012 or later platforms.
				if (platforms.Is2012OrLater)
				{
					// The language, trigger, noise-word and cutoff options are scripted only for a
					// contained database and are compared with the originals cloned at load.
					if (containmentTarget.ContainmentStatus != EnumDatabaseContainmentStatus.NONE)
					{
						if (containmentTarget.DefaultLanguageName != containmentOriginal.DefaultLanguageName || bDbOptionsChanged)
						{
							GetOptionScript(databaseProperties, checkForEnableFilestream, "DEFAULT_LANGUAGE", DoeUtils.EncloseInSquareBrackets(containmentTarget.DefaultLanguageName), true).AppendLine();
						}
						if (containmentTarget.DefaultLanguageFulltextName != containmentOriginal.DefaultLanguageFulltextName || bDbOptionsChanged)
						{
							GetOptionScript(databaseProperties, checkForEnableFilestream, "DEFAULT_FULLTEXT_LANGUAGE", DoeUtils.EncloseInSquareBrackets(containmentTarget.DefaultLanguageFulltextName), true).AppendLine();
						}
						
						if (containmentTarget.NestedTriggersEnabled != containmentOriginal.NestedTriggersEnabled || bDbOptionsChanged)
						{
							GetOptionScript(databaseProperties, checkForEnableFilestream, "NESTED_TRIGGERS", containmentTarget.NestedTriggersEnabled, true).AppendLine();
						}
						if (containmentTarget.TransformNoiseWordsEnabled != containmentOriginal.TransformNoiseWordsEnabled || bDbOptionsChanged)
						{
							GetOptionScript(databaseProperties, checkForEnableFilestream, "TRANSFORM_NOISE_WORDS", containmentTarget.TransformNoiseWordsEnabled, true).AppendLine();
						}
						// Invariant culture keeps the year digits free of culture-specific
						// formatting.
						if (containmentTarget.TwoDigitalYearCutoff != containmentOriginal.TwoDigitalYearCutoff || bDbOptionsChanged)
						{
							GetOptionScript(databaseProperties, checkForEnableFilestream, "TWO_DIGIT_YEAR_CUTOFF", containmentTarget.TwoDigitalYearCutoff.ToString(CultureInfo.InvariantCulture), true).AppendLine();
						}
					}
					// The FILESTREAM originals were cloned right after loading, so differences
					// here are the user's edits.
					FilestreamProperties filestreamTarget = databaseSqlObject.FilestreamTarget;
					FilestreamProperties filestreamOriginal = databaseSqlObject.FilestreamOriginal;

					// A directory name is scripted only while non-transacted access is not Off,
					// and only if the name is non-empty.
					if (filestreamTarget.NonTransactedAccess != EnumNonTransactedAccess.Off)
					{
						if (filestreamTarget.NonTransactedDirectoryName != filestreamOriginal.NonTransactedDirectoryName || bDbOptionsChanged)
						{
							if (!String.IsNullOrEmpty(filestreamTarget.NonTransactedDirectoryName))
							{
								// The value is turned into a script string literal, and the option
								// is placed inside parentheses after SET FILESTREAM by
								// GetOptionScriptFilestream.
								GetOptionScriptFilestream(databaseProperties, checkForEnableFilestream, "DIRECTORY_NAME", DoeUtils.EncloseInScriptString(filestreamTarget.NonTransactedDirectoryName)).AppendLine();
							}
						}
					}
					// The access change is written after the directory name, so the directory is
					// set before access is switched.
					if (filestreamTarget.NonTransactedAccess != filestreamOriginal.NonTransactedAccess || bDbOptionsChanged)
					{
						GetOptionScriptFilestream(databaseProperties, checkForEnableFilestream, "NON_TRANSACTED_ACCESS", filestreamTarget.NonTransactedAccess.GetScriptString()).AppendLine();
					}
				}

				// Owner changes use sp_changedbowner with @map = false and quotes in the login
				// name doubled.
				if (IsNeedChangeOwner(databaseSqlObject, databaseProperties))
				{
					// For the script page a USE of the new database plus a batch separator
					// precedes the owner change.
					if (databaseProperties.ScriptOptions.ScriptForScriptPage)
					{
						checkForEnableFilestream.AppendFormat("USE {0};", ScriptUtils.EncloseInSquareBrackets(databaseProperties.DatabaseName));
						checkForEnableFilestream.AppendLine();
						ScriptUtils.AppendGoCommand(checkForEnableFilestream, databaseProperties.ScriptOptions);
					}
					checkForEnableFilestream.AppendLine(string.Format("EXEC {0}.sp_changedbowner @loginame = N'{1}', @map = false;", 
						ScriptUtils.SysOrDbo(databaseProperties.Trl), DoeUtils.DuplicateQuotas(databaseProperties.Owner)));
					ScriptUtils.AppendGoCommand(checkForEnableFilestream, databaseProperties.ScriptOptions);
					bChangedSetOption = true;
				}

				// Filegroup extended properties are collected apart from the option buffer and
				// later appended straight to mainScr.
				StringBuilder fgExtPropertiesScript = new StringBuilder();
				string temp = null;
				foreach (FilegroupProperties filegroup in databaseProperties.FileGroupsAll)
				{
					filegroup.ExtendedProperties.ObjInfo = ExtendedPropsObjectInfo.GetFilegroupInfo(databaseProperties.DatabaseName, filegroup.Name);
					// Each filegroup gets its own deep copy of the options, with existence
					// checking forced on whenever the output is not for the script page.
					var so = databaseProperties.ScriptOptions.CloneDeep();
					so.CheckForExistenceEnabled = so.CheckForExistenceEnabled || !so.ScriptForScriptPage;
					filegroup.ScriptOptions = so;
					filegroup.ExtendedProperties.ObjInfo.ScriptOptions = so;
					temp = filegroup.ExtendedProperties.GenerateScript(false);
					// Object info and options are assigned to every filegroup, but the generated
					// text is kept only when extended properties are enabled.
					if (!String.IsNullOrEmpty(temp) && databaseProperties.ScriptOptions.ExtendedPropertiesEnabled)
					{
						fgExtPropertiesScript.AppendLine(temp);
					}
				}
				// The USE and batch separator are emitted only when some filegroup produced
				// extended-property text; this text lands in mainScr before the option buffer is
				// appended.
				if (!string.IsNullOrEmpty(fgExtPropertiesScript.ToString()))
				{
					mainScr.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(databaseProperties.DatabaseName));
					ScriptUtils.AppendGo(mainScr, databaseProperties.ScriptOptions).AppendLine().Append(fgExtPropertiesScript);
				}
				// The caller's extended-properties script follows the owner change; a null value
				// adds nothing.
				checkForEnableFilestream.Append(extPropertiesScript);

				// The schema script concatenates the Source of every non-system schema in the
				// database.
				if (databaseProperties.ScriptOptions.ScriptSchemasEnabled)
				{
					string schemaScript = string.Empty;
					SchemaListTrl schemaListTrl = SchemaListTrl.GetSchemaListTrl(databaseProperties.Trl.Connection, databaseProperties.DatabaseName);
					foreach (ITrl trl in schemaListTrl.GetTrls())
					{
						SchemaTrl schema = (SchemaTrl)trl;
						// System schemas are skipped.
						if (!schema.SystemObject)
						{
							schemaScript += schema.Source;
						}
					}
					checkForEnableFilestream.Append(schemaScript);
				}

				// in SQL Server 2005 READ_ONLY option is persistent
				if (databaseProperties.ReadOnly != databaseProperties.InitialProperties.ReadOnly &&
					databaseProperties.ReadOnly == EnumBoolTriplicate.True)
				{
					// Entering read-only comes after all other options so that none of them is
					// blocked by it.
					checkForEnableFilestream.AppendLine(GetOptionScript(databaseProperties, "READ_ONLY"));
				}
				// For script output outside the script page, mainScr switches to the database
				// before the option buffer runs, and the buffer ends by switching back to master.
				if (bChangedSetOption && !databaseProperties.ScriptOptions.ScriptForScriptPage)
				{
					mainScr.AppendLine(String.Format("USE {0};", DoeUtils.EncloseInSquareBrackets(databaseProperties.DatabaseName)));
					ScriptUtils.AppendGoCommand(mainScr, databaseProperties.ScriptOptions);
					checkForEnableFilestream.AppendLine("USE master;");
					ScriptUtils.AppendGoCommand(checkForEnableFilestream, databaseProperties.ScriptOptions);
				}
			}
			// The option buffer always comes last, after the CREATE or the file and filegroup
			// changes and any filegroup extended properties.
			mainScr.Append(checkForEnableFilestream.ToString());
		}

		/// <summary>
		/// FILESTREAM options which have to be applied before changing FILESTREAM filegroups.
		/// </summary>
		private static StringBuilder GetCriticalFilestreamOptions(DatabaseSqlObject databaseSqlObject, DatabaseProperties databaseProperties, StringBuilder scr)
		{
			// Both options are written on a change or on any CreateLike; callers decide whether
			// the statements land early in an Alter or in the option section otherwise.
			if (databaseProperties.SnapshotIsolation != databaseProperties.InitialProperties.SnapshotIsolation || databaseSqlObject.ActionType == EnumActionType.CreateLike)
			{
				// ON only for Allowed; every other isolation value scripts OFF.
				GetOptionScript(databaseProperties, scr, "ALLOW_SNAPSHOT_ISOLATION", databaseProperties.SnapshotIsolation == EnumShapshotIsolation.Allowed, false).AppendLine();
			}
			if (databaseProperties.SnapshotReadCommitted != databaseProperties.InitialProperties.SnapshotReadCommitted || databaseSqlObject.ActionType == EnumActionType.CreateLike)
			{
				// The bool overload maps true to ON and false to OFF, without an assignment sign.
				GetOptionScript(databaseProperties, scr, "READ_COMMITTED_SNAPSHOT", databaseProperties.SnapshotReadCommitted, false).AppendLine();
			}
			return scr;
		}

		/// <summary>Builds script for database alter property in form "SET optionName value".</summary>
		/// <param name="databaseProperties">Database properties model.</param>
		/// <param name="optionName">Property name.</param>
		/// <param name="value">Property value.</param>
		/// <returns>Option script.</returns>
		private static string GetOptionScript(DatabaseProperties databaseProperties, string optionName, EnumBoolTriplicate value)
		{
			// Converts the triplicate to bool first, True becomes ON, and anything else becomes
			// OFF, then returns the statement as a string.
			StringBuilder scr = new StringBuilder(64);
			GetOptionScript(databaseProperties, scr, optionName, value == EnumBoolTriplicate.True, false);
			return scr.ToString();
		}

		/// <summary>Builds script for database alter property in form "SET optionName value".</summary>
		/// <param name="databaseProperties">Database properties model.</param>
		/// <param name="sb">Script so far.</param>
		/// <param name="optionName">Property name.</param>
		/// <param name="value">Property value.</param>
		/// <param name="bUseAssignment">Use '=' character between property name and value.</param>
		/// <returns>Option script appended to scr.</returns>
		private static StringBuilder GetOptionScript(DatabaseProperties databaseProperties, StringBuilder sb, string optionName, bool value, bool bUseAssignment)
		{
			// Only the ON and OFF keywords are chosen here; statement shape comes from the string
			// overload.
			return GetOptionScript(databaseProperties, sb, optionName, value ? ConstStrings.SqlKeyWord_ON : ConstStrings.SqlKeyWord_OFF, bUseAssignment);
		}

		/// <summary>Builds script for database alter property in form "SET optionName value".</summary>
		/// <param name="databaseProperties">Database properties model.</param>
		/// <param name="sb">Script so far.</param>
		/// <param name="optionName">Property name.</param>
		/// <param name="value">Property value.</param>
		/// <param name="bUseAssignment">Use '=' character between property name and value.</param>
		/// <returns>Option script appended to scr.</returns>
		private static StringBuilder GetOptionScript(DatabaseProperties databaseProperties, StringBuilder sb, string optionName, string value, bool bUseAssignment)
		{
			// With an assignment the parts become SET name = value; without it they become SET
			// name value.
			if (bUseAssignment)
			{
				GetAlterScript(databaseProperties, sb, false, ConstStrings.SqlKeyWord_SET, optionName, ConstStrings.SqlDelimiter_Assignment, value);
			}
			else
			{
				GetAlterScript(databaseProperties, sb, false, ConstStrings.SqlKeyWord_SET, optionName, value);
			}
			return sb;
		}
		
		/// <summary>Builds script for database alter property in form "SET optionName value".</summary>
		/// <param name="databaseProperties">Database properties model.</param>
		/// <param name="optionName">Property name.</param>
		/// <param name="value">Property value.</param>
		/// <returns>Option script.</returns>
		private static string GetOptionScript(DatabaseProperties databaseProperties, string optionName, string value)
		{
			// Joins name and value into a single part, for example for CURSOR_DEFAULT, so
			// GetAlterScript adds no extra separator between them.
			return GetOptionScript(databaseProperties, optionName + ConstStrings.SqlDelimiter_Blank + value);
		}

		/// <summary>Builds script for database alter property in form "SET optionName".</summary>
		/// <param name="databaseProperties">Database properties model.</param>
		/// <param name="optionName">Property name.</param>
		/// <returns>Option script.</returns>
		private static string GetOptionScript(DatabaseProperties databaseProperties, string optionName)
		{
			// The whole SET text is one part; used for READ_WRITE, READ_ONLY, and options whose
			// script string already contains the value.
			StringBuilder scr = new StringBuilder(64);
			GetAlterScript(databaseProperties, scr, false, ConstStrings.SqlKeyWord_SET + ConstStrings.SqlDelimiter_Blank + optionName);
			return scr.ToString();
		}
		
		/// <summary>
		/// Builds script for altering database (in form "ALTER DATABASE <database name> modifyText")
		/// </summary>
		/// <param name="sb">Script so far.</param>
		/// <param name="modifyText">Text which defines change.</param>
		/// <returns>Alter script appended to sb.</returns>
		private static StringBuilder GetAlterScript(DatabaseProperties databaseProperties, StringBuilder sb, bool bParenthesizeExcludeTwoFirstParams, params string[] modifyText)
		{
			// Every statement starts with ALTER DATABASE and the bracket-enclosed database name;
			// each part is preceded by SqlDelimiter_Blank.
			sb.Append(ConstStrings.SqlKeyWord_ALTER).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_DATABASE);
			sb.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInSquareBrackets(databaseProperties.DatabaseName));
			for (int i = 0; i < modifyText.Length; i++)
			{
				sb.Append(ConstStrings.SqlDelimiter_Blank);
				// When parenthesising, the opening delimiter goes before the third part, so the
				// first two parts stay outside the parentheses.
				if (bParenthesizeExcludeTwoFirstParams && i == 2) sb.Append(ConstStrings.SqlDelimiter_RoundOpen);
				sb.Append(modifyText[i]);
			}
			// The closing delimiter is added only when a third part exists, matching the opening
			// added in the loop.
			if (bParenthesizeExcludeTwoFirstParams && modifyText.Length > 2) sb.Append(ConstStrings.SqlDelimiter_RoundClose);
			// Each statement is terminated and separated according to the script options, so
			// callers only append newlines.
			ScriptUtils.AppendSemicolumnAndGo(sb, databaseProperties.ScriptOptions);
			return sb;
		}

		private static StringBuilder GetOptionScriptFilestream(DatabaseProperties databaseProperties, StringBuilder sb, string optionName, string value)
		{
			// Five parts with parentheses enabled yield SET FILESTREAM (name = value), where name
			// and value are the last three parts inside the parentheses.
			GetAlterScript(databaseProperties, sb, true, ConstStrings.SqlKeyWord_SET, ConstStrings.SqlKeyWord_FILESTREAM, optionName, ConstStrings.SqlDelimiter_Assignment, value);
			return sb;
		}

		private static bool IsNeedChangeOwner(DatabaseSqlObject databaseSqlObject, DatabaseProperties databaseProperties)
		{
			// For Create and CreateLike on a connection with major version 8, no owner change is
			// ever scripted.
			if (databaseSqlObject.ActionType == EnumActionType.Create || databaseSqlObject.ActionType == EnumActionType.CreateLike)
			{
				Version conVer = databaseProperties.Connection.Version;
				if (conVer.Major == 8)
					return false;
			}
			// The ternary binds after &&: a CreateLike for the script page compares the owner with
			// the literal sa, while every other case compares the owner with its initial value.
			return databaseProperties.ScriptOptions.ScriptForScriptPage && databaseSqlObject.ActionType == EnumActionType.CreateLike ? databaseProperties.Owner != "sa" : databaseProperties.InitialProperties.Owner != databaseProperties.Owner;
		}

		private int SortInFGOrder(FileProperties x, FileProperties y)
		{

			// Comparer for the CREATE file list. Exactly one file in the primary filegroup sorts
			// first; for example, x in primary and y elsewhere returns -1. Filegroups are compared
			// by reference.
			if ((
				x.Filegroup == this.PropertiesTarget.PrimaryFilegroup) ^
				(y.Filegroup == this.PropertiesTarget.PrimaryFilegroup)
				)
			{
				if (x.Filegroup != this.PropertiesTarget.PrimaryFilegroup)
					return 1;
				else
					return -1;
			}
			else if (x.DefaultDataFile ^ y.DefaultDataFile)
			{
				// When only one of the two is the default data file, that file sorts first, before
				// filegroup names are considered.
				if (!x.DefaultDataFile)
					return 1;
				else
					return -1;
			}
			else
			{
				// Otherwise files are ordered by filegroup name with String.CompareTo, which is
				// culture-sensitive; files in the same filegroup compare equal, and List.Sort does
				// not keep their relative order.
				return x.Filegroup.Name.CompareTo(y.Filegroup.Name);
			}
		}
		#endregion

	}
}
