// Stand-in for the host's module settings: serialization of settings objects by their public properties.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quest.Toad.Settings
{
	public static class ModuleSettings
	{
		/// <summary>Writes the object's readable and writable public properties.</summary>
		public static void CustomSerializer(object obj, SerializationInfo info, StreamingContext context)
		{
			foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanRead || property.GetIndexParameters().Length > 0) continue;
				object value = property.GetValue(obj, null);
				if (value == null || value.GetType().IsSerializable) info.AddValue(property.Name, value);
			}
		}

		/// <summary>Reads back what CustomSerializer wrote into the writable properties.</summary>
		public static void CustomDeserializer(object obj, SerializationInfo info, StreamingContext context)
		{
			foreach (SerializationEntry entry in info)
			{
				PropertyInfo property = obj.GetType().GetProperty(entry.Name, BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
				{
					try { property.SetValue(obj, entry.Value, null); } catch (ArgumentException) { }
				}
			}
		}
	}

	/// <summary>A setting: its default and the value now in force.</summary>
	public class Setting<T>
	{
		public Setting(T defaultValue) { DefaultValue = defaultValue; CurrentValue = defaultValue; }

		public T DefaultValue { get; private set; }
		public T CurrentValue { get; set; }

		public override string ToString() { return Convert.ToString(CurrentValue); }
	}

	/// <summary>Settings of the host application that plug-ins read.</summary>
	public class ToadSettings
	{
		public enum LookAndFeelEnum { Default, Skin }

		public int CommandTimeout { get; set; } = 30;
		public bool DisplayDatabaseExceptions { get; set; } = true;
		public bool DisplayIgnoredConfirmations { get; set; }
		/// <summary>The filter each list shows.</summary>
		public Quest.Toad.Filter.FilterContextCollection FilterContext { get; } = new Quest.Toad.Filter.FilterContextCollection();
		public int InitialQueryFetch { get; set; } = 500;
		public string LastScriptOutput { get; set; }
		public LookAndFeelEnum LookAndFeel { get; set; }
		public bool OutputShowConnection { get; set; } = true;
		/// <summary>Seconds a search for server instances on the network may take.</summary>
		public Setting<int> SearchInstancesTimeout { get; } = new Setting<int>(15);
	}
}
