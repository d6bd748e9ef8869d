/*
 * Runs a step-by-step check of whether a SQL Server debugger setup works for a given host and
 * login, and shows what it found. init decides from an admin-permission test and a saved setting
 * which wizard pages stay. SqlServerCredentialsCheck loads the server-side InfoItems into
 * m_RemoteServerItems and sets m_serverVersion and, for 2005/2008, m_Result. The remote computer
 * page refreshes file version items over a network share. On the summary page, servers other than
 * 2005/2008 get a live run: StartDebugger connects, checks sp_sdidebug permission and starts
 * SQLDebuggerPL, whose events lead to Finish. Finish builds the result grid, the clipboard log and
 * the final-page advice text.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

using DevExpress.Utils;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Debugger.Checker.PL;
using Quest.Toad.SqlServer.Debugger.SQL2k;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Checker
{
	public sealed partial class DebuggerWizard : Quest.Toad.SqlServer.Doe.Base.BaseDoeWizardForm
	{
		private System.ComponentModel.IContainer components;

		#region Fields
		private Quest.Toad.Controls.Wizard.WizardPage pageSQLServerCredentials;
        private Quest.Toad.Controls.Wizard.WizardPage pageWelcome;
        private Quest.Toad.Controls.Wizard.WizardPage pageFinal;
        private Quest.Toad.Controls.Wizard.WizardPage pageSummary;
		private Quest.Toad.Controls.Wizard.WizardPage pageRemoteComputerCredentials;
		private DevExpress.XtraEditors.CheckEdit checkDontShow;
		private Quest.Toad.SqlServer.Doe.Common.Controls.CredentialsControl sqlServerCredentialsControl;
		private Quest.DBAdmin.MsSql.SQLDebuggerChecker.Wizard.ComputerCredentialsControl computerCredentialsControl;
		private Quest.Toad.SqlServer.Debugger.Checker.Controls.MultiProcessStatusControl resultControl;
		private System.Windows.Forms.Label lblCheckResult;
		private System.Windows.Forms.LinkLabel linkCopyToClipboard;
		/// <summary>
		/// Credentials of the user whose debugging setup is checked; StartDebugger and
		/// InitializeAndStartDebugger connect with these, not with the SA values.
		/// </summary>
		private string m_DebuggerUserLogin;
		private string m_DebuggerUserPassword;
		private bool m_DebuggerUserTrusted;
		/// <summary>
		/// Set by SqlServerCredentialsCheck from the server reply. For 2005 and 2008 the result
		/// comes from the item checks alone, while other versions run the live debugger.
		/// </summary>
		private EnumServerVersion m_serverVersion;
		/// <summary>
		/// Server-side check results from the last successful SqlServerCredentialsCheck, replaced
		/// on each call. The remote computer page rewrites the version-check items in place.
		/// </summary>
		private List<InfoItem> m_RemoteServerItems = new List<InfoItem>();

		private string m_ServerName;
		/// <summary>
		/// True when the initial login lacks admin permission. In that case
		/// pageSQLServerCredentials stays in the wizard and supplies the SA values below.
		/// </summary>
		private bool NeedSaLogin;
		/// <summary>
		/// Credentials used for the server check. They are copied from the initial login when it
		/// has admin permission, otherwise read from sqlServerCredentialsControl.
		/// </summary>
		private bool SATrusted;
		private string SALogin;
		private string SAPassword;

		/// <summary>
		/// Live debugger session created in InitializeAndStartDebugger. Finish closes it and clears
		/// the field, and Dispose disposes it if it is still present.
		/// </summary>
		private SQLDebuggerPL Debugger;

		/// <summary>
		/// Overall outcome read by Finish. For 2005/2008 it is true only when no server item has an
		/// error type. For other versions StartDebugger resets it to false, and
		/// Debugger_StepComplete sets it to true once the procedure reaches a step.
		/// </summary>
		private bool m_Result = false;
		/// <summary>
		/// Summary item built by Finish and appended to DebuggerConnectionCheck, which holds the
		/// connection and permission items from StartDebugger.
		/// </summary>
		private InfoItem DebuggerResult;
		private List<InfoItem> DebuggerConnectionCheck = new List<InfoItem>();

		/// <summary>
		/// Error description from the debugger's ExecutionFinished event, passed to Finish on the
		/// UI thread.
		/// </summary>
		private string FinishText;

		/// <summary>
		/// Advice text built by Finish and shown in memoSummary when the final page opens.
		/// </summary>
		private string m_SummaryTex = String.Empty;

		/// <summary>
		/// Log of every checked item, built by Finish and copied by the clipboard link; it stays
		/// empty until Finish runs.
		/// </summary>
		private string fullText = String.Empty;
		private DevExpress.XtraEditors.MemoEdit memoSummary;
		/// <summary>
		/// Set by init when the server check runs at construction and fails; DebuggerWizard_Shown
		/// then closes the form.
		/// </summary>
		private bool m_CloseOnShown = false;
		#endregion Fields

		#region Constructrors

		/// <summary>
		/// Releases the debugger session before the designer components, whatever the value of
		/// disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (Debugger != null)
			{
				Debugger.Dispose();
				Debugger = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each constructor builds the designer controls first, because init removes pages from
		/// wizard1. This constructor checks with Windows authentication and no login.
		/// </summary>
		public DebuggerWizard(string host)
		{
			InitializeComponent();
			init(host, true, String.Empty, String.Empty);
		}

		/// <summary>
		/// Checks with SQL Server authentication using the given login.
		/// </summary>
		public DebuggerWizard(string host, string login, string password)
		{
			InitializeComponent();
			init(host, false, login, password);
		}

		public DebuggerWizard(string host, bool windowsAuthentication, string login, string password)
		{
			InitializeComponent();
			init(host, windowsAuthentication, login, password);
		}

		#endregion Constructrors

		#region Methods

		#region Initialize
		/// <summary>
		/// Records the debugger user's credentials, then tests them for admin permission. Without
		/// that permission the method returns early, and the SQL Server credentials page asks for
		/// an admin login. With it, the same login becomes the SA login and that page is removed.
		/// </summary>
		private void init(string host, bool windowsAuthentication, string login, string password)
		{
            // pageWelcome_CloseFromNext stores this setting from checkDontShow.
            if (SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard)
			{
				wizard1.Pages.Remove(this.pageWelcome);
			}

			m_DebuggerUserTrusted = windowsAuthentication;
			m_DebuggerUserLogin = login;
			m_DebuggerUserPassword = password;
			m_ServerName = host;
			
			// test connection if user has admin permissions, if yes remove pageSqlServerCredentials
			NeedSaLogin = !CheckPL.TestingWhetherClientHasAdminPermission(host, windowsAuthentication, login, password);
			// The early return keeps pageSQLServerCredentials, whose CloseFromNext handler then
			// runs the server check.
			if (NeedSaLogin)
				return;

			SATrusted = windowsAuthentication;
			SALogin = login;
			SAPassword = password;
			wizard1.Pages.Remove(this.pageSQLServerCredentials);

			// With the welcome page hidden, no Next click will trigger the server check, so it
			// runs here. A failed check closes the form once it is shown.
			if (SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard)
				if (!SqlServerCredentialsCheck())
					m_CloseOnShown = true;
		}
		#endregion

		#region pages

		/// <summary>
		/// Takes the entered admin credentials when Next is pressed. If the server check fails,
		/// e.Page is set back to this page so the wizard stays on it.
		/// </summary>
		private void pageSQLServerCredentials_CloseFromNext(object sender, Quest.Toad.Controls.Wizard.PageEventArgs e)
		{
			SATrusted = sqlServerCredentialsControl.WindowsAuthentication;
			SALogin = sqlServerCredentialsControl.Login;
			SAPassword = sqlServerCredentialsControl.Password;

			if (!SqlServerCredentialsCheck())
				e.Page = pageSQLServerCredentials;
		}

		// check login and password
		private bool SqlServerCredentialsCheck()
		{
			// Connects with the SA credentials. The reply carries the server version, the connect
			// and credential flags and the server-side items. The version is stored even when the
			// connection fails.
			CheckClientRemoteResult r = CheckPL.CheckClientRemote(SATrusted, m_ServerName, SALogin, SAPassword);
			m_serverVersion = r.ServerVersion;
			// if the username or password was incorrect...
			if (!r.ConnectSuccess)
			{
				Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
					Quest.Toad.Gui.Confirmations.Confirmations.Error, System.Drawing.SystemIcons.Error,
					Text, r.ErrorMessage);
				// Returning false keeps the caller's page showing; m_RemoteServerItems and the
				// page list are left unchanged.
				return false;
			}

			// The list is replaced rather than appended to, so a retry after a failed attempt
			// leaves no stale items.
			m_RemoteServerItems.Clear();
			m_RemoteServerItems.AddRange(r.InfoItems);
			// For 2005/2008 m_Result starts true, and the loop below sets it to false for any item
			// whose ErrorType is not NoError. For other versions m_Result is not changed here.
			if (m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2005 ||
				m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2008)
			{
				m_Result = true;
			}
			foreach (InfoItem i in m_RemoteServerItems)
			{
				// Every item is tagged as Server, so Finish maps its ErrorType to the server
				// flags.
				i.Computer = ComputerType.Server;

				if (m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2005 ||
					m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2008)
				{
					if (i.ErrorType != ErrorTypes.NoError)
					{
						m_Result = false;
					}
				}
			}

			// didn't need the password for this particular remote server...
			bool passwordNeeded;
			// The remote computer page stays only when the credential check failed and at least
			// one item has a StepInfo other than None. For example, CredentialSuccess false plus
			// an MSSDI98VersionCheck item keeps the page, while CredentialSuccess true removes it.
			// The Contains checks make a repeated call harmless.
			if (!r.CredentialSuccess)
			{
				passwordNeeded = false;
				foreach (InfoItem i in r.InfoItems)
				{
					if (i.StepInfo != StepTypeInfo.None)
						passwordNeeded = true;
				}
				if (!passwordNeeded)
					if (wizard1.Pages.Contains(pageRemoteComputerCredentials))
						wizard1.Pages.Remove(pageRemoteComputerCredentials);
			}
			else
				if (wizard1.Pages.Contains(pageRemoteComputerCredentials))
					wizard1.Pages.Remove(pageRemoteComputerCredentials);
			return true;
		}

		/// <summary>
		/// When the initial login has admin permission, the server check runs on leaving this page,
		/// and a failure keeps the wizard here. With NeedSaLogin the check waits for the
		/// credentials page. The don't-show choice is saved in both cases, even when the page is
		/// kept.
		/// </summary>
		private void pageWelcome_CloseFromNext(object sender, Quest.Toad.Controls.Wizard.PageEventArgs e)
		{
			if( !NeedSaLogin )
				if( !SqlServerCredentialsCheck() )
					e.Page = this.pageWelcome;

            SqlServerSettings.Instance.HideWelcomePageDebuggerSetupWizard = checkDontShow.Checked;
		}

		/// <summary>
		/// Opens the network share behind Path on the server with the given Windows login, so
		/// FileVersionCheck can read files there. Returns the host name that worked, which may
		/// differ from ServerName. On failure it shows the error and returns an empty string.
		/// </summary>
		private string ConnectToServer(string ServerName, string Login, string Password, string Path)
		{		
			// A login without a backslash is qualified with the server name; for example, login
			// admin on host srv becomes srv\admin.
			string Login_ = Login.Trim();
			if (Login_.IndexOf('\\') < 0)
				Login_ = ServerName + "\\" + Login_;

			string RemoteDrive = Path;

			FunctionResult fr;
			
			string NetworkDrivePath = IPDNSHelper.GetNetworkDrivePath(ServerName, RemoteDrive);
			fr = RemoteConnection.UseNetworkResource(NetworkDrivePath, Login_, Password.Trim());

			// When the first attempt reports error number 1219, the share is tried once more under
			// the host's other name: the DNS name for an IP, or the IP for a DNS name. An empty
			// alternate name skips the retry.
			if (fr.ErrorNumber == 1219)
			{
				string AlternateName;
				if (IPDNSHelper.IsIP(ServerName))
					AlternateName = IPDNSHelper.GetDNSNameByIP(ServerName);
				else
					AlternateName = IPDNSHelper.GetIPByDNSName(ServerName);

				if (AlternateName != String.Empty)
				{
					NetworkDrivePath = IPDNSHelper.GetNetworkDrivePath(AlternateName, RemoteDrive);
					fr = RemoteConnection.UseNetworkResource(NetworkDrivePath, Login_, Password.Trim());
					// The caller rebuilds its FileVersionCheck when the returned name differs from
					// its own.
					if (fr.Success)
						ServerName = AlternateName;
				}
			}

			if (!fr.Success)
			{
				Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
					Quest.Toad.Gui.Confirmations.Confirmations.Error, System.Drawing.SystemIcons.Error,
					Text, fr.ErrorInfo);
			}
			if (!fr.Success)
				return String.Empty;

			return ServerName;			
		}

		/// <summary>
		/// Unless the user chose to skip, re-checks up to three server file items (mssdi98, sqldbg,
		/// sqldbreg2) through a share opened with the entered Windows login. The results overwrite
		/// the items in m_RemoteServerItems, so Finish sees them. A failed connection returns with
		/// e.Page set to keep the user on this page.
		/// </summary>
		private void pageRemoteComputerCredentials_CloseFromNext(object sender, Quest.Toad.Controls.Wizard.PageEventArgs e)
		{		
			if (!computerCredentialsControl.SkipStep)
			{
				// The share is opened for the first item found; later items reuse that connection.
				bool isConnectedToServer = false;

					// FileVersionCheck starts with the name from GetServerName and is rebuilt if
					// ConnectToServer succeeds under another name.
					string serverName = CheckPL.GetServerName(m_ServerName);
					// Only the first item with each StepInfo is updated.
					InfoItem mssdi98 = null;
					FileVersionCheck fileVersionCheck = new FileVersionCheck(serverName);
					foreach (InfoItem item in m_RemoteServerItems)
					{
						if (item.StepInfo == StepTypeInfo.MSSDI98VersionCheck)
						{
							mssdi98 = item; break;
						}
					}
					if (mssdi98 != null)
					{
						if (!isConnectedToServer)
						{
							string result = ConnectToServer(serverName, computerCredentialsControl.Login, computerCredentialsControl.Password, mssdi98.LibraryPath);
							if (result != String.Empty)
							{
								isConnectedToServer = true;
								if (serverName != result)
								{
									serverName = result;
									fileVersionCheck = new FileVersionCheck(serverName);
								}
							}
							else
							{
								e.Page = pageRemoteComputerCredentials;
								return;
							}
						}
						// Text, Steps and Result are copied into the existing item rather than
						// replacing it, so the item keeps its place in the list and its Computer
						// tag.
						InfoItem checkMssdi98 = fileVersionCheck.CheckMSSDI98dll(mssdi98.LibraryPath);
						mssdi98.Text = checkMssdi98.Text;
						mssdi98.Steps = checkMssdi98.Steps;
						mssdi98.Result = checkMssdi98.Result;
					}
					InfoItem sqldbg = null;
					foreach (InfoItem item in m_RemoteServerItems)
					{
						if (item.StepInfo == StepTypeInfo.SQLDBGVersionCheck)
						{
							sqldbg = item; break;
						}
					}
					if (sqldbg != null)
					{
						if (!isConnectedToServer)
						{
							string result = ConnectToServer(serverName, computerCredentialsControl.Login, computerCredentialsControl.Password, sqldbg.LibraryPath);
							if (result != String.Empty)
							{
								isConnectedToServer = true;
								if (serverName != result)
								{
									serverName = result;
									fileVersionCheck = new FileVersionCheck(serverName);
								}
							}
							else
							{
								e.Page = pageRemoteComputerCredentials;
								return;
							}
						}

						InfoItem checksqldbg = fileVersionCheck.CheckSQLDBGdll(sqldbg.LibraryPath);
						sqldbg.Text = checksqldbg.Text;
						sqldbg.Steps = checksqldbg.Steps;
						sqldbg.Result = checksqldbg.Result;
					}

					InfoItem sqldbreg = null;
					foreach (InfoItem item in m_RemoteServerItems)
					{
						if (item.StepInfo == StepTypeInfo.SQLDBREG2VersionCheck)
						{
							sqldbreg = item; break;
						}
					}
					if (sqldbreg != null)
					{
						if (!isConnectedToServer)
						{
							string result = ConnectToServer(serverName, computerCredentialsControl.Login, computerCredentialsControl.Password, sqldbreg.LibraryPath);
							if (result != String.Empty)
							{
								if (serverName != result)
								{
									serverName = result;
									fileVersionCheck = new FileVersionCheck(serverName);
								}
							}
							else
							{
								e.Page = pageRemoteComputerCredentials;
								return;
							}
						}
						InfoItem checksqldbreg = fileVersionCheck.CheckSQLDBREG2exe(sqldbreg.LibraryPath);
						sqldbreg.Text = checksqldbreg.Text;
						sqldbreg.Steps = checksqldbreg.Steps;
						sqldbreg.Result = checksqldbreg.Result;
					}
			}
		}

		/// <summary>
		/// For 2005/2008 no debugger runs: Finish is called at once with FinishText, which only the
		/// debugger event sets, and uses the m_Result from SqlServerCredentialsCheck.
		/// </summary>
		private void pageSummary_ShowFromNext(object sender, System.EventArgs e)
		{
            if (m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2005 ||
                m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2008)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Threading.ThreadStart(Debugger_FinishIntThisThread));
                }
                else
                    Debugger_FinishIntThisThread();
                return;
            }

			// Other versions show a single in-progress row and lock Back, Next, Cancel and the
			// copy link until Finish turns them back on.
			List<InfoItem> InfoItems = new List<InfoItem>(1);

			InfoItems.Add(new InfoItem(Global.GetString(typeof(DebuggerWizard), "Debugger check in progress"), InfoItemResult.InProcess));

			resultControl.SetDataSource(InfoItems);
			
			wizard1.BackEnabled = false;
			wizard1.NextEnabled = false;
			wizard1.CancelEnabled = false;

			linkCopyToClipboard.Enabled = false;

			// Invoke called from the UI thread runs StartDebugger synchronously on that thread.
			this.Invoke(new System.Threading.ThreadStart(StartDebugger));
		}

        private delegate void FinishDelegate(string ErrorMessage);
		
        /// <summary>
        /// Finish moves itself onto the UI thread when called from another thread, because it
        /// updates controls.
        /// </summary>
        private void Finish(string ErrorMessage)
		{
			if (this.InvokeRequired)
			{
                this.Invoke(new FinishDelegate(Finish), new object[] { ErrorMessage });
                return;
			}

			// Turns the navigation locked by pageSummary_ShowFromNext back on.
			wizard1.BackEnabled = true;
			wizard1.NextEnabled = true;
			wizard1.CancelEnabled = true;

			linkCopyToClipboard.Enabled = true;

			try
			{
				ArrayList allItemsChecked = new ArrayList();
				List<InfoItem> shortInfo = new List<InfoItem>();

				string ver;
				// Gives the version label used in every message below.
				switch (m_serverVersion)
				{
					case EnumServerVersion.SQLServer7:
						ver = "7";
						break;
					case EnumServerVersion.SQLServer2K:
						ver = "2000";
						break;
					case EnumServerVersion.SQLServer2005:
						ver = "2005";
						break;
					case EnumServerVersion.SQLServer2008:
						ver = "2008";
						break;
					default:
						ver = "Unknown";
						break;
				}

				// Three outcomes are possible: success; errors on 2005/2008; or, on other
				// versions, a debugger that failed to start. Both error items carry ErrorMessage.
				if (m_Result)
					DebuggerResult = new InfoItem(Global.GetString(typeof(DebuggerWizard), "SQL Server {0} verification completed successfully", ver), InfoItemResult.Success);
                else if (m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2005 ||
                    m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2008)
					DebuggerResult = new InfoItem(Global.GetString(typeof(DebuggerWizard), "SQL Server {0} verification completed with errors", ver), InfoItemResult.Error, ErrorMessage);
				else
					DebuggerResult = new InfoItem(Global.GetString(typeof(DebuggerWizard), "SQL Server {0} Debugger failed to start", ver), InfoItemResult.Error, ErrorMessage);

				// The result is appended after the connection and permission items, so it ends
				// that list.
				DebuggerConnectionCheck.Add(DebuggerResult);
				
				foreach (InfoItem i in DebuggerConnectionCheck)
				{
					i.Computer = ComputerType.Server;
				}
				
				// The grid shows only the success row, or on failure every non-success item from
				// the client, server and connection checks. The reverse loop removes by index
				// without skipping neighbours; for example, [Success, Error, Success] leaves only
				// the Error.
				if (m_Result)
				{
					shortInfo.Add(DebuggerResult);
				}
				else
				{
					shortInfo.AddRange(CheckPL.CheckClient(m_serverVersion));
					shortInfo.AddRange(m_RemoteServerItems);
					shortInfo.AddRange(DebuggerConnectionCheck);
					for (int i = shortInfo.Count - 1; i >= 0; i--)
					{
						if (shortInfo[i].Result == InfoItemResult.Success)
							shortInfo.RemoveAt(i);
					}
				}

				// CheckClient is called again here, so the full log holds its own set of client
				// items.
				allItemsChecked.AddRange(CheckPL.CheckClient(m_serverVersion));
				allItemsChecked.AddRange(m_RemoteServerItems);
				allItemsChecked.AddRange(DebuggerConnectionCheck);
				
				// On success every item is marked Success, so the label below reads n of n and the
				// log prints no Error prefixes.
				if (m_Result)
				{
					foreach (InfoItem i in allItemsChecked)
					{
						i.Result = InfoItemResult.Success;
					}
				}

				resultControl.SetDataSource(shortInfo);
				fullText = CreateSummaryText(allItemsChecked, true);
				
				
				m_SummaryTex = (m_Result) ? 
                    Global.GetString(typeof(DebuggerWizard), "Your configuration is a supported SQL Server {0} debugger configuration.", ver) : 
                    Global.GetString(typeof(DebuggerWizard), "Your configuration is not a supported SQL Server {0} debugger configuration because:", ver);
				
				m_SummaryTex += Environment.NewLine;
				m_SummaryTex += Environment.NewLine;

				// On failure the error types are folded into CheckResult flags, split by Computer
				// so that client and server problems set different flags. Types with no case add
				// nothing.
				if (!m_Result)
				{
					CheckResult errors = CheckResult.Success;
					foreach (InfoItem i in allItemsChecked)
					{
						if (i.Computer == ComputerType.Client)
						{
							switch (i.ErrorType)
							{
								case ErrorTypes.sqlbgNotFoundOrNotRegistered:
									errors |= CheckResult.ClientInstallSQLDBG;
									break;
								case ErrorTypes.sdiclntNotFoundOrNotRegistered:
                                case ErrorTypes.sdiclntVersionIncorrect:
									errors |= CheckResult.ClientInstallSDICLNT;
									break;
								case ErrorTypes.DCOMNotEnabled:
									errors |= CheckResult.ClientDCOM;
									break;
								case ErrorTypes.sqldbreg2NotFoundOrNotRegistered:
									errors |= CheckResult.ClientSQLDBREG2;
									break;
								case ErrorTypes.windowsXPInstalled:
									errors |= CheckResult.ClientWindowsXPSP2;
                                    break;
                                case ErrorTypes.SSDebugPsNotRegistered:
                                    errors |= CheckResult.ClientSSDebugPsNotRegistered;
									break;
                                case ErrorTypes.SSDebugPsNotFound:
                                    errors |= CheckResult.ClientSSDebugPsNotFound;
                                    break;
							}
						}
						
						if (i.Computer == ComputerType.Server)
						{
							switch (i.ErrorType)
							{
								case ErrorTypes.sqlbgNotFoundOrNotRegistered:
									errors |= CheckResult.ServerInstallSQLDBG;
									break;
                                case ErrorTypes.mssdi98VersionIncorrect:
								case ErrorTypes.mssdi98NotFound:
									errors |= CheckResult.ServerMSSDI98;
									break;
								case ErrorTypes.DCOMNotEnabled:
									errors |= CheckResult.ServerDCOM;
									break;
                                case ErrorTypes.mssdi98CannotCheckVersion:
                                    errors |= CheckResult.ServerCannotCheckMssdi98Version;
									break;
								case ErrorTypes.SDIDebugPermissionsNotSet:
									errors |= CheckResult.ServerSDIPermissions;
									break;
                                case ErrorTypes.SSDebugPsNotRegistered:
                                    errors |= CheckResult.ServerSSDebugPsNotRegistered;
                                    break;
                                case ErrorTypes.SSDebugPsNotFound:
                                    errors |= CheckResult.ServerSSDebugPsNotFound;
                                    break;
							}
						}
					}

                    // The 2005/2008 advice covers only ssdebugps.dll. On each side the
                    // not-registered message takes precedence over not-found, and a reference line
                    // follows if either message was added.
                    if (m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2005 ||
                        m_serverVersion == Quest.Toad.SqlServer.Common.EnumServerVersion.SQLServer2008)
					{
						bool appendNewLIne = false;
						if ((errors & CheckResult.ClientSSDebugPsNotRegistered) != 0)
						{
							m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "ssdebugps.dll is not registered on the {0} machine.", Global.GetString(typeof(DebuggerWizard), "client")) + Environment.NewLine;
							appendNewLIne = true;
						}
						else
							if ((errors & CheckResult.ClientSSDebugPsNotFound) != 0)
							{
								m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "ssdebugps.dll was not found on the {0} machine.", Global.GetString(typeof(DebuggerWizard), "client")) + Environment.NewLine;
								appendNewLIne = true;
							}

						if ((errors & CheckResult.ServerSSDebugPsNotRegistered) != 0)
						{
							m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "ssdebugps.dll is not registered on the {0} machine.", Global.GetString(typeof(DebuggerWizard), "server")) + Environment.NewLine;
							appendNewLIne = true;
						}
						else
							if ((errors & CheckResult.ServerSSDebugPsNotFound) != 0)
							{
								m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "ssdebugps.dll was not found on the {0} machine.", Global.GetString(typeof(DebuggerWizard), "server")) + Environment.NewLine;
								appendNewLIne = true;
							}

						if (appendNewLIne)
							m_SummaryTex += Environment.NewLine + Global.GetString(typeof(DebuggerWizard), "For more information about fixing the ssdebugps.dll issue, see http://msdn2.microsoft.com/en-us/library/993b1wa5.aspx");
					}
                    else if ((errors & CheckResult.ClientSPIncorrect) != 0 || (errors & CheckResult.ServerSPIncorrect) != 0)
					{
						// Chosen when either service pack flag is set; it takes precedence over
						// both firewall lists below.
						m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "Please install SQL Server SP4 on both the Client and Server. You can download SP4 at:  http://www.microsoft.com/downloads/details.aspx?familyid=8e2dfc8d-c20e-4446-99a9-b7f0213f8bc5&displaylang=en");
						m_SummaryTex += Environment.NewLine;
					}
					else if ((errors & CheckResult.ClientWindowsXPSP2) != 0)
					{
						// The XP SP2 list differs from the general list only in its first item.
						m_SummaryTex += Strings.GetLocalizedName("1. Disable all firewalls or open corresponding ports. Windows XP SP2 includes an embedded Windows firewall that should be disabled or ports opened as well.");
						m_SummaryTex += Environment.NewLine;
                        m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "2. Stop any antivirus software that can lock the corresponding components, settings, etc.");
                        m_SummaryTex += Environment.NewLine;
                        m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "3. Check your security policy because it may include an access lock to the remote server. Note that the security policy can be applied to the domain or local computer.");
                        m_SummaryTex += Environment.NewLine;
					}
					else
					{
                        m_SummaryTex += Global.GetString(typeof(DebuggerWizard), "1. Disable all firewall or open corresponding ports.");
						m_SummaryTex += Environment.NewLine;
						m_SummaryTex += Strings.GetLocalizedName("2. Stop any antivirus software that can lock the corresponding components, settings, etc.");
						m_SummaryTex += Environment.NewLine;
						m_SummaryTex += Strings.GetLocalizedName("3. Check your security policy because it may include an access lock to the remote server. Note that the security policy can be applied to the domain or local computer.");
						m_SummaryTex += Environment.NewLine;
					}
				}
				// Only Error results count as failures; warnings count as passed. For example, 10
				// items with 2 errors give "8 of 10".
				int Errors = 0;
				foreach (InfoItem item in allItemsChecked)
				{
					if (item.Result == InfoItemResult.Error)
						Errors++;
				}
				lblCheckResult.Text = Global.GetString(typeof(DebuggerWizard), "Verification step {0} of {1} completed successfully.", allItemsChecked.Count - Errors, allItemsChecked.Count);

				// The live session ends here whatever the outcome, so a later run creates a new
				// SQLDebuggerPL.
				if (Debugger != null)
				{
					Debugger.Close();
				}
				Debugger = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Live check for versions other than 2005/2008. It connects as the debugger user, checks
		/// execute permission on sp_sdidebug in master, then starts the debugger. Each failure
		/// records an item and calls Finish with the exception message.
		/// </summary>
		private void StartDebugger()
		{
			// The flag and list are reset so that a rerun starts from a failed, empty state.
			m_Result = false;

			DebuggerConnectionCheck.Clear();

			System.Data.IDbConnection cn;
			try
			{
				cn = new System.Data.SqlClient.SqlConnection();
				cn.ConnectionString = CheckPL.GetConnectionString(m_DebuggerUserTrusted, m_ServerName, m_DebuggerUserLogin, m_DebuggerUserPassword);
				cn.Open();
				DebuggerConnectionCheck.Add(new InfoItem(Global.GetString(typeof(DebuggerWizard), "User connection to the server successful"), InfoItemResult.Success));
			}
			catch (Exception ex)
			{
				DebuggerConnectionCheck.Add(new InfoItem(Global.GetString(typeof(DebuggerWizard), "User connection to the server failed"), InfoItemResult.Error, ex.Message));
				m_Result = false;

				this.Cursor = Cursors.Default;
				Finish(ex.Message);
				return;
			}

			try
			{
				System.Data.IDbCommand cmd = cn.CreateCommand();
				// sp_sdidebug is looked up in master, so the connection switches database before
				// the query.
				cn.ChangeDatabase("master");
				cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'sp_sdidebug' select (PERMISSIONS (@sp_id) & 32)";
				// A nonzero masked PERMISSIONS value is reported as execute permission set. Zero
				// adds an error item tagged so that Finish sets the ServerSDIPermissions flag.
				bool needPostPerm = !((int)cmd.ExecuteScalar() == 0);
				if (needPostPerm)
				{
					InfoItem permtex = new InfoItem(Global.GetString(typeof(DebuggerWizard), "Execute permission for master.dbo.sp_sdidebug is set"), 
                        InfoItemResult.Success, Global.GetString(typeof(DebuggerWizard), "Execute permission for master.dbo.sp_sdidebug should be set"));
					DebuggerConnectionCheck.Add(permtex);
				}
				else
				{
					InfoItem permtex = new InfoItem(Global.GetString(typeof(DebuggerWizard), "Execute permission for master.dbo.sp_sdidebug is not set"), 
                        InfoItemResult.Error, Global.GetString(typeof(DebuggerWizard), "Execute permission for master.dbo.sp_sdidebug should be set"));
					permtex.ErrorType = ErrorTypes.SDIDebugPermissionsNotSet;
					DebuggerConnectionCheck.Add(permtex);
				}
				// The check connection is closed before the debugger opens its own.
				cn.Close();

				// Success here does not call Finish; the debugger's ExecutionFinished handler
				// does.
				InitializeAndStartDebugger();
			}
			catch (Exception ex)
			{
				m_Result = false;
				this.Cursor = Cursors.Default;
				Finish(ex.Message);
			}
		}

		/// <summary>
		/// Looks up the test procedure's ID through a separate helper connection, then starts
		/// SQLDebuggerPL on it with the owner and name bracketed. For example, owner dbo and
		/// procedure P give [dbo].[P].
		/// </summary>
		private void InitializeAndStartDebugger()
		{
			// Data to debug
			SQLServerHelper dbh = new SQLServerHelper(m_ServerName, m_DebuggerUserTrusted, m_DebuggerUserLogin, m_DebuggerUserPassword);

			string DatabaseName = DebuggerCheckerSettings.DatabaseName;
			string ProcedureName = DebuggerCheckerSettings.ProcedureName;

            // Get Procedure termporary debug ID
            int ProcedureID = dbh.GetStoredProcedureID(DatabaseName, ProcedureName);
            dbh.CloseConnection();

            // Initialize Debugger
            Debugger = new SQLDebuggerPL(m_ServerName, m_DebuggerUserTrusted, m_DebuggerUserLogin, m_DebuggerUserPassword);

			// The handlers are attached before Start so that events raised during the run reach
			// them.
			this.Debugger.StepComplete += new StepCompleteDelegate(Debugger_StepComplete);
            this.Debugger.ExecutionFinished += new ExecutionFinishedDelegate(Debugger_ExecutionFinished);

			this.Debugger.Rollback = true;

			// Start this Debugger
			this.Debugger.Start(DatabaseName, "[" + DebuggerCheckerSettings.ProcedureOwner + "].[" +
                 DebuggerCheckerSettings.ProcedureName + "]", ProcedureID);
		}

        /// <summary>
        /// Reaching any step counts as proof that the debugger attached, so m_Result becomes true
        /// and execution is continued.
        /// </summary>
        void Debugger_StepComplete(StepCompleteEventArgs e)
        {           
			m_Result = true;
			this.Debugger.Continue(Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses.StepType.Continue);
		}

		/// <summary>
		/// Stores the error text, then runs Finish on the UI thread through
		/// Debugger_FinishIntThisThread.
		/// </summary>
		void Debugger_ExecutionFinished(ExecutionFinishedEventArgs e)
		{
			FinishText = e.ErrorDescription;

			this.Invoke(new System.Threading.ThreadStart(Debugger_FinishIntThisThread));
		}

		/// <summary>
		/// A parameterless wrapper so that a ThreadStart can carry the call; the 2005/2008 path
		/// also calls it directly.
		/// </summary>
		void Debugger_FinishIntThisThread()
		{
			Finish(FinishText);
		}

		#region print results

		/// <summary>
		/// Joins the item texts with a blank line between entries; with All false only non-success
		/// items are kept. An empty result, for example from no items, becomes the success line.
		/// </summary>
		private string CreateSummaryText(ArrayList InfoItems, bool All)
		{
			System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
			
			foreach (InfoItem i in InfoItems)
			{
				if (i.Result != InfoItemResult.Success || All)
				{
					// Checking the text built so far places the separator only between entries,
					// never before the first.
					if (sbResult.ToString() != String.Empty)
					{
						sbResult.AppendLine();
						sbResult.AppendLine();
					}
					sbResult.Append(CreateSummaryText(i));	
				}
			}

			if (sbResult.Length == 0)
				sbResult.Append(Global.GetString(typeof(DebuggerWizard), "Check completed successfully"));

			return sbResult.ToString();
		}

		/// <summary>
		/// Formats one entry: an Error or Warning prefix, then FullText, then Steps on a new line
		/// when present.
		/// </summary>
		private string CreateSummaryText(InfoItem i)
		{
			System.Text.StringBuilder sbResult = new System.Text.StringBuilder();

			if (i.Result == InfoItemResult.Error)
			{
				sbResult.Append(Global.GetString(typeof(DebuggerWizard), "Error:"));
				sbResult.Append(" ");
			}
			else
				if (i.Result == InfoItemResult.Warning)
				{
					sbResult.Append(Global.GetString(typeof(DebuggerWizard), "Warning:"));
					sbResult.Append(" ");
				}
			
			sbResult.Append(i.FullText);

			if (i.Steps != null)
			{
				sbResult.AppendLine();
				sbResult.Append(i.Steps);
			}

			return sbResult.ToString();
		}

		/// <summary>
		/// Copies fullText, the log built by Finish. The link is disabled while a live check runs.
		/// </summary>
		private void linkCopyToClipboard_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Windows.Forms.Clipboard.SetDataObject(fullText);
			Quest.Toad.Gui.Confirmations.ConfirmationForm.Show(
                SQLServerConfirmations.DebuggerCheckerTextCopiedToClipboard,
				Quest.Toad.Gui.Confirmations.ConfirmationButtons.Ok, 
				Text,
                Global.GetString(typeof(DebuggerWizard), "Full log was copied to the clipboard."));
		}

		/// <summary>
		/// Back is turned off on the completion page, and the memo shows the advice text built by
		/// Finish.
		/// </summary>
		private void pageFinal_ShowFromNext(object sender, System.EventArgs e)
		{
			wizard1.BackEnabled = false;
			memoSummary.Text = m_SummaryTex;
		}

		/// <summary>
		/// Closes at once when the check in init failed. When every page before the summary has
		/// been removed, the check is started here directly and Back is disabled.
		/// </summary>
		private void DebuggerWizard_Shown(object sender, EventArgs e)
		{
			if (m_CloseOnShown)
			{
				this.Close();
				return;
			}
			
			if (!wizard1.Pages.Contains(pageRemoteComputerCredentials) &&
				!wizard1.Pages.Contains(pageWelcome) &&
				!wizard1.Pages.Contains(pageSQLServerCredentials))
			{
				this.pageSummary_ShowFromNext(this, EventArgs.Empty);
				wizard1.BackEnabled = false;
			}
		}

		#endregion
		#endregion
		#endregion
	}
}
