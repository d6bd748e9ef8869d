/*
 * Builds SQL scripts that recreate server logins, database users and roles from a tree of
 * DBObjectItem nodes. The two facade methods set up a ScriptingOptions (object level, source and
 * target server versions). GetScriptTree then mirrors the object tree as ScriptActionDBObject
 * nodes, which all share one StringBuilder and one options object through their ItemProperties;
 * when a database name is given, a USE action is put in front. FillData and the single-argument
 * GetScript act on one such node: the first loads the object through a connection, and the second
 * dispatches on object type to the login, user or role writers. Those writers choose
 * stored-procedure syntax or CREATE syntax by whether the server's major version is below 9. The
 * helpers turn DelimitersUsing bits into statement terminators and batch separators, and the
 * nested types hold the option flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;
using Quest.Toad.SqlServer.Doe.SecurityMigration;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Utils;

	public static class ScriptMachine
	{
		/// <summary>
		/// Starting StringBuilder capacity for one object's script. Tree builders multiply it by
		/// the number of direct children, so ten children give 1280 characters. It is only a
		/// capacity: the builder still grows past it, and zero children simply give capacity 0.
		/// </summary>
		public const int DefaultObjectScriptLength = 128;

#region DOE script facade
		/// <summary>
		/// Server-level script. Only Server is set in ObjectsLevel, and DeepObjectLevel switches
		/// filtering on, so IsObjectLevelAppropriate passes Login nodes only. A User, Role or
		/// ApplicationRole needs the Database bit, and every other type, the Undefined root
		/// included, needs the Schema bit, so those become placeholder nodes. Returns an empty
		/// string when Make on the source connection reports false.
		/// </summary>
		public static string GetExecutionScriptServer(DBObjectItem dbObjectItemRoot, IConnection iconnectionGetData, IConnection iconnectionExecute)
		{
			// Default builds a new ScriptingOptions on every call, so the changes below touch no
			// other caller's options.
			ScriptingOptions scriptingOptions = ScriptingOptions.Default;
			// ScriptingBehaviour is a struct, so Behaviour returns a copy; the edited copy must be
			// assigned back, as the next lines do, or the change is lost.
			ScriptingBehaviour scriptingBehavour = scriptingOptions.Behaviour;

			scriptingBehavour.ObjectsLevel = ScriptingObjectsLevel.Server;
			scriptingBehavour.ObjectsLevelBehaviour = ScriptingObjectsLevelBehaviour.DeepObjectLevel;
			scriptingOptions.Behaviour = scriptingBehavour;

			// Each ScriptingOptions gets its own Versions instance from Versions.Default, so
			// setting the source version here leaves the target version untouched. The source
			// version comes from the read connection and the target version from the executing
			// one; only the read connection is passed to Make.
			scriptingOptions.VersionsSource.ServerVersion = iconnectionGetData.Version;
			scriptingOptions.VersionsTarget.ServerVersion = iconnectionExecute.Version;
			ScriptActionDBObject scriptActionDBObjectRoot = GetScriptTree(dbObjectItemRoot, scriptingOptions, null);

			string sScriptProduced = scriptActionDBObjectRoot.Make(iconnectionGetData) ? scriptActionDBObjectRoot.GetScriptResult() : string.Empty;

			return sScriptProduced;
		}

		/// <summary>
		/// Database-level script. ObjectsLevelBehaviour stays at its default, OnlyObjectLevel,
		/// which is not None, so filtering still applies: User, Role and ApplicationRole pass,
		/// while Login and schema-level types become placeholders. A non-empty sDatabaseName makes
		/// GetScriptTree put a USE action first.
		/// </summary>
		public static string GetExecutionScriptDB(DBObjectItem dbObjectItemRoot, IConnection iconnectionGetData, IConnection iconnectionExecute, 
			string sDatabaseName)
		{
			ScriptingOptions scriptingOptions = ScriptingOptions.Default;
			ScriptingBehaviour scriptingBehavour = scriptingOptions.Behaviour;
			// Replaces the default ObjectsLevel, which has all 16 low bits set, with the Database
			// bit alone, which removes Server and Schema.
			scriptingBehavour.ObjectsLevel = ScriptingObjectsLevel.Database;
			scriptingOptions.Behaviour = scriptingBehavour;

			scriptingOptions.VersionsSource.ServerVersion = iconnectionGetData.Version;
			scriptingOptions.VersionsTarget.ServerVersion = iconnectionExecute.Version;
			ScriptActionDBObject scriptActionDBObjectRoot = GetScriptTree(dbObjectItemRoot, scriptingOptions, sDatabaseName);

			string sScriptProduced = scriptActionDBObjectRoot.Make(iconnectionGetData) ? scriptActionDBObjectRoot.GetScriptResult() : string.Empty;

			return sScriptProduced;
		}

		/// <summary>
		/// Mirrors dbObjectItemRoot as an action tree under a fresh root that carries the shared
		/// buffer and options. When sDatabaseName is non-empty and the tree is not empty, it moves
		/// the result under a second root whose first action switches database. A null or empty
		/// name skips that step.
		/// </summary>
		public static ScriptActionDBObject GetScriptTree(DBObjectItem dbObjectItemRoot, ScriptingOptions scriptingOptions, string sDatabaseName)
		{
			// constructing the common part of the script tree
			ScriptActionDBObject scriptActionDBObjectNewRoot = null;
			// The capacity counts only the root's direct children; deeper nodes grow the buffer as
			// needed.
			System.Text.StringBuilder sbScript = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength * dbObjectItemRoot.ChildrenItems.Count);
			// Used as a local factory. Each Invoke builds a new parentless root holding the same
			// sbScript and scriptingOptions and stores it in the captured variable, so both roots
			// write into one buffer under one options object.
			EventHandler eventHandlerFormNewScriptActionDBObject = (object sender, EventArgs eventAgrs) =>
			{
				// The dictionary is sized to the number of PropertyID values, the most keys a node
				// can hold.
				scriptActionDBObjectNewRoot = new ScriptActionDBObject(null, 
					new Dictionary<int, object>(Enum.GetValues(typeof(ScriptActionDBObject.PropertyID)).Length));
				scriptActionDBObjectNewRoot.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.SBScript, sbScript);
				scriptActionDBObjectNewRoot.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.ScriptingOptions, scriptingOptions);
			};

			// The root exists only after this call, which is why the captured variable is read on
			// the next line and not before.
			eventHandlerFormNewScriptActionDBObject.Invoke(null, null);
			ScriptActionDBObject scriptActionDBObjectCommon = scriptActionDBObjectNewRoot;

			// The returned node is not used; the loop below reaches the built actions through the
			// common root's ChildrenItems.
			ScriptMachine.GetScript(scriptActionDBObjectCommon, dbObjectItemRoot);

			// construction of the child part of the script tree
			if (!string.IsNullOrEmpty(sDatabaseName))
			{
				ScriptActionDBObject scriptActionDBObjectFirstNotEmpty = null;

				// USE is added only when TryFirstNotEmpty succeeds on the common tree; otherwise
				// the common root is returned as it is, with no database switch.
				if (ScriptActionDBObject.TryFirstNotEmpty(scriptActionDBObjectCommon, out scriptActionDBObjectFirstNotEmpty))
				{
					eventHandlerFormNewScriptActionDBObject.Invoke(null, null);
					ScriptActionDBObject scriptActionDBObjectChild = scriptActionDBObjectNewRoot;

					// Called before the existing actions are added, so the USE action is created
					// on the new root ahead of them.
					ScriptMachine.GetScriptChangeDB(scriptActionDBObjectChild, sDatabaseName);
					// Each top-level action of the common tree is added to the new root, which
					// then replaces the common root as the result.
					foreach (ScriptAction scriptAction in scriptActionDBObjectCommon.ChildrenItems)
					{
						scriptActionDBObjectChild.AddChild(scriptAction);
					}

					scriptActionDBObjectCommon = scriptActionDBObjectChild;
				}
			}

			return scriptActionDBObjectCommon;
		}
#endregion DOE script facade

		#region Script extraction
		/// <summary>
		/// Recursive builder. It reads options and buffer from the parent and decides whether the
		/// item gets a scripted action or only a placeholder node. It then walks the children when
		/// the item's depends value has the children bit and the item was not merged into an
		/// earlier equal object. The node for this item is returned.
		/// </summary>
		public static ScriptActionDBObject GetScript(ScriptActionDBObject scriptActionDBObjectParent, DBObjectItem dbObjectItem)
		{
			ScriptActionDBObject scriptActionDBObject = null;
			ScriptingOptions scriptingOptions = null;
			System.Text.StringBuilder sb = null;
			object objectPropertyValue = null;

			// The parent is null for a top-level call, and then no options or buffer are
			// inherited.
			if ((scriptActionDBObjectParent != null) && (scriptActionDBObjectParent.ItemProperties != null))
			{
				if (scriptActionDBObjectParent.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.ScriptingOptions, out objectPropertyValue))
				{ scriptingOptions = (ScriptingOptions)objectPropertyValue; }

				if (scriptActionDBObjectParent.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.SBScript, out objectPropertyValue))
				{ sb = (System.Text.StringBuilder)objectPropertyValue; }
			}

			// Falls back to a new default options object, which is shared with no other node.
			if (scriptingOptions == null)
			{ scriptingOptions = ScriptingOptions.Default; }

			// processing object itself
			bool bIgnoreObjectLevel = (dbObjectItem.ItemProperties == null) || !ScriptMachine.IsObjectLevelAppropriate(dbObjectItem, scriptingOptions);
			// The result is written into the options object, which is shared with the parent and
			// every sibling. It is therefore recomputed for each item before being read below.
			ScriptingDepends scriptingDepends = ScriptMachine.DefineScriptingDepends(dbObjectItem, scriptingOptions);

			if (scriptingOptions.Behaviour.Depends != scriptingDepends)
			{
				ScriptingBehaviour scriptingBehaviour = scriptingOptions.Behaviour;
				scriptingBehaviour.Depends = scriptingDepends;
				scriptingOptions.Behaviour = scriptingBehaviour;
			}

			// BitVector32's indexer with a mask is true only when every bit of the mask is set.
			BitVector32 bitVector32ScriptingDepends = new BitVector32((int)scriptingOptions.Behaviour.Depends);

			bool bMergeChildren = false;
			// IgnoreDuplicates and WChildren are both 0x1, so this test holds exactly for
			// Undefined, Database, User and Login items. For those, the tree from the parent's
			// RootItem is searched for an action on an equal object identity.
			if (!bIgnoreObjectLevel && bitVector32ScriptingDepends[(int)ScriptingDepends.IgnoreDuplicates])
			{
				ScriptActionDBObject scriptActionDBObjectRootFirstFound = null;
				// With no parent there is no root to search, so null is passed.
				bMergeChildren = ScriptActionDBObject.TryFirstDBObjectEqual(scriptActionDBObjectParent == null ? null :
					(ScriptActionDBObject)scriptActionDBObjectParent.RootItem,
					dbObjectItem.ItemValue, out scriptActionDBObjectRootFirstFound);
			}

			// A placeholder carries the buffer and options but no DBObjectLinkedPair, so FillData
			// and the one-argument GetScript treat it as having no object and no action.
			if (bIgnoreObjectLevel || bMergeChildren)
			{
				// no corresponding action, after generation
				scriptActionDBObject = new ScriptActionDBObject(scriptActionDBObjectParent, new Dictionary<int, object>(Enum.GetValues(typeof(ScriptActionDBObject.PropertyID)).Length));
				// The buffer is missing only when the parent supplied none. A fresh one sized for
				// this item's children is then shared with the placeholder's subtree.
				if (sb == null)
				{ sb = new System.Text.StringBuilder(DefaultObjectScriptLength * dbObjectItem.ChildrenItems.Count); }
				scriptActionDBObject.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.SBScript, sb);
				scriptActionDBObject.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.ScriptingOptions, scriptingOptions);
			}
			else
			{
				// Only One is set. A null Two makes the one-argument GetScript write a create
				// script for One.
				DBObjectLinkedPair dbObjectLinkedPair = new DBObjectLinkedPair(dbObjectItem, null, null);
				scriptActionDBObject = ScriptMachine.GetScript(scriptActionDBObjectParent, dbObjectLinkedPair, scriptingOptions);
			}

			// Children are walked only when the item's depends value has the children bit and it
			// was not merged. A merged duplicate contributes neither its own action nor its
			// subtree. Items such as Role (depends 0) are never walked.
			if (!bMergeChildren && bitVector32ScriptingDepends[(int)ScriptingDepends.IgnoreDuplicates])
			{
				foreach (DBObjectItem dbObjectItemChild in dbObjectItem.ChildrenItems)
				{
					ScriptMachine.GetScript(scriptActionDBObject, dbObjectItemChild);
				}
			}

			return scriptActionDBObject;
		}

		/// <summary>
		/// Creates an action node under the parent for the pair. The node takes the parent's
		/// buffer, if there is one, and holds the given options instance itself, not a copy.
		/// </summary>
		public static ScriptActionDBObject GetScript(ScriptActionDBObject scriptActionDBObjectParent, DBObjectLinkedPair dbObjectLinkedPair, ScriptingOptions scriptingOptions)
		{
			ScriptActionDBObject scriptActionDBObject = new ScriptActionDBObject(scriptActionDBObjectParent, new Dictionary<int, object>(Enum.GetValues(typeof(ScriptActionDBObject.PropertyID)).Length));
			if ((scriptActionDBObjectParent != null) && (scriptActionDBObjectParent.ItemProperties != null))
			{
				object objectPropertyValue = null;
				if (scriptActionDBObjectParent.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.SBScript, out objectPropertyValue))
				{ scriptActionDBObject.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.SBScript, objectPropertyValue); }
			}

			scriptActionDBObject.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.ScriptingOptions, scriptingOptions);
			scriptActionDBObject.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.DBObjectLinkedPair, dbObjectLinkedPair);

			return scriptActionDBObject;
		}

		/// <summary>
		/// Returns true when ObjectsLevelBehaviour is None, whatever the object levels are.
		/// Otherwise the item's type must have its level bit set. For example, default options have
		/// ObjectsLevel 0xFFFF, so every type passes.
		/// </summary>
		public static bool IsObjectLevelAppropriate(DBObjectItem dbObjectItem, ScriptingOptions scriptingOptions)
		{
			bool bIsObjectLevelAppropriate = true;

			if (scriptingOptions.Behaviour.ObjectsLevelBehaviour == ScriptingObjectsLevelBehaviour.None)
			{ return bIsObjectLevelAppropriate; }

			DBObjectIDStruct dbObjectIDStruct = dbObjectItem.ItemValue;

			BitVector32 bitVector32ScriptingObjectsLevel = new BitVector32((int)scriptingOptions.Behaviour.ObjectsLevel);
			BitVector32 bitVector32ScriptingObjectsLevelBehaviour = new BitVector32((int)scriptingOptions.Behaviour.ObjectsLevelBehaviour);

			// Login is server level; User, Role and ApplicationRole are database level; every
			// other type, the Undefined root included, counts as schema level.
			switch (dbObjectIDStruct.ObjectType)
			{
				case ToadObjectType.Login:
					if (!bitVector32ScriptingObjectsLevel[(int)ScriptingObjectsLevel.Server])
					{ bIsObjectLevelAppropriate = false; }
					break;
				case ToadObjectType.User:
				case ToadObjectType.Role:
				case ToadObjectType.ApplicationRole:
					if (!bitVector32ScriptingObjectsLevel[(int)ScriptingObjectsLevel.Database])
					{ bIsObjectLevelAppropriate = false; }
					break;
				default:
					if (!bitVector32ScriptingObjectsLevel[(int)ScriptingObjectsLevel.Schema])
					{ bIsObjectLevelAppropriate = false; }
					break;
			}

			return bIsObjectLevelAppropriate;
		}

		/// <summary>
		/// Decides by the pair's One item only; Two is ignored.
		/// </summary>
		public static ScriptingDepends DefineScriptingDepends(DBObjectLinkedPair dbObjectLinkedPair, ScriptingOptions scriptingOptions)
		{
			return ScriptMachine.DefineScriptingDepends(dbObjectLinkedPair.One, scriptingOptions);
		}

		/// <summary>
		/// Database and User, and the tree's root (an empty identity, Undefined), start with
		/// children; Login gains the children bit by OR. Every other type gets WOChildren (0), so
		/// its subtree is never walked from GetScript.
		/// </summary>
		public static ScriptingDepends DefineScriptingDepends(DBObjectItem dbObjectItem, ScriptingOptions scriptingOptions)
		{
			ScriptingDepends scriptingDepends = ScriptingDepends.WOChildren;

			DBObjectIDStruct dbObjectIDStruct = dbObjectItem.ItemValue;
			switch (dbObjectIDStruct.ObjectType)
			{
				case ToadObjectType.Undefined:
				case ToadObjectType.Database:
				case ToadObjectType.User:
					scriptingDepends = ScriptingDepends.WChildren;
					break;
			}

			DBObjectIDStruct dbObjectIDStruct2 = dbObjectItem.ItemValue;
			switch (dbObjectIDStruct2.ObjectType)
			{
				case ToadObjectType.Login:
					scriptingDepends |= ScriptingDepends.WChildren;
					break;
			}

			return scriptingDepends;
		}

		#endregion Script extraction

		#region Data filling
		/// <summary>
		/// Returns true for a node without a linked pair, such as a placeholder or USE action.
		/// Otherwise it returns what DatabaseObjectsLoader.GetDatabaseObject reports after loading
		/// the One item through the given connection.
		/// </summary>
		public static bool FillData(ScriptActionDBObject scriptActionDBObject, IConnection iconnection)
		{
			bool bWithoutDBObject = false;

			DBObjectLinkedPair dbObjectLinkedPair = ScriptMachine.GetDBObjectLinkedPair(scriptActionDBObject);

			if (dbObjectLinkedPair == null)
			{ bWithoutDBObject = true; }
			else
			{
				DBObjectIDStruct dbObjectIDStructOne = dbObjectLinkedPair.One.ItemValue;

				bWithoutDBObject = DatabaseObjectsLoader.GetDatabaseObject(iconnection, dbObjectLinkedPair.One);
			}

			return bWithoutDBObject;
		}
		#endregion Data filling

		#region Script generation
		/// <summary>
		/// Returns true for a node without a linked pair. When there is a pair whose Two is null or
		/// has an empty identity, it writes a create script for One, by type, and returns the
		/// writer's result. Types without a writer, and pairs with a real Two, write nothing and
		/// return false.
		/// </summary>
		public static bool GetScript(ScriptActionDBObject scriptActionDBObject)
		{
			bool bNoAction = false;

			DBObjectLinkedPair dbObjectLinkedPair = ScriptMachine.GetDBObjectLinkedPair(scriptActionDBObject);

			if (dbObjectLinkedPair == null)
			{ bNoAction = true; }
			else
			{
				object objectPropertyValue = null;

				System.Text.StringBuilder sb = null;
				if (scriptActionDBObject.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.SBScript, out objectPropertyValue))
				{ sb = (System.Text.StringBuilder)objectPropertyValue; }
				else
				{
					// A node without a buffer gets a private one stored under SBScript, so its
					// text is not part of any other node's script.
					sb = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength);
					scriptActionDBObject.ItemProperties[(int)ScriptActionDBObject.PropertyID.SBScript] = sb;
				}

				ScriptingOptions scriptingOptions = null;
				// The writers read server versions and delimiter settings from these options, so a
				// node reaching them must carry a ScriptingOptions.
				if (scriptActionDBObject.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.ScriptingOptions, out objectPropertyValue))
				{ scriptingOptions = (ScriptingOptions)objectPropertyValue; }

				DBObjectIDStruct dbObjectIDStructOne = dbObjectLinkedPair.One.ItemValue;
				if (dbObjectLinkedPair.Two == null || dbObjectLinkedPair.Two.ItemValue == DBObjectIDStruct.Empty)
				{
					switch (dbObjectIDStructOne.ObjectType)
					{
						case ToadObjectType.Login:
							bNoAction = ScriptMachine.GetScriptLogin(dbObjectLinkedPair.One, dbObjectLinkedPair.Two, sb, scriptingOptions);
							break;
						case ToadObjectType.User:
							bNoAction = ScriptMachine.GetScriptUser(dbObjectLinkedPair.One, dbObjectLinkedPair.Two, sb, scriptingOptions);
							break;
						case ToadObjectType.Role:
						case ToadObjectType.ApplicationRole:
							bNoAction = ScriptMachine.GetScriptRole(dbObjectLinkedPair.One, dbObjectLinkedPair.Two, sb, scriptingOptions);
							break;
						default:
							break;
					}

					// The batch separator comes from SqlServerSettings directly rather than
					// through GetScriptBatchSeparator, so the DelimitersUsing bits do not suppress
					// it here. It follows only when the writer returned true and something is in
					// the buffer.
					if (bNoAction && sb.Length > 0)
					{
						sb.AppendLine();
						sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
					}
				}
			}

			return bNoAction;
		}
#region Login
		/// <summary>
		/// The older procedure syntax is used when either side's major version is below 9. For
		/// example, source 8 with target 10 still goes to GetScriptLogin2K, because both servers
		/// must accept the script form.
		/// </summary>
		public static bool GetScriptLogin(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			if (scriptingOptions.VersionsSource.ServerVersion.Major < 9
				|| scriptingOptions.VersionsTarget.ServerVersion.Major < 9)
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptLogin2K(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}
			else
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptLogin2005(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}

			return bActionNeedsToBeExecuted;
		}

		/// <summary>
		/// Produces, for a SQL login, CREATE LOGIN [name] followed on the next line by WITH
		/// PASSWORD = &lt;hash&gt; HASHED, an optional MUST_CHANGE, then ",", SID = 0x…, and then
		/// the comma-joined options. A Windows login gets FROM WINDOWS with its own WITH line for
		/// options. Always returns true.
		/// </summary>
		public static bool GetScriptLogin2005(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			DBObjectIDStruct dbObjectIDStruct = dbObjectItem.ItemValue;

			sb.Append("CREATE LOGIN ").Append(DoeUtils.EncloseInSquareBrackets(dbObjectIDStruct.ObjectName));

			// A login without an AuthenticationType property is scripted as SQL Server
			// authentication.
			EnumAuthenticationType enumAuthenticationType = EnumAuthenticationType.SqlServerAuthType;
			object objectPropertyValue = null;
			string sPropertyValue = null;
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.AuthenticationType, out objectPropertyValue))
			{ enumAuthenticationType = (EnumAuthenticationType)objectPropertyValue; }

			if (enumAuthenticationType == EnumAuthenticationType.SqlServerAuthType)
			{
				sb.AppendLine().Append("WITH PASSWORD = ");
				// A string hash is written as a script string literal, a byte array as 0x followed
				// by two hex digits per byte, and a null value writes nothing after the equals
				// sign.
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.PasswordHash, out objectPropertyValue))
				{
					System.Text.StringBuilder sbPassword = new System.Text.StringBuilder(520);
					if (objectPropertyValue != null)
					{
						if (objectPropertyValue is string)
						{
							sbPassword.Append(DoeUtils.EncloseInScriptString((string)objectPropertyValue));
						}
						else
						{
							sbPassword.Append("0x");
							byte[] data = (byte[])objectPropertyValue;
							foreach (byte value in data)
							{
								sbPassword.Append(SQLTypesConvert.ByteToHexString(value));
							}
						}
					}
					sb.Append(sbPassword.ToString());
					sb.Append(" HASHED");
				}

				// MUST_CHANGE is added only when the flag is present and true.
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.PasswordMustChange, out objectPropertyValue)
					&& ((bool)objectPropertyValue))
				{ sb.Append(" MUST_CHANGE"); }
			}
			else
			{
				sb.Append(" FROM WINDOWS");
			}

			// Collects the WITH options separately so they can be joined with commas and placed
			// after the password and SID clauses.
			System.Text.StringBuilder sbLineOptions = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength);
			// The first option in the list has no separator, later ones are preceded by
			// ", ". The default database option does not call this, so when it is present it
			// starts the list without a separator.
			EventHandler eventHandlerLineOptions = (object sender, EventArgs eventArgs) =>
			{
				if (sbLineOptions.Length != 0)
				{ sbLineOptions.Append(", "); }
			};

			// The value must be a string or null, since the cast throws for any other type. A null
			// or empty name adds no option.
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.DefaultDatabase, out objectPropertyValue)
				&& !string.IsNullOrEmpty(sPropertyValue = (string)objectPropertyValue))
			{
				sbLineOptions.Append("DEFAULT_DATABASE = ");
				sbLineOptions.Append(DoeUtils.EncloseInSquareBrackets(sPropertyValue));
			}
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.DefaultLanguage, out objectPropertyValue)
				&& !string.IsNullOrEmpty(sPropertyValue = (string)objectPropertyValue))
			{
				eventHandlerLineOptions.Invoke(null, null);
				sbLineOptions.Append("DEFAULT_LANGUAGE = ");
				sbLineOptions.Append(DoeUtils.EncloseInSquareBrackets(sPropertyValue));
			}

			if (enumAuthenticationType == EnumAuthenticationType.SqlServerAuthType)
			{
				// The SID is scripted only for SQL logins. Like the hash, a byte array becomes 0x
				// plus hex, and a null value leaves SID = with nothing after it.
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.SID, out objectPropertyValue))
				{
					sb.AppendLine(",").Append("SID = ");
					System.Text.StringBuilder sbData = new System.Text.StringBuilder(178);
					if (objectPropertyValue != null)
					{
						sbData.Append("0x");
						byte[] data = (byte[])objectPropertyValue;
						foreach (byte value in data)
						{
							sbData.Append(SQLTypesConvert.ByteToHexString(value));
						}
					}
					sb.Append(sbData.ToString());
				}

				// CHECK_EXPIRATION is written only when the flag is true, and CHECK_POLICY only
				// when the flag is false. A missing key writes neither.
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.PasswordExpirationEnabled, out objectPropertyValue)
					&& ((bool)objectPropertyValue))
				{
					eventHandlerLineOptions.Invoke(null, null);
					sbLineOptions.Append("CHECK_EXPIRATION = ON");
				}
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.PasswordPolicyEnforced, out objectPropertyValue)
					&& !((bool)objectPropertyValue))
				{
					eventHandlerLineOptions.Invoke(null, null);
					sbLineOptions.Append("CHECK_POLICY = OFF");
				}

				// For a SQL login the options continue the WITH PASSWORD clause, so only a comma
				// and a line break are needed before them.
				if (sbLineOptions.Length > 0)
				{ sb.AppendLine(","); }
			}
			else if (sbLineOptions.Length > 0)
			{
				// A Windows login has no WITH clause yet. For example, a default database gives
				// CREATE LOGIN [name] FROM WINDOWS, then WITH DEFAULT_DATABASE = [db] on the next
				// line.
				sb.AppendLine().Append("WITH ");
			}

			if (sbLineOptions.Length > 0)
			{ sb.Append(sbLineOptions.ToString()); }

			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));
			bActionNeedsToBeExecuted = true;

			return bActionNeedsToBeExecuted;
		}

		/// <summary>
		/// For a SQL login it writes one sp_addlogin call, with the password, encryption option,
		/// SID, default database and language as extra parameters. For a Windows login it writes
		/// sp_grantlogin. The default database and language then follow as separate sp_defaultdb
		/// and sp_defaultlanguage calls, each preceded by the command end and a batch separator.
		/// Always returns true.
		/// </summary>
		public static bool GetScriptLogin2K(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			DBObjectIDStruct dbObjectIDStruct = dbObjectItem.ItemValue;

			// Starts the statement with the EXEC keyword constant from ConstStrings.
			sb.Append(ConstStrings.SqlKeyWord_EXEC);
			string sLoginName = DoeUtils.EncloseInScriptString(dbObjectIDStruct.ObjectName);

			EnumAuthenticationType enumAuthenticationType = EnumAuthenticationType.SqlServerAuthType;
			object objectPropertyValue = null;
			string sPropertyValue = null;
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.AuthenticationType, out objectPropertyValue))
			{ enumAuthenticationType = (EnumAuthenticationType)objectPropertyValue; }

			if (enumAuthenticationType == EnumAuthenticationType.SqlServerAuthType)
			{
				sb.Append(" dbo.sp_addlogin @loginame = ").Append(sLoginName);

				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.PasswordHash, out objectPropertyValue))
				{
					System.Text.StringBuilder sbData = new System.Text.StringBuilder(520);
					if (objectPropertyValue != null)
					{
						// Only a non-empty string hash is scripted here. A byte-array or empty
						// hash leaves sbData empty, so neither @passwd nor @encryptopt is written.
						if (objectPropertyValue is string
							&& !string.IsNullOrEmpty(sPropertyValue = (string)objectPropertyValue))
						{
							sbData.Append(", @passwd = ");
							sbData.Append(DoeUtils.EncloseInScriptString(sPropertyValue));
						}

						if (sbData.Length > 0)
						{
							sb.Append(sbData.ToString());
							sb.AppendLine(",");
							// This method runs only when at least one side is below major version
							// 9. Source 8 with target 9 or above gives skip_encryption_old; source
							// 9 or above with target below 9, or both below 9, give
							// skip_encryption.
							if (scriptingOptions.VersionsSource.ServerVersion.Major < 9
								&& scriptingOptions.VersionsTarget.ServerVersion.Major >= 9)
							{
								sb.Append("@encryptopt = 'skip_encryption_old'");
							}
							else
							{
								sb.Append("@encryptopt = 'skip_encryption'");
							}
						}
					}
				}
				if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.SID, out objectPropertyValue))
				{
					sb.Append(", @sid = ");
					System.Text.StringBuilder sbData = new System.Text.StringBuilder(178);
					if (objectPropertyValue != null)
					{
						sbData.Append("0x");
						byte[] data = (byte[])objectPropertyValue;
						foreach (byte value in data)
						{
							sbData.Append(SQLTypesConvert.ByteToHexString(value));
						}
					}
					sb.Append(sbData.ToString());
				}
			}
			else
			{
				sb.Append(" dbo.sp_grantlogin @loginame = ").Append(sLoginName);
			}

			// Computed once because the flush handler below closes Windows-login statements with
			// it.
			string sCommandEndDelimiter = GetScriptCommandEnd(scriptingOptions);
			System.Text.StringBuilder sbLineOptions = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength);
			// Flushes the pending option into sb. A SQL login gets a comma and a line break before
			// the extra parameter; a Windows login gets a command end, a batch-separator line and
			// then the separate EXEC. Replacing sbLineOptions resets it for the next option,
			// because the lambda and the code below share the captured variable.
			EventHandler eventHandlerLineOptions = (object sender, EventArgs eventArgs) =>
			{
				if (sbLineOptions.Length > 0)
				{
					if (enumAuthenticationType == EnumAuthenticationType.SqlServerAuthType)
					{
						sb.AppendLine(",");
					}
					else
					{
						sb.AppendLine(sCommandEndDelimiter).AppendLine(ScriptMachine.GetScriptBatchSeparator(scriptingOptions));
					}
					sb.Append(sbLineOptions.ToString());

					sbLineOptions = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength);
				}
			};

			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.DefaultDatabase, out objectPropertyValue)
				&& !string.IsNullOrEmpty(sPropertyValue = (string)objectPropertyValue))
			{
				// A Windows login needs a full sp_defaultdb call ending in ", ", while a SQL login
				// only adds the @defdb parameter to sp_addlogin.
				if (enumAuthenticationType != EnumAuthenticationType.SqlServerAuthType)
				{
					sbLineOptions.Append(ConstStrings.SqlKeyWord_EXEC);
					sbLineOptions.Append(" dbo.sp_defaultdb @loginame = ").Append(sLoginName);
					sbLineOptions.Append(", ");
				}
				sbLineOptions.Append("@defdb = ");
				sbLineOptions.Append(DoeUtils.EncloseInScriptString(sPropertyValue));
			}
			// Flushes the default-database option. With nothing pending this does nothing, so a
			// missing option leaves no stray separator.
			eventHandlerLineOptions.Invoke(null, null);

			// The parameter name differs by call: @language for sp_defaultlanguage, @deflanguage
			// for sp_addlogin.
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.DefaultLanguage, out objectPropertyValue)
				&& !string.IsNullOrEmpty(sPropertyValue = (string)objectPropertyValue))
			{
				if (enumAuthenticationType != EnumAuthenticationType.SqlServerAuthType)
				{
					sbLineOptions.Append(ConstStrings.SqlKeyWord_EXEC);
					sbLineOptions.Append(" dbo.sp_defaultlanguage @loginame = ").Append(sLoginName);
					sbLineOptions.Append(", @language = ");
				}
				else
				{
					sbLineOptions.Append("@deflanguage = ");
				}
				sbLineOptions.Append(DoeUtils.EncloseInScriptString(sPropertyValue));
			}
			eventHandlerLineOptions.Invoke(null, null);

			// Closes the last statement, whether that is sp_addlogin, sp_grantlogin or the final
			// option call.
			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));
			bActionNeedsToBeExecuted = true;

			return bActionNeedsToBeExecuted;
		}
#endregion Login

#region User
		/// <summary>
		/// Unlike logins, users choose the syntax by the target version alone; the source version
		/// is not consulted.
		/// </summary>
		public static bool GetScriptUser(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			if (scriptingOptions.VersionsTarget.ServerVersion.Major < 9)
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptUser2K(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}
			else
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptUser2005(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}

			return bActionNeedsToBeExecuted;
		}

		/// <summary>
		/// Writes CREATE USER [name], then FOR LOGIN [login] when the item has children or WITHOUT
		/// LOGIN when it has none, and a WITH DEFAULT_SCHEMA line only for a non-empty schema.
		/// Always returns true.
		/// </summary>
		public static bool GetScriptUser2005(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;
			DBObjectIDStruct dbObjectIDStruct = dbObjectItem.ItemValue;

			sb.Append("CREATE USER ").Append(DoeUtils.EncloseInSquareBrackets(dbObjectIDStruct.ObjectName));
			// The first child is taken as the user's login, and any further children are ignored
			// here.
			if (dbObjectItem.ChildrenItems.Count > 0)
			{
				sb.Append(" FOR LOGIN ");
				sb.Append(DoeUtils.EncloseInSquareBrackets(dbObjectItem.ChildrenItems[0].ItemValue.ObjectName));
			}
			else
			{
				sb.Append(" WITHOUT LOGIN");
			}

			object objectPropertyValue = null;
			if (dbObjectItem.ItemProperties.TryGetValue((int)QuestSecurityObjectHierarchy.PrisObjectItem.ObjectProperty.DefaultSchema, out objectPropertyValue))
			{
				string sPropertyValueDefaultSchema = (string)objectPropertyValue;
				if (!string.IsNullOrEmpty(sPropertyValueDefaultSchema))
				{
					sb.AppendLine().Append("WITH DEFAULT_SCHEMA = ");
					sb.Append(DoeUtils.EncloseInSquareBrackets(sPropertyValueDefaultSchema));
				}
			}

			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));
			bActionNeedsToBeExecuted = true;

			return bActionNeedsToBeExecuted;
		}

		public static bool GetScriptUser2K(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;
			System.Text.StringBuilder sbUser = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength);
			sbUser.Append(ConstStrings.SqlKeyWord_EXEC);
			sbUser.Append(" dbo.sp_grantdbaccess ");
			sbUser.Append("@name_in_db = ");
			sbUser.Append(DoeUtils.EncloseInScriptString(dbObjectItem.ItemValue.ObjectName));
			System.Text.StringBuilder sbComments = null;

			if (dbObjectItem.ChildrenItems.Count > 0)
			{
				sbUser.Append(", @loginame = ");
				sbUser.Append(DoeUtils.EncloseInScriptString(dbObjectItem.ChildrenItems[0].ItemValue.ObjectName));

				bActionNeedsToBeExecuted = true;
			}
			else
			{
				BitVector32 bitVector32CommentsLevel = new BitVector32((int)scriptingOptions.Behaviour.CommentsLevel);
				if (bitVector32CommentsLevel[(int)ScriptMachine.CommentMessagesLevel.Errors])
				{
					DBObjectIDStruct dbObjectIDStructLoginName = new DBObjectIDStruct(dbObjectItem.ItemValue.ObjectName, ToadObjectType.Login);
					DBObjectItem dbObjectItemLoginFake = SecurityObjectProperties.CreateFakeItem(null, null, dbObjectIDStructLoginName);

					// Fresh default options, with versions 9.0, take a copy of the caller's
					// behaviour with CommentType set to TwoMinuses. They are used only to format
					// the message lines.
					ScriptingOptions scriptingOptionsAdjusted = ScriptingOptions.Default;
					ScriptingBehaviour scriptingBehaviourAdjusted = scriptingOptions.Behaviour;
					scriptingBehaviourAdjusted.CommentType = ScriptMachine.CommentTypes.TwoMinuses;
					scriptingOptionsAdjusted.Behaviour = scriptingBehaviourAdjusted;

					sbComments = new System.Text.StringBuilder(ScriptMachine.DefaultObjectScriptLength).AppendLine();
					ScriptUtils.GetScriptConvertToComments(sbComments, scriptingOptionsAdjusted,
						new string[] { 
							Global.GetString(typeof(ScriptMachine), "Can not create the user without a login. Please, correct the script.")
						});
					sbComments.AppendLine();
					// The caller's options are passed here. Because this method runs only for
					// targets below major 9, GetScriptLogin takes the GetScriptLogin2K path.
					ScriptMachine.GetScriptLogin(dbObjectItemLoginFake, null, sbComments, scriptingOptions);
					sbComments.AppendLine();

					bActionNeedsToBeExecuted = true;
				}
			}

			// The whole block, message and login script alike, goes through
			// GetScriptConvertToComments again with the caller's options before the user
			// statement.
			if ((sbComments != null) && (sbComments.Length > 0))
			{
				ScriptUtils.GetScriptConvertToComments(sb, scriptingOptions, sbComments.ToString());
			}

			// The user statement starts on a new line after any comment block.
			sb.AppendLine().Append(sbUser);
			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));

			return bActionNeedsToBeExecuted;
		}
#endregion User
#region Role
		/// <summary>
		/// Like users, roles choose the syntax by the target version alone.
		/// </summary>
		public static bool GetScriptRole(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			if (scriptingOptions.VersionsTarget.ServerVersion.Major < 9)
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptRole2K(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}
			else
			{
				bActionNeedsToBeExecuted = ScriptMachine.GetScriptRole2005(dbObjectItem, dbObjectItemToMerge, sb, scriptingOptions);
			}

			return bActionNeedsToBeExecuted;
		}

		/// <summary>
		/// Writes CREATE ROLE or CREATE APPLICATION ROLE. An application role gets a password of 10
		/// characters from GeneratePasswordRandom, so each run scripts a new password rather than
		/// the source role's. Always returns true.
		/// </summary>
		public static bool GetScriptRole2005(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;
			bool bIsApplicationRole = dbObjectItem.ItemValue.ObjectType == ToadObjectType.ApplicationRole;

			sb.Append("CREATE");
			if (bIsApplicationRole)
			{ sb.Append(" APPLICATION"); }
			sb.Append(" ROLE ");
			sb.Append(DoeUtils.EncloseInSquareBrackets(dbObjectItem.ItemValue.ObjectName));
			if (bIsApplicationRole)
			{
				sb.Append(" WITH PASSWORD = ");
				sb.Append(DoeUtils.EncloseInScriptString(DoeUtils.GeneratePasswordRandom(10)));
			}
			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));
			bActionNeedsToBeExecuted = true;

			return bActionNeedsToBeExecuted;
		}

		public static bool GetScriptRole2K(DBObjectItem dbObjectItem, DBObjectItem dbObjectItemToMerge, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;
			bool bIsApplicationRole = dbObjectItem.ItemValue.ObjectType == ToadObjectType.ApplicationRole;

			sb.Append(ConstStrings.SqlKeyWord_EXEC);
			sb.Append(" ");
			if (bIsApplicationRole)
			{
				sb.Append("dbo.sp_addapprole");
			}
			else
			{
				sb.Append("dbo.sp_addrole");
			}

			sb.Append(" @rolename = ");
			sb.Append(DoeUtils.EncloseInScriptString(dbObjectItem.ItemValue.ObjectName));
			if (bIsApplicationRole)
			{
				sb.Append(", @password = ");
				sb.Append(DoeUtils.EncloseInScriptString(DoeUtils.GeneratePasswordRandom(10)));
			}
			sb.Append(ScriptMachine.GetScriptCommandEnd(scriptingOptions));
			bActionNeedsToBeExecuted = true;

			return bActionNeedsToBeExecuted;
		}
#endregion Role
#endregion Script generation

#region Helpers
		/// <summary>
		/// Returns null for a node without properties or without a pair, which is how placeholder
		/// and USE nodes are told apart from object actions.
		/// </summary>
		public static DBObjectLinkedPair GetDBObjectLinkedPair(ScriptActionDBObject scriptActionDBObject)
		{
			DBObjectLinkedPair dbObjectLinkedPair = null;
			if (scriptActionDBObject.ItemProperties != null)
			{
				object objectPropertyValue = null;
				if (scriptActionDBObject.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.DBObjectLinkedPair, out objectPropertyValue))
				{ dbObjectLinkedPair = (DBObjectLinkedPair)objectPropertyValue; }
			}

			return dbObjectLinkedPair;
		}

		/// <summary>
		/// Creates a ScriptActionSimple under the given parent holding the tokens "USE ", the
		/// bracketed name, the command end and a line break, plus the batch separator and a line
		/// break when the separator is not empty. The action also takes the parent's shared buffer.
		/// Without options on the parent, both delimiters use the defaults.
		/// </summary>
		public static ScriptAction GetScriptChangeDB(ScriptAction baseTreeItemParent, string sDatabaseName)
		{
			// Capacity 5 is the largest token count: five when a batch separator is added, three
			// plus one line break otherwise.
			IList<string> ilist = new List<string>(5);
			ilist.Add("USE ");
			ilist.Add(DoeUtils.EncloseInSquareBrackets(sDatabaseName));
			object objectPropertyValue = null;
			baseTreeItemParent.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.ScriptingOptions, out objectPropertyValue);
			BitVector32 bitVector32 = new BitVector32((int)((ScriptingOptions)objectPropertyValue == null ? ScriptMachine.DelimitersUsing.Default
				: ((ScriptingOptions)objectPropertyValue).Behaviour.DelimitersUsingVal));
			ilist.Add(ScriptMachine.GetScriptCommandEnd((ScriptingOptions)objectPropertyValue));
			ilist.Add(Environment.NewLine);
			string sBatchSeparator = ScriptMachine.GetScriptBatchSeparator((ScriptingOptions)objectPropertyValue);
			if (!string.IsNullOrEmpty(sBatchSeparator))
			{
				ilist.Add(sBatchSeparator);
				ilist.Add(Environment.NewLine);
			}

			ScriptActionSimple scriptActionSimpleUseDB = new ScriptActionSimple(baseTreeItemParent, null, ilist);

			if (baseTreeItemParent.ItemProperties != null)
			{
				object objectPropertyValueParent = null;
				System.Text.StringBuilder sb = null;
				if (baseTreeItemParent.ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.SBScript, out objectPropertyValueParent))
				{ sb = (System.Text.StringBuilder)objectPropertyValueParent; }
				if (sb != null)
				{ scriptActionSimpleUseDB.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.SBScript, sb); }
			}

			return scriptActionSimpleUseDB;
		}

		/// <summary>
		/// Runs a database switch on its own. A throwaway root holds the given buffer and options,
		/// the USE action goes under it, and Make runs with no connection; its result is returned.
		/// </summary>
		public static bool GetScriptChangeDB(string sDatabaseName, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;

			ScriptActionDBObject scriptActionDBObjectRoot =
				new ScriptActionDBObject(null, new Dictionary<int, object>(Enum.GetValues(typeof(ScriptActionDBObject.PropertyID)).Length));
			scriptActionDBObjectRoot.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.SBScript, sb);
			scriptActionDBObjectRoot.ItemProperties.Add((int)ScriptActionDBObject.PropertyID.ScriptingOptions, scriptingOptions);
			ScriptMachine.GetScriptChangeDB(scriptActionDBObjectRoot, sDatabaseName);
			bActionNeedsToBeExecuted = scriptActionDBObjectRoot.Make(null);

			return bActionNeedsToBeExecuted;
		}

		/// <summary>
		/// Null options mean DelimitersUsing.Default, with both bits set. When the CommandEnd bit
		/// is clear the result is empty; otherwise an override in the options' DelimitersVal is
		/// used before the default terminator.
		/// </summary>
		public static string GetScriptCommandEnd(ScriptingOptions scriptingOptions)
		{
			string sEndCommand = string.Empty;
			BitVector32 bitVector32DelimitersUsage = new BitVector32((int)(scriptingOptions == null ? ScriptMachine.DelimitersUsing.Default : scriptingOptions.Behaviour.DelimitersUsingVal));
			if (bitVector32DelimitersUsage[(int)ScriptMachine.Delimiters.CommandEnd])
			{ sEndCommand = ScriptMachine.ScriptingOptions.GetDelimiter(scriptingOptions, ScriptMachine.Delimiters.CommandEnd); }

			return sEndCommand;
		}

		/// <summary>
		/// Same rule as GetScriptCommandEnd, applied to the BatchSeparator bit. An empty result
		/// makes callers such as GetScriptChangeDB skip the separator line.
		/// </summary>
		public static string GetScriptBatchSeparator(ScriptingOptions scriptingOptions)
		{
			string sBatchSeparator = string.Empty;
			BitVector32 bitVector32DelimitersUsage = new BitVector32((int)(scriptingOptions == null ? ScriptMachine.DelimitersUsing.Default : scriptingOptions.Behaviour.DelimitersUsingVal));
			if (bitVector32DelimitersUsage[(int)ScriptMachine.Delimiters.BatchSeparator])
			{

				sBatchSeparator = ScriptMachine.ScriptingOptions.GetDelimiter(scriptingOptions, ScriptMachine.Delimiters.BatchSeparator);
			}

			return sBatchSeparator;
		}

		/// <summary>
		/// Runs the delegate on each item into its own builder and appends the non-empty results to
		/// sb, joined by the comma and blank delimiters. Items that yield empty text are skipped
		/// and do not count as the first item. For example, items giving A, empty and B produce A,
		/// comma, blank, B.
		/// </summary>
		public static void GetScriptList(IEnumerable<object> ienumObjectItems, Action<object, System.Text.StringBuilder> GetScriptDelegate, System.Text.StringBuilder sb, ScriptingOptions scriptingOptions)
		{
			bool bActionNeedsToBeExecuted = false;
			bool bListVertical = false;

			bool bFirst = true;
			System.Text.StringBuilder sbTemp = null;
			foreach (object objectItem in ienumObjectItems)
			{
				// Each item gets a new builder sized from the previous one's final length plus 16.
				// That length is 0 after an empty item.
				sbTemp = new System.Text.StringBuilder(sbTemp == null ? ScriptMachine.DefaultObjectScriptLength : sbTemp.Length + 16);
				GetScriptDelegate.Invoke(objectItem, sbTemp);
				string sItemReady = sbTemp.ToString();
				if (!string.IsNullOrEmpty(sItemReady))
				{
					// Reuses the temporary builder: it is cleared and rebuilt as separator plus
					// item text before being copied into sb.
					sbTemp.Length = 0;
					if (bActionNeedsToBeExecuted || bFirst == false)
					{
						sbTemp.Append(ConstStrings.SqlDelimiter_Comma);
						if (bListVertical)
						{ sbTemp.AppendLine(); }
						else
						{ sbTemp.Append(ConstStrings.SqlDelimiter_Blank); }
					}
					else
					{ bFirst = false; }

					sbTemp.Append(sItemReady);
					sb.Append(sbTemp.ToString());
				}
			}
		}
#endregion Helpers

#region Types
		/// <summary>
		/// Comment styles. Default is SlashAsterisk; GetScriptUser2K forces TwoMinuses for its
		/// message lines.
		/// </summary>
		[Flags]
		public enum CommentTypes
		{
			None = 0x0000,
			TwoMinuses = 0x0001,
			SlashAsterisk = 0x0002,
			Default = SlashAsterisk,
			UseMinimums = TwoMinuses,
			UseAsterisk = SlashAsterisk,
		}

		/// <summary>
		/// Shares its bit values with Delimiters, so a Delimiters value can index a BitVector32
		/// built from a DelimitersUsing value. Default is 3, which enables both.
		/// </summary>
		[Flags]
		public enum DelimitersUsing
		{
			None = 0x0000,
			BatchSeparator = (int)Delimiters.BatchSeparator,
			CommandEnd = (int)Delimiters.CommandEnd,
			Default = BatchSeparator | CommandEnd,
		}

		[Flags]
		public enum Delimiters
		{
			None = 0x0,
			BatchSeparator = 0x00000001,
			CommandEnd = 0x00000002,
		}

		/// <summary>
		/// Message levels for generated comments. Only Errors is tested in this class, by
		/// GetScriptUser2K's user-without-login block.
		/// </summary>
		[Flags]
		public enum CommentMessagesLevel
		{
			None = 0x0,
			Errors = 0x00000001,
			Warning = 0x00000002,
			Trace = 0x00000004,
			Default = Errors,
		}

		/// <summary>
		/// Object-level bits tested by IsObjectLevelAppropriate: Server for logins, Database for
		/// users and roles, and Schema for every other type.
		/// </summary>
		[Flags]
		public enum ScriptingObjectsLevel
		{
			None = 0x0,
			Database = 0x00000001,
			Server = 0x00000002,
			Schema = 0x00000004,
		}

		/// <summary>
		/// In this class only None is distinguished: it turns level filtering off. OnlyObjectLevel
		/// and DeepObjectLevel both turn it on.
		/// </summary>
		[Flags]
		public enum ScriptingObjectsLevelBehaviour
		{
			None = 0x0,
			OnlyObjectLevel = 0x00000001,
			DeepObjectLevel = 0x00000002,
			Default = OnlyObjectLevel
		}

		/// <summary>
		/// WChildren and IgnoreDuplicates share the value 1, so one bit both enables walking
		/// children and enables the duplicate merge in GetScript.
		/// </summary>
		[Flags]
		public enum ScriptingDepends
		{
			WOChildren = 0x0,
			WChildren = 0x1,
			IgnoreDuplicates = 0x00000001,
			Default = WChildren,
		}

		/// <summary>
		/// A value type, so every read through ScriptingOptions.Behaviour is a copy that must be
		/// assigned back after editing.
		/// </summary>
		public struct ScriptingBehaviour
		{
			/// <summary>
			/// The comment styles as masks of a BitVector32 over CommentType.
			/// </summary>
			public enum CommentTypes
			{
				UseMinimums = (int)ScriptMachine.CommentTypes.TwoMinuses,
				UseAsterisk = (int)ScriptMachine.CommentTypes.SlashAsterisk,
			}

			/// <summary>
			/// The mask of a BitVector32 over DelimitersUsingVal that switches the batch separator
			/// (GO) on.
			/// </summary>
			public const int DelimitersUsingVackValueSeparator = (int)DelimitersUsing.BatchSeparator;

			/// <summary>
			/// The mask of a BitVector32 over DelimitersUsingVal that switches the statement
			/// terminator (;) on.
			/// </summary>
			public const int DelimitersUsingStatementTerminator = (int)DelimitersUsing.CommandEnd;

			/// <summary>
			/// Overwritten for each object by GetScript from DefineScriptingDepends, so any value
			/// set by a caller does not survive the tree walk.
			/// </summary>
			public ScriptingDepends Depends;
			public ScriptingObjectsLevel ObjectsLevel;
			public ScriptingObjectsLevelBehaviour ObjectsLevelBehaviour; 
			public CommentMessagesLevel CommentsLevel;
			public ScriptMachine.CommentTypes CommentType;
			public DelimitersUsing DelimitersUsingVal;

			/// <summary>
			/// Returns a new value on each read: children on, every object level, level filtering
			/// on, errors commented, slash-asterisk comments, and both delimiters.
			/// </summary>
			public static ScriptingBehaviour Default
			{
				get
				{
					ScriptingBehaviour scriptingBehaviourDefault = new ScriptingBehaviour();
					scriptingBehaviourDefault.Depends = ScriptingDepends.Default;
					// ushort.MaxValue is 0xFFFF, which sets Database, Server and Schema along with
					// unused bits, so every type passes the level filter.
					scriptingBehaviourDefault.ObjectsLevel = (ScriptingObjectsLevel)ushort.MaxValue;
					scriptingBehaviourDefault.ObjectsLevelBehaviour = ScriptingObjectsLevelBehaviour.Default;
					scriptingBehaviourDefault.CommentsLevel = CommentMessagesLevel.Default;
					scriptingBehaviourDefault.CommentType = ScriptMachine.CommentTypes.Default;
					scriptingBehaviourDefault.DelimitersUsingVal = ScriptMachine.DelimitersUsing.Default;

					return scriptingBehaviourDefault;
				}
			}
		}

		/// <summary>
		/// Created only through Default, because the constructor is private. One instance is shared
		/// by reference among all nodes of a tree, so changes made during the walk are seen by
		/// every node.
		/// </summary>
		public sealed class ScriptingOptions
		{
			private ScriptingOptions()
			{ }

			private ScriptingBehaviour _scriptingBehavior = ScriptingBehaviour.Default;
			public ScriptingBehaviour Behaviour { [DebuggerStepThrough] get { return _scriptingBehavior; } [DebuggerStepThrough] set { _scriptingBehavior = value; } }
			private Versions _versionsSource = Versions.Default;
			public Versions VersionsSource { [DebuggerStepThrough] get { return _versionsSource; } [DebuggerStepThrough] set { _versionsSource = value; } }
			private Versions _versionsTarget = Versions.Default;
			public Versions VersionsTarget { [DebuggerStepThrough] get { return _versionsTarget; } [DebuggerStepThrough] set { _versionsTarget = value; } }

			/// <summary>
			/// Optional per-delimiter overrides. When this is null, or a key is missing,
			/// GetDelimiter falls back to GetDelimiterDefault.
			/// </summary>
			private Dictionary<Delimiters, string> _dicDelimiterssDelimitersVal;
			public Dictionary<Delimiters, string> DelimitersVal { get { return _dicDelimiterssDelimitersVal; } set { _dicDelimiterssDelimitersVal = value; } }

			/// <summary>
			/// An override found in DelimitersVal is returned as stored, even if empty. For None,
			/// the result is empty when no dictionary is consulted, but null when TryGetValue ran
			/// and missed, because the out parameter is then set to null and no case replaces it.
			/// </summary>
			public static string GetDelimiter(ScriptingOptions scriptingOptions, Delimiters delimiter)
			{
				string sResultDelimiter = string.Empty;

				if (scriptingOptions == null || scriptingOptions.DelimitersVal == null
					|| !scriptingOptions.DelimitersVal.TryGetValue(delimiter, out sResultDelimiter))
				{
					switch (delimiter)
					{
						case Delimiters.BatchSeparator:
						case Delimiters.CommandEnd:
							sResultDelimiter = GetDelimiterDefault(delimiter);
							break;
					}
				}

				return sResultDelimiter;
			}

			/// <summary>
			/// The batch separator is read from SqlServerSettings at call time, and the command end
			/// from the ConstStrings constant. Any other value yields an empty string.
			/// </summary>
			public static string GetDelimiterDefault(Delimiters delimiter)
			{
				string sResultDelimiter = string.Empty;

				switch (delimiter)
				{
					case Delimiters.BatchSeparator:
						sResultDelimiter = SqlServerSettings.Instance.BatchSeparator;
						break;
					case Delimiters.CommandEnd:
						sResultDelimiter = ConstStrings.SqlDelimiter_Semicolumn;
						break;
				}

				return sResultDelimiter;
			}
			public static ScriptingOptions Default
			{
				get
				{
					ScriptingOptions scriptingOptionsDefault = new ScriptingOptions();
					return scriptingOptionsDefault;
				}
			}
		}

		/// <summary>
		/// Holds a server version and compares, hashes and clones by properties through DoeUtils
		/// rather than by reference.
		/// </summary>
		[Serializable]
		public sealed class Versions : ICloneable
		{
			public static Versions Default
			{
				get
				{
					Versions versionsDefault = new Versions();
					// Defaults to major 9. Options whose versions are never set therefore take the
					// CREATE LOGIN, CREATE USER and CREATE ROLE paths.
					versionsDefault.ServerVersion = new DatabaseVersion(9, 0);
					return versionsDefault;
				}
			}
			public DatabaseVersion ServerVersion;

			public static bool Compare(Versions versions1, Versions versions2)
			{
				bool bEquals = DoeUtils.EqualsByProperties(versions1, versions2);

				return bEquals;
			}

			public static bool Equals(Versions versionsSource, Versions versionsTarget)
			{
				return Versions.Compare(versionsSource, versionsTarget);
			}

			public bool Equals(Versions versions)
			{
				return Versions.Compare(this, versions);
			}

			/// <summary>
			/// Returns false for null or for an object that is not a Versions, before any property
			/// comparison.
			/// </summary>
			public override bool Equals(object oVersions)
			{
				bool bEquals = false;
				Versions versions = oVersions as Versions;
				bEquals = versions != null;
				if (bEquals)
				{ bEquals = this.Equals(versions); }

				return bEquals;
			}

			public override int GetHashCode()
			{
				int iHashCode = DoeUtils.GetHashCodeByProperties(this);

				return iHashCode;
			}

			/// <summary>
			/// Both == and != route through Compare, so they compare properties rather than
			/// references; inside this class, use ReferenceEquals when identity is meant.
			/// </summary>
			public static bool operator ==(Versions versionsSource, Versions versionsTarget)
			{ return Versions.Equals(versionsSource, versionsTarget); }

			public static bool operator !=(Versions versionsSource, Versions versionsTarget)
			{ return !(versionsSource == versionsTarget); }

			#region ICloneable Members
			/// <summary>
			/// Returns the deep, property-by-property copy from CloneDeep, so changing the clone's
			/// ServerVersion field leaves the original alone.
			/// </summary>
			public object Clone()
			{
				return this.CloneDeep();
			}

			public Versions CloneDeep()
			{
				Versions versionsClone = DoeUtils.CloneDeepByProperties(this);

				return versionsClone;
			}
			#endregion ICloneable Members
		}
#endregion Types
	}
}
