// Stand-in for the host IDE's action management: named actions, the class and method that run them, and where they were invoked.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using DevExpress.XtraBars;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

using Quest.Toad.Util;

namespace Quest.Toad.ActionManagement
{
	/// <summary>The class (and static method, if any) that runs an action.</summary>
	public class ActionInvoker
	{
		private readonly Type _actionType;
		private readonly string _methodName;

		public ActionInvoker(Type actionType, string methodName)
		{
			_actionType = actionType;
			_methodName = methodName;
		}

		/// <summary>The class that runs the action: an editor form, an action handler, or a class with a static handler method.</summary>
		public Type ActionType
		{
			get { return _actionType; }
		}

		/// <summary>The static handler method of ActionType; null when ActionType is an action handler.</summary>
		public string MethodName
		{
			get { return _methodName; }
		}

		public bool Invoke(ActionEntry entry, ITrl trl)
		{
			return Invoke(entry, trl == null ? new ITrl[0] : new ITrl[] { trl });
		}

		/// <summary>Runs the action on the given Trls.</summary>
		public bool Invoke(ActionEntry entry, ITrl[] trls)
		{
			return Invoke(entry, trls, null);
		}

		/// <summary>Runs the action on the given Trls, as if clicked in the given context (the view or window it was invoked from).</summary>
		public bool Invoke(ActionEntry entry, ITrl[] trls, object context)
		{
			// The connection's shared session goes back to the database it was in once the handler has run (which may
			// have moved it to its Trl's database, or a script's USE to another), as the lists' queries do.
			IConnection connection = trls != null && trls.Length > 0 && trls[0] != null ? trls[0].Connection : null;
			System.Data.IDbConnection session = connection != null && connection.Connected ? connection.DbWithoutTransaction() : null;
			string previous = session == null ? null : session.Database;
			try
			{
				return InvokeHandler(entry, trls, context);
			}
			finally
			{
				if (session != null) ((Connection)connection).ReturnToSchema(session, previous);
			}
		}

