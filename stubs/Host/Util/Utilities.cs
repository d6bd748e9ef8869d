// Stand-in for the host's small utilities: enum display names and images, password encoding, CRC32, database file types, prerequisites and event args.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Quest.Toad.Trl;

namespace Quest.Toad.Util
{
	/// <summary>Display names of enum values, from their [GlobalizedName] attribute or their name.</summary>
	public static class EnumExtensions
	{
		/// <summary>The member that declares a value and carries the attribute (aliases share a value and the name may be the alias's), else the named member.</summary>
		private static FieldInfo Field(Enum value, Type attribute)
		{
			foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
				if (field.IsDefined(attribute, true) && field.GetValue(null).Equals(value))
					return field;
			return value.GetType().GetField(value.ToString());
		}

		public static string GlobalizedName(this Enum value)
		{
			if (value == null) return null;
			FieldInfo field = Field(value, typeof(Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute));
			if (field != null)
			{
				Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute attribute =
					(Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute)Attribute.GetCustomAttribute(field, typeof(Quest.Toad.GlobalizedProperties.GlobalizedNameAttribute));
				if (attribute != null) return Global.GetString(value.GetType(), attribute.Value);
			}
			return value.ToString();
		}

		/// <summary>The image index of an enum value, from its [IconIndex] attribute; -1 when it has none.</summary>
		public static int IconIndex(this Enum value)
		{
			if (value == null) return -1;
			FieldInfo field = Field(value, typeof(Quest.Toad.Controls.IconIndexAttribute));
			Quest.Toad.Controls.IconIndexAttribute attribute = field == null ? null
				: (Quest.Toad.Controls.IconIndexAttribute)Attribute.GetCustomAttribute(field, typeof(Quest.Toad.Controls.IconIndexAttribute));
			return attribute == null ? -1 : attribute.Index;
		}

		public static string[] GlobalizedNames(Type enumType)
		{
			return Enum.GetValues(enumType).Cast<Enum>().Select(GlobalizedName).ToArray();
		}
	}

	public static class StringExtensions
	{
		/// <summary>string.Format with the string as the format.</summary>
		public static string FormatStr(this string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}

	/// <summary>Encodes stored passwords so they are not kept as plain text, and decodes them.</summary>
	public static class Encryption
	{
		private const string Prefix = "enc:";

		public static string Encrypt(string text)
		{
			if (string.IsNullOrEmpty(text)) return text;
			return Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>Decodes text made by Encrypt; other text is returned as it is.</summary>
		public static string Decrypt(this string text)
		{
			if (string.IsNullOrEmpty(text) || !text.StartsWith(Prefix, StringComparison.Ordinal)) return text;
			return Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(Prefix.Length)));
		}
	}

	/// <summary>The standard CRC-32 (IEEE) of a text's UTF-16 bytes.</summary>
	public static class CRC32
	{
		private static readonly uint[] table = Enumerable.Range(0, 256).Select(i =>
		{
			uint c = (uint)i;
			for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			return c;
		}).ToArray();

		public static uint GetCRC32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}

		public static uint GetCRC32(string text) { return GetCRC32(Encoding.Unicode.GetBytes(text ?? string.Empty)); }
	}

	/// <summary>Helpers for the files of a database.</summary>
	public static class FileUtil
	{
		/// <summary>The kinds of database file, by the server's file type code.</summary>
		public enum Type
		{
			Data = 0,
			Log = 1,
		}
	}

	/// <summary>Helpers for texts used as file names.</summary>
	public static class TextUtils
	{
		/// <summary>The text with each character a file name can't hold replaced by '_'.</summary>
		public static string ReplaceInvalidFileNameChars(string text)
		{
			if (text == null) return null;
			char[] invalid = System.IO.Path.GetInvalidFileNameChars();
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text) sb.Append(invalid.Contains(c) ? '_' : c);
			return sb.ToString();
		}

		/// <summary>A valid file name made from the text: invalid characters replaced, surrounding spaces and dots trimmed.</summary>
		public static string CorrectFileNameToValid(string text)
		{
			string fileName = ReplaceInvalidFileNameChars(text);
			return fileName == null ? null : fileName.Trim().TrimEnd('.');
		}
	}

	/// <summary>The settings of an earlier installation being carried over.</summary>
	public class MigrationCandidate
	{
		public MigrationCandidate(string settingsDirectory) { SettingsDirectory = settingsDirectory; }
		/// <summary>The settings directory of the earlier installation.</summary>
		public string SettingsDirectory { get; private set; }
	}

	/// <summary>A module's step in carrying settings over from an earlier installation.</summary>
	public abstract class MigrationFacility
	{
		public abstract void PerformMigration(MigrationCandidate source);
	}

	/// <summary>Something that must run before a Trl's data is read; the host calls PrerequisiteCall.</summary>
	public interface IPrerequisite<TParameters, TResult>
	{
		Func<ITrlParser, TParameters, TResult> PrerequisiteCall { get; }
	}
}

namespace Quest.Toad.Util.Events
{
	public class StateChangeEventArgs<T> : EventArgs
	{
		public StateChangeEventArgs(T item) { Item = item; }
		public StateChangeEventArgs(T item, string propertyName) { Item = item; PropertyName = propertyName; }
		public T Item { get; private set; }
		/// <summary>The property that changed.</summary>
		public string PropertyName { get; set; }
	}
}
