using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Views
{
	/// <summary>
	/// Представляет объект "Представление".
	/// <para>В контексте <see cref = "SSSqlObject"/> объект <c>ViewSqlObject</c> имеет локальную в TRL
	/// структуру <see cref = "EnumTrls"/> дочерних элементов, которые могут быть загружены.</para>
	/// </summary>
	public sealed class ViewSqlObject : BaseSqlObjectScripts<ViewProperties>, IToadObjectTyped
		{
		#region EnumTrls enums

		/// <summary>
		/// Значения начальных TRL, которые должны быть загружены.		/// </summary>
		[Flags]
		public enum EnumTrls
			{
			/// <summary>
			///	Нет указанных TRL для загрузки.	///	</summary>
			None = 0,

			/// <summary>
			///	Загрузка TRL 'PROPERTIES'.	///	</summary>
			ViewProperties = 1,

			/// <summary>
			///	Загрузка TRL 'COLUMNS'.	///	</summary>
			ViewColumns = 2,

			/// <summary>
			///	Загрузка алиасов колонок.	///	</summary>
			ViewAliasColumns = 4,
			}

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализация.		/// </summary>
		/// <param name = "sLocation">Расположение (TRL URI 'Toad') объекта базы данных.</param>
		/// <param name = "actionType">Тип действия, которое должен выполнить объект.</param>       
		public ViewSqlObject(string sLocation, EnumActionType actionType)
			: this(sLocation, actionType, null, false)
			{}


		/// <summary>
		/// Инициализация.		/// </summary>
		/// <param name = "sLocation">Расположение (TRL URI 'Toad') объекта базы данных.</param>
		/// <param name = "actionType">Тип действия, которое должен выполнить объект.</param>
		/// <param name="iconnection">Соединение, используемое для загрузки объекта.</param>
		/// <param name="bBackground">Указывает, выполняется ли операция в текущем потоке.</param>
		public ViewSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
			: base(typeof(ViewLoadActivity), sLocation, actionType, iconnection, bBackground)
			{}

		#endregion Constructors

		#region IDbObject implementation

		/// <summary>
		/// Тип объекта БД		/// </summary>
		public ToadObjectType ObjectType
			{
			get { return ToadObjectType.VIEW; }
			}

		#endregion IDbObjectTyped implementation

		#region BaseDbObject implementation

		/// <summary>
		/// Определить, какой TRL требуется загрузить, основываясь на текущем состоянии объекта.
		/// <para>Метод вызывается внутри метода <see cref = "BaseDbObject.InternalStartLoadTrls"/>.</para>
		/// <para>
		/// Этот метод не будет вызывается, когда необходимо выполнить действия 'Создать' и 'Создать по образцу', 
		/// потому что нет объекта БД, который требуется загружать.
		/// </para>
		/// </summary>
		/// <returns>Биты со значением равным <c>1</c> указывают требующий загрузки TRL.</returns>
		/// <remarks>Регистро независим.</remarks>		
		protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
			{
			EnumTrls enumTrlsToLoad = EnumTrls.None;

			// Any state bit loads both properties and columns. Alias columns are never requested
			// here, and GetTrl would throw if they were.
			if (enumStates != 0)
				{
				enumTrlsToLoad |= EnumTrls.ViewProperties
								  | EnumTrls.ViewColumns;
				}

			return enumTrlsToLoad;
			}


		/// <summary>
		/// Загрузить TRL(s), синхронно или асинхронно в соответствии со значением <paramref name="bBackground"/>.
		/// <para>В зависимости от состояния объекта, некоторые TRL ссылки, которая
		/// копируются из другого экземпляра объекта <c>ViewSqlObject</c> в методе <see cref="SSSqlObject.CreateSSSqlObject(DbConnection,EnumActionType,string,DbProvider,bool,bool)"/>
		/// для операции 'Создать по образцу', может быть загружена в этом методе.</para>		
		/// </summary>
		/// <param name = "enumTrlsMaskToLoad">Значение указывает требующий загрузки TRL.</param>
		/// <param name="iconnection">Соединение, используемое для загрузки.</param>
		/// <param name="bBackground">Указывает, выполняется ли операция в текущем потоке.</param>		
		public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
			{
			// Loading must start on the dispatcher thread. A call from another thread is
			// marshalled across synchronously and then returns.
			if (!CheckAccess())
				{
				Dispatcher.Invoke
					(
						new Action<Enum, IConnection, bool>(StartLoadTrls),
						new object[]
							{
							enumTrlsMaskToLoad,
							iconnection,
							bBackground
							}
					);
				return;
				}

			// Properties are created lazily so that the base loader has a target to fill.
			if (PropertiesTarget == null)
				{
				InitializeProperties(iconnection);
				}

			base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
			}


		/// <summary>
		/// Инициализировать объект, синхронно или асинхронно в соответствии со значением аргумента <paramref name="bBackground"/>.
		/// </summary>
		/// <param name="iconnection">Соединение, используемое для загрузки объекта.</param>        
		/// <param name="enumStatesToLoad">TRL требующие загрузки.</param>        
		/// <param name="bBackground">Указывает, выполняется ли операция в текущем потоке.</param>
		/// <returns>Содержит биты</returns>
		protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
			{
			Enum enumTrlToLoad = base.Initialize(iconnection, enumStatesToLoad, bBackground);
			// Without a connection, properties are set up only for Create. For other actions they
			// are created later in StartLoadTrls.
			if (iconnection != null || ActionType == EnumActionType.Create)
				{
				InitializeProperties(iconnection);
				}

			return enumTrlToLoad;
			}


		/// <summary>
		/// Завершение инициализации объекта
		/// </summary>
		protected override void OnInitializationEnd()
			{
			}


		/// <summary>
		/// Проводим рефлексию и иницилизируем свойства
		/// </summary>
		/// <param name="iconnection">Соединение, используемое для загрузки объекта.</param>
		private void InitializeProperties(IConnection iconnection)
			{
			PropertiesTarget = new ViewProperties();
			PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
			PropertiesTarget.DatabaseVersionVal = DatabaseVersionVal;
			ITrlParser trlParser = new TrlParser(BaseLocation);
			DBObjectIDStruct objTargetID = new DBObjectIDStruct(
			trlParser.DatabaseObject,
			(trlParser.Extra != null) && (trlParser.Extra.Length > 1)
								? trlParser.Extra[1]
								: null,
			trlParser.Schema,
			ToadObjectType.VIEW);

			PropertiesTarget.ObjectId = objTargetID; ;
			PropertiesTarget.ActionType = ActionType;
			// Clears state bit 1 after a fresh properties object replaces any previously loaded
			// data.
			BitVector32 bv = new BitVector32((int)States);
			bv[1] = false;
			States = (EnumStates)bv.Data;
			}


		/// <summary>
		/// Создать <see cref="BaseSqlTrl"/> экземпляр, представляющий определенные данные на уровне БД.
		/// </summary>
		/// <param name="enumTrls">Определенные данные на уровне БД для которого создается TRL.</param>
		/// <returns>Ссылка на <see cref="BaseSqlTrl"/>.</returns>		
		protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
			{
			BaseSqlTrl baseSqlTrl = null;

			// A disposed object yields no TRL, so a caller must handle null.
			if (IsDisposed)
				{
				return baseSqlTrl;
				}

			switch ((EnumTrls)enumTrls)
				{
				case EnumTrls.ViewProperties:
					baseSqlTrl = new ViewPropertiesTrl
						(
						String.Concat(BaseLocation, '/', "PROPERTIES"),
						iconnection
						);
					break;

				case EnumTrls.ViewColumns:
					baseSqlTrl = new ViewColumnTrl
						(
						String.Concat(BaseLocation, '/', "COLUMNS"),
						iconnection
						);
					break;
				case EnumTrls.ViewAliasColumns:
					// The alias-columns value cannot be served as a TRL here. Aliases are loaded
					// through ViewQueryAliasColumnsTrl while the columns are loaded.
					throw new InvalidOperationException(String.Format("'{0}' value is not support becase 'ViewQueryAliasColumnsTrl' is not inhereted from BaseSqlTrl", enumTrls));
				}

			return baseSqlTrl;
			}


		/// <summary>
		/// Загружает TRL определенной ссылкой на TRL.
		/// </summary>
		/// <param name = "enumTrls">Вид загружаемого TRL.</param>
		/// <param name = "baseSqlTrl">Загруженный TRL.</param>
		protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
			{
			if (IsDisposed)
				{
				return;
				}

			switch ((EnumTrls)enumTrls)
				{
				case EnumTrls.ViewProperties:
					OnPropertiesLoaded((ViewPropertiesTrl)baseSqlTrl);
					break;

				case EnumTrls.ViewColumns:
					OnViewColumnsLoaded((ViewColumnTrl)baseSqlTrl);
					break;
				case EnumTrls.ViewAliasColumns:
					throw new InvalidOperationException(String.Format("'{0}' value is not support becase 'ViewQueryAliasColumnsTrl' is not inhereted from BaseSqlTrl", enumTrls));
				}
			}

        /// <summary>
        /// Загрузка свойств из ТРЛ для объекта
        /// </summary>
        /// <param name="viewPropertiesTrl">ТРЛ таблицы справочной системы</param>
		private void OnPropertiesLoaded(ViewPropertiesTrl viewPropertiesTrl)
			{
			ViewProperties propertiesTarget = PropertiesTarget;
			propertiesTarget.SystemObject = viewPropertiesTrl.SystemView;
			propertiesTarget.IsEncrypted = viewPropertiesTrl.IsEncrypted;
			propertiesTarget.ScriptDocument = new QP5ParserDocument
				{
				Script = viewPropertiesTrl.Definition
				};

			// When schema binding is Unavailable, the current value is left as it was rather than
			// set to false.
			if (viewPropertiesTrl.IsSchemaBound != EnumBoolUnavailable.Unavailable)
				{
				propertiesTarget.ShemaBinding = viewPropertiesTrl.IsSchemaBound == EnumBoolUnavailable.True;
				}

			propertiesTarget.WithCheckOption = viewPropertiesTrl.WithCheckOption;

			// VIEW_METADATA is read only when the server major version is 9 or later. Earlier
			// servers leave the current value unchanged.
			if (viewPropertiesTrl.Connection.Version.Major >= 9)
				{
				propertiesTarget.ViewMetadata = viewPropertiesTrl.ReturnsViewMetadata;
				}

			// An Unavailable status counts as ON; only an explicit False turns the setting off.
			propertiesTarget.AnsiNulls = viewPropertiesTrl.AnsiNullsStatus != EnumBoolUnavailable.False;
			propertiesTarget.QuotedIdentifier = viewPropertiesTrl.QuotedIdentifierStatus != EnumBoolUnavailable.False;
			}

        /// <summary>
        /// Загрузка колонок
        /// </summary>
        /// <param name="viewColumnTrl">ТРЛ с колонками</param>
		private void OnViewColumnsLoaded(ViewColumnTrl viewColumnTrl)
			{
			ViewProperties propertiesTarget = PropertiesTarget;
			DBObjectIDStruct objTargetID = propertiesTarget.ObjectId;

			List<string> aliasVce = viewColumnTrl.ColumnNames;
			// Columns are taken from the parsed query text, not from the catalog list. The catalog
			// names serve only as aliases.
			var viewQueryAliasColumnsTrl = ViewQueryAliasColumnsTrl.GetTrl(viewColumnTrl.Connection, objTargetID.DatabaseName, propertiesTarget.Body);
			propertiesTarget.Columns = viewQueryAliasColumnsTrl.GetColumnsInQueryTextView;
            // Aliases from the catalog are copied only when there is a script, it declares an
            // external alias list and the counts agree. The copy is by position, so a count
            // mismatch would pair names with the wrong columns.
            if (!string.IsNullOrEmpty(propertiesTarget.ScriptDocument.Script) 
                && QP5Parser.IsExternalAliasExistent(propertiesTarget.ScriptDocument)
                && aliasVce.Count == propertiesTarget.Columns.Count)
				{
				for (int i = 0; i < propertiesTarget.Columns.Count; i++)
					{
					propertiesTarget.Columns[i].AliasName = aliasVce[i];
					}                
				}
			}
        /// <summary>
        /// Загрузка колонок или алиасов
        /// </summary>
        /// <param name="viewSqlObject">Объект представления</param>
        /// <param name="iconnection">Коннекшн к базе данных</param>
        public static void LoadColumnAndAliasForBodyView(ViewSqlObject viewSqlObject, IConnection iconnection)
        {
            IList<ViewColumnProperties> viewColumnProperties = viewSqlObject.PropertiesTarget.Columns;
            DBObjectIDStruct objTargetID = viewSqlObject.PropertiesTarget.ObjectId;
           
            var viewQueryAliasColumnsTrl = ViewQueryAliasColumnsTrl.GetTrl(iconnection, objTargetID.DatabaseName, viewSqlObject.PropertiesTarget.Body);
            List<ViewColumnProperties> cols = viewQueryAliasColumnsTrl.GetColumnsInQueryTextView;
            if (viewColumnProperties != null)
            {
                // Each parsed column keeps its former alias only when the column at the same index
                // has an identical name, compared case-sensitively. A reordered or renamed column
                // therefore loses its alias.
                for (int i = 0; i < cols.Count; i++)
                {
                    cols[i].AliasName = string.Empty;
                    if (i < viewColumnProperties.Count && String.Compare(viewColumnProperties[i].ColumnName, cols[i].ColumnName) == 0)
                    {
                        cols[i].AliasName = viewColumnProperties[i].AliasName;
                    }
                }
            }
            // The column list is replaced even when there was no previous list, in which case
            // every column has its alias left as the parser returned it.
            viewSqlObject.PropertiesTarget.Columns = cols;
        }

        /// <summary>
        /// Проверка колонок или алиасов на уникальность
        /// </summary>
        /// <param name="viewSqlObject">Объект представления</param>
        /// <param name="iconnection">Коннекшн к базе данных</param>
        public static bool CheckolumnsOrAliasOnUniqueness(ViewSqlObject viewSqlObject, IConnection iconnection)
        {
            // Reloads the columns from the current body first, so the check sees the names the
            // script would produce and replaces PropertiesTarget.Columns as a side effect.
            LoadColumnAndAliasForBodyView(viewSqlObject, iconnection);                                                
            List<string> listColumnsNames = new List<string>();
            foreach (ViewColumnProperties col in viewSqlObject.PropertiesTarget.Columns)
            {
                // The effective output name is the alias when one is set, otherwise the column
                // name.
                listColumnsNames.Add((string.IsNullOrEmpty(col.AliasName)) ? col.ColumnName : col.AliasName);
            }
            
            string columnName = string.Empty;
            int count = 0;
            // Quadratic comparison; the inner count includes the element itself, so a second match
            // means a duplicate. An empty list counts as unique.
            for (int i = 0; i < listColumnsNames.Count; i++)
            {
                columnName  = listColumnsNames[i];
                count = 0;
                foreach (string colName in listColumnsNames)
                {
                    if (DoeUtils.CompareDatabaseNames(colName , columnName) == 0)
                    {
                        count++;
                        if (count >= 2)
                        {
                            return false; 
                        }
                    } 
                }
            }
            return true;
        }


        /// <summary>
        /// Проверяет, задано ли тело представления
        /// </summary>
		public static bool IsBodyDefined(ViewSqlObject viewSqlObject)
			{
			// Blank here covers more than empty, unlike the instance overload, which tests only
			// null or empty.
			bool result = DoeUtils.IsBlankOrEmptyString(viewSqlObject.PropertiesTarget.Body);

			// An encrypted view whose body is just the encrypted placeholder text counts as having
			// no body.
			if (!result && viewSqlObject.PropertiesTarget.IsEncrypted)
				{
				result = DoeUtils.CompareOrdinalStrings
					(viewSqlObject.PropertiesTarget.Body, DoeUtils.EncryptedTextString, false) == 0;
				}

			return !result;
			}


        /// <summary>
        /// Проверяет, задано ли тело представления
        /// </summary>
		public bool IsBodyDefined()
			{
			bool result = String.IsNullOrEmpty(PropertiesTarget.Body);

			if (!result && PropertiesTarget.IsEncrypted)
				{
				result = DoeUtils.CompareOrdinalStrings
					(PropertiesTarget.Body, DoeUtils.EncryptedTextString, false) == 0;
				}

			return !result;
			}

        /// <summary>
        /// Изменен ли объект
        /// </summary>
		public bool IsChanged()
			{
			bool changed = false;

			// Явно указывается создание объекта 'по образцу' в 'PropertiesOriginal'.
			changed = PropertiesOriginal == null;

			if (!changed)
				{
				DBObjectIDStruct objTargetID = PropertiesTarget.ObjectId;
				DBObjectIDStruct objOriginaldID = PropertiesOriginal.ObjectId;

				changed =
					(DoeUtils.CompareDBObjectsNames(objTargetID.ObjectName, objOriginaldID.ObjectName) != 0
					 || DoeUtils.CompareDBObjectsNames(objTargetID.SchemaName, objOriginaldID.SchemaName) != 0
					 || DoeUtils.CompareDatabaseNames(objTargetID.DatabaseName, objOriginaldID.DatabaseName) != 0
					 || PropertiesTarget.IsEncrypted != PropertiesOriginal.IsEncrypted
					 || PropertiesTarget.ShemaBinding != PropertiesOriginal.ShemaBinding
					 || PropertiesTarget.ViewMetadata != PropertiesOriginal.ViewMetadata
					 || PropertiesTarget.WithCheckOption != PropertiesOriginal.WithCheckOption
					 || PropertiesTarget.AnsiNulls != PropertiesOriginal.AnsiNulls
					 || PropertiesTarget.QuotedIdentifier != PropertiesOriginal.QuotedIdentifier
					);
				}

			//All properties are equal. It's need to compare columns.
			if (!changed)
				{
				// Column comparison comes before the body check. For Create and CreateLike it
				// always reports a change.
				changed = CheckAliasChangeForColumns(this);
				}

			//Columns are equal. It's need to compare view body
			if (!changed)
				{
				// Bodies are compared ordinally after carriage-return characters are removed, so a
				// difference only in line endings does not count as a change.
				changed = DoeUtils.CompareOrdinalStringsWithRemoveCarretSymbol(PropertiesTarget.Body, PropertiesOriginal.Body, false) != 0;
				}

			return changed;
			}

		#endregion BaseDbObject implementation

		#region BaseSqlObjectScripts implementation

		/// <summary>
		/// Возвращает SDI скрипт объекта
		/// </summary>
		/// <param name="sbScript">Scipt storagte if string builder</param>
		/// <param name="scriptOptions">Опции генерации скрипта</param>
		public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
			{
			GetScript(this, sbScript, scriptOptions);
			}


		/// <summary>
		/// Статический метод для генерации скрипта. Вынесен в статик для того,
		/// чтобы его можно было вызвать также и в статике базы - генерация скрипта
		/// всех объектов базы.
		/// </summary>
		public static void GetScript(ViewSqlObject viewSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
			{
			if (viewSqlObject.IsDisposed)
				{
				return;
				}

			ViewProperties properties = viewSqlObject.PropertiesTarget;
			Boolean isNonStubScript = IsNonStubScript(viewSqlObject, scriptOptions);
			// For an encrypted stub the script is built in a separate buffer, so that it can later
			// be written into sbScript as comments under the encrypted-object marker instead of as
			// executable text.
			StringBuilder sb = isNonStubScript ? sbScript : new StringBuilder(ViewProperties.InitialScriptLength);
			// A non-ALTER action always scripts the view. An ALTER scripts it only if IsChanged
			// reports a difference or the options ask for the body alone; otherwise only the stub
			// block below can write anything.
			if (viewSqlObject.ActionType != EnumActionType.ALTER
				|| viewSqlObject.IsChanged() == true //Changed all properties 
				|| scriptOptions.AlterBodyScript)//also changed only body
				{
				if (!scriptOptions.SSPlatforms.IsAzure && scriptOptions.UseStatementEnabled)
					{
					ScriptUtils.GetScriptChangeDB(properties.ObjectId.DatabaseName, sb,
												  scriptOptions);
					}

				// SET options are written only when both option flags are enabled; either flag
				// alone writes nothing.
				if (scriptOptions.AnsiNullsEnabled && scriptOptions.QuotedIdentifierEnabled)
					{
					GetAnsiNullsQuotedIdentifierScript(sb, viewSqlObject, scriptOptions).AppendLine();
					}

				if (scriptOptions.CheckForExistenceEnabled)
					{
					ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(
						sb,
						scriptOptions,
						properties.ObjectId).Append(ConstStrings.SqlDelimiter_Blank);
					}

				// When an existence check is on, the CREATE/ALTER text goes into its own buffer,
				// because it has to be wrapped as one script string inside the existence block.
				StringBuilder create = scriptOptions.CheckForExistenceEnabled
									   ? new StringBuilder(ViewProperties.InitialScriptLength)
									   : sb;
				BitVector32 bvOption = new BitVector32((int)scriptOptions.ScriptFormatType);

				// Bit 1 of ScriptFormatType chooses the stored original script document over a
				// statement rebuilt from the properties. A stub script never takes this path.
				if (isNonStubScript && bvOption[1])
					{
					ScriptUtils.GetScriptObjectOriginal(
						new DBObjectIDStruct(
							properties.ObjectId.ObjectName,
							properties.ObjectId.SchemaName,
							properties.ObjectId.DatabaseName,
							ToadObjectType.VIEW),
						properties.ScriptDocument,
						create,
						scriptOptions);
					}
				else
					{
					// Stub path or plain-script path: emit the header "ALTER VIEW" when the action
					// is ALTER, otherwise "CREATE VIEW", followed by the name, the optional column
					// list, the WITH attributes, AS and the body.
					create.Append(viewSqlObject.ActionType == EnumActionType.ALTER
									  ? ConstStrings.SqlKeyWord_ALTER
									  : ConstStrings.SqlKeyWord_CREATE);

					create.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_VIEW);
					create.Append(ConstStrings.SqlDelimiter_Blank);
					create.Append(DoeUtils.EncloseInSquareBrackets(scriptOptions.SchemaQualifyEnabled
								  ? new String[] { properties.ObjectId.SchemaName, properties.ObjectId.ObjectName }
								  : new String[] { properties.ObjectId.ObjectName }));
					create.AppendLine(AddAlias(viewSqlObject));
					String scriptAttributes = GetScriptAttributes(viewSqlObject);
					if (scriptAttributes.Length > 0)
						{
						create.AppendLine(ConstStrings.SqlKeyWord_WITH).AppendLine(scriptAttributes);
						}

					create.AppendLine(ConstStrings.SqlKeyWord_AS).Append(properties.Body);
					if (properties.WithCheckOption)
						{
						create.AppendLine().Append(ConstStrings.SqlKeyWord_WITH_CHECK_OPTION);
						}
					}

				if (scriptOptions.CheckForExistenceEnabled)
					{
					// The wrapped statement closes the existence block opened above, so this has
					// to follow the create text, and the semicolon follows it.
					sb.Append(DoeUtils.EncloseInScriptString(create.ToString()));
					ScriptUtils.AppendSemicolumn(sb, scriptOptions);
					}

				ScriptUtils.AppendGo(sb, scriptOptions);
				}

			// Stub case: the marker line comes first and the collected script follows as comments,
			// with blank lines before and after.
			if (!isNonStubScript)
				{
				sbScript.AppendLine(ConstStrings.EncryptedObject);
				ScriptUtils.GetScriptConvertToComments(
					sbScript,
					ScriptUtils.ConvertToScriptingOptions(scriptOptions),
					new String[]
						{
						Environment.NewLine,
						sb.ToString(),
						Environment.NewLine
						}
					);
				}
			}

		private static bool ChangedViewColumn(ViewColumnProperties column)
			{
			if (column.IsAliasChanged)
				{
				return true;
				}

			return false;
			}
		#region Script generation methods

		/// <summary>
		/// в конце генерации подставляет ANSI_NULLS QUOTED_IDENTIFIER и GO
		/// </summary>
		public static StringBuilder GetAnsiNullsQuotedIdentifierScript(StringBuilder sb, ViewSqlObject viewSqlObject, ScriptOptions scriptOptions)
			{
			sb.Append
				(
					ScriptUtils.GetAnsiNullQuotedIdentifierScript
						(
							viewSqlObject.PropertiesTarget.AnsiNulls,
							viewSqlObject.PropertiesTarget.QuotedIdentifier,
							scriptOptions
						)
				);
			return sb;
			}

		/// <summary>
		/// Проверяет от чего будет строиться скрипт объекта.
		/// </summary>
		/// <param name="viewSqlObject">Объект представления</param>
		/// <param name="scriptOptions">Опции генерации скрипта</param>
		/// <returns>False - от оригинального заглушки. True - от обычного скрипта.</returns>
		private static Boolean IsNonStubScript(ViewSqlObject viewSqlObject, ScriptOptions scriptOptions)
			{
			Boolean retVal = true;

			if (viewSqlObject.ActionType == EnumActionType.CreateLike

				// ReSharper disable PossibleNullReferenceException
				|| (viewSqlObject.ActionType == EnumActionType.ALTER && scriptOptions.AlterBodyScript))
				//ReSharper restore PossibleNullReferenceException
				{
				ViewProperties view = viewSqlObject.PropertiesTarget;
				ViewProperties viewOriginal = viewSqlObject.PropertiesOriginal;

				if (view.IsEncrypted)
					{
					if (viewOriginal == null

						|| (viewOriginal.IsEncrypted
							&& (DoeUtils.CompareOrdinalStrings(view.Body, viewOriginal.Body, false) == 0)))
						{
						retVal = false;
						}
					}
				}

			return retVal;
			}


		private static bool CheckAliasChangeForColumns(ViewSqlObject viewSqlObject)
			{
			if (viewSqlObject.ActionType == EnumActionType.Create ||
				viewSqlObject.ActionType == EnumActionType.CreateLike)
				{
				return true;
				}

			IList<ViewColumnProperties> propColumnsTrg = viewSqlObject.PropertiesTarget.Columns;
			// Reached only for actions other than Create and CreateLike, and IsChanged calls this
			// only when PropertiesOriginal is not null.
			IList<ViewColumnProperties> propColumnsOrig = viewSqlObject.PropertiesOriginal.Columns;
			bool result = propColumnsTrg.Count != propColumnsOrig.Count;

			if (!result)
				{
				for (int i = 0; i < propColumnsTrg.Count; i++)
					{
                    // Columns are compared pair by pair in order, so a reordering counts as a
                    // change even if the same names are present.
                    result = DoeUtils.CompareDBObjectsNames(propColumnsOrig[i].AliasName, propColumnsTrg[i].AliasName) != 0
                                ||DoeUtils.CompareDBObjectsNames(propColumnsOrig[i].ColumnName, propColumnsTrg[i].ColumnName) != 0;
					if (result)
						{
						break;
						}
					}
				}
			return result;
			}

		private static String AddAlias(ViewSqlObject viewSqlObject)
			{
			StringBuilder sb = new StringBuilder();
			IEnumerable<ViewColumnProperties> columnsProp = viewSqlObject.PropertiesTarget.Columns;
			// A column list is written only when at least one column has an alias. Columns without
			// an alias then appear under their own names so the positions stay aligned.
			if (columnsProp != null && CheckIsAliasIsEmpty(viewSqlObject))
				{
				sb.Append(" (");
				String temp = String.Empty;
				foreach (ViewColumnProperties col in columnsProp)
					{
					if (!String.IsNullOrEmpty(temp))
						{
						temp += ", ";
						}
					temp += String.IsNullOrEmpty(col.AliasName)
						? DoeUtils.EncloseInSquareBrackets(new[] { col.ColumnName })
						: DoeUtils.EncloseInSquareBrackets(new[] { col.AliasName });
					}

				if (String.IsNullOrEmpty(temp))
					{
					return String.Empty;
					}

				sb.Append(temp);
				sb.Append(") ");
				}
			return sb.ToString();
			}

		/// <summary>
		/// Проверить есть ли алиас у колонки
		/// </summary>
		private static Boolean CheckIsAliasIsEmpty(ViewSqlObject viewSqlObject)
			{
			Boolean isEmpty = false;

			IEnumerable<ViewColumnProperties> columAlias = viewSqlObject.PropertiesTarget.Columns;

			foreach (ViewColumnProperties pColumn in columAlias)
				{
				if (!String.IsNullOrEmpty(pColumn.AliasName))
					{
					isEmpty = true;
					break;
					}
				}
			return isEmpty;
			}


		/// <summary>
		/// Получить атрибуты скрипта
		/// </summary>
		private static String GetScriptAttributes(ViewSqlObject viewSqlObject)
			{
			StringBuilder sb = new StringBuilder(30);
			String sSchemaBinding = "SCHEMABINDING";
			String sViewAttributes = "VIEW_METADATA";

			ViewProperties viewProperties = viewSqlObject.PropertiesTarget;

			if (viewProperties.IsEncrypted)
				{
				sb.Append("ENCRYPTION");
				}

			// The attributes are joined with a comma and a line break in the order ENCRYPTION,
			// SCHEMABINDING, VIEW_METADATA. An empty result makes the caller leave out WITH.
			if (viewProperties.ShemaBinding && sb.Length > 0)
				{
				sb.Append(",\n").Append(sSchemaBinding);
				}
			else if (viewProperties.ShemaBinding && sb.Length == 0)
				{
				sb.Append(sSchemaBinding);
				}

			if (viewProperties.ViewMetadata && sb.Length > 0)
				{
				sb.Append(",\n").Append(sViewAttributes);
				}
			else if (viewProperties.ViewMetadata && sb.Length == 0)
				{
				sb.Append(sViewAttributes);
				}

			return sb.ToString();
			}

		#endregion Script generation methods

		#endregion BaseSqlObjectScripts implementation
		}
	}