		private bool InvokeHandler(ActionEntry entry, ITrl[] trls, object context)
		{
			if (_actionType == null)
			{
				return false;
			}
			trls = trls ?? new ITrl[0];

			if (string.IsNullOrEmpty(_methodName) && typeof(BaseObjectModelActionHandler).IsAssignableFrom(_actionType))
			{
				// Each selected Trl in turn, by a handler of its own.
				bool done = trls.Length > 0;
				foreach (ITrl trl in trls)
				{
					BaseObjectModelActionHandler handler = (BaseObjectModelActionHandler)Activator.CreateInstance(_actionType);
					handler.Entry = entry;
					handler.Trl = trl;
					handler.SetObjectModelConnection(trl.Connection);
					// The handler runs in the database of its Trl, when that lies in one, as the editors' scripts and the lists' queries do.
					if (trl.InSchema() && BaseSqlTrl.SchemaIsDatabase(trl)) trl.Connection.ChangeSchema(trl.Connection.Db(), trl.Parser.Schema);
					done &= handler.RunConfirmed(trl);
				}
				return done;
			}

			if (string.IsNullOrEmpty(_methodName))
			{
				return false;
			}
			MethodInfo[] methods = StaticMethods(_actionType);
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name == _methodName && parameters.Length == 2 && parameters[1].ParameterType == typeof(ItemClickEventArgs))
				{
					// A handler of a bar item: the click comes from an item bound to the action on these Trls.
					UIActionEntry uiEntry = entry as UIActionEntry;
					ClickStubActionControlItem item = new ClickStubActionControlItem(context ?? (uiEntry == null ? null : uiEntry.Instance), entry, trls);
					object result = method.Invoke(null, new object[] { item, new ItemClickEventArgs(item, null) });
					return !(result is bool) || (bool)result;
				}
			}
			foreach (MethodInfo method in methods)
			{
				if (method.Name != _methodName)
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 2 && parameters[1].ParameterType == typeof(ITrl[]))
				{
					object result = method.Invoke(null, new object[] { entry, trls });
					return !(result is bool) || (bool)result;
				}
				if (parameters.Length == 2 && parameters[1].ParameterType == typeof(ITrl))
				{
					object result = method.Invoke(null, new object[] { entry, trls.Length > 0 ? trls[0] : null });
					return !(result is bool) || (bool)result;
				}
			}
			return false;
		}

		private static readonly Dictionary<Type, MethodInfo[]> s_readOneByOne = new Dictionary<Type, MethodInfo[]>();
		private static readonly HashSet<Module> s_modulesRead = new HashSet<Module>();

		/// <summary>
		/// The static methods of a type and its bases. Mono can't list the methods of a class when one of them names a type
		/// of a library it lacks (WPF, Workflow): the module's methods are then read one by one, leaving those out, once a type.
		/// The class whose listing first meets the missing library can't be run afterwards either, while after its module's
		/// methods were read one by one Mono lists any class; so a module is read that way before its first class is listed.
		/// </summary>
		internal static MethodInfo[] StaticMethods(Type type)
		{
			lock (s_modulesRead)
			{
				if (s_modulesRead.Add(type.Module)) ReadOneByOne(type);
			}
			try
			{
				return type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			}
			catch (TypeLoadException)
			{
			}
			return ReadOneByOne(type);
		}

		private static MethodInfo[] ReadOneByOne(Type type)
		{
			lock (s_readOneByOne)
			{
				MethodInfo[] read;
				if (s_readOneByOne.TryGetValue(type, out read)) return read;
			}
			List<MethodInfo> methods = new List<MethodInfo>();
			for (int row = 1; ; row++)
			{
				try
				{
					MethodInfo method = type.Module.ResolveMethod(0x06000000 | row) as MethodInfo;
					if (method != null && method.IsStatic && method.DeclaringType.IsAssignableFrom(type))
						methods.Add(method);
				}
				catch (ArgumentOutOfRangeException)
				{
					lock (s_readOneByOne) s_readOneByOne[type] = methods.ToArray();
					return methods.ToArray();
				}
				catch (Exception)
				{
					// A method that names a type of a missing library.
				}
			}
		}
	}

	/// <summary>An action, as an invocation point knows it.</summary>
	public interface IAction
	{
		string ActionID { get; }
	}

	/// <summary>A named action of the host: its name, what runs it, and its image.</summary>
	public class ActionEntry : IAction
	{
		private readonly string _actionID;
		private readonly ActionInvoker _invoker;
		private readonly Guid _guid;
		private UIInvocationPoint _invocationPoint;

		public ActionEntry(string actionID, ActionInvoker invoker)
			: this(actionID, invoker, Guid.NewGuid())
		{
		}

		public ActionEntry(string actionID, ActionInvoker invoker, Guid guid)
		{
			_actionID = actionID;
			_invoker = invoker;
			_guid = guid;
			ImageIndex = -1;
		}

		/// <summary>The action's name, e.g. "SqlServer.CreateStoredProc".</summary>
		public string ActionID
		{
			get { return _actionID; }
		}

		public string Name
		{
			get { return _actionID; }
		}

		public Guid Guid
		{
			get { return _guid; }
		}

		public ActionInvoker Invoker
		{
			get { return _invoker; }
		}

		/// <summary>The full name of the class that runs the action.</summary>
		public string InvocationClassName
		{
			get { return _invoker != null && _invoker.ActionType != null ? _invoker.ActionType.FullName : string.Empty; }
		}

		public int ImageIndex { get; set; }

		public System.Drawing.Image Glyph { get; set; }

		public string Caption { get; set; }

		/// <summary>The Trl types the action applies to: Parser.Type strings ("TABLE") or Trl class or interface full names. Empty for actions that need no Trl.</summary>
		public string[] TrlTypes { get; set; }

		/// <summary>The invocation point (an extensible view's InvocationPoint) whose context menu offers the action; null for an action not on a view's menu.</summary>
		public string InvocationPointName { get; set; }

		/// <summary>The action's idle rule: sets the bar item's Enabled or Visibility from its context; null when the action is always available.</summary>
		public Action<BarItem> Idle { get; set; }

		/// <summary>Runs the idle rule, if any, on the action's item; a rule that can't judge the item's context leaves the action off.</summary>
		public void RunIdle(BarItem item)
		{
			if (Idle == null) return;
			try
			{
				Idle(item);
			}
			catch (Exception)
			{
				item.Enabled = false;
			}
		}

		/// <summary>Whether the action applies to the Trl: its Parser.Type, its class (or a base class) or an interface it implements is one of TrlTypes.</summary>
		public bool AppliesTo(ITrl trl)
		{
			if (trl == null || TrlTypes == null) return false;
			foreach (string type in TrlTypes)
			{
				if (trl.Parser != null && string.Equals(trl.Parser.Type, type, StringComparison.OrdinalIgnoreCase)) return true;
				for (Type t = trl.GetType(); t != null; t = t.BaseType)
				{
					if (t.FullName == type) return true;
				}
				foreach (Type i in trl.GetType().GetInterfaces())
				{
					if (i.FullName == type) return true;
				}
			}
			return false;
		}

		/// <summary>Where the action was last invoked from.</summary>
		public virtual UIInvocationPoint UIInvocationPoint
		{
			get { return _invocationPoint; }
			set { _invocationPoint = value; }
		}

		public InvocationPoint InvocationPoint
		{
			get { return _invocationPoint; }
		}

		public override string ToString()
		{
			return _actionID;
		}
	}

	/// <summary>Where an action is invoked: the action and the UI element it came from.</summary>
	public class InvocationPoint
	{
		private readonly ActionEntry _action;

		public InvocationPoint(ActionEntry action)
		{
			_action = action;
		}

		public ActionEntry Action
		{
			get { return _action; }
		}
	}

	/// <summary>An invocation from a UI element, with the Trls and connection of its context.</summary>
	public class UIInvocationPoint : InvocationPoint
	{
		private readonly Func<ITrl[]> _dataTrls;
		private readonly Func<IConnection> _connection;

		public UIInvocationPoint(ActionEntry action, Func<ITrl[]> dataTrls, Func<IConnection> connection)
			: base(action)
		{
			_dataTrls = dataTrls;
			_connection = connection;
		}

		/// <summary>The Trls the action works on (the selected objects of the invoking view).</summary>
		public ITrl[] GetDataTrls()
		{
			ITrl[] trls = _dataTrls == null ? null : _dataTrls();
			return trls ?? new ITrl[0];
		}

		public ITrl[] GetDataTrls(BarItem item)
		{
			return GetDataTrls();
		}

		/// <summary>The connection of the invocation's context (given, or that of its first Trl), as a holder whose Connection may be null.</summary>
		public IHasConnection GetConnection()
		{
			return new ContextConnection(ResolveConnection());
		}

		private IConnection ResolveConnection()
		{
			if (_connection != null)
			{
				return _connection();
			}
			ITrl[] trls = GetDataTrls();
			return trls.Length > 0 && trls[0] != null ? trls[0].Connection : null;
		}

		private sealed class ContextConnection : IHasConnection
		{
			private readonly IConnection _connection;

			public ContextConnection(IConnection connection)
			{
				_connection = connection;
			}

			public IConnection Connection
			{
				get { return _connection; }
			}
		}
	}

	/// <summary>An action bound to a bar item (menu or toolbar button) of a view.</summary>
	public class UIActionEntry : ActionEntry
	{
		private static readonly Dictionary<BarItem, UIActionEntry> s_items = new Dictionary<BarItem, UIActionEntry>();
		private readonly object _instance;

		public UIActionEntry(ActionEntry action, object instance, Func<ITrl[]> dataTrls, Func<IConnection> connection)
			: base(action.ActionID, action.Invoker, action.Guid)
		{
			_instance = instance;
			ImageIndex = action.ImageIndex;
			Glyph = action.Glyph;
			Caption = action.Caption;
			TrlTypes = action.TrlTypes;
			Idle = action.Idle;
			UIInvocationPoint = new UIInvocationPoint(this, dataTrls, connection);
		}

		/// <summary>The view (or object) the bar item belongs to.</summary>
		public object Instance
		{
			get { return _instance; }
		}

		/// <summary>Binds the action to a bar item: clicking the item runs the action; an error it throws is shown.</summary>
		public void Bind(BarItem item)
		{
			if (item == null) return;
			lock (s_items)
			{
				s_items[item] = this;
			}
			item.ItemClick += delegate(object sender, ItemClickEventArgs e)
			{
				try
				{
					Invoke(sender, e);
				}
				catch (Exception ex)
				{
					ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error, Caption, NotificationManager.PreProcessException(ex).Message);
				}
			};
		}

		/// <summary>The action bound to a bar item, or null.</summary>
		public static UIActionEntry GetUIActionEntry(BarItem item)
		{
			if (item == null) return null;
			ClickStubActionControlItem stub = item as ClickStubActionControlItem;
			if (stub != null) return stub.Entry;
			UIActionEntry entry;
			lock (s_items)
			{
				return s_items.TryGetValue(item, out entry) ? entry : null;
			}
		}

		/// <summary>The Trl of the invocation's context (the view it is invoked in, or the list or object whose rows are selected), else the first Trl the action works on, or null.</summary>
		public static ITrl GetContextTrl(ActionEntry entry)
		{
			if (entry == null || entry.UIInvocationPoint == null) return null;
			object context = entry is UIActionEntry ? ((UIActionEntry)entry).Instance : null;
			Quest.Toad.Norlera.INorlera view = context as Quest.Toad.Norlera.INorlera;
			if (view != null && view.Trl != null) return view.Trl;
			if (context is Quest.Toad.ExplainPlan.ObjectColumnsContext) return ((Quest.Toad.ExplainPlan.ObjectColumnsContext)context).GetContextTrl();
			if (context is ITrl) return (ITrl)context;
			ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
			return trls.Length > 0 ? trls[0] : null;
		}

		/// <summary>Runs the action bound to the clicked item on the Trls of its context.</summary>
		public static bool Invoke(object sender, ItemClickEventArgs e)
		{
			UIActionEntry entry = e == null ? null : GetUIActionEntry(e.Item);
			return entry != null && entry.Invoker != null && entry.Invoker.Invoke(entry, entry.UIInvocationPoint.GetDataTrls());
		}
	}

	/// <summary>A bar item that is not on a menu: it stands for a click of an action on given Trls (the action runs in the given context).</summary>
	public class ClickStubActionControlItem : BarItem
	{
		private readonly UIActionEntry _entry;

		public ClickStubActionControlItem(object context, ActionEntry action, ITrl[] trls)
		{
			ITrl[] data = trls ?? new ITrl[0];
			_entry = new UIActionEntry(action, context, delegate { return data; }, null);
			Caption = action.Caption;
		}

		public UIActionEntry Entry
		{
			get { return _entry; }
		}
	}

	/// <summary>The registry of the actions the host and plug-ins define, by name.</summary>
	public static class ActionManager
	{
		private static readonly Dictionary<string, ActionEntry> s_actions = new Dictionary<string, ActionEntry>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Adds (or replaces) an action definition.</summary>
		public static void Register(ActionEntry entry)
		{
			if (entry == null) throw new ArgumentNullException("entry");
			lock (s_actions)
			{
				s_actions[entry.ActionID] = entry;
			}
		}

		private static readonly List<KeyValuePair<Type, ActionEntry>> s_trlActions = new List<KeyValuePair<Type, ActionEntry>>();

		/// <summary>Adds an action definition that applies to the Trls of the given types (and their subclasses).</summary>
		public static void Register(ActionEntry entry, params Type[] trlTypes)
		{
			Register(entry);
			if (trlTypes == null) return;
			lock (s_actions)
			{
				s_trlActions.RemoveAll(p => string.Equals(p.Value.ActionID, entry.ActionID, StringComparison.OrdinalIgnoreCase));
				foreach (Type type in trlTypes)
				{
					if (type != null) s_trlActions.Add(new KeyValuePair<Type, ActionEntry>(type, entry));
				}
			}
		}

		/// <summary>The registered actions that apply to a Trl, in registration order.</summary>
		public static ActionEntry[] GetActionsForTrl(ITrl trl)
		{
			List<ActionEntry> result = new List<ActionEntry>();
			if (trl == null) return result.ToArray();
			Type trlType = trl.GetType();
			lock (s_actions)
			{
				foreach (KeyValuePair<Type, ActionEntry> pair in s_trlActions)
				{
					if (pair.Key.IsAssignableFrom(trlType) && !result.Contains(pair.Value)) result.Add(pair.Value);
				}
			}
			return result.ToArray();
		}

		/// <summary>All the defined actions.</summary>
		public static ActionEntry[] Actions
		{
			get
			{
				lock (s_actions)
				{
					return new List<ActionEntry>(s_actions.Values).ToArray();
				}
			}
		}

		/// <summary>
		/// Reads a plug-in's action definitions, its embedded resources named *Actions.xml: each Action element binds
		/// Name to Class (and its static Method; none for an action handler class), with its Idle rule ("Class.Method"
		/// taking the bar item), Caption, Trls (comma-separated Trl types) and InvocationPoint (the view whose menu offers it).
		/// </summary>
		public static void LoadActions(Assembly assembly)
		{
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (!resource.EndsWith("Actions.xml", StringComparison.OrdinalIgnoreCase)) continue;
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				using (System.IO.Stream stream = assembly.GetManifestResourceStream(resource))
				{
					document.Load(stream);
				}
				foreach (System.Xml.XmlElement element in document.DocumentElement.SelectNodes("Action"))
				{
					Type type = assembly.GetType(element.GetAttribute("Class"));
					if (type == null)
					{
						// A definition whose class is not in the plug-in's build is left out, and said so.
						Console.Error.WriteLine("Action {0}: no class {1}", element.GetAttribute("Name"), element.GetAttribute("Class"));
						continue;
					}
					string method = element.GetAttribute("Method");
					ActionEntry entry = new ActionEntry(element.GetAttribute("Name"), new ActionInvoker(type, method.Length == 0 ? null : method));
					entry.Caption = element.GetAttribute("Caption");
					string trls = element.GetAttribute("Trls");
					entry.TrlTypes = trls.Length == 0 ? new string[0] : trls.Split(',');
					string invocationPoint = element.GetAttribute("InvocationPoint");
					entry.InvocationPointName = invocationPoint.Length == 0 ? null : invocationPoint;
					string idle = element.GetAttribute("Idle");
					if (idle.Length > 0)
					{
						int dot = idle.LastIndexOf('.');
						Type ruleType = assembly.GetType(idle.Substring(0, dot));
						string ruleName = idle.Substring(dot + 1);
						MethodInfo rule = ruleType == null ? null : Array.Find(ActionInvoker.StaticMethods(ruleType), m => m.IsPublic && m.Name == ruleName
							&& m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(BarItem));
						if (rule != null)
						{
							entry.Idle = (Action<BarItem>)Delegate.CreateDelegate(typeof(Action<BarItem>), rule);
						}
						else
						{
							Console.Error.WriteLine("Action {0}: no idle rule {1}", entry.ActionID, idle);
						}
					}
					Register(entry);
				}
			}
		}

		/// <summary>The action of that name, or null when none is defined.</summary>
		public static ActionEntry GetActionByName(string name)
		{
			if (name == null) return null;
			ActionEntry entry;
			lock (s_actions)
			{
				return s_actions.TryGetValue(name, out entry) ? entry : null;
			}
		}
	}
}
