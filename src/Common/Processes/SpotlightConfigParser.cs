/*
 * Reads a Spotlight configuration XML document and answers three questions about it: whether the
 * configured plug-in file is missing, where the install folder is, and whether the lite flag is
 * set. The constructor loads a stream into an XElement held behind Xml, while the static readers
 * take any such element and find ConfigItem children by their Name attribute through XPath. Values
 * carry type prefixes such as "str:" or "bool:", which are stripped before use. Every failure,
 * whether in loading, a missing element or attribute, or a bad number, is rethrown as
 * SpotlightConfigWrappingException with the original as the inner exception.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Collections;
using System.Diagnostics;

using Quest.Toad.Exceptions;

namespace Quest.Toad.SqlServer.Common.Processes
{
	/// <summary>
	/// Spotlight configuration flie parsing error
	/// </summary>
	[Serializable]
	public sealed class SpotlightConfigWrappingException : BaseException
	{
		public SpotlightConfigWrappingException()
			: base()
		{ }
		public SpotlightConfigWrappingException(string message)
			: base(message)
		{ }
		public SpotlightConfigWrappingException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}

	/// <summary>
	/// Parser for spotlight configuration file
	/// </summary>
	public class SpotlightConfigParser
	{
		#region Constants
		private const string c_sTagConsoleConfigurations = "ConsoleConfigurations";
		private const string c_sXPathConfigItem = "ConfigItem";
		private const string c_sAttrValue = "Value";

		private const string c_sTypePrefixStr = "str:";
		private const string c_sTypePrefixBool = "bool:";

		private static readonly string c_sXPathInstallPathDSManager = c_sXPathConfigItem + @"[@Name='" + @"Plug-ins\DSManager\Plug-in path"+ "']";
		private static readonly string c_sXPathInstallPath = c_sXPathConfigItem + @"[@Name='" + @"Install Path" + "']";
		private static readonly string c_sXPathSpotlightLite = c_sXPathConfigItem + @"[@Name='" + @"SpotlightLite" + "']";
		#endregion

		#region Constructor
		/// <summary>
		/// Creates new instance of spotlight configuration file from stream of Xml
		/// </summary>
		public SpotlightConfigParser(Stream stream)
		{
			try
			{
				// A malformed stream makes Create or Load throw, and the catch below rethrows it
				// as SpotlightConfigWrappingException, so callers only need to handle that type.
				using (XmlReader reader = XmlReader.Create(stream))
				{
					_xeXml = XElement.Load(reader);
					reader.Close();
				}
			}
			catch (Exception ex)
			{
				throw new SpotlightConfigWrappingException("Spotlight configuration flie parsing error in 'SpotlightConfigParser'", ex);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Element which represents document parhwith configuration data
		/// </summary>
		public XElement Xml
		{
			[DebuggerStepThrough]get { return _xeXml; }
			[DebuggerStepThrough]set { _xeXml = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns 'true' if path to 'Spotlight' defined in configuration doesn't exist (that is it's old Spotlight, instakked in somewhere else on the computer ),
		/// otherwise - 'false'
		/// </summary>
		public static bool IsOldSpotlight(XElement xeConfig)
		{
			// Starts as true, so a missing ConfigItem also reports an old Spotlight; only an
			// existing file at the configured path gives false.
			bool bIsOld = true;

			try
			{
				// For a node-set expression XPathEvaluate returns an enumerable of nodes as a
				// plain object, which is why the result is cast to IEnumerable below.
				object oXPath = xeConfig.XPathEvaluate(c_sXPathInstallPathDSManager);
				if (oXPath != null)
				{
					XElement xeConfigItem = ((IEnumerable)oXPath).Cast<XElement>().FirstOrDefault();
					if (xeConfigItem != null)
					{
						// read path to spotlight, which is defined in configuration file
						string s = xeConfigItem.Attribute(c_sAttrValue).Value;
						// For example "str:abc" becomes "abc", and a value without the prefix is
						// used as written.
						if (s.StartsWith(c_sTypePrefixStr))
						{
							s = s.Substring(c_sTypePrefixStr.Length);
						}

						// check existeance of path to Spotlight
						bIsOld = !File.Exists(s);
					}
				}
			}
			catch (Exception ex)
			{
				throw new SpotlightConfigWrappingException("Spotlight configuration flie parsing error in 'IsOldSpotlight'", ex);
			}

			return bIsOld;
		}

		/// <summary>
		/// Returns path to spotlight install folder
		/// </summary>
		public static string GetSpotlightInstallFolder(XElement xeConfig)
		{
			string s = null;

			try
			{
				// Unlike the other two readers, this one has no default: if no Install Path item
				// exists, XPathSelectElement returns null, the next line throws, and the caller
				// gets SpotlightConfigWrappingException.
				XElement xeElement = xeConfig.XPathSelectElement(c_sXPathInstallPath);
				s = xeElement.Attribute(c_sAttrValue).Value;
				if (s.StartsWith(c_sTypePrefixStr))
				{
					s = s.Substring(c_sTypePrefixStr.Length);
				}
			}
			catch (Exception ex)
			{
				throw new SpotlightConfigWrappingException("Spotlight configuration flie parsing error in 'GetSpotlightInstallFolder'", ex);
			}

			return s;
		}

		public static bool IsLightSpotlight(XElement xeConfig)
		{
			// Starts as false, so a missing SpotlightLite item means the lite flag is off.
			bool bIsLite= false;

			try
			{
				object oXPath = xeConfig.XPathEvaluate(c_sXPathSpotlightLite);
				if (oXPath != null)
				{
					XElement xeConfigItem = ((IEnumerable)oXPath).Cast<XElement>().FirstOrDefault();
					if (xeConfigItem != null)
					{
						// read lite flag, which is defined in configuration file
						string s = xeConfigItem.Attribute(c_sAttrValue).Value;
						if (s.StartsWith(c_sTypePrefixBool))
						{
							s = s.Substring(c_sTypePrefixBool.Length);
						}

						// The text left after "bool:" must parse as a 16-bit integer: "bool:1"
						// gives true, "bool:0" gives false, and text such as "true" makes
						// Convert.ToInt16 throw, which is wrapped below.
						bIsLite = (Convert.ToInt16(s) == 0) ? false : true;
					}
				}
			}
			catch (Exception ex)
			{
				throw new SpotlightConfigWrappingException("Spotlight configuration flie parsing error in 'IsOldSpotlight'", ex);
			}

			return bIsLite;
		}
		#endregion

		#region Data
		private XElement _xeXml;
		#endregion
	}
}
