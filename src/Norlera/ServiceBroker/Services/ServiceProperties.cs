/*
 * Holds a Service Broker service's owner, queue and contract list, and scripts it as CREATE
 * SERVICE or ALTER SERVICE. For alter, the constructor copies values from a
 * ServiceBrokerServiceTrl and stores a deep Clone as the original. GetScript then diffs the
 * current contract list against that snapshot by contract and owner name. Any other ITrl type
 * leaves the snapshot null, so the object scripts as a create.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Services
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Quest.Toad.SqlServer.Common.Attributes;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.SqlServer.Trl.ServiceBroker;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.Common;
	public class ServiceProperties : ICloneable, IEquatable<ServiceProperties>
	{
		private string _queueName;

		private string _databaseName;
		private string _ownerName;
		private string _serviceName;

		/// <summary>
		/// Starts empty, so a new service scripts with no contract list.
		/// </summary>
		private List<Contract> _contracts = new List<Contract>();
		private ServiceProperties _origProperties;
		private ITrl _trl;

		public ServiceProperties(ITrl trl, bool isAlter)
		{
			_trl = trl;
			_databaseName = trl.Parser.Schema;

			if (isAlter) {
				ServiceBrokerServiceTrl serviceTrl = trl as ServiceBrokerServiceTrl;
				if (serviceTrl != null) {
					_ownerName = serviceTrl.Parser.Extra[1];
					_serviceName = serviceTrl.Parser.DatabaseObject;
					_queueName = serviceTrl.QueueName;
					// Contracts are cloned so that edits to this list or its items leave the Trl's
					// own objects untouched.
					foreach (Contract serviceTrlContract in serviceTrl.Contracts) {
						_contracts.Add((Contract)serviceTrlContract.Clone());
					}
					_origProperties = (ServiceProperties)Clone();
				}
			}
		}
		public List<Contract> Contracts
		{
			get { return _contracts; }
			set { _contracts = value; }
		}
		public string QueueName
		{
			get { return _queueName; }
			set { _queueName = value; }
		}

		public string DatabaseName
		{
			get { return _databaseName; }
			set { _databaseName = value; }
		}

		public string OwnerName
		{
			get { return _ownerName; }
			set { _ownerName = value; }
		}

		public string ServiceName
		{
			get { return _serviceName; }
			set { _serviceName = value; }
		}
		public string GetScript()
		{
			StringBuilder sb = new StringBuilder();
			if (_origProperties != null && Equals(_origProperties)) {
				return string.Empty;
			}
			ScriptOptions o = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);
			sb.AppendFormat("USE {0}",DoeUtils.EncloseInSquareBrackets(_databaseName));
			ScriptUtils.AppendSemicolumnAndGo(sb, o);
			sb.Append(Environment.NewLine);
			if (_origProperties != null) {
				// The queue is restated on every alter, whether or not it changed.
				sb.AppendFormat("ALTER SERVICE {0} \r\nON QUEUE {1} ", DoeUtils.EncloseInSquareBrackets(ServiceName), DoeUtils.EncloseInSquareBrackets(QueueName));
				sb.Append(Environment.NewLine);
				bool any = false;
				foreach (Contract contract in Contracts) {
					bool present = false;
					foreach (Contract origContract in _origProperties.Contracts) {
						// Contracts match on both ContractName and OwnerName, though only the name
						// is written to the script.
						if (origContract.ContractName == contract.ContractName && origContract.OwnerName == contract.OwnerName) {
							present = true;
							break;
						}
					}
					if (!present) {
						// Only the first clause opens the parenthesis, and every clause ends with
						// a comma, a space and a newline.
						sb.AppendFormat("{0}ADD CONTRACT {1}, ", (any ? "" : "("), DoeUtils.EncloseInSquareBrackets(contract.ContractName));
						sb.Append(Environment.NewLine);
						any = true;
					}
				}
				foreach (Contract origContract in _origProperties.Contracts) {
					bool present = false;
					foreach (Contract contract in Contracts) {
						if (origContract.ContractName == contract.ContractName && origContract.OwnerName == contract.OwnerName) {
							present = true;
							break;
						}
					}
					if (!present) {
						sb.AppendFormat("{0}DROP CONTRACT {1}, ", (any ? "" : "("), DoeUtils.EncloseInSquareBrackets(origContract.ContractName));
						sb.Append(Environment.NewLine);
						any = true;
					}
				}
				if (any) {
					// Drops the final comma, space and two-character Environment.NewLine (as on
					// Windows) before closing. For original contracts A and B and current
					// contracts B and C, the text becomes an ADD clause for C, a comma, then a
					// DROP clause for A and the closing parenthesis.
					sb.Remove(sb.Length - 4, 4);
					sb.Append(")");
				}
			} else {
				sb.AppendFormat("CREATE SERVICE {0} \r\nAUTHORIZATION {1}\r\nON QUEUE {2} ", DoeUtils.EncloseInSquareBrackets(ServiceName), DoeUtils.EncloseInSquareBrackets(OwnerName), DoeUtils.EncloseInSquareBrackets(QueueName));
				sb.Append(Environment.NewLine);
				bool isFirstName = true;
				// An empty list leaves out the parentheses entirely.
				if (this.Contracts.Count > 0) {
					sb.Append("(");
				}
				foreach (Contract contract in Contracts) {
					if (!isFirstName) {
						sb.Append(", ");
					}
					isFirstName = false;
					sb.Append(DoeUtils.EncloseInSquareBrackets(contract.ContractName));
				}
				if (this.Contracts.Count > 0) {
					sb.Append(")");
				}
			}
			return sb.ToString();
		}
		public object Clone()
		{
			// MemberwiseClone shares the snapshot and Trl references, while the contract list and
			// each contract in it are copied.
			ServiceProperties cloned = (ServiceProperties)this.MemberwiseClone();
			cloned.Contracts = new List<Contract>();
			foreach (Contract contract in Contracts) {
				cloned.Contracts.Add((Contract)contract.Clone());
			}
			return cloned;
		}
		public bool Equals(ServiceProperties other)
		{
			return DoeUtils.EqualsByProperties(this, other, AttributesUtils.GetIgnoredPropertyNames(typeof(ServiceProperties)));
		}
	}
}
