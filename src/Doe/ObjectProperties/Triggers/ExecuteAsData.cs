using System;
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Users;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.ObjectProperties.Triggers
{
	/// <summary>
	/// The choices of a trigger's EXECUTE AS context: the special contexts (CALLER, SELF, OWNER)
	/// followed by the users of the trigger's database. Selecting an item by its shown text sets
	/// ObjectValue to the text the script writes after EXECUTE AS.
	/// </summary>
	public sealed class ExecuteAsData
	{
		private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();
		private object _objectValue = null;
		private string _toStringValue = string.Empty;

		public ExecuteAsData()
		{
			// The special contexts are always offered, shown by their globalized names.
			foreach (EnumExecuteAsType item in Enum.GetValues(typeof(EnumExecuteAsType)))
			{
				_items.Add(new KeyValuePair<string, string>(DoeUtils.GetGlobalizedName(item), AttributeUtils.GetScriptString(item)));
			}
		}

		/// <summary>
		/// Script text of the selected context: the keyword for a special context, the quoted name
		/// for a user.
		/// </summary>
		public object ObjectValue
		{
			get { return _objectValue; }
			set { _objectValue = value; }
		}

		/// <summary>
		/// Shown text of the selected context.
		/// </summary>
		public string ToStringValue
		{
			get { return _toStringValue; }
			set { _toStringValue = value; }
		}

		/// <summary>
		/// Shown texts of all the choices, special contexts first.
		/// </summary>
		public List<string> Items
		{
			get
			{
				List<string> items = new List<string>(_items.Count);
				foreach (KeyValuePair<string, string> item in _items)
					items.Add(item.Key);
				return items;
			}
		}

		/// <summary>
		/// Selects the choice shown as <paramref name="text"/>. An empty text selects the first
		/// context (CALLER); a name not in the list is taken as a user name.
		/// </summary>
		public void SelectItem(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				_toStringValue = _items[0].Key;
				_objectValue = _items[0].Value;
				return;
			}
			foreach (KeyValuePair<string, string> item in _items)
			{
				if (item.Key == text)
				{
					_toStringValue = item.Key;
					_objectValue = item.Value;
					return;
				}
			}
			_toStringValue = text;
			_objectValue = DoeUtils.EncloseInScriptString(text);
		}

		/// <summary>
		/// Adds the users of <paramref name="database"/> to the choices of <paramref name="data"/>,
		/// after the special contexts; users loaded before are replaced.
		/// </summary>
		public static void LoadUsers(ExecuteAsData data, IConnection connection, string database)
		{
			int specialCount = Enum.GetValues(typeof(EnumExecuteAsType)).Length;
			if (data._items.Count > specialCount)
				data._items.RemoveRange(specialCount, data._items.Count - specialCount);

			UserListTrl userListTrl = UserListTrl.GetUserListTrl(connection, database);
			if (userListTrl == null)
				return;
			foreach (ITrl trl in userListTrl.GetTrls())
			{
				string userName = trl.Parser.DatabaseObject;
				data._items.Add(new KeyValuePair<string, string>(userName, DoeUtils.EncloseInScriptString(userName)));
			}
		}
	}
}
