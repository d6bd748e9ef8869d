/*
 * Holds the editable settings of a Service Broker message type and turns them into a T-SQL script.
 * In alter mode the constructor fills the fields from a ServiceBrokerMessageTypeTrl and keeps a
 * Clone of them as the original. GetScript then compares the current values with that snapshot and
 * emits only ALTER statements for what differs, or nothing when Equals reports no change. Without
 * a snapshot it emits a full CREATE MESSAGE TYPE. The ITrl passed in supplies both the database
 * name and the connection whose script options shape the batch separator.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes
{
	using System;
	using System.Text;
	using Quest.Toad.SqlServer.Common.Attributes;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.SqlServer.Trl.ServiceBroker;
	using Quest.Toad.Trl;
	using Quest.Toad.SqlServer.Common;

	public class MessageTypeProperies : ICloneable, IEquatable<MessageTypeProperies>
	{
		#region Fields

		private string _typeName;
		private ValidationMessageTypes _validationMessageTypes;

		private string _schemaName;

		private string _databaseName;
		private string _schemaCollectionName;
		private string _schemaCollectionOwner;
		/// <summary>
		/// Snapshot of the values at load time; null means the object is scripted as a new message
		/// type.
		/// </summary>
		private MessageTypeProperies _origProperties;
		private ITrl _trl;
		#endregion

		public MessageTypeProperies()
		{
		}
		/// <summary>
		/// When isAlter is true the snapshot is taken even if trl is not a
		/// ServiceBrokerMessageTypeTrl, and then it holds only the database name.
		/// </summary>
		public MessageTypeProperies(ITrl trl, bool isAlter)
		{
			_trl = trl;
			// The parser's Schema value becomes the database that the script's USE statement
			// selects.
			_databaseName = trl.Parser.Schema;
			if (isAlter) {
				ServiceBrokerMessageTypeTrl messageTrl = trl as ServiceBrokerMessageTypeTrl;
				if (messageTrl != null) {
					_schemaName = messageTrl.Parser.Extra[1];
					_typeName = messageTrl.Parser.DatabaseObject;
					_validationMessageTypes = messageTrl.ValidationMessageTypes;
					_schemaCollectionName = messageTrl.SchemaCollectionName;
					_schemaCollectionOwner = messageTrl.SchemaCollectionOwner;
				}
				_origProperties = (MessageTypeProperies)Clone();
			}
		}
		public string DatabaseName
		{
			get { return _databaseName; }
			set { _databaseName = value; }
		}

		public string SchemaCollectionName
		{
			get { return _schemaCollectionName; }
			set { _schemaCollectionName = value; }
		}
		public string SchemaCollectionOwner
		{
			get { return _schemaCollectionOwner; }
			set { _schemaCollectionOwner = value; }
		}
		public string SchemaName
		{
			get { return _schemaName; }
			set { _schemaName = value; }
		}

		public string TypeName
		{
			get { return _typeName; }
			set { _typeName = value; }
		}

		public ValidationMessageTypes ValidationMessageTypes
		{
			get { return _validationMessageTypes; }
			set { _validationMessageTypes = value; }
		}

		/// <summary>
		/// Copies only the six public properties, so the copy has no snapshot and no ITrl and acts
		/// as a plain value for comparison.
		/// </summary>
		public object Clone()
		{
			return new MessageTypeProperies {
				DatabaseName = DatabaseName,
				SchemaCollectionName = SchemaCollectionName,
				SchemaName = SchemaName,
				TypeName = TypeName,
				ValidationMessageTypes = ValidationMessageTypes,
				SchemaCollectionOwner = SchemaCollectionOwner
			};
		}

		public string GetScript()
		{
			StringBuilder sb = new StringBuilder();
			// An unchanged object scripts to an empty string rather than a lone USE batch.
			if (_origProperties != null && _origProperties.Equals(this)) {
				return string.Empty;
			}
			ScriptOptions o = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);
			sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
			ScriptUtils.AppendSemicolumnAndGo(sb, o);
			sb.Append(Environment.NewLine);

			if (_origProperties != null) {
				// The ALTER MESSAGE TYPE statement is written when validation changed, or the
				// schema collection of a VALID_XML type.
				if (_origProperties.ValidationMessageTypes != ValidationMessageTypes || (ValidationMessageTypes == ValidationMessageTypes.VALID_XML &&
					(_origProperties.SchemaCollectionName != SchemaCollectionName || _origProperties.SchemaCollectionOwner != SchemaCollectionOwner))) {
					sb.AppendFormat("ALTER MESSAGE TYPE {0}", ScriptUtils.EncloseInSquareBrackets(_typeName));
					sb.Append(Environment.NewLine);
					// The enum value is formatted by its member name, so VALID_XML is written as
					// VALIDATION = VALID_XML.
					sb.AppendFormat("VALIDATION = {0}", ValidationMessageTypes);
					sb.Append(Environment.NewLine);
					if (ValidationMessageTypes == ValidationMessageTypes.VALID_XML) {
						sb.AppendFormat("WITH SCHEMA COLLECTION {0}", ScriptUtils.EncloseInSquareBrackets(SchemaCollectionOwner, SchemaCollectionName));
						sb.Append(Environment.NewLine);
					}
				}
				// Checked independently of the block above, so a new owner together with a new
				// validation yields both statements, while a change to neither leaves just the USE
				// batch.
				if (_origProperties.SchemaName != SchemaName) {
					sb.AppendFormat("ALTER AUTHORIZATION ON MESSAGE TYPE::{0} TO {1}", ScriptUtils.EncloseInSquareBrackets(_typeName), ScriptUtils.EncloseInSquareBrackets(SchemaName));
				}
			} else {
				sb.AppendFormat("CREATE MESSAGE TYPE {0}", ScriptUtils.EncloseInSquareBrackets(_typeName));
				sb.Append(Environment.NewLine);
				sb.AppendFormat("AUTHORIZATION {0}", ScriptUtils.EncloseInSquareBrackets(SchemaName));
				sb.Append(Environment.NewLine);
				sb.AppendFormat("VALIDATION = {0}", ValidationMessageTypes);
				sb.Append(Environment.NewLine);
				if (ValidationMessageTypes == ValidationMessageTypes.VALID_XML) {
					sb.AppendFormat("WITH SCHEMA COLLECTION {0}", ScriptUtils.EncloseInSquareBrackets(SchemaCollectionOwner, SchemaCollectionName));
				}
			}

			return sb.ToString();
		}
		public bool Equals(MessageTypeProperies other)
		{
			// Equality is delegated to DoeUtils.EqualsByProperties, skipping the property names
			// AttributesUtils reports as ignored for this type; GetScript relies on it to detect
			// that nothing changed.
			return DoeUtils.EqualsByProperties(this, other, AttributesUtils.GetIgnoredPropertyNames(typeof(MessageTypeProperies)));
		}
	}
}
