/*
 * Holds a database's collation for editing in a property grid and scripts a change to it. The
 * constructor reads the server's collation and the database's own collation, prefers the database
 * value, and keeps the result as the baseline. CollationBrowsable wraps the current value for the
 * collation editor and writes the trimmed choice back. GetScript compares the current value with
 * the baseline to decide whether an ALTER statement is produced.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	public class DatabaseCollationClass : BaseGlobalizedObject
	{
		public DatabaseCollationClass(ITrl trl)
		{
			_trl = trl;
			DefaultEditable = true;
			DefaultVisible = true;
			string serverCollation = string.Empty;
			string databaseCollation = string.Empty;
			// Lookup failures are swallowed and leave the empty default, so a failed server read
			// just means no fallback value.
			try
			{
				var cmnTrl = ServerPropertiesCommonTrl.GetTrl(ServerTrl.GetTrl(_trl.Connection));
				serverCollation = cmnTrl.Collation;
			}
			catch
			{ }

			try
			{
				var databasePropsTrl = DatabasePropertiesTrl.GetTrl(_trl.Connection, _trl.Parser.Schema);
				databaseCollation = databasePropsTrl.Collation;
			}
			catch
			{ }

			// An empty database collation falls back to the server collation; if both reads fail,
			// the collation stays empty.
			_collation = string.IsNullOrEmpty(databaseCollation) ? serverCollation : databaseCollation;
			_originalCollation = _collation;
		}

		[Browsable(false)]
		public string Collation
		{
			get { return _collation; }
			set { _collation = value; }
		}

		[PropertyOrder(10)]
		[GlobalizedCategory("Collation")]
		[GlobalizedName("Database collation")]
		[Editor(typeof(CollationEditor), typeof(UITypeEditor))]
		public EditorData CollationBrowsable
		{
			get
			{
				var data = new EditorData(Collation);
				var extendedProperties = new EditorData();
				// The Alter action value reaches the editor inside the extended properties.
				extendedProperties.ObjectValue = EnumActionType.Alter;

				data.ObjectValue = Collation;
				data.Connection = _trl.Connection;
				data.ExtendedProperties = extendedProperties;

				return data;
			}
			set
			{
				if (value != null)
				{
					Collation = value.ObjectValue.ToString().Trim();
				}
			}
		}

		public string GetScript()
		{
			// Nothing is scripted when the value is empty or unchanged. For example, changing the
			// collation of database Sales yields ALTER DATABASE [Sales] COLLATE followed by the
			// new name, with a semicolon added according to ScriptOptions.
			if (!String.IsNullOrEmpty(_collation) && _collation != _originalCollation)
			{
				StringBuilder tmpSb = new StringBuilder(SqlServer.Common.ScriptUtils.DefaultObjectScriptLength);

				tmpSb
					.AppendBlank(ConstStrings.SqlKeyWord_ALTER_DATABASE)
					.AppendBlank(DoeUtils.EncloseInSquareBrackets(_trl.Parser.Schema));

				tmpSb.AppendBlank(ConstStrings.SqlKeyWord_COLLATE).Append(_collation);
				SqlServer.Common.ScriptUtils.AppendSemicolumn(tmpSb, ScriptOptions);
				return tmpSb.ToString();
			}

			return string.Empty;
		}

		private ITrl _trl;
		private string _collation = string.Empty;
		private string _originalCollation = string.Empty;
	}
}
