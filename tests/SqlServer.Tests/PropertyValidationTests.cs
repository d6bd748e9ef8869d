using System;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// An editor's property grid converts typed text through the property's converter;
	// the edited object validates the value before it is taken.
	public class PropertyValidationTests
	{
		class EditedObject : IValueValidatingInvoker
		{
			public int Size { get; set; } = 8;
			public string Error;
			public bool Cancel;

			public string ValueValidatingInvoke(object oSender, string sValueName, ref object oValueActual, object oValueOld, CancelEventArgs cancelEventArgs)
			{
				cancelEventArgs.Cancel = Cancel;
				return Error;
			}
		}

		class GridContext : ITypeDescriptorContext
		{
			public object Instance { get; set; }
			public PropertyDescriptor PropertyDescriptor { get; set; }
			public IContainer Container => null;
			public object GetService(Type serviceType) => null;
			public void OnComponentChanged() { }
			public bool OnComponentChanging() => true;
		}

		static object Convert(EditedObject target, string text)
		{
			var context = new GridContext { Instance = target, PropertyDescriptor = TypeDescriptor.GetProperties(target)["Size"] };
			return new Int32ConverterWValidation().ConvertFrom(context, null, text);
		}

		[Fact]
		public void TypedValueIsTakenWhenValid()
		{
			Assert.Equal(42, Convert(new EditedObject(), "42"));
		}

		[Fact]
		public void ValidationMessageRejectsTheValue()
		{
			var ex = Assert.Throws<ApplicationException>(() => Convert(new EditedObject { Error = "Size must be positive" }, "-1"));
			Assert.Equal("Size must be positive", ex.Message);
		}

		[Fact]
		public void CancelledChangeRevertsToTheOldValue()
		{
			Assert.Equal(8, Convert(new EditedObject { Cancel = true }, "42"));
		}
	}
}
