/**
 * Class ServerTriggerPropertiesTrl: Defines and handles trl/dnl/norlera for Server Trigger Properties
 */

using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query.ServerTriggers;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ServerTriggers
{

	/// <summary>
	/// Displays general information about the specified trigger in server scope.
	/// </summary>
	public sealed class ServerTriggerPropertiesTrl : BaseObjPropertiesTrl
	{
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="trl">trl object</param>
		/// <param name="conn">connection object</param>
		public ServerTriggerPropertiesTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
		{
			HelpFile = "Toad.chm";
			HelpTopic = @"Database_Browser\Object_Explorer.htm";
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

			// The trigger name travels in the parser's Schema part, as the trl locator places it
			// there.
			Sql = serverTriggerPropertiesSql;
			Parameters = new object[] {
				new SqlParameter("@Name", Parser.Schema),   //trigger
			};
		}

		/// <summary>
		/// Overriding QueryDone event in order to define what is displayed. 
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">additional parameters</param>
		/// <exception cref="System.NullReferenceException">fastTable is null </exception>
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{

			FastTable fastTable = FastTable;

			// With no columns or no rows nothing is translated and the base handler is not called.
			if ((fastTable != null) && (fastTable.Columns.Count > 0) && (fastTable.Rows.Count > 0))
			{
				fastTable.BeginLoadData();

				#region Rename columns
				FastUtil.RenameCaption(fastTable, "TriggerID", Global.GetString(typeof(ServerTriggerPropertiesTrl), "ID"));
				FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Name"));
				FastUtil.RenameCaption(fastTable, "DateCreated", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Creation date"));
				FastUtil.RenameCaption(fastTable, "DateModified", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Modification date"));
				//this is a new column
				int index = fastTable.Columns.IndexOf("DateModified");
				// IsCLRType is added straight after DateModified to hold a localized yes or no
				// text.
				fastTable.Columns.Insert(++index, new FastColumn("IsCLRType", typeof(string)));
				FastUtil.RenameCaption(fastTable, "IsCLRType", Global.GetString(typeof(ServerTriggerPropertiesTrl), "CLR trigger"));
				FastUtil.RenameCaption(fastTable, "Enabled", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Enabled"));
				FastUtil.RenameCaption(fastTable, "AssemblyName", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Assembly name"));
				FastUtil.RenameCaption(fastTable, "ClassName", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Assembly class"));
				FastUtil.RenameCaption(fastTable, "MethodName", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Method name"));
				FastUtil.RenameCaption(fastTable, "AnsiNullsStatus", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Setting of ANSI_NULLS at creation time"));
				FastUtil.RenameCaption(fastTable, "QuotedIdentifierStatus", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
				FastUtil.RenameCaption(fastTable, "IsEncrypted", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Encrypted"));
				FastUtil.HideColumn(fastTable, "ExecutionContext");
				FastUtil.RenameCaption(fastTable, "ExecutionContextPrincipal", Global.GetString(typeof(ServerTriggerPropertiesTrl), "Execution context"));
				FastUtil.HideColumn(fastTable, "TriggerType");
				FastUtil.HideColumn(fastTable, "Definition");
				#endregion

				//swith the data 
				FastRow row = fastTable.Rows[0];
                
				// Trigger type "TA" marks a CLR trigger; the cast throws if TriggerType is a
				// database null.
				bool isClrTrigger = ((string) row["TriggerType"]).Equals("TA");
				//new column
				row["IsCLRType"] = isClrTrigger ? localizedTrue : localizedFalse;

				//translate system status based on the fact that this is a clr trigger or not
				if (!isClrTrigger)
				{
					//System triggers do not have properties below
					row["AssemblyName"] = localizedNA;
					row["ClassName"] = localizedNA;
					row["MethodName"] = localizedNA;

					// For SQL triggers the flags arrive as "1" or other strings and are replaced
					// with localized true or false text, which the bool properties below compare
					// against.
					row["AnsiNullsStatus"] = ((string)row["AnsiNullsStatus"]).Equals("1") ? localizedTrue : localizedFalse;
					row["QuotedIdentifierStatus"] = ((string)row["QuotedIdentifierStatus"]).Equals("1") ? localizedTrue : localizedFalse;
					row["IsEncrypted"] = ((string)row["IsEncrypted"]).Equals("1") ? localizedTrue : localizedFalse;

				}
				else
				{
					//CLR triggers do not have the next three properties
					row["AnsiNullsStatus"] = localizedNA;
					row["QuotedIdentifierStatus"] = localizedNA;
					row["IsEncrypted"] = localizedNA;
				}

				row["Enabled"] = ((string)row["Enabled"]).Equals("1") ? localizedTrue : localizedFalse;
				// A missing value reads as 0, which leaves ExecutionContextPrincipal untouched; 1
				// and 2 become CALLER and OWNER.
				int executionContext = DoeUtils.ReadIntField(row, "ExecutionContext", 0);
				switch (executionContext)
				{
					case 1: row["ExecutionContextPrincipal"] = "CALLER";
						break;
					case 2: row["ExecutionContextPrincipal"] = "OWNER";
						break;
				}

				// The base handler runs after the row is translated, so it sees the localized
				// values.
				base.QueryDone_EventHandler(sender, e);

				fastTable.EndLoadData();
			}
		}

		/// <summary>
		/// Get TRIGGER_ID
		/// </summary>
		public int ID
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				// The cast throws if TriggerID is not stored as an int.
				return (int)properties["TriggerID"];
			}
		}

		/// <summary>
		/// Get NAME
		/// </summary>
		public string TriggerName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (string)properties["Name"];
			}
		}

		/// <summary>
		/// Get CREATE_DATE
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (DateTime)properties["DateCreated"];
			}
		}

		/// <summary>
		/// Get MODIFY_DATE
		/// </summary>
		public DateTime DateModified
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (DateTime)properties["DateModified"];
			}
		}

		/// <summary>
		/// Get enabled
		/// </summary>
		public bool Enabled
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				// Enabled has already been turned into localized text by the query handler, so it
				// is compared with localizedTrue rather than "1".
				return ((string)properties["Enabled"]).Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Get assemlby name
		/// </summary>
		public string AssemblyName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string assemblyName = (string)properties["AssemblyName"];
				// The N/A marker set for SQL triggers is turned back into an empty string for
				// callers.
				return (assemblyName.Equals(localizedNA)) ? string.Empty : assemblyName;
			}
		}

		/// <summary>
		/// Get class name
		/// </summary>
		public string ClassName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string className = (string)properties["ClassName"];
				return (className.Equals(localizedNA)) ? string.Empty : className;
			}
		}

		/// <summary>
		/// Get method name
		/// </summary>
		public string MethodName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string methodName = (string)properties["MethodName"];
				return (methodName.Equals(localizedNA)) ? string.Empty : methodName;
			}
		}

		/// <summary>
		/// Get AnsiNullStatus
		/// </summary>
		public bool AnsiNullsStatus
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string ansiNullStatus = (string)properties["AnsiNullsStatus"];
				// N/A, used for CLR triggers, maps to false; otherwise only the localized true
				// text gives true.
				return (ansiNullStatus.Equals(localizedNA)) ? false : ansiNullStatus.Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Get QuotedIdentifierStatus
		/// </summary>
		public bool QuotedIdentifierStatus
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string quotedIdentifierStatus = (string)properties["QuotedIdentifierStatus"];
				return (quotedIdentifierStatus.Equals(localizedNA)) ? false : quotedIdentifierStatus.Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Get IsEncrypted
		/// </summary>
		public bool IsEncrypted
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}

				string isEncrypted = (string)properties["IsEncrypted"];
				return (isEncrypted.Equals(localizedNA)) ? false : isEncrypted.Equals(localizedTrue);
			}
		}

		/// <summary>
		/// Get ExecutionContext
		/// </summary>
		public int ExecutionContext
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (int)properties["ExecutionContext"];
			}
		}

		/// <summary>
		/// Get ExecutionContextPrincipal
		/// </summary>
		public string ExecutionContextPrincipal
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (string)properties["ExecutionContextPrincipal"];
			}
		}

		/// <summary>
		/// Get TRIGGER_TYPE
		/// </summary>
		public string TriggerType
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (string)properties["TriggerType"];
			}
		}

		/// <summary>
		/// Get if this is a CLR trigger or not
		/// </summary>
		public bool IsCLRType
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				// Reads the raw type, which stays untranslated, so this agrees with the IsCLRType
				// column set in the handler.
				return ((string)properties["TriggerType"]).Equals("TA");
			}
		}

		/// <summary>
		/// Get definition
		/// </summary>
		public string Definition
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}


				return (string)properties["Definition"];
			}
		}

		/// <summary>
		/// Creates the control
		/// </summary>
		/// <param name="trl">trl object</param>
		/// <param name="oldControl">old control</param>
		/// <returns>a new control</returns>
		public static System.Windows.Forms.Control
			CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
		{
			BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);
			// An existing control is reused, so categories and fields are cleared before adding
			// them again to avoid duplicates.
			control.Categories.Clear();
			control.Fields.Clear();
			VerticalGridCategory generalCategory = control.Categories.Add(Global.GetString(typeof(ServerTriggerPropertiesTrl), "General"));
			VerticalGridCategory nonClrCategory = control.Categories.Add(Global.GetString(typeof(ServerTriggerPropertiesTrl), "Non-CLR"));
			VerticalGridCategory clrCategory = control.Categories.Add(Global.GetString(typeof(ServerTriggerPropertiesTrl), "CLR specific"));
			control.DefaultCategory = generalCategory;
			// Fields not listed here fall into the General category through DefaultCategory.
			control.Fields.Add("AnsiNullsStatus", nonClrCategory);
			control.Fields.Add("QuotedIdentifierStatus", nonClrCategory);
			control.Fields.Add("IsEncrypted", nonClrCategory);
			control.Fields.Add("AssemblyName", clrCategory);
			control.Fields.Add("ClassName", clrCategory);
			control.Fields.Add("MethodName", clrCategory);
			
			control.Trl = trl;
			return control;
		}

		private static Sql serverTriggerPropertiesSql;

		/// <summary>
		/// Init method
		/// </summary>
		public static void Init()
		{

			serverTriggerPropertiesSql = new Sql(typeof(ServerTriggerPropertiesTrl),
					"ServerTriggerProperties", "Server Trigger Properties",
					Query.ServerTriggers.ServerTriggers.ServerTriggerProperties2005, "SqlServer", "9.0");
		}

		/// <summary>
		/// Gets trl locator for specified trigger name in server scope. 
		/// </summary>
		/// <param name="connection">current conneciton</param>
		/// <param name="triggerName">the trigger name</param>
		/// <returns>the trl locator</returns>
		public static string GetServerTriggerPropertiesTrlLocator(IConnection connection, string triggerName)
		{
			// The properties trl is the trigger's trl with "/PROPERTIES" appended.
			return ServerTriggerTrl.GetServerTriggerTrlLocation(connection, triggerName) + "/PROPERTIES";
		}

		/// <summary>
		/// Gets ServerTriggerPropertiesTrl for specified trigger name in server scope. 
		/// </summary>
		/// <param name="connection">current connection</param>
		/// <param name="triggerName">the trigger name</param>
		/// <returns>the ServerTriggerPropertiesTrl</returns>
		public static ServerTriggerPropertiesTrl GetServerTriggerPropertiesTrl(IConnection connection, string triggerName)
		{
			string trlLocator = GetServerTriggerPropertiesTrlLocator(connection, triggerName);

			return new ServerTriggerPropertiesTrl(trlLocator, connection);
		}
	}
}
