/*
 * Collects the wizard's choices for both ends of a Service Broker transport-security setup, an
 * initiator and a target server, and turns them into T-SQL script texts. Each public script method
 * serves one side: it starts with a comment naming the server to run it on and USE master, then
 * adds certificate, endpoint, login, grant, backup or restore statements built from the
 * properties. Certificates pass between servers as files on the Admin$ share of the host each
 * server reports, so a backup script on one side must run before the matching restore script on
 * the other. The caller decides which scripts to run and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint;
using Quest.Toad.CodeInsight;


namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	public class TransportSecurityContext
	{
		public IConnection TargetConnection { get; set; }
		public IConnection InitiatorConnection { get; set; }

		public string InitiatorEndpoint { get; set; }
		public string TargetEndpoint { get; set; }

		public EndpointAutentication AuthentificationType { get; set; }

		public string TargetCertificate { get; set; }
		public string InitiatorCertificate { get; set; }

		public string InitiatorMasterPassword { get; set; }
		public string TargetMasterPassword { get; set; }

		public string TargetUser { get; set; }
		public string InitiatorUser { get; set; }

		public EnumCreateScriptAction ScriptAction { get; set; }

		public bool InitiatorNewEndpoint { get; set; }
		public bool TargetNewEndpoint { get; set; }

		public bool NewInitCertificate { get; set; }
		public bool NewTargetCertificate { get; set; }

		public Exception Exception { get; set; }

		/// <summary>
		/// The scripts the execution step built, in the order they run, each with the connection
		/// of the server it runs on; the last page shows them.
		/// </summary>
		public List<KeyValuePair<IConnection, string>> Scripts { get; set; }

		/// <summary>
		/// Returns an empty string when NewInitCertificate is false; otherwise header, USE master
		/// and a CREATE CERTIFICATE for InitiatorCertificate.
		/// </summary>
		public String GetCreateInitCertificateScript()
		{
			var script = new StringBuilder();

			if (NewInitCertificate)
			{
				script.AppendLine(AddInitSideScriptComment());

				script.AppendLine(UseMasterScript());

				script.AppendLine(CreateCertificateScript(InitiatorCertificate));
			}

			return script.ToString();
		}

		public String GetCreateTargetCertificateScript()
		{
			var script = new StringBuilder();

			if (NewTargetCertificate)
			{
				script.AppendLine(AddTargetSideScriptComment());

				script.AppendLine(UseMasterScript());

				script.AppendLine(CreateCertificateScript(TargetCertificate));
			}

			return script.ToString();
		}

		/// <summary>
		/// Returns an empty string, without even the header, when the endpoint part comes back
		/// empty, so the caller can tell there is nothing to run.
		/// </summary>
		public String CreateOrAlterInitEndpoint()
		{
			ServiceBrokerEndpointTrl scriptItems = ServiceBrokerEndpointTrl.GetTrl(InitiatorConnection);

			var script = new StringBuilder();

			script.AppendLine(AddInitSideScriptComment());
			script.AppendLine(UseMasterScript());

			// Without an explicit initiator user, the endpoint owner is the user the initiator
			// connection is logged in as.
			string user = string.IsNullOrEmpty(InitiatorUser) ? InitiatorConnection.ConnectOptions.TrueUserName : InitiatorUser;

			String endpoint = CreateOrAlterEndpoint(scriptItems, InitiatorEndpoint, user, InitiatorCertificate);

			if (string.IsNullOrEmpty(endpoint))
				return string.Empty;

			script.AppendLine(endpoint);

			return script.ToString();
		}

		public String CreateOrAlterTargetEndpoint()
		{
			ServiceBrokerEndpointTrl scriptItems = ServiceBrokerEndpointTrl.GetTrl(TargetConnection);

			var script = new StringBuilder();

			script.AppendLine(AddTargetSideScriptComment());
			script.AppendLine(UseMasterScript());

			// Same owner fallback as the initiator side, using the target connection's login.
			string user = string.IsNullOrEmpty(TargetUser) ? TargetConnection.ConnectOptions.TrueUserName : TargetUser;

			String endpoint = CreateOrAlterEndpoint(scriptItems, TargetEndpoint, user, TargetCertificate);

			if (string.IsNullOrEmpty(endpoint))
				return string.Empty;

			script.AppendLine(endpoint);

			return script.ToString();
		}

		/// <summary>
		/// Builds the endpoint from the wizard's authentication type and the given certificate and
		/// owner, and returns whatever EndpointProperties.GetScript produces, which may be empty.
		/// </summary>
		private string CreateOrAlterEndpoint(ServiceBrokerEndpointTrl endpointTrl, string endpointName, string userName, string certificateName)
		{
			var endpoint = new EndpointProperties(endpointTrl, true)
			{
				// Without an endpoint named, the server's Service Broker endpoint is configured.
				Name = string.IsNullOrEmpty(endpointName) ? endpointTrl.EndpointName : endpointName,
				Owner = userName,
				Autentication = AuthentificationType,
				Certificate = certificateName,
				ListenIpAddress = false
			};

			return endpoint.GetScript();
		}

		/// <summary>
		/// Creates a Windows login for the initiator server's machine account and grants it CONNECT
		/// on InitiatorEndpoint.
		/// </summary>
		public String GetCreateLoginBasedOnWindowsForInit()
		{
			var script = new StringBuilder();

			script.AppendLine(AddInitSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(CreateLoginBasedOnWindows(InitiatorEndpoint, InitiatorConnection));

			return script.ToString();
		}

		public String GetCreateLoginBasedOnWindowsForTarget()
		{
			var script = new StringBuilder();
			script.AppendLine(AddTargetSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(CreateLoginBasedOnWindows(TargetEndpoint, TargetConnection));

			return script.ToString();
		}

		/// <summary>
		/// Builds the machine-account login as domain\host$: domain DOM and host HOST1 give
		/// DOM\HOST1$, and an empty domain gives HOST1$; both names are bracketed by
		/// EncloseInSquareBrackets.
		/// </summary>
		private string CreateLoginBasedOnWindows(string endpoint, IConnection connection)
		{
			string domainName = GetDomainName(connection);
			string loginName = string.IsNullOrEmpty(domainName) ? string.Empty : domainName + "\\";
			loginName += GetHostName(connection) + "$";

			const string scriptFormat =
@"
CREATE LOGIN {0} FROM WINDOWS;
GRANT CONNECT ON ENDPOINT::{1} TO {0};
";
			string loginScriptPart = DoeUtils.EncloseInSquareBrackets(new[] { loginName });

			return string.Format(scriptFormat, loginScriptPart, DoeUtils.EncloseInSquareBrackets(new[] { endpoint }));

		}

		/// <summary>
		/// The master key statement is included only when InitiatorMasterPassword is set; the
		/// backup statement is always included.
		/// </summary>
		public String CreateBackupInitCertificate()
		{
			var script = new StringBuilder();

			script.AppendLine(AddInitSideScriptComment());

			script.AppendLine(UseMasterScript());

			if(!string.IsNullOrEmpty(InitiatorMasterPassword))
			{
				script.AppendLine(GetScriptMasterKey(InitiatorMasterPassword));
			}

			script.AppendLine(GetBackupCertificateScript(InitiatorConnection, InitiatorCertificate));

			return script.ToString();
		}

		public String CreateBackupTargetCertificate()
		{
			var script = new StringBuilder();

			script.AppendLine(AddTargetSideScriptComment());

			script.AppendLine(UseMasterScript());

			if (!string.IsNullOrEmpty(TargetMasterPassword))
			{
				script.AppendLine(GetScriptMasterKey(TargetMasterPassword));
			}

			script.AppendLine(GetBackupCertificateScript(TargetConnection, TargetCertificate));

			return script.ToString();
		}

		private string GetScriptMasterKey(string masterPassword)
		{
			// The password goes through EncloseInScriptString before being placed after PASSWORD
			// =.
			return string.Format("CREATE MASTER KEY ENCRYPTION BY PASSWORD = {0}", DoeUtils.EncloseInScriptString(masterPassword));
		}

		/// <summary>
		/// Runs on the initiator but reads the file the target's backup wrote to the target host's
		/// Admin$ share, owned by InitiatorUser or, if that is empty, the initiator connection's
		/// first default owner.
		/// </summary>
		public String RestoreTargetCertificateOnInitSide()
		{
			var script = new StringBuilder();

			script.AppendLine(AddInitSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(GetRestoreCertificateScript(InitiatorConnection, TargetConnection, TargetCertificate, InitiatorUser));

			return script.ToString();
		}

		/// <summary>
		/// Mirror of the initiator-side restore: reads the initiator's certificate file from the
		/// initiator host and owns it by TargetUser or the default owner.
		/// </summary>
		public String RestoreInitCertificateOnTargetSide()
		{
			var script = new StringBuilder();

			script.AppendLine(AddTargetSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(GetRestoreCertificateScript(TargetConnection, InitiatorConnection, InitiatorCertificate, TargetUser));

			return script.ToString();
		}

		public String GetGrantsForInitEndpoint()
		{
			var script = new StringBuilder();

			script.AppendLine(AddInitSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(AddScriptForGrant(InitiatorEndpoint));

			return script.ToString();
		}

		public string GetGrantsForTargetEndpoint()
		{
			var script = new StringBuilder();

			script.AppendLine(AddTargetSideScriptComment());

			script.AppendLine(UseMasterScript());

			script.AppendLine(AddScriptForGrant(TargetEndpoint));

			return script.ToString();
		}

		/// <summary>
		/// Grants CONNECT on the named endpoint to the fixed login sa.
		/// </summary>
		private string AddScriptForGrant(string endPointName)
		{
			return string.Format("GRANT CONNECT ON ENDPOINT::{0} TO [sa];", DoeUtils.EncloseInSquareBrackets(new[] { endPointName }));
		}

		private string GetRestoreCertificateScript(IConnection connection, IConnection hostConnection, string certificate, string user)
		{
			// An empty user is replaced by the first entry of DefaultOwners for the connection
			// that will run the script.
			if (string.IsNullOrEmpty(user))
			{
				user = BaseDialect.DefaultOwners(connection, null).First();
			}

			const string filePath = @"\\{0}\Admin$\{1}.cer";

			// The path uses the host of the other server: host HOST1 and certificate C1 give
			// \\HOST1\Admin$\C1.cer.
			string certPath = string.Format(filePath, GetHostName(hostConnection), certificate);

			string format = "CREATE CERTIFICATE {0} AUTHORIZATION {1} FROM FILE = '{2}' ACTIVE FOR BEGIN_DIALOG = ON;";

			string certificateScriptPart = DoeUtils.EncloseInSquareBrackets(new[] { certificate });

			string userScriptPart = DoeUtils.EncloseInSquareBrackets(new[] { user });

			// Single quotes in the path are doubled, since it sits inside a quoted T-SQL string
			// literal.
			return string.Format(format, certificateScriptPart, userScriptPart, certPath.Replace("'", "''"));
		}

		/// <summary>
		/// Prefers the MachineName column from the first row of the server properties table; if the
		/// table is missing or empty, or has no such column, falls back to the connection's
		/// HostName.
		/// </summary>
		private string GetHostName(IConnection connection)
		{
			ServerPropertiesCommonTrl scriptItems = ServerPropertiesCommonTrl.GetServerPropertiesCommonTrl(connection);

			if (scriptItems != null && 
				scriptItems.FastTable != null && 
				scriptItems.FastTable.Columns.Count > 0 && 
				scriptItems.FastTable.Rows.Count > 0)
			{
				int ind = scriptItems.FastTable.Columns.IndexOf("MachineName");

				if (ind >= 0)
				{
					return DoeUtils.ReadSqlStringField(scriptItems.FastTable.Rows[0], ind);
				}
			}

			return connection.ConnectOptions.HostName;
		}

		/// <summary>
		/// Reads DefaultDomain from the same table; with no value available it returns an empty
		/// string, which makes the login name carry no domain prefix.
		/// </summary>
		private string GetDomainName(IConnection connection)
		{
			ServerPropertiesCommonTrl scriptItems = ServerPropertiesCommonTrl.GetServerPropertiesCommonTrl(connection);

			if (scriptItems != null &&
				scriptItems.FastTable != null &&
				scriptItems.FastTable.Columns.Count > 0 &&
				scriptItems.FastTable.Rows.Count > 0)
			{
				int ind = scriptItems.FastTable.Columns.IndexOf("DefaultDomain");

				if (ind >= 0)
				{
					return DoeUtils.ReadSqlStringField(scriptItems.FastTable.Rows[0], ind);
				}
			}

			return string.Empty;
		}

		private string GetBackupCertificateScript(IConnection connection, string certificateName)
		{
			const string filePath = @"\\{0}\Admin$\{1}.cer";

			// Writes to the Admin$ share of this same server's host, the path the other side's
			// restore script reads from.
			string path = string.Format(filePath, GetHostName(connection), certificateName);

			return string.Format("BACKUP CERTIFICATE {0} TO FILE = '{1}';", DoeUtils.EncloseInSquareBrackets(new[] { certificateName }), path.Replace("'", "''"));
		}

		private string AddTargetSideScriptComment()
		{
			return AddScriptSideScriptComment(TargetConnection.Name);
		}

		private string AddInitSideScriptComment()
		{
			return AddScriptSideScriptComment(InitiatorConnection.Name);
		}

		private string AddScriptSideScriptComment(string connectionName)
		{
			// Header placed first in every side script so the reader knows which server it belongs
			// to.
			return string.Format("/*Run this script on the server {0}*/ ", connectionName);
		}

		private string UseMasterScript()
		{
			return "USE master;";
		}

		private string CreateCertificateScript(string certificateName)
		{
			// Every new certificate gets the same fixed subject and is enabled for BEGIN_DIALOG.
			return string.Format("CREATE CERTIFICATE {0} WITH SUBJECT = 'Quest Transport Security Configuration certificate' ACTIVE FOR BEGIN_DIALOG = ON;", DoeUtils.EncloseInSquareBrackets(new[] { certificateName }));
		}
	}
}
