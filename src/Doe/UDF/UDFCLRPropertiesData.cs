/*
 * Holds the editable settings of a CLR user-defined function for a property grid. These include
 * execution context, assembly reference, option flags, the return value and the parameters. The
 * grid-facing flags carry editor, converter, localized name, category and ordering attributes,
 * while internal values are hidden with Browsable(false). Body is worked out lazily from an owned
 * parsed script document, or from an encrypted-text placeholder, and then cached. Dispose releases
 * that script document.
 */
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Base;
using System.Drawing.Design;
using System.Drawing;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.Db;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.UDF
{
	public sealed class UDFCLRPropertiesData : BaseSqlObjectProperties
	{
		/// <summary>
		/// Each read builds a fresh instance with field defaults (ExecuteContext Self,
		/// AssemblyReferenceID Empty, flags false, references null), so callers never share or
		/// mutate one common default.
		/// </summary>
		[Browsable(false)]
		public static UDFCLRPropertiesData Default
		{
			get
			{
				UDFCLRPropertiesData data = new UDFCLRPropertiesData();

				return data;
			}
		}

		/// <summary>
		/// Owned parsed script of the function; Body slices its text and Dispose disposes it, so an
		/// assigned document should not be disposed elsewhere.
		/// </summary>
		QP5ParserDocument _qp5ParserDocument;
		[Browsable(false)]
		[CompareIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public QP5ParserDocument ScriptDocument
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _qp5ParserDocument;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_qp5ParserDocument = value;
			}
		}

		/// <summary>
		/// A new object runs as Self until told otherwise.
		/// </summary>
		private EnumExecuteAsType _enumExecuteAsType = EnumExecuteAsType.Self;
		public EnumExecuteAsType ExecuteContext
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _enumExecuteAsType;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_enumExecuteAsType = value;
			}
		}
		

		private string _sExecutePrincipalName;
		public string ExecutePrincipalName
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _sExecutePrincipalName;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_sExecutePrincipalName = value;
			}
		}


		/// <summary>
		/// Starts as DBObjectIDStruct.Empty, meaning no assembly has been linked yet.
		/// </summary>
		DBObjectIDStruct _objectIDReference = DBObjectIDStruct.Empty;
		public DBObjectIDStruct AssemblyReferenceID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _objectIDReference;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_objectIDReference = value;
			}
		}

		bool _bIsEncrypted;
		/// <summary>
		/// PropertyOrder sets the grid sequence: Parameters 5, Encryption 10, Schema Binding 15,
		/// ANSI Nulls 40, Quoted Identifier 45.
		/// </summary>
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		[GlobalizedName("Encryption")]
		[GlobalizedCategory("Options")]
		[PropertyOrder(10)] 
		public bool IsEncrypted
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bIsEncrypted;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bIsEncrypted = value;
			}
		}

		bool _bSchemaBinding;
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		[GlobalizedName("Schema Binding")]
		[GlobalizedCategory("Options")]
		[PropertyOrder(15)]
		public bool SchemaBinding
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bSchemaBinding;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bSchemaBinding = value;
			}
		}

		UDFReturnValue _udfReturnValue;
		public UDFReturnValue ReturnValue
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _udfReturnValue;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_udfReturnValue = value;
			}
		}

		bool _bAnsiNulls;
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		[GlobalizedName("ANSI Nulls")]
		[GlobalizedCategory("Options")]
		[PropertyOrder(40)]
		public bool AnsiNulls
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bAnsiNulls;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bAnsiNulls = value;
			}
		}

		bool _bQuotedId;
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(BoolConverter))]
		[GlobalizedName("Quoted Identifier")]
		[GlobalizedCategory("Options")]
		[PropertyOrder(45)]
		public bool QuotedIdentifier
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bQuotedId;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bQuotedId = value;
			}
		}

		bool _bNullOnNullInput;
		public bool NullOnNullInput
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bNullOnNullInput;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bNullOnNullInput = value;
			}
		}

		bool _bIsAggregate;
		public bool IsAggregate
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _bIsAggregate;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_bIsAggregate = value;
			}
		}

		/// <summary>
		/// Reads ReturnValue.DataType directly, so ReturnValue and its DataType must be assigned
		/// before this is read; true only for the table_ standard type.
		/// </summary>
		[Browsable(false)]
		public bool IsTabled
		{
			get
			{
				bool tabled = (ReturnValue.DataType.DataTypeStandard == EnumDataTypeStandard.table_);

				return tabled;
			}
		}

		string _sBody;
		[Browsable(false)]
		public string Body
		{
			get
			{
				// The computed text is cached, so later changes to IsEncrypted or ScriptDocument
				// are not reflected until Body is set back to null.
				if (_sBody == null)
				{
					// Encryption wins over the script: the placeholder is returned even when a
					// document is present.
					if (IsEncrypted)
					{
						_sBody = DoeUtils.EncryptedTextString;
					}
					else
					{
						if (_qp5ParserDocument == null)
						{
							_sBody = string.Empty;
						}
						else
						{
							// Width holds the body start offset and Height its end offset; e.g.
							// Width 120 and Height 480 take 360 characters starting at index 120.
							Size bodySize = QP5Parser.GetSQLObjectBodyOffsets(_qp5ParserDocument, ToadObjectType.Functions);

							_sBody = _qp5ParserDocument.Script.Substring(bodySize.Width, bodySize.Height - bodySize.Width);
						}
					}
				}

				return _sBody;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_sBody = value;
			}
		}

		ParametersCollectionOld _parametersCollection;
		[Editor(typeof(ParametersCollectionEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ParametersCollectionConverterOld))]
		[GlobalizedName("Parameters")]
		[GlobalizedCategory(" General")]
		[PropertyOrder(5)]
		public ParametersCollectionOld Parameters
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _parametersCollection;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_parametersCollection = value;
			}
		}

		/// <summary>
		/// The document is disposed only on an explicit Dispose; afterwards an uncached Body
		/// returns an empty string, because the document is null.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _qp5ParserDocument != null)
			{
				_qp5ParserDocument.Dispose();
				_qp5ParserDocument = null;
			}

			base.Dispose(disposing);
		}
	}
}
