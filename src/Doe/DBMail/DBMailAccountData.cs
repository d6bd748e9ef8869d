/*
 * Declares the account settings type on the globalized base, with every property visible and
 * editable by default and a Default property that builds a new instance on each read.
 */
using System;
using System.ComponentModel;
using Quest.Toad.Exceptions;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
	public partial class DBMailAccountData : BaseGlobalizedObject, ICloneable
	{
		public DBMailAccountData()
		{
			DefaultVisible = true;
			DefaultEditable = true;
		}

		[Browsable(false)]
		public static DBMailAccountData Default
		{
			get
			{
				DBMailAccountData dbMailAccountData = new DBMailAccountData();
				return dbMailAccountData;
			}
		}
	}
}
