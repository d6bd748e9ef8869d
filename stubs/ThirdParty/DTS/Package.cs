// Stand-in for the DTS package object model (COM): packages of connections, Execute SQL tasks and steps, saved to a server's msdb.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;

namespace DTS
{
	public enum DTSSQLServerStorageFlags
	{
		DTSSQLStgFlag_Default = 0,
		DTSSQLStgFlag_UseTrustedConnection = 256
	}

	public enum DTSStepPrecedenceBasis
	{
		DTSStepPrecedenceBasisExecStatus = 0,
		DTSStepPrecedenceBasisExecResult = 1
	}

	public enum DTSStepExecResult
	{
		DTSStepExecResult_Success = 0,
		DTSStepExecResult_Failure = 1
	}

	/// <summary>The work a task does.</summary>
	public interface CustomTask
	{
		string Name { get; set; }
	}

	/// <summary>A task that runs SQL on one of the package's connections.</summary>
	public class ExecuteSQLTask : CustomTask
	{
		public string Name { get; set; }
		public int ConnectionID { get; set; }
		public string SQLStatement { get; set; }
		public int CommandTimeout { get; set; }
	}

	/// <summary>A task of a package; its work is its CustomTask.</summary>
	public class Task
	{
		private readonly CustomTask _customTask;

		internal Task(string className, CustomTask customTask)
		{
			ClassName = className;
			_customTask = customTask;
		}

		public string ClassName { get; private set; }
		public string Name { get; set; }
		public string Description { get; set; }

		public CustomTask CustomTask
		{
			get { return _customTask; }
		}
	}

	/// <summary>An OLE DB connection of a package.</summary>
	public class Connection
	{
		internal Connection(string providerID)
		{
			ProviderID = providerID;
		}

		public string ProviderID { get; private set; }
		public int ID { get; set; }
		public string Name { get; set; }
		public string DataSource { get; set; }
		public string Catalog { get; set; }
		public bool UseTrustedConnection { get; set; }
		public string UserID { get; set; }
		public string Password { get; set; }
	}

	/// <summary>A condition on another step that must hold before a step runs.</summary>
	public class PrecedenceConstraint
	{
		internal PrecedenceConstraint(string stepName)
		{
			StepName = stepName;
		}

		public string StepName { get; set; }
		public DTSStepPrecedenceBasis PrecedenceBasis { get; set; }
		public int Value { get; set; }
	}

	/// <summary>A list of package items. New makes an item, Add puts it in the list.</summary>
	public abstract class PackageItems<T> : IEnumerable<T>
	{
		private readonly List<T> _items = new List<T>();

		public int Count
		{
			get { return _items.Count; }
		}

		public T this[int index]
		{
			get { return _items[index]; }
		}

		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			_items.Add(item);
		}

