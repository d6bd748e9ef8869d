/*
 * Holds the settings of a Service Broker conversation priority and turns them into a CREATE or
 * ALTER BROKER PRIORITY script. When the constructor is called for an alter with a
 * ServiceBrokerPriorityTrl, it copies that priority's current values and keeps a shallow snapshot
 * in _origProperties. GetScript compares the live values against that snapshot. It returns an
 * empty string when they are equal, writes a CREATE with only the non-empty clauses when there is
 * no snapshot, and otherwise writes an ALTER with only the changed clauses.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Priorities
{
  /// <summary>
  /// The class is used to hold information about the properties grid for Priority
  /// </summary>
  public class PriorityProperties : ICloneable, IEquatable<PriorityProperties>
  {
    /// <summary>
    /// database name
    /// </summary>
    private string _databaseName;

    /// <summary>
    /// contract
    /// </summary>
    public string ContractName
    {
      get { return _contractName; }
      set { _contractName = value; }
    }

    private string _contractName;

    public string ContractOwner
    {
      get { return _contractOwner; }
      set { _contractOwner = value; }
    }

    private string _contractOwner;

    /// <summary>
    /// The name of the database
    /// </summary>
    public string DatabaseName
    {
      get { return _databaseName; }
      set { _databaseName = value; }
    }

    /// <summary>
    /// Priority
    /// </summary>
    /// <remarks>
    /// 0 - queue default priority
    /// 1 - least important
    /// 10 - most important
    /// </remarks>
    public byte Priority
    {
      get { return _priority; }
      set { _priority = value; }
    }

    /// <summary>
    /// The name of the priority
    /// </summary>
    public string PriorityName
    {
      get { return _priorityName; }
      set
      {
        _priorityName = value;
      }
    }

    /// <summary>
    /// name of service
    /// </summary>
    public string ServiceName
    {
      get { return _serviceName; }
      set { _serviceName = value; }
    }

    public string RemoteServiceName
    {
      get { return _remoteServiceName; }
      set { _remoteServiceName = value; }
    }

    /// <summary>
    /// Service User Name
    /// </summary>
    public string ServiceUser
    {
      get { return _serviceUser; }
      set { _serviceUser = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PriorityProperties"/> class.
    /// </summary>
    public PriorityProperties(ITrl trl, bool isAlter)
    {
      _trl = trl;
      // The target database comes from the parser's Schema and is used in the USE statement of
      // every script.
      _databaseName = trl.Parser.Schema;

      if (isAlter)
      {
        ServiceBrokerPriorityTrl priorityTrl = trl as ServiceBrokerPriorityTrl;
        if (priorityTrl != null)
        {
          _priorityName = priorityTrl.Parser.DatabaseObject;
          _contractName = priorityTrl.ContractName;
          _serviceName = priorityTrl.ServiceName;
          _remoteServiceName = priorityTrl.RemoteServiceName;
          _priority = priorityTrl.Priority;
          // The snapshot is cloned before _origProperties is assigned, so the snapshot's own
          // _origProperties stays null. Later setter calls replace string references in this
          // instance only, leaving the snapshot untouched.
          _origProperties = (PriorityProperties)Clone();
        }
      }
    }

    /// <summary>
    /// Returns a copy of current instance
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    public object Clone()
    {
      // Shallow copy: _trl and _origProperties are shared by reference with the copy.
      return MemberwiseClone();
    }

    /// <summary>
    /// Generates the script.
    /// </summary>
    /// <returns></returns>
    public string GetScript()
    {
      StringBuilder script = new StringBuilder();

      // An alter with no property changes yields no script at all, not even the USE line.
      if ((_origProperties != null) && _origProperties.Equals(this))
      {
        return String.Empty;
      }

      ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);

      //use schema
      script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
      ScriptUtils.AppendSemicolumnAndGo(script, options);
      script.Append(Environment.NewLine);

      if (_origProperties == null)
      {
        script.AppendFormat("CREATE BROKER PRIORITY {0}", DoeUtils.EncloseInSquareBrackets(PriorityName));
        script.AppendLine();
        script.AppendLine("FOR CONVERSATION");
        StringBuilder setPriority = new StringBuilder();
        // Clauses are collected apart from the script so a comma goes only between clauses that
        // are present. With just service "svc" and priority 7 this gives "LOCAL_SERVICE_NAME =
        // [svc]", a newline, then ", PRIORITY_LEVEL = 7".
        if (!String.IsNullOrEmpty(_contractName))
        {
          setPriority.AppendFormat("CONTRACT_NAME = {0}", DoeUtils.EncloseInSquareBrackets(_contractName));
          setPriority.AppendLine();
        }
        if (!String.IsNullOrEmpty(_serviceName))
        {
          if (setPriority.Length > 0)
          {
            setPriority.Append(", ");
          }
          setPriority.AppendFormat("LOCAL_SERVICE_NAME = {0}", DoeUtils.EncloseInSquareBrackets(_serviceName));
          setPriority.AppendLine();
        }
        if (!String.IsNullOrEmpty(_remoteServiceName))
        {
          if (setPriority.Length > 0)
          {
            setPriority.Append(", ");
          }
          // The remote service name is written as a string literal, not bracketed like the other
          // names.
          setPriority.AppendFormat("REMOTE_SERVICE_NAME = {0}",  DoeUtils.EncloseInScriptString(_remoteServiceName));
          setPriority.AppendLine();
        }
        // Priority 0, meaning the queue default, or any value above 10 adds no PRIORITY_LEVEL
        // clause.
        if (_priority > 0 && _priority < 11)
        {
          if (setPriority.Length > 0)
          {
            setPriority.Append(", ");
          }
          setPriority.AppendFormat("PRIORITY_LEVEL = {0}", _priority);
        }
        // If every clause was skipped, no SET block is written and the script stops after FOR
        // CONVERSATION.
        if (setPriority.Length > 0)
        {
          script.AppendLine("SET");
          script.Append("( ");
          script.Append(setPriority.ToString());
          script.Append(");");
        }
      }
      else
      {
        script.AppendFormat("ALTER BROKER PRIORITY {0}", DoeUtils.EncloseInSquareBrackets(PriorityName));
        script.AppendLine();
        script.AppendLine("FOR CONVERSATION");
        script.AppendLine("SET");
        script.Append("(");
        // An emptied value is scripted as ANY. Null and empty strings compare as different, so
        // going from null to "" still emits CONTRACT_NAME = ANY.
        if (_contractName != _origProperties.ContractName)
        {
          script.AppendFormat(
            "CONTRACT_NAME = {0}, ",
            String.IsNullOrEmpty(_contractName) ? "ANY" : DoeUtils.EncloseInSquareBrackets(_contractName));
          script.AppendLine();
        }
        if (_serviceName != _origProperties.ServiceName)
        {
          script.AppendFormat(
            "LOCAL_SERVICE_NAME = {0}, ",
             String.IsNullOrEmpty(_serviceName) ? "ANY" : DoeUtils.EncloseInSquareBrackets(_serviceName));
          script.AppendLine();
        }
        if (_remoteServiceName != _origProperties.RemoteServiceName)
        {
          script.AppendFormat(
            "REMOTE_SERVICE_NAME = {0}, ",
             String.IsNullOrEmpty(_remoteServiceName) ? "ANY" : DoeUtils.EncloseInScriptString(_remoteServiceName));
          script.AppendLine();
        }
        if (_priority != _origProperties.Priority)
        {
          // An unchanged priority never reaches this line, and a changed priority of 0 is written
          // as DEFAULT.
          script.AppendFormat("PRIORITY_LEVEL = {0}", _priority == 0 ? "DEFAULT" : _priority.ToString());
        }
        else
        {
          // With the priority unchanged, the last emitted clause still ends in ", " plus a
          // newline, which is cut off here. If only the contract changed, the result ends
          // "CONTRACT_NAME = [c]);".
          string separator = ", " + Environment.NewLine;
          if (script.ToString().EndsWith(separator, StringComparison.Ordinal))
          {
            script.Length -= separator.Length;
          }
        }
        script.Append(");");
      }

      return script.ToString();
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>
    /// true if the current object is equal to the other parameter; otherwise, false.
    /// </returns>
    public bool Equals(PriorityProperties other)
    {
      // Compares the two objects property by property, skipping the property names that
      // AttributesUtils reports as ignored for this type.
      return DoeUtils.EqualsByProperties(this, other, AttributesUtils.GetIgnoredPropertyNames(typeof(PriorityProperties)));
    }

    /// <summary>
    /// Generates any value.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <returns></returns>
    public static VirtualListTrl GenerateAnyValue(IConnection connection)
    {
      // Builds a one-item list holding only "ANY" on the given connection.
      return new VirtualListTrl(connection, new object[] { "ANY" });
    }

    /// <summary>
    /// New priorities start at level 5 unless the constructor loads an existing value.
    /// </summary>
    private byte _priority = 5;
    private string _priorityName;
    
    private string _serviceName;
    private string _remoteServiceName;
    private string _serviceUser;
    /// <summary>
    /// Null means the script is a CREATE; when set, it holds the values the ALTER is compared
    /// against.
    /// </summary>
    private PriorityProperties _origProperties;
    private ITrl _trl;
  }
}
