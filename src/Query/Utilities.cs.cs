using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Quest.Toad.SqlServer.Query
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	internal class Traces
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(Traces.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("Quest.Toad.SqlServer.Query.Traces", typeof(Traces).Assembly);
					Traces.resourceMan = resourceManager;
				}
				return Traces.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Traces.resourceCulture;
			}
			set
			{
				Traces.resourceCulture = value;
			}
		}

		internal static string TraceData2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceData2005", Traces.resourceCulture);
			}
		}

		internal static string TraceData2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceData2K", Traces.resourceCulture);
			}
		}

		internal static string TraceEventColumns2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceEventColumns2005", Traces.resourceCulture);
			}
		}

		internal static string TraceEventColumns2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceEventColumns2K", Traces.resourceCulture);
			}
		}

		internal static string TraceEvents2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceEvents2005", Traces.resourceCulture);
			}
		}

		internal static string TraceEvents2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceEvents2K", Traces.resourceCulture);
			}
		}

		internal static string TraceList2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceList2005", Traces.resourceCulture);
			}
		}

		internal static string TraceList2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceList2K", Traces.resourceCulture);
			}
		}

		internal static string TraceProperties2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceProperties2005", Traces.resourceCulture);
			}
		}

		internal static string TraceProperties2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceProperties2K", Traces.resourceCulture);
			}
		}

		internal static string TracesFilters2005
		{
			get
			{
				return Traces.ResourceManager.GetString("TracesFilters2005", Traces.resourceCulture);
			}
		}

		internal static string TracesFilters2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TracesFilters2K", Traces.resourceCulture);
			}
		}

		internal static string TraceTableColumns2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceTableColumns2K", Traces.resourceCulture);
			}
		}

		internal static string TraceTraceData2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceTraceData2K", Traces.resourceCulture);
			}
		}

		internal static string TraceTraceDataLimited2K
		{
			get
			{
				return Traces.ResourceManager.GetString("TraceTraceDataLimited2K", Traces.resourceCulture);
			}
		}

		internal Traces()
		{
		}
	}
}