		public void Remove(int index)
		{
			_items.RemoveAt(index);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	public class PrecedenceConstraints : PackageItems<PrecedenceConstraint>
	{
		public PrecedenceConstraint New(string stepName)
		{
			return new PrecedenceConstraint(stepName);
		}
	}

	/// <summary>A step of a package: runs the task named TaskName once its constraints hold.</summary>
	public class Step
	{
		private readonly PrecedenceConstraints _constraints = new PrecedenceConstraints();

		public string Name { get; set; }
		public string TaskName { get; set; }
		public string Description { get; set; }

		public PrecedenceConstraints PrecedenceConstraints
		{
			get { return _constraints; }
		}
	}

	public class Connections : PackageItems<Connection>
	{
		public Connection New(string providerID)
		{
			return new Connection(providerID);
		}
	}

	public class Tasks : PackageItems<Task>
	{
		/// <summary>Makes a task of the given class; the Execute SQL task is the one class known here.</summary>
		public Task New(string className)
		{
			// Any class other than the Execute SQL task throws here. The DTS Tasks collection's
			// New also makes the other installed task classes, such as DTSDataPumpTask and
			// DTSActiveScriptTask.
			if (!string.Equals(className, "DTSExecuteSQLTask", StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("Unknown task class: " + className, "className");
			return new Task(className, new ExecuteSQLTask());
		}
	}

	public class Steps : PackageItems<Step>
	{
		public Step New()
		{
			return new Step();
		}
	}

	/// <summary>A package of connections, tasks and the steps that run them.</summary>
	public class Package
	{
		private readonly Connections _connections = new Connections();
		private readonly Tasks _tasks = new Tasks();
		private readonly Steps _steps = new Steps();

		public Package()
		{
			PackageID = Guid.NewGuid().ToString("B").ToUpperInvariant();
			FailOnError = true;
		}

		public string Name { get; set; }
		public string Description { get; set; }
		public string PackageID { get; private set; }
		public string VersionID { get; private set; }
		public bool AutoCommitTransaction { get; set; }
		public bool FailOnError { get; set; }
		public string LogFileName { get; set; }

		public Connections Connections
		{
			get { return _connections; }
		}

		public Tasks Tasks
		{
			get { return _tasks; }
		}

		public Steps Steps
		{
			get { return _steps; }
		}

		/// <summary>
		/// Stores the package in the server's msdb, as a new version under the package's name, with
		/// the package's definition as its data. Signs in with Windows authentication when the
		/// flags ask for it, else with the user and password.
		/// </summary>
		public void SaveToSQLServer(string serverName, string serverUserName, string serverPassword,
			DTSSQLServerStorageFlags flags, string packageOwnerPassword, string packageOperatorPassword,
			string packageCategoryID, ref object pVarPersistStgOfHost, bool bReusePasswords)
		{
			// The owner and operator passwords, the host storage argument and bReusePasswords are
			// ignored here. DTS encrypts the stored package with the owner password when one is
			// given; this stub stores it unencrypted.
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = serverName;
			builder.InitialCatalog = "msdb";
			if ((flags & DTSSQLServerStorageFlags.DTSSQLStgFlag_UseTrustedConnection) != 0)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = serverUserName ?? string.Empty;
				builder.Password = serverPassword ?? string.Empty;
			}

			VersionID = Guid.NewGuid().ToString("B").ToUpperInvariant();
			Guid categoryId = string.IsNullOrEmpty(packageCategoryID) ? Guid.Empty : new Guid(packageCategoryID);

			using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
			using (SqlCommand command = connection.CreateCommand())
			{
				command.CommandText = "EXEC msdb.dbo.sp_add_dtspackage @name, @id, @versionid, @description, @categoryid, @owner, @packagedata, @packagetype";
				command.Parameters.Add("@name", SqlDbType.NVarChar, 128).Value = (object)Name ?? DBNull.Value;
				command.Parameters.Add("@id", SqlDbType.UniqueIdentifier).Value = new Guid(PackageID);
				command.Parameters.Add("@versionid", SqlDbType.UniqueIdentifier).Value = new Guid(VersionID);
				command.Parameters.Add("@description", SqlDbType.NVarChar, 255).Value = (object)Description ?? DBNull.Value;
				command.Parameters.Add("@categoryid", SqlDbType.UniqueIdentifier).Value = categoryId;
				command.Parameters.Add("@owner", SqlDbType.NVarChar, 128).Value = (object)serverUserName ?? DBNull.Value;
				// The package data is the XML that ToXml writes, whereas DTS stores the package in
				// its own binary storage format.
				command.Parameters.Add("@packagedata", SqlDbType.Image).Value = ToXml();
				command.Parameters.Add("@packagetype", SqlDbType.Int).Value = 0;
				connection.Open();
				command.ExecuteNonQuery();
			}
		}

		/// <summary>The package's definition as UTF-8 XML. Passwords are left out.</summary>
		private byte[] ToXml()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
				{
					writer.WriteStartElement("Package");
					writer.WriteAttributeString("Name", Name ?? string.Empty);
					writer.WriteAttributeString("PackageID", PackageID);
					writer.WriteAttributeString("VersionID", VersionID ?? string.Empty);
					writer.WriteAttributeString("AutoCommitTransaction", AutoCommitTransaction ? "true" : "false");
					writer.WriteAttributeString("FailOnError", FailOnError ? "true" : "false");
					writer.WriteAttributeString("LogFileName", LogFileName ?? string.Empty);
					foreach (Connection connection in _connections)
					{
						writer.WriteStartElement("Connection");
						writer.WriteAttributeString("ID", connection.ID.ToString());
						writer.WriteAttributeString("Name", connection.Name ?? string.Empty);
						writer.WriteAttributeString("ProviderID", connection.ProviderID ?? string.Empty);
						writer.WriteAttributeString("DataSource", connection.DataSource ?? string.Empty);
						writer.WriteAttributeString("UseTrustedConnection", connection.UseTrustedConnection ? "true" : "false");
						writer.WriteAttributeString("UserID", connection.UserID ?? string.Empty);
						writer.WriteEndElement();
					}
					foreach (Task task in _tasks)
					{
						writer.WriteStartElement("Task");
						writer.WriteAttributeString("Name", task.Name ?? string.Empty);
						writer.WriteAttributeString("ClassName", task.ClassName);
						ExecuteSQLTask sqlTask = task.CustomTask as ExecuteSQLTask;
						if (sqlTask != null)
						{
							writer.WriteAttributeString("ConnectionID", sqlTask.ConnectionID.ToString());
							writer.WriteElementString("SQLStatement", sqlTask.SQLStatement ?? string.Empty);
						}
						writer.WriteEndElement();
					}
					foreach (Step step in _steps)
					{
						writer.WriteStartElement("Step");
						writer.WriteAttributeString("Name", step.Name ?? string.Empty);
						writer.WriteAttributeString("TaskName", step.TaskName ?? string.Empty);
						foreach (PrecedenceConstraint constraint in step.PrecedenceConstraints)
						{
							writer.WriteStartElement("PrecedenceConstraint");
							writer.WriteAttributeString("StepName", constraint.StepName ?? string.Empty);
							writer.WriteAttributeString("PrecedenceBasis", constraint.PrecedenceBasis.ToString());
							writer.WriteAttributeString("Value", constraint.Value.ToString());
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				return stream.ToArray();
			}
		}
	}

	/// <summary>The creatable package class.</summary>
	public class PackageClass : Package
	{
	}
}
