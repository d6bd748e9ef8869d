/*
 * Wraps one database file as a property-grid object for shrinking it and builds the matching
 * shrink script. The constructor copies names and sizes from the DBFileChildTrl and hooks up
 * validation. The user then picks a shrink action and, for page reorganisation, a target size.
 * That target is clamped and validated against the rounded used space. GetScriptSrinkDatabaseFile
 * turns the chosen action into a SHRINKFILE statement, and RefreshReadonlyOptions re-reads the two
 * sizes from the same DBFileChildTrl after it changes.
 */
using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Databases.Shrink
{
	internal sealed class FileShrinkProperties : BaseGlobalizedObject, ICloneable
	{
		private DBFileChildTrl m_fileTrl = null;
		private string databaseName = null;
		private string fileGroup = null;
		private string fileType = null;
		private string fileLocation = null;
		private string fileName = null;
		private double allocatedSpace = 0;
		private double usedSpace = 0;
		private FileShrinkActionEnum shrinkAction = FileShrinkActionEnum.ReleaseUnusedSpace;
		/// <summary>
		/// Starting target size; the ShrinkFileTo getter raises it to UsedSpaceInt when that is
		/// larger.
		/// </summary>
		private int shrinkFileTo = 3;

		private ValidateValue validateValue = null;

		public FileShrinkProperties(DBFileChildTrl fileTrl)
		{
			m_fileTrl = fileTrl;
			this.databaseName = m_fileTrl.Parser.Schema;
			this.fileGroup = m_fileTrl.Filegroup;
			this.fileType = m_fileTrl.FileTypeDescr;
			this.fileName = m_fileTrl.FileName;
			this.fileLocation = m_fileTrl.Path;
			// Divides by 1024 and rounds to two decimals for the " MB" text, e.g. Size 5000 gives
			// 4.88.
			this.allocatedSpace = Math.Round(m_fileTrl.Size / 1024d, 2);
			this.usedSpace = Math.Round(m_fileTrl.UsedSpace / 1024d, 2);

			this.DefaultVisible = true;
			// Every property starts read-only; CalculateEditable then opens ShrinkAction and,
			// depending on the action, ShrinkFileTo.
			this.DefaultEditable = false;

			ActivatePropertiesValidator();
		}

		[Browsable(false)]
		public DBFileChildTrl FileTrl
		{
			get
			{
				return m_fileTrl;
			}
		}

		#region General Properties

		[Browsable(true),
		GlobalizedDescription("Selected database name."),
		GlobalizedCategory(" General"),
		GlobalizedName("Database name"),
		PropertyOrder(0)
		]
		public string DatabaseName
		{
			get
			{
				return this.databaseName;
			}
		}

		[Browsable(true),
		GlobalizedDescription("Selected file filegroup."),
		GlobalizedCategory(" General"),
		GlobalizedName("Filegroup"),
		PropertyOrder(1)
		]
		public string FileGroup
		{
			get
			{
				return this.fileGroup;
			}
		}

		[Browsable(true),
		GlobalizedDescription("Selected file type."),
		GlobalizedCategory(" General"),
		GlobalizedName("Database file type"),
		PropertyOrder(2)
		]
		public string FileType
		{
			get
			{
				return this.fileType;
			}
		}

		[Browsable(true),
		GlobalizedDescription("Selected database file location."),
		GlobalizedCategory(" General"),
		GlobalizedName("Location"),
		PropertyOrder(3)
		]
		public string FileLocation
		{
			get
			{
				return this.fileLocation;
			}
		}

		[Browsable(true),
		GlobalizedDescription("Selected file name."),
		GlobalizedCategory(" General"),
		GlobalizedName("File name"),
		PropertyOrder(4)
		]
		public string FileName
		{
			get
			{
				return this.fileName;
			}
		}

		[Browsable(true),
		GlobalizedDescription("Currently allocated space for database file."),
		GlobalizedCategory(" General"),
		GlobalizedName("Currently allocated space"),
		PropertyOrder(5)
		]
		public string AllocatedSpace
		{
			get
			{
                return Global.GetString(typeof(FileShrinkProperties), "{0} MB", allocatedSpace);
			}
		}

		[Browsable(true),
		GlobalizedDescription("Used space in database file."),
		GlobalizedCategory(" General"),
		GlobalizedName("Used space"),
		PropertyOrder(6)
		]
		public string UsedSpace
		{
            get { return Global.GetString(typeof(FileShrinkProperties), "{0} MB", usedSpace); }
		}

		/// <summary>
		/// Lowest whole size the file may be shrunk to, used by the ShrinkFileTo clamp and by the
		/// validator.
		/// </summary>
		[Browsable(false)]
		public int UsedSpaceInt
		{
			get
			{
				// Rounds half away from zero, e.g. usedSpace 10.5 gives 11. For FileType 1 the
				// result may be 0 or 1. For any other type it is at least 2, so usedSpace 0.4
				// gives 2.
				if (m_fileTrl.FileType == 1)
					return (int)Math.Round(this.usedSpace, MidpointRounding.AwayFromZero);
				else
				{
					if ((int)Math.Round(this.usedSpace, MidpointRounding.AwayFromZero) < 2)
						return 2;
					else
						return (int)Math.Round(this.usedSpace, MidpointRounding.AwayFromZero);
				}
			}
		}

		#endregion

		#region Advanced Properties

		[Browsable(true),
		GlobalizedDescription("Shrink operation for selected file."),
		GlobalizedCategory("Advanced"),
		GlobalizedName("Shrink action"),
		PropertyOrder(10)]
		public FileShrinkActionEnum ShrinkAction
		{
			get
			{
				return this.shrinkAction;
			}
			set
			{
				this.shrinkAction = value;
				// Raised after the field changes because CalculateEditable reads shrinkAction to
				// decide whether ShrinkFileTo is editable.
				this.OnPropertiesUpdated();
			}
		}

		[Browsable(true),
		GlobalizedDescription("Minimum files size is {0} MB."),
		GlobalizedCategory("Advanced"),
		GlobalizedName("Shrink file to (MB)"),
		PropertyOrder(11),
		TypeConverter(typeof(Int32ConverterWValidation))]
		public int ShrinkFileTo
		{
			get
			{
				// Reading the value also stores the clamp, e.g. shrinkFileTo 3 with UsedSpaceInt
				// 11 becomes 11.
				if (this.shrinkFileTo < this.UsedSpaceInt)
					this.shrinkFileTo = this.UsedSpaceInt;
				return this.shrinkFileTo;
			}
			set
			{
				this.shrinkFileTo = value;
			}
		}

		#endregion

		#region Editability

		protected override void CalculateEditable()
		{
			this.SetEditable("ShrinkAction", true);
			// A target size only matters for ReorganizePages, the one case where
			// GetScriptSrinkDatabaseFile writes shrinkFileTo into the script.
			this.SetEditable("ShrinkFileTo", this.shrinkAction == FileShrinkActionEnum.ReorganizePages);
		}

		#endregion

		#region Validators

		[Browsable(false)]
		public ValidateValue ValidateValueDelegate
		{
			get
			{
				return validateValue;
			}
		}

		public override void ActivatePropertiesValidator()
		{
			// Removing before adding keeps one subscription even when this is called again, as the
			// constructor and callers may both do.
			this.ValueValidating -= OnValidateValue;
			this.ValueValidating += OnValidateValue;
		}

		/// <summary>
		/// Returns an empty string when the value is accepted. newValue must hold a boxed int,
		/// since the unboxing cast throws otherwise, and sender must be a FileShrinkProperties.
		/// </summary>
		private static string OnValidateValue(object sender, string propName, ref object newValue, object oldValue,
			CancelEventArgs e)
		{
			string errorMsg = string.Empty;

			if (propName.Equals("ShrinkFileTo"))
			{
				int shrinkTo = (int)newValue;
				if (shrinkTo < ((FileShrinkProperties)sender).UsedSpaceInt)
				{
                    errorMsg = Global.GetString(typeof(FileShrinkProperties), "'{0}' is not valid value for 'Shrink file to (MB)' option. Mininum value for this option: {1} MB.", newValue, ((FileShrinkProperties)sender).UsedSpaceInt);
				}
			}
			return errorMsg;
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				this.ValueValidating -= OnValidateValue;
			}
			base.Dispose(bDisposing);
		}

		#endregion

		public object Clone()
		{
			// The constructor re-reads the DBFileChildTrl and subscribes the validator; the
			// assignments below then overwrite its values. The copy keeps this instance's sizes
			// and choices and shares the same DBFileChildTrl.
			FileShrinkProperties cl = new FileShrinkProperties(m_fileTrl);
			cl.databaseName = this.databaseName;
			cl.fileGroup = this.fileGroup;
			cl.fileType = this.fileType;
			cl.fileName = this.fileName;
			cl.fileLocation = this.fileLocation;
			cl.allocatedSpace = this.allocatedSpace;
			cl.usedSpace = this.usedSpace;
			cl.shrinkAction = this.shrinkAction;
			cl.shrinkFileTo = this.shrinkFileTo;
			return cl;
		}

		internal string GetScriptSrinkDatabaseFile(string sDatabaseName, string sDatabaseFileName, ScriptOptions scriptOptions)
		{
			StringBuilder strbuffer = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
			// The database-change part goes first, followed by the SHRINKFILE head with the quoted
			// file name and a comma, so the switch only adds the action-specific arguments.
			ScriptUtils.GetScriptChangeDB(sDatabaseName, strbuffer, scriptOptions);
			strbuffer.Append(ConstStrings.SqlKeyWord_DBCC).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_SHRINKFILE)
				.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(DoeUtils.EncloseInScriptString(sDatabaseFileName))
				.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
			switch (shrinkAction)
			{
				case FileShrinkActionEnum.ReleaseUnusedSpace:
					strbuffer.Append(ConstStrings.SqlConstValue_0);
					strbuffer.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_TRUNCATEONLY);
					break;
				case FileShrinkActionEnum.ReorganizePages:
					// Appends the stored field rather than the clamped getter value.
					strbuffer.Append(this.shrinkFileTo);
					break;
				case FileShrinkActionEnum.EmptyFile:
					strbuffer.Append(ConstStrings.SqlKeyWord_EMPTYFILE);
					break;
			}
			strbuffer.Append(ConstStrings.SqlDelimiter_RoundClose);
			// Closing bracket, then the terminator and batch separator that ScriptUtils adds
			// according to scriptOptions.
			ScriptUtils.AppendSemicolumnAndGo(strbuffer, scriptOptions);

			return strbuffer.ToString();
		}

		internal void RefreshReadonlyOptions()
		{
			// Only the two sizes are re-read; names, location, action and target keep their
			// current values.
			this.allocatedSpace = Math.Round(m_fileTrl.Size / 1024d, 2);
			this.usedSpace = Math.Round(m_fileTrl.UsedSpace / 1024d, 2);
			this.OnPropertiesUpdated();
		}
	}
}
