/*
 * Static menu handlers that script SQL Server objects and exercise TRL loading. AlterInEditor and
 * IdleDelegate_ScriptAlter share GetTrlsAppropriate_AlterInEditor, which accepts views, procedures
 * and non-scalar functions. AlterInEditor builds one SQL object per accepted TRL and appends each
 * script to a shared StringBuilder as that object finishes loading, then opens the editor once the
 * last one is in. CreateSequence fills a code snippet template and activates it in a new editor.
 * The DEBUG_TEST handlers read a TRL while a pool thread holds the background connection, release
 * it via the bBackgroundConnectionLocked flag from a queued delegate, and report through
 * ShowResult, with bTestEntered marking a run in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using ActiproSoftware.SyntaxEditor;
using DevExpress.XtraBars;

using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Db;
using Quest.Toad.SqlServer;
using Quest.Toad.Editor;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.CodeInsight;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Action;
using Quest.Toad.Notification;
using Quest.Toad.Cache;

using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.ActionHandler.Scripting
{
	#region public abstract class ScriptingActions
	/// <summary>
	/// This class describes common handlers for the actions.
	/// Handlers are in use by actions of several providers
	/// </summary>
	public abstract class ScriptingActions
	{
		#region public static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(object sender, ItemClickEventArgs e)
		public static void
		DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(object sender, ItemClickEventArgs e)
		{
			// Passes the private ITrlListExtended overload as the test body; the method group
			// binds to Action<ITrlListExtended>.
			DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(DEBUG_TEST_FetchngInfinitive_DatabaseListTrl, sender, e);
		}
		#endregion public static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(object sender, ItemClickEventArgs e)

		#region public static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		public static void
		DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		{
			// Passes the private direct-call test as the body, which runs once for each ViewTrl
			// among the invocation point's data TRLs.
			DEBUG_TEST_HasNoData_ViewPropertiesTrl(DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl, sender, e);
		} // public static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		#endregion public static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)

		#region public static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		public static void
		DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		{
			// Same driver as the direct variant, but this body turns on background processing and
			// listens for Updated.
			DEBUG_TEST_HasNoData_ViewPropertiesTrl(DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl, sender, e);
		} // public static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)
		#endregion public static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(object sender, ItemClickEventArgs e)

		#region public static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(Action<ITrlListExtended> TestHandler, object sender, ItemClickEventArgs e)
		public static void
		DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(Action<ITrlListExtended> TestHandler, object sender, ItemClickEventArgs e)
		{
			UIActionEntry	actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
			// Only a DatabaseListTrl context is accepted; the as-cast gives null for any other
			// type.
			ITrl			trl 		= UIActionEntry.GetContextTrl(actionEntry) as DatabaseListTrl;
			// The flag is also the branch condition: it stays set while the body runs and is
			// cleared in finally even when the body throws.
			bTestEntered				= trl != null;
			if(bTestEntered)
			{
				try
				{
					TestHandler((ITrlListExtended)trl);
				}
				finally
				{
					bTestEntered = false;
				}
			}
			else
			{
				// Reached when the context TRL is null or is not a DatabaseListTrl.
				throw new NotSupportedException("'{0}' tests can not be called while the previous call does not comlete".FormatStr("DEBUG_TEST_FetchngInfinitive_DatabaseListTrl"));
			}
		} // public static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(Action<ITrlListExtended> TestHandler, object sender, ItemClickEventArgs e)
		#endregion public static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(Action<ITrlListExtended> TestHandler, object sender, ItemClickEventArgs e)

		#region public static void DEBUG_TEST_HasNoData_ViewPropertiesTrl(Action<BaseObjPropertiesTrl> TestHandler, object sender, ItemClickEventArgs e)
		public static void
		DEBUG_TEST_HasNoData_ViewPropertiesTrl(Action<BaseObjPropertiesTrl> TestHandler, object sender, ItemClickEventArgs e)
		{
			UIActionEntry	actionEntry	= UIActionEntry.GetUIActionEntry(e.Item);
			// GetDataTrls may return null; null and empty both end at the message box.
			ITrl[]				tarrTrls	= actionEntry.UIInvocationPoint.GetDataTrls();
			if((tarrTrls != null) && (tarrTrls.Length > 0))
			{
				// Keeps only ViewTrl items and swaps each for its ViewPropertiesTrl, built from
				// the parser's Schema, Extra[1] and DatabaseObject. For example, 3 TRLs of which 2
				// are views leave 2 properties TRLs, so the body runs twice.
				tarrTrls = tarrTrls.Where(trl => trl is ViewTrl).Select(trl => ViewPropertiesTrl.GetViewPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject)).ToArray();
			}
			// Checked again because the filter can leave no items.
			if((tarrTrls != null) && tarrTrls.Any())
			{
				foreach(BaseObjPropertiesTrl basePropertiesTrl in tarrTrls)
				{
					// A run that starts while another is in progress throws instead of
					// overlapping. The flag is reset in finally, so a body that throws does not
					// block later runs.
					if(bTestEntered)
					{
						throw new NotSupportedException("'{0}' tests can not be called while the previous call does not comlete".FormatStr("DEBUG_TEST_HasNoData_ViewPropertiesTrl"));
					}
					bTestEntered = true;
					try
					{
						TestHandler(basePropertiesTrl);
					}
					finally
					{
						bTestEntered = false;
					}
				}
			}
			else
			{
				// Shown when no view TRL is available to test.
				MessageBox.Show("There are not TRLs to test", "DEBUG_TEST_HasNoData_ViewPropertiesTrl");
			}
		} // public static void DEBUG_TEST_HasNoData_ViewPropertiesTrl(Action<BaseObjPropertiesTrl> TestHandler, object sender, ItemClickEventArgs e)
		#endregion public static void DEBUG_TEST_HasNoData_ViewPropertiesTrl(Action<BaseObjPropertiesTrl> TestHandler, object sender, ItemClickEventArgs e)

		#region private static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(ITrlListExtended trl)
		private static void
		DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(ITrlListExtended trl)
		{
			Connection connection = (Connection)((ITrl)trl).Connection;
			EventHandler	handlerUpdated				= delegate(object sender, EventArgs eventArgs)
			{
				// Reports whatever the background fetch delivered, using the sender as the TRL.
				ShowResult("Background loading", "DEBUG_TEST_FetchngInfinitive_DatabaseListTrl", (FastTable)((ITrlData)sender).Data, (ITrl)sender);
			};
			// Detaches and forgets the list TRL kept from a previous run before starting a new
			// one.
			if(c_itrl_FetchngInfinitive != null)
			{
				c_itrl_FetchngInfinitive.Updated -= handlerUpdated;
				c_itrl_FetchngInfinitive = null;
			}
			Quest.Toad.Cache.LiveCache.InvalidateCache((ITrl)trl);
			ITrlData	trlDatabases	= DatabaseListTrl.GetDatabaseListTrl(((ITrl)trl).Connection);
			// The list TRL for the same connection is kept in the static field, with an Updated
			// subscription and background processing on, so a later background completion is
			// reported by handlerUpdated.
			c_itrl_FetchngInfinitive = (ITrlUpdateExtended)trlDatabases;
			c_itrl_FetchngInfinitive.Updated += handlerUpdated;
			c_itrl_FetchngInfinitive.BackgroundProcessing = true;
			
			FastTable	fastTable	= (FastTable)trlDatabases.Data;
			// Data is read, then the cache entry is invalidated and Data is read again; the second
			// read is the one checked and reported.
			Quest.Toad.Cache.LiveCache.InvalidateCache((ITrl)trlDatabases);
			fastTable			= (FastTable)trlDatabases.Data;
			// Not processing and having columns means the second read returned loaded data
			// directly, so the subscription is dropped. Otherwise it stays attached for the
			// background Updated.
			if((c_itrl_FetchngInfinitive.Processing == false) && (fastTable.Columns.Count > 0))
			{
				c_itrl_FetchngInfinitive.Updated -= handlerUpdated;
				c_itrl_FetchngInfinitive = null;
			}
			
			// Reports the direct read under the TRL that was passed in, not under the list TRL.
			ShowResult("External direct loading", "DEBUG_TEST_FetchngInfinitive_DatabaseListTrl", fastTable, (ITrl)trl);
		} // private static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(ITrlListExtended trl)
		#endregion private static void DEBUG_TEST_FetchngInfinitive_DatabaseListTrl(ITrlListExtended trl)

		#region private static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		private static void
		DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		{
			Connection connectionToLock				= (Connection)trl.Connection;
			// A pool thread takes the background connection's lock before any read; this call
			// returns after a fixed 300 ms wait.
			LockConnectionAndWaitWhileHasLocked(connectionToLock, c_nTimeoutMillisec);
			// Queued work that first releases the lock, then loads a fresh ViewPropertiesTrl for
			// the same object, giving a second result to compare.
			Global.BeginInvoke(new Action(delegate() {
				UnlockConnectionAndWaitWhileHasUnlocked();
				ViewPropertiesTrl				trlDirect	= ViewPropertiesTrl.GetViewPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
				FastTable					fastTable	= null;
				fastTable	= (FastTable)trlDirect.Data;
				 
				ShowResult("Direct loading", "DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl", fastTable, trlDirect);
			}));

			// Runs on the calling thread while the pool thread still holds the lock, unless the
			// queued delegate has already released it.
			FastTable	fastTable_		= (FastTable)trl.Data;
			ShowResult("External direct loading", "DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl", fastTable_, trl);
		} // private static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		#endregion private static void DEBUG_TEST_HasNoData_DirectCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)

		#region private static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		private static void
		DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		{
			Connection connectionToLock				= (Connection)trl.Connection;
			LockConnectionAndWaitWhileHasLocked(connectionToLock, c_nTimeoutMillisec);

			FastTable					fastTable	= null;
			ViewPropertiesTrl			trlBackground_ViewPropertiesTrl	= null;
			// Called when trl raises Updated: it reads trl.Data again into the shared local and
			// reports it.
			EventHandler				handlerUpdated	= delegate(object oSenderPar, EventArgs eventArgs) {
																fastTable = (FastTable)trl.Data;
																ShowResult("External background loading", "DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl", fastTable, trl);
														};
			// Queued release followed by a separate ViewPropertiesTrl read, reported as the
			// last-called loading.
			Global.BeginInvoke(new Action(delegate() {
																	UnlockConnectionAndWaitWhileHasUnlocked();
																	trlBackground_ViewPropertiesTrl	= ViewPropertiesTrl.GetViewPropertiesTrl(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
																	fastTable = (FastTable)trlBackground_ViewPropertiesTrl.Data;
																	ShowResult("Last called loading", "DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl", fastTable, trlBackground_ViewPropertiesTrl);
																}));
			// Background processing is enabled and the handler is attached before Data is read, so
			// an Updated raised by this read reaches the handler.
			trl.BackgroundProcessing				= true;
			trl.Updated								+= handlerUpdated;
			fastTable								= (FastTable)trl.Data;

			// Data is already loaded and nothing is processing, so no Updated is expected; detach
			// and report the direct result.
			if(trl.Processing == false && fastTable.Columns.Count > 0)
			{
				trl.Updated							-= handlerUpdated;
				ShowResult("Direct loading", "DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl", fastTable, trl);
			}
		} // private static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)
		#endregion private static void DEBUG_TEST_HasNoData_BackgroundCallWaiting_ViewPropertiesTrl(BaseObjPropertiesTrl trl)

		#region private static void UnlockConnectionAndWaitWhileHasUnlocked()
		private static void
		UnlockConnectionAndWaitWhileHasUnlocked()
		{
			// Ends the loop in LockConnectionAndWaitWhileHasLocked. That worker polls every
			// c_nTimeoutMillisec (100 ms), so the 300 ms sleep covers at least two polls before
			// the caller goes on to read.
			bBackgroundConnectionLocked				= false;
			Thread.Sleep(300);
		}
		#endregion private static void UnlockConnectionAndWaitWhileHasUnlocked()

		#region private static void LockConnectionAndWaitWhileHasLocked(Connection connection, int c_nTimeoutMillisec)
		/// <summary>
		/// The parameter hides the c_nTimeoutMillisec constant; both callers pass that constant.
		/// </summary>
		private static void
		LockConnectionAndWaitWhileHasLocked(Connection connection, int c_nTimeoutMillisec)
		{
			// The worker takes a monitor lock on the connection's background IDbConnection, so any
			// code that locks the same object waits until the loop ends.
			ThreadPool.QueueUserWorkItem(delegate(object oConnectionToLockPar) {
				Connection	connectionToLock	= (Connection)oConnectionToLockPar;
				System.Data.IDbConnection dbConn = connectionToLock.Db(ConnectionType.Background);
				lock (dbConn)
				{

					// Set only after the lock is taken; UnlockConnectionAndWaitWhileHasUnlocked
					// clears it.
					bBackgroundConnectionLocked = true;
					do
					{
						Thread.Sleep(c_nTimeoutMillisec);
					} while (bBackgroundConnectionLocked);
				}
			}, connection);
			// Fixed delay of three poll intervals, 300 ms with the 100 ms constant, to let the
			// worker reach the lock before the caller reads.
			Thread.Sleep(c_nTimeoutMillisec*3);
		}
		#endregion private static void LockConnectionAndWaitWhileHasLocked(Connection connection, int c_nTimeoutMillisec)

		#region private static void ShowResult(string sSubtestName, string sTestName, FastTable fastTable, ITrl itrl)
		private static void
		ShowResult(string sSubtestName, string sTestName, FastTable fastTable, ITrl itrl)
		{
			// The text lists the TRL's runtime type, its Location, and the column and row counts.
			string	sOutputLine	= String.Format(sSubtestName+" is completed.\r\n"+
												"TRL: '{0}'\r\n location: '{1}'\r\n Columns = '{2}', Rows = '{3}'",
												itrl.GetType().FullName, itrl.Location, fastTable.Columns.Count, fastTable.Rows.Count);
			// An empty column set is reported as SelectComplete_EmptySet and any columns as
			// SelectCompleted; the test name becomes the output category.
			NotificationManager.SendOutput(
				itrl,
				fastTable.Columns.Count > 0 ? (int)NotificationId.SelectCompleted : (int)NotificationId.SelectComplete_EmptySet,
				new OutputEventArgs.OutputCategory(sTestName),
				sOutputLine
			);
		} // private static void ShowResult(string sSubtestName, string sTestName, FastTable fastTable, ITrl itrl)
		#endregion private static void ShowResult(string sSubtestName, string sTestName, FastTable fastTable, ITrl itrl)

		#region public static void AlterInEditor(object sender, ItemClickEventArgs e)
		/// <summary>
		/// Handler in charge of opening an ALTER editor
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		public static void
		AlterInEditor(object sender, ItemClickEventArgs e)
		{
			UIActionEntry	actionEntry	= UIActionEntry.GetUIActionEntry(e.Item);
			ITrl[]			tarrTrls	= actionEntry.UIInvocationPoint.GetDataTrls();
			// Nothing happens when the invocation point has no data TRLs.
			if((tarrTrls != null) && (tarrTrls.Length > 0))
			{
				// Drops everything except views, procedures and non-scalar functions; in this mode
				// the result is never null.
				ITrl[]	tarrTrls_Appropriate	= GetTrlsAppropriate_AlterInEditor(tarrTrls, false);
				if(tarrTrls_Appropriate.Length > 0)
				{
					// Capacity assumes one default-length script per object, to limit regrowth.
					StringBuilder	sb				= new StringBuilder(ScriptUtils.DefaultObjectScriptLength * tarrTrls_Appropriate.Length);
					ScriptOptions	scriptOptions	= ScriptOptions.GetScriptOptionsAlterInEditor(tarrTrls_Appropriate[0].Connection);
					// Headers separate the scripts only when more than one object goes into the
					// same editor.
					scriptOptions.HeadersEnabled	= tarrTrls_Appropriate.Length > 1;
					// The total and the list let the load-done handler tell when the last object
					// has finished. With 2 views and 1 procedure, the editor opens on the third
					// load.
					int				nTrlsNumberToProcess	= tarrTrls_Appropriate.Length;
					ArrayList		ilstSqlObjectsProcessed	= new ArrayList(nTrlsNumberToProcess);
					foreach(ITrl itrl in tarrTrls_Appropriate)
					{
						ToadObjectType	toadObjectType	= Utils.TrlTypeNameToToadObjectType(itrl);
						// Each type the filter accepts has a case, and each object is built for
						// Alter with background loading.
						switch (toadObjectType)
						{
							case ToadObjectType.ConstOBJECT_TYPE_VIEW:
								AlterInEditor<ViewSqlObject, ViewProperties>(
									new ViewSqlObject(itrl.Location, EnumActionType.Alter, itrl.Connection, bBackground: true),
									itrl, sb, scriptOptions, nTrlsNumberToProcess, ilstSqlObjectsProcessed
								);
								break;
							case ToadObjectType.ConstOBJECT_TYPE_PROCEDURE:
								AlterInEditor<SPSqlObject, SPProperties>(
									new SPSqlObject(itrl.Location, EnumActionType.Alter, itrl.Connection, bBackground: true),
									itrl, sb, scriptOptions, nTrlsNumberToProcess, ilstSqlObjectsProcessed
								);
								break;
							case ToadObjectType.ConstOBJECT_TYPE_FUNCTION:
								AlterInEditor<Doe.UDF.UDFSqlObject, Doe.UDF.UDFCLRPropertiesData>(
									new Doe.UDF.UDFSqlObject(itrl.Location, EnumActionType.Alter, itrl.Connection, bBackground: true),
									itrl, sb, scriptOptions, nTrlsNumberToProcess, ilstSqlObjectsProcessed
								);
								break;
						}
					}
				}
			}
		} // public static void AlterInEditor(object sender, ItemClickEventArgs e)
		#endregion public static void AlterInEditor(object sender, ItemClickEventArgs e)

		public static void CreateSequence(Object sender, ItemClickEventArgs e)
		{
			// Only the presence of a TRL is checked; nothing from it goes into the snippet.
			var trlCollection = ActionEditForm.GetTrlCollection(e);

			if (trlCollection != null && trlCollection.Count > 0)
			{
				var sqlXmlDoc = new XmlDocument();

				sqlXmlDoc.InnerXml = InsightItem.SnippetXmlTemplate;

				var publicXmlMgr = new XmlNamespaceManager(sqlXmlDoc.NameTable);
				// XPath matches namespaced elements only through a bound prefix, so cs is mapped
				// to the code snippet namespace that the queries below use.
				publicXmlMgr.AddNamespace("cs", "http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet");

				XmlElement declarations = (XmlElement)sqlXmlDoc.SelectSingleNode("/cs:CodeSnippets/cs:CodeSnippet/cs:Snippet/cs:Declarations", publicXmlMgr);
				// Adds the sequence_name literal that $sequence_name$ in the code refers to, so
				// the user is prompted for it when the snippet is activated.
				XmlElement literalElem = LanguageDialect.CreateSnippetParameter(sqlXmlDoc, "sequence_name", null, "sequence_name");
				declarations.AppendChild(literalElem);

				XmlElement code = (XmlElement)sqlXmlDoc.SelectSingleNode("/cs:CodeSnippets/cs:CodeSnippet/cs:Snippet/cs:Code", publicXmlMgr);
				// MINVALUE and MAXVALUE are the 32-bit int limits. With no arguments and no
				// braces, Format returns the text unchanged.
				code.InnerText = String.Format("CREATE SEQUENCE $sequence_name$          \r\n" + 
                 "                 START WITH 1\r\n" +
                 "                 INCREMENT BY 1\r\n" +
                 "                 MINVALUE -2147483648\r\n" +
                 "                 MAXVALUE 2147483647"
				);

				XmlElement titleElem = (XmlElement)sqlXmlDoc.SelectSingleNode("/cs:CodeSnippets/cs:CodeSnippet/cs:Header/cs:Title", publicXmlMgr);
				titleElem.InnerText = Global.GetString(typeof(ScriptingActions), "Create new sequence");

				var snippets = CodeSnippet.LoadFromXml(sqlXmlDoc, false);

				// A new editor is opened, and the first snippet loaded from the document is
				// activated in it.
				var editorForm = EditorForm.NewEditorForm();

				editorForm.Editor.IntelliPrompt.CodeSnippets.Activate(snippets[0]);
			}
		}

		#region public static void IdleDelegate_ScriptAlter(BarItem item)
		/// <summary>
		/// Idle handler controlling actions that available when some appropriate TRL is selected
		/// </summary>
		/// <param name="item">action item</param>
		public static void
		IdleDelegate_ScriptAlter(BarItem item)
		{
			// Disabled by default, so a missing action entry leaves the item off.
			bool			bFlagEnabled		= false;
			UIActionEntry	actionEntry			= UIActionEntry.GetUIActionEntry(item);
			if(actionEntry != null)
			{
				// Check-only mode returns null when nothing qualifies and an empty array when
				// something does; only null versus non-null matters here.
				bFlagEnabled	= GetTrlsAppropriate_AlterInEditor(actionEntry.UIInvocationPoint.GetDataTrls(), true) != null;
			}
			item.Enabled = bFlagEnabled;
		} // public static void IdleDelegate_ScriptAlter(BarItem item)
		#endregion public static void IdleDelegate_ScriptAlter(BarItem item)

		#region public static DialogResult ShowStoredProcEditForm_FromSql(object sender, string sScriptStoredProc, IConnection iconnection, string sDatabaseName, DoeCustomParamsArgs<string> doeCustomParamsArgs)
		public static System.Windows.Forms.DialogResult
		ShowStoredProcEditForm_FromSql(object sender, string sScriptStoredProc, IConnection iconnection, string sDatabaseName, DoeCustomParamsArgs<string> doeCustomParamsArgs)
		{
			ActionEntry			actionEntry_CreateStoredProc		= ActionManager.GetActionByName("SqlServer.CreateStoredProc");
			// Throws when the action is not registered, so the form cannot open without it.
			if(actionEntry_CreateStoredProc == null)
			{
				throw new InvalidOperationException("Action with identifier: '{0}' is not found".FormatStr("CreateStoredProc"));
			}
			// The list TRL for the given database is the context handed to the form.
			StoredProcListTrl	storedProcListTrl					= StoredProcListTrl.GetStoredProcListTrl(iconnection, sDatabaseName);
			BaseDoeForm.Create(actionEntry_CreateStoredProc, storedProcListTrl, doeCustomParamsArgs);
			// OK is returned once the form is created; it does not reflect what the user later
			// does in the form.
			return System.Windows.Forms.DialogResult.OK;
		} // public static DialogResult ShowStoredProcEditForm_FromSql(object sender, string sScriptStoredProc, IConnection iconnection, string sDatabaseName, DoeCustomParamsArgs<string> doeCustomParamsArgs)
		#endregion public static DialogResult ShowStoredProcEditForm_FromSql(object sender, string sScriptStoredProc, IConnection iconnection, string sDatabaseName, DoeCustomParamsArgs<string> doeCustomParamsArgs)

		#region private static ITrl[] GetTrlsAppropriate_AlterInEditor(IEnumerable<ITrl> ieITrls, bool bDoNotGetButCheckOnly)
		private static ITrl[]
		GetTrlsAppropriate_AlterInEditor(IEnumerable<ITrl> ieITrls, bool bDoNotGetButCheckOnly)
		{
			ITrl[]			tarrTrls;
			ToadObjectType[]		atoadObjectTypesAppropriate		= new ToadObjectType[]
				{
					ToadObjectType.ConstOBJECT_TYPE_VIEW,
					ToadObjectType.ConstOBJECT_TYPE_PROCEDURE,
					ToadObjectType.ConstOBJECT_TYPE_FUNCTION
				};
			// Functions qualify only as a UdfTrl of non-scalar type; a function-typed TRL of any
			// other class is rejected too.
			Func<ITrl, bool>    FuncIsTrlAppropriate_Handler	= delegate(ITrl itrlPar)
				{
					ToadObjectType	toadObjectType		= Utils.TrlTypeNameToToadObjectType(itrlPar);
					bool			bFlagAppropriate	= atoadObjectTypesAppropriate.Contains(toadObjectType);
					if(bFlagAppropriate == true && toadObjectType == ToadObjectType.ConstOBJECT_TYPE_FUNCTION)
					{
						UdfTrl		udfTrl	= itrlPar as UdfTrl;
						if(udfTrl == null || udfTrl.FunctionType == UdfType.Scalar)
						{
							bFlagAppropriate	= false;
						}
					}
					return bFlagAppropriate;
				};
			tarrTrls					= null;
			// Check-only mode stops at the first match. Example: [ViewTrl, scalar UdfTrl] gives an
			// empty array here and [ViewTrl] in get mode. With no match, this mode returns null
			// and get mode returns an empty array.
			if(bDoNotGetButCheckOnly == true)
			{
				if(ieITrls.Any(FuncIsTrlAppropriate_Handler))
				{
					tarrTrls = new ITrl[0];
				}
			}
			else
			{
				tarrTrls		= ieITrls.Where(itrl => FuncIsTrlAppropriate_Handler(itrl)).ToArray();
			}
			return tarrTrls;
		} // private static ITrl[] GetTrlsAppropriate_AlterInEditor(IEnumerable<ITrl> ieITrls, bool bDoNotGetButCheckOnly)
		#endregion private static ITrl[] GetTrlsAppropriate_AlterInEditor(IEnumerable<ITrl> ieITrls, bool bDoNotGetButCheckOnly)

		#region private static void AlterInEditor<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObjectToProcess, ITrl itrl, StringBuilder sb, ScriptOptions scriptOptions, int nTrlsNumberToProcess, IList ilstSqlObjectsProcessed)
		private static void
		AlterInEditor<TSqlObject, TSqlObjectProperties>(
			TSqlObject tsqlObjectToProcess, ITrl itrl
			,StringBuilder sb, ScriptOptions scriptOptions
			,int nTrlsNumberToProcess, IList ilstSqlObjectsProcessed)
			where TSqlObject : BaseSqlObject<TSqlObjectProperties>
			where TSqlObjectProperties : BaseSqlObjectProperties
		{
			// Runs once per object when its properties are loaded: it records the object and
			// appends its script. The TRL is passed on only when the processed count reaches the
			// total, so the editor opens once, with the TRL of whichever object finished last.
			RoutedEventHandler	handlerLoadDone	= delegate(object senderParam, RoutedEventArgs eParam) {
				// Source carries the loaded object both in the real event and in the synthesized
				// call below.
				TSqlObject	devicesTablespacesPropertiesGroup	= (TSqlObject)eParam.Source;
				ilstSqlObjectsProcessed.Add(devicesTablespacesPropertiesGroup);

				Properties_LoadDoneHandler<TSqlObject, TSqlObjectProperties>(
					devicesTablespacesPropertiesGroup,
					sb,
					scriptOptions,
					ilstSqlObjectsProcessed.Count >= nTrlsNumberToProcess ? itrl : null);
			};
			// An object that is already loaded raises no LoadDone, so the handler is called
			// directly with arguments built the way the event would build them.
			if(tsqlObjectToProcess.IsReady)
			{
				handlerLoadDone(
					tsqlObjectToProcess, new RoutedEventArgs(BaseSqlObject<TSqlObjectProperties>.LoadDoneEvent, tsqlObjectToProcess));
			}
			else
			{
				// Scripts are appended in the order loads complete, which can differ from the
				// selection order.
				tsqlObjectToProcess.LoadDone += handlerLoadDone;
			}
		} // private static void AlterInEditor<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObjectToProcess, ITrl itrl, StringBuilder sb, ScriptOptions scriptOptions, int nTrlsNumberToProcess, IList ilstSqlObjectsProcessed)
		#endregion private static void AlterInEditor<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObjectToProcess, ITrl itrl, StringBuilder sb, ScriptOptions scriptOptions, int nTrlsNumberToProcess, IList ilstSqlObjectsProcessed)

		#region private static void Properties_LoadDoneHandler<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObject, StringBuilder sb, ScriptOptions scriptOptions, ITrl itrl)
		private static void
		Properties_LoadDoneHandler<TSqlObject, TSqlObjectProperties>(
			TSqlObject tsqlObject, StringBuilder sb, ScriptOptions scriptOptions, ITrl itrl)
			where TSqlObject : BaseSqlObject<TSqlObjectProperties>
			where TSqlObjectProperties : BaseSqlObjectProperties
		{
			// A null object adds nothing but still lets the last call open the editor.
			if(tsqlObject != null)
			{
				// With headers on, each script is preceded by a blank line and a header built from
				// the object's schema, name and type.
				if(scriptOptions.HeadersEnabled == true)
				{
					DBObjectIDStruct	dbObjectIDStruct	= tsqlObject.PropertiesTarget.ObjectId;
					sb.AppendLine();
					sb.AppendLine(
						ScriptUtils.GetScriptHeader(dbObjectIDStruct.SchemaName, dbObjectIDStruct.ObjectName, null, dbObjectIDStruct.ObjectType, scriptOptions)
					);
				}
				// Appends to the shared builder, so the scripts of all objects end up in one text.
				tsqlObject.GetScript(sb, scriptOptions, null);
			}
			// Non-null only for the last object. The editor is opened through Global.BeginInvoke
			// with the collected text and the TRL's Description.
			if(itrl != null)
			{
				Global.BeginInvoke(new Action(delegate() {
					ScriptUtils.OpenScriptInEditor(sb, scriptOptions, itrl, itrl.Description);
				}));
			}
		} // private static void Properties_LoadDoneHandler<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObject, StringBuilder sb, ScriptOptions scriptOptions, ITrl itrl)
		#endregion private static void Properties_LoadDoneHandler<TSqlObject, TSqlObjectProperties>(TSqlObject tsqlObject, StringBuilder sb, ScriptOptions scriptOptions, ITrl itrl)

		#region Private members
		/// <summary>
		/// Marks a DEBUG_TEST run in progress; volatile because the handlers read and write it
		/// without a lock.
		/// </summary>
		static private volatile bool	bTestEntered;
		/// <summary>
		/// Handshake flag: the locking worker spins while it is true, and clearing it releases the
		/// lock.
		/// </summary>
		static private volatile bool	bBackgroundConnectionLocked;
		/// <summary>
		/// Poll interval of the locking worker, and the base of its 3× start-up wait.
		/// </summary>
		private const int				c_nTimeoutMillisec					= 100;
		/// <summary>
		/// List TRL whose Updated subscription stays attached after a run that found no data yet;
		/// null otherwise.
		/// </summary>
		private static ITrlUpdateExtended c_itrl_FetchngInfinitive		;
		#endregion Private members
	} // public abstract class ScriptingActions
	#endregion public abstract class ScriptingActions
} // namespace Quest.Toad.SqlServer.ActionHandler.Scripting
