// Stand-in for the host IDE's object-editor tests: recording the property changes made in an editor and replaying them on a new editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Quest.Toad.Db;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.Processing.Callbacks;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe.Testing
{
	/// <summary>A recorded editor test: saved to and loaded from a package.</summary>
	public class DoeTest
	{
		public string Name { get; set; }

		public void Save(Package package)
		{
			SaveInternal(package);
		}

		public void Load(Package package)
		{
			LoadInternal(package);
		}

		protected virtual void SaveInternal(Package package)
		{
		}

		protected virtual void LoadInternal(Package package)
		{
		}
	}

	/// <summary>An editor that can be tested: it builds its script without running it.</summary>
	public interface IDoeFormTesting
	{
		ScriptInfo GenerateTestScript(ICallBack callback);
	}

	/// <summary>Records a test from an editor and replays it.</summary>
	public interface IDoeTestController
	{
		DoeTest CreateTest(ICallBack callback, IDoeFormTesting form);
		IDoeFormTesting CreateForm(DoeTest test, ITrl trl);
		bool CheckConnection(DoeTest test, IConnection connection);
		DoeTestOptionsEditor CreateTestOptionsEditor();
		DoeTestStepsVisualizer CreateStepsVisualizer();
	}

	/// <summary>The options page of a test.</summary>
	public class DoeTestOptionsEditor : UserControl
	{
	}

	/// <summary>Shows a test's steps.</summary>
	public class DoeTestStepsVisualizer : UserControl
	{
		private readonly ListBox _list = new ListBox();

		public DoeTestStepsVisualizer()
		{
			_list.Dock = DockStyle.Fill;
			Controls.Add(_list);
		}

		public virtual void Show(DoeTest test)
		{
			_list.Items.Clear();
			TestChangesDoeTest changes = test as TestChangesDoeTest;
			if (changes == null || changes.Steps == null) return;
			foreach (PropertyChange change in changes.Steps) _list.Items.Add(change);
		}
	}

	/// <summary>A test controller whose tests are checked by comparing schemas; the steps come from FillSteps.</summary>
	public abstract class DoeTestControllerBasedOnSchemaCompare : IDoeTestController
	{
		public virtual bool CheckConnection(DoeTest test, IConnection connection)
		{
			return connection != null;
		}

		protected abstract DoeTest CreateTestInternal();

		protected abstract void FillSteps(ICallBack callback, IDoeFormTesting form, DoeTest test);

		protected abstract IDoeFormTesting CreateFormInternal(DoeTest test, ITrl trl);

		public virtual DoeTestOptionsEditor CreateTestOptionsEditor()
		{
			return new DoeTestOptionsEditor();
		}

		public virtual DoeTestStepsVisualizer CreateStepsVisualizer()
		{
			return new DoeTestStepsVisualizer();
		}

		public DoeTest CreateTest(ICallBack callback, IDoeFormTesting form)
		{
			DoeTest test = CreateTestInternal();
			FillSteps(callback, form, test);
			return test;
		}

		public IDoeFormTesting CreateForm(DoeTest test, ITrl trl)
		{
			return CreateFormInternal(test, trl);
		}
	}
}

namespace Quest.Toad.Doe.Testing.Changes
{
	/// <summary>Whether a property is part of an editor test (compared and replayed).</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class TestingAttribute : Attribute
	{
		public TestingAttribute()
			: this(true)
		{
		}

		public TestingAttribute(bool testing)
		{
			Testing = testing;
		}

		public bool Testing { get; private set; }
	}

	/// <summary>Names the method that creates an item of a tested collection property.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class TestingCollectionAttribute : Attribute
	{
		public TestingCollectionAttribute(string createMethod)
		{
			CreateMethod = createMethod;
		}

		public string CreateMethod { get; private set; }
	}

	/// <summary>A changed property: its path from the root object and its new value.</summary>
	[Serializable]
	public class PropertyChange
	{
		public PropertyChange()
		{
		}

		public PropertyChange(string path, object value)
		{
			Path = path;
			Value = value;
		}

		public string Path { get; set; }
		public object Value { get; set; }

		public override string ToString()
		{
			return Path + " = " + Value;
		}
	}

	/// <summary>The property changes of a test.</summary>
	[Serializable]
	public class PropertyChangeCollection : List<PropertyChange>
	{
	}

	/// <summary>A test made of property changes.</summary>
	public class TestChangesDoeTest : DoeTest
	{
		private static readonly Uri s_stepsUri = PackUriHelper.CreatePartUri(new Uri("/steps.xml", UriKind.Relative));

		public PropertyChangeCollection Steps { get; set; }

		protected override void SaveInternal(Package package)
		{
			base.SaveInternal(package);
			List<string[]> lines = new List<string[]>();
			foreach (PropertyChange change in Steps ?? new PropertyChangeCollection())
			{
				lines.Add(new string[] { change.Path, change.Value == null ? null : Convert.ToString(change.Value, System.Globalization.CultureInfo.InvariantCulture) });
			}
			Quest.Toad.Packaging.PackageHelper.WriteXmlPart(package, s_stepsUri, lines);
		}

