using System;
using System.Data.SqlClient;
using System.Reflection;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
	/// <summary>
	/// The connection provider the host calls: it creates the plug-in's connections from their
	/// connect options, builds their connect strings and gives the host the plug-in's scheme.
	/// </summary>
	public sealed class SqlServerProvider : ConnectionProvider
	{
		static SqlServerProvider()
		{
			// Each part of the plug-in registers its SQL texts and handlers in a static Init, once,
			// when the plug-in loads.
			Type[] types;
			try
			{
				types = typeof(SqlServerProvider).Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				// A runtime without WPF or workflow assemblies can't load every type; the rest still start.
				types = ex.Types;
			}
			foreach (Type type in types)
			{
				try
				{
					MethodInfo init = type == null || type.ContainsGenericParameters ? null : type.GetMethod("Init", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
					if (init != null)
						init.Invoke(null, null);
				}
				catch (TypeLoadException)
				{
					// A type whose base or fields need those assemblies is skipped likewise.
				}
			}
		}

		public SqlServerProvider()
		{
			Scheme = new SqlServerScheme();
		}

		public override string Type
		{
			get { return WellKnown.SqlServer; }
		}

		public override string ConnectionIDName
		{
			get { return "SPID"; }
		}

		/// <summary>A connection on the connect options; it connects when the host asks it to.</summary>
		public SqlServerConnection CreateConnection(SqlServerConnectMediator mediator)
		{
			return new SqlServerConnection(this, mediator);
		}

		public override string ConnectString(ConnectMediator options)
		{
			SqlServerConnectMediator mediator = (SqlServerConnectMediator)options;
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = mediator.FullInstanceName ?? string.Empty;
			if (!string.IsNullOrEmpty(mediator.Database))
				builder.InitialCatalog = mediator.Database;
			builder.IntegratedSecurity = mediator.WindowsAuthentication;
			if (!mediator.WindowsAuthentication)
			{
				builder.UserID = mediator.UserName ?? string.Empty;
				builder.Password = (mediator.Password ?? string.Empty).Decrypt();
			}
			builder.Encrypt = mediator.EncryptConnection;
			return builder.ConnectionString;
		}
	}
}
