namespace Quest.Toad.SqlServer.Doe.Views
{
	public sealed class ViewColumnProperties
	{
		private string _columnName;
		private string _aliasName;
		private string _aliasOldName;
		private bool _aliasOldNameSaved;
		private bool _aliasChanged;

		public ViewColumnProperties(string columnName, string aliasName)
		{
			_columnName = columnName;
			_aliasName = aliasName;
		}

		/// <summary>
		/// Gets or sets the ColumnName property.
		/// </summary>
		public string ColumnName
		{
			get
			{
				return _columnName;
			}
			set
			{
				_columnName = value;
			}
		}

		/// <summary>
		/// Gets or sets the AliasName property.
		/// </summary>
		public string AliasName
		{
			get
			{
				return _aliasName;
			}
			set
			{
				// Only a real change counts; setting the alias to its current value leaves both
				// the changed flag and the old name untouched.
				if(_aliasName != value)
				{
					_aliasChanged = true;
					// Only the first rename saves the old name, so AliasOldName keeps the alias
					// the object was created with, even across several renames.
					if(!_aliasOldNameSaved)
					{
						_aliasOldNameSaved = true;
						_aliasOldName = _aliasName;
					}
					_aliasName = value;
				}
			}
		}

		/// <summary>
		/// Gets the AliasOldName property.
		/// </summary>
		public string AliasOldName
		{
			get
			{
				return _aliasOldName;
			}
		}

		/// <summary>
		/// Gets the IsAliasChanged property.
		/// </summary>
		public bool IsAliasChanged
		{
			get
			{
				return _aliasChanged;
			}
		}
	}
}
