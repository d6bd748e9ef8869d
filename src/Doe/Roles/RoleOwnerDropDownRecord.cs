/*
 * Pairs an owner name with a comment as one list item; ToString yields only the owner, so a list
 * control shows the owner while the comment stays readable through its property.
 */
using System;
using System.Data.SqlClient;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Roles
{
	public sealed class RoleOwnerDropDownRecord
	{
		/// <summary>
		/// Fields start empty, so the parameterless constructor gives empty text, not null; setters
		/// accept null unchecked.
		/// </summary>
		private string _owner = "";
		private string _comment = "";

		public RoleOwnerDropDownRecord (string owner, string comment)
		{
			Owner = owner;
			Comment = comment;
		}


		public RoleOwnerDropDownRecord ()
		{
		}
        
        
		public string Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}


		public string Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				_comment = value;
			}
		}


		/// <summary>
		/// Текстовое представление записи для ComboBox'а.
		/// </summary>
		/// <returns>см. описание метода Object.ToString()</returns>
		public override string ToString()
		{
			return Owner;
		}
	}

}
