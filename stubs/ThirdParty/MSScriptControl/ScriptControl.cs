// Stand-in for the interop client of the system script control: a late-bound wrapper over the registered COM object.
using System;
using System.Reflection;

namespace MSScriptControl
{
	/// <summary>The script control; creating it throws when the control is not registered on the machine.</summary>
	public class ScriptControlClass
	{
		private readonly object _control;

		public ScriptControlClass()
		{
			Type type = Type.GetTypeFromProgID("MSScriptControl.ScriptControl", true);
			_control = Activator.CreateInstance(type);
		}

		public bool UseSafeSubset
		{
			get { return (bool)Get(_control, "UseSafeSubset"); }
			set { Set(_control, "UseSafeSubset", value); }
		}

		public bool AllowUI
		{
			get { return (bool)Get(_control, "AllowUI"); }
			set { Set(_control, "AllowUI", value); }
		}

		/// <summary>The script language (e.g. VBScript); setting an unknown one throws.</summary>
		public string Language
		{
			get { return (string)Get(_control, "Language"); }
			set { Set(_control, "Language", value); }
		}

		/// <summary>The last error of the control.</summary>
		public Error Error
		{
			get { return new Error(Get(_control, "Error")); }
		}

		/// <summary>Adds code to the control's module; throws on a syntax error (then Error describes it).</summary>
		public void AddCode(string code)
		{
			try
			{
				_control.GetType().InvokeMember("AddCode", BindingFlags.InvokeMethod, null, _control, new object[] { code });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
		}

		internal static object Get(object target, string name)
		{
			return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
		}

		internal static void Set(object target, string name, object value)
		{
			target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new object[] { value });
		}
	}

	/// <summary>The script control's last error.</summary>
	public class Error
	{
		private readonly object _error;

		internal Error(object error)
		{
			_error = error;
		}

		public int Number { get { return Convert.ToInt32(ScriptControlClass.Get(_error, "Number")); } }
		public string Source { get { return (string)ScriptControlClass.Get(_error, "Source"); } }
		public string Description { get { return (string)ScriptControlClass.Get(_error, "Description"); } }
		public string Text { get { return (string)ScriptControlClass.Get(_error, "Text"); } }
		public int Line { get { return Convert.ToInt32(ScriptControlClass.Get(_error, "Line")); } }
		public int Column { get { return Convert.ToInt32(ScriptControlClass.Get(_error, "Column")); } }
	}
}
