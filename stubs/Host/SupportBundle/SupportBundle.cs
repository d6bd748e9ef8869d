// Stand-in for the host's support bundle helpers: text dumps of system information for a support request.
using System;
using System.Text;
using Microsoft.Win32;

namespace Quest.Toad.SupportBundle
{
	public static class SupportBundle
	{
		/// <summary>The key's name, values and sub keys (recursively) as text; a missing key gives a note saying so.</summary>
		public static string GetRegistryInfo(RegistryKey key)
		{
			if (key == null) return "(registry key not found)";
			StringBuilder sb = new StringBuilder();
			AppendKey(sb, key, 0);
			return sb.ToString();
		}

		private static void AppendKey(StringBuilder sb, RegistryKey key, int depth)
		{
			string indent = new string(' ', depth * 2);
			sb.Append(indent).Append('[').Append(key.Name).AppendLine("]");
			foreach (string valueName in key.GetValueNames())
			{
				object value = key.GetValue(valueName);
				string[] multi = value as string[];
				string text = multi != null ? string.Join("; ", multi) : Convert.ToString(value);
				sb.Append(indent).Append("  ").Append(valueName.Length == 0 ? "(Default)" : valueName).Append(" = ").AppendLine(text);
			}
			foreach (string subName in key.GetSubKeyNames())
			{
				using (RegistryKey sub = key.OpenSubKey(subName))
				{
					if (sub != null) AppendKey(sb, sub, depth + 1);
				}
			}
		}
	}
}
