using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	/// <summary>
	/// Options for ending a Service Broker conversation, shown in a localized property grid when
	/// the conversation is dropped: end it with an error (code and description sent to the remote
	/// side) or with cleanup (remove it without notifying the remote side).
	/// </summary>
	public sealed class ServiceBrokerConversationEndOptions : GlobalizedObject
	{
		private int? errorCode;
		private string errorMessage;
		private bool endsWithCleanUp;

		/// <summary>
		/// The error number sent to the remote side; null ends the conversation without an error.
		/// </summary>
		[GlobalizedDescription("End the conversation with this error number, sent to the remote side")]
		[GlobalizedCategory("End Options")]
		[GlobalizedName("Error code")]
		public int? ErrorCode
		{
			get { return this.errorCode; }
			set { this.errorCode = value; }
		}

		/// <summary>
		/// The description sent with the error code.
		/// </summary>
		[GlobalizedDescription("Description of the error, sent with the error code")]
		[GlobalizedCategory("End Options")]
		[GlobalizedName("Error description")]
		public string ErrorMessage
		{
			get { return this.errorMessage; }
			set { this.errorMessage = value; }
		}

		/// <summary>
		/// When true, the conversation is removed without notifying the remote side; the error
		/// code and description are then not sent.
		/// </summary>
		[GlobalizedDescription("Remove the conversation without notifying the remote side")]
		[GlobalizedCategory("End Options")]
		[GlobalizedName("With cleanup")]
		public bool EndsWithCleanUp
		{
			get { return this.endsWithCleanUp; }
			set { this.endsWithCleanUp = value; }
		}
	}
}