		protected override void LoadInternal(Package package)
		{
			base.LoadInternal(package);
			List<string[]> lines = Quest.Toad.Packaging.PackageHelper.ReadXmlPart<List<string[]>>(package, s_stepsUri);
			Steps = new PropertyChangeCollection();
			if (lines == null) return;
			foreach (string[] line in lines)
			{
				if (line != null && line.Length == 2) Steps.Add(new PropertyChange(line[0], line[1]));
			}
		}
	}

	/// <summary>Shows the property changes of a test.</summary>
	public class ChangesDoeTestStepsVisualizer : DoeTestStepsVisualizer
	{
	}

	/// <summary>Finds the tested properties ([Testing]) whose values differ between two objects.</summary>
	public static class PropertyComparer
	{
		public static PropertyChangeCollection CompareProperties(object original, object edited)
		{
			PropertyChangeCollection changes = new PropertyChangeCollection();
			Compare(string.Empty, original, edited, changes, 0);
			return changes;
		}

		internal static bool IsTested(PropertyInfo property)
		{
			TestingAttribute attribute = (TestingAttribute)Attribute.GetCustomAttribute(property, typeof(TestingAttribute), true);
			return attribute != null && attribute.Testing && property.GetIndexParameters().Length == 0 && property.CanRead;
		}

		private static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || Nullable.GetUnderlyingType(type) != null;
		}

		private static void Compare(string path, object original, object edited, PropertyChangeCollection changes, int depth)
		{
			if (edited == null || depth > 8) return;
			foreach (PropertyInfo property in edited.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!IsTested(property)) continue;
				string propertyPath = path.Length == 0 ? property.Name : path + "." + property.Name;
				object newValue = property.GetValue(edited, null);
				object oldValue = original == null || !property.DeclaringType.IsInstanceOfType(original) ? null : property.GetValue(original, null);
				if (newValue == null || IsSimple(property.PropertyType) || IsSimple(newValue.GetType()))
				{
					if (!Equals(oldValue, newValue)) changes.Add(new PropertyChange(propertyPath, newValue));
				}
				else if (newValue is IList)
				{
					IList newList = (IList)newValue;
					IList oldList = oldValue as IList;
					for (int i = 0; i < newList.Count; i++)
					{
						object oldItem = oldList != null && i < oldList.Count ? oldList[i] : null;
						if (oldItem == null) changes.Add(new PropertyChange(propertyPath + "[" + i + "]", null));
						Compare(propertyPath + "[" + i + "]", oldItem, newList[i], changes, depth + 1);
					}
				}
				else
				{
					Compare(propertyPath, oldValue, newValue, changes, depth + 1);
				}
			}
		}
	}

	/// <summary>Replays recorded property changes on an object.</summary>
	public static class PropertyLoader
	{
		public static void ApplyChanges(object target, IEnumerable<PropertyChange> changes)
		{
			if (target == null || changes == null) return;
			foreach (PropertyChange change in changes)
			{
				Apply(target, change.Path.Split('.'), 0, change.Value);
			}
		}

		private static void Apply(object target, string[] parts, int index, object value)
		{
			if (target == null) return;
			string part = parts[index];
			int bracket = part.IndexOf('[');
			string name = bracket < 0 ? part : part.Substring(0, bracket);
			PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (property == null) return;
			bool last = index == parts.Length - 1;
			if (bracket >= 0)
			{
				int itemIndex = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
				IList list = property.GetValue(target, null) as IList;
				if (list == null) return;
				if (itemIndex >= list.Count)
				{
					TestingCollectionAttribute collectionAttribute = (TestingCollectionAttribute)Attribute.GetCustomAttribute(property, typeof(TestingCollectionAttribute), true);
					MethodInfo create = collectionAttribute == null ? null : target.GetType().GetMethod(collectionAttribute.CreateMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					if (create == null) return;
					object created = create.Invoke(target, create.GetParameters().Length == 0 ? null : new object[create.GetParameters().Length]);
					if (created != null && !list.Contains(created)) list.Add(created);
				}
				if (!last && itemIndex < list.Count) Apply(list[itemIndex], parts, index + 1, value);
				return;
			}
			if (last)
			{
				if (!property.CanWrite) return;
				Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
				object converted = value;
				if (value is string && type != typeof(string))
				{
					converted = type.IsEnum ? Enum.Parse(type, (string)value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
				}
				property.SetValue(target, converted, null);
				return;
			}
			Apply(property.GetValue(target, null), parts, index + 1, value);
		}
	}
}

namespace Quest.Toad.Packaging
{
	/// <summary>Reads and writes XML-serialized parts of a package.</summary>
	public static class PackageHelper
	{
		public static void WriteXmlPart<T>(Package package, Uri partUri, T value)
		{
			if (package.PartExists(partUri)) package.DeletePart(partUri);
			PackagePart part = package.CreatePart(partUri, "text/xml");
			using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(typeof(T)).Serialize(stream, value);
			}
		}

		public static T ReadXmlPart<T>(Package package, Uri partUri)
		{
			if (!package.PartExists(partUri)) return default(T);
			using (Stream stream = package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}
	}
}
