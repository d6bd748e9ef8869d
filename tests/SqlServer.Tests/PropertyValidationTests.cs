using System;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// An editor's properties take typed text through the property's converter; the editor's
	// validator rejects a value before it is taken.
	public class PropertyValidationTests
	{
		// A new message, as the server messages dialog makes it: in the default language, its validator on.
		static SqlServerMessageProperties NewMessage()
		{
			var message = new SqlServerMessageProperties(50001, new EditorData(ConstStrings.DEFAULT_LANGUAGE), EnumActionType.Create,
				EnumSeverityLevel.Information2, "User defined message", false);
			message.ActivatePropertiesValidator();
			return message;
		}

		[Fact]
		public void TypedValueIsTakenWhenValid()
		{
			var message = NewMessage();
			message.SetValue("MessageNumber", "50002");
			Assert.Equal(50002, message.MessageNumber);
		}

		[Fact]
		public void ValidationMessageRejectsTheValue()
		{
			var message = NewMessage();
			var ex = Assert.Throws<ApplicationException>(() => message.SetValue("MessageNumber", "0"));
			Assert.StartsWith("Input value is not a valid message number.", ex.Message);
			Assert.Equal(50001, message.MessageNumber);
		}
	}
}
