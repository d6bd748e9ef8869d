/*
 * Holds the containment options of a database for a property grid: the default and full-text
 * languages, nested triggers, noise-word transform and the two-digit year cutoff. The languages
 * are LanguageTrl objects looked up through the connection of Trl, so Trl must be set before the
 * id setters or list getters are used. The constructor sets ScriptOptions and Trl, then defaults,
 * then hooks the validator. The Create path also seeds values from the server. The properties show
 * only on 2012 or later. They are editable only when the database has a containment status other
 * than None and the system-database rule allows it. OnValidateValue keeps the year cutoff in
 * range, and compare-ignored names are built once per type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common.Attributes;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Trl.Logins;

namespace Quest.Toad.SqlServer.Doe.Databases
{
	/// <summary>
	/// Implements the model-part of the wizard
	/// that implements the creation of a database
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal sealed class ContainmentProperties : BaseSqlObjectProperties, IValueEditing, ICloneable
	{
		/// <summary>
		/// These are the inclusive bounds OnValidateValue enforces on TwoDigitalYearCutoff. The
		/// backing field's default lies inside them.
		/// </summary>
		public const int TwoDigitalYearCutoff_DownLimit = 1753;
		public const int TwoDigitalYearCutoff_UpLimit = 9999;

		/// <summary>
		/// These strings equal the property identifiers below and are the keys given to SetVisible
		/// and SetEditable and matched in OnValidateValue.
		/// </summary>
		public const string DefaultLanguage_PropertyName = "DefaultLanguage";
		public const string DefaultLanguageFulltext_PropertyName = "DefaultLanguageFulltext";
		public const string NestedTriggersEnabled_PropertyName = "NestedTriggersEnabled";
		public const string TransformNoiseWordsEnabled_PropertyName = "TransformNoiseWordsEnabled";
		public const string TwoDigitalYearCutoff_PropertyName = "TwoDigitalYearCutoff";

		/// <summary>
		/// This list is shared by every instance and filled on first read. The instance field below
		/// only points at it.
		/// </summary>
		private static IList<string> s_ilstCompareIgnorePropertiesNames_ContainmentProperties = null;
		private IList<string> _ilstCompareIgnorePropertiesNames = null;
		private IsEditableValue _bIsEditableValueDelegate;
		private int _nTwoDigitalYearCutoff = 2*1024+1;//2049
		private EnumDatabaseContainmentStatus _enumDbContainmentStatus;
		private LanguageTrl _languageTrlDefaultLanguage;
		private LanguageTrl _languageTrlDefaultLanguageFulltext;
		private bool _bNestedTriggersEnabled;
		private bool _bTransformNoiseWordsEnabled;
		private static IsEditableValue ut;

		[CompareIgnore]
		[Browsable(false)]
		public override ITrl Trl
		{
			get { return base.Trl; }
			protected set { base.Trl = value; }
		}
		
		[Browsable(false)]
		public EnumDatabaseContainmentStatus ContainmentStatus
		{
			get { return _enumDbContainmentStatus; }
			// Only this setter calls OnPropertiesUpdated, and CalculateEditable reads
			// ContainmentStatus.
			set { _enumDbContainmentStatus = value; OnPropertiesUpdated(); }
		}

		[Browsable(false)]
		public int DefaultLanguageId
		{
			// This setter is write-only. It resolves the id through the language list of the
			// current connection, so Trl must already be set.
			set
			{
				LanguagesListTrl trlLanguagesList = LanguagesListTrl.GetTrl(Trl.Connection);
				_languageTrlDefaultLanguage = trlLanguagesList.GetLanguageTrl(value, true);
			}
		}
		[GlobalizedNameAttribute("Default language")]
		[PropertyOrder(210)]
		[Browsable(true)]
		[TrlEditor("DefaultLanguageList", (TrlDisplayType.Name), true, false)]
		[GlobalizedDescription("Set default language.")]
		[Editor(typeof(GlobalizedProperties.TrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[GlobalizedCategory(" Containment")]
		public ITrl DefaultLanguage
		{
			get { return _languageTrlDefaultLanguage; }
			// The cast means any ITrl that is not a LanguageTrl throws InvalidCastException, while
			// null is stored as is.
			set { _languageTrlDefaultLanguage = (LanguageTrl)value; }
		}
		
		[Browsable(false)]
		public ITrl DefaultLanguageList
		{
			// The TrlEditor attribute above names this property as its list source. It is asked
			// from LanguagesListTrl.GetTrl on each read.
			get { return LanguagesListTrl.GetTrl(Trl.Connection); }
		}

		[Browsable(false)]
		public string DefaultLanguageName
		{
			get
			{
				// This returns the alias of the chosen language, or null when none is set.
				if (_languageTrlDefaultLanguage != null) return _languageTrlDefaultLanguage.Alias;
				return null;
			}
		}
		
		[Browsable(false)]
		public int DefaultLanguageFulltextId
		{
			set
			{
				LanguagesListTrl trlLanguagesList = LanguagesListTrl.GetTrl(Trl.Connection);
				_languageTrlDefaultLanguageFulltext = trlLanguagesList.GetLanguageTrl(value, true);
			}
		}
		[GlobalizedNameAttribute("Default fulltext language")]
		[PropertyOrder(220)]
		[Browsable(true)]
		[TrlEditor("DefaultLanguageFulltextList", (TrlDisplayType.Name), true, false)]
		[GlobalizedDescription("Set default language for full-text queries.")]
		[Editor(typeof(GlobalizedProperties.TrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[GlobalizedCategory(" Containment")]
		public ITrl DefaultLanguageFulltext
		{
			get { return _languageTrlDefaultLanguageFulltext; }
			set { _languageTrlDefaultLanguageFulltext = (LanguageTrl)value; }
		}

		[Browsable(false)]
		public ITrl DefaultLanguageFulltextList
		{
			get { return LanguagesListTrl.GetTrl(Trl.Connection); }
		}

		[Browsable(false)]
		public string DefaultLanguageFulltextName
		{
			get
			{
				if (_languageTrlDefaultLanguageFulltext != null) return _languageTrlDefaultLanguageFulltext.Alias;
				return null;
			}
		}
		[GlobalizedCategory(" Containment")]
		[GlobalizedName("Nested triggers enabled")]
		[PropertyOrder(230)]
		[GlobalizedDescription("Enables cascading of AFTER triggers.")]
		[Browsable(true)]
		public bool NestedTriggersEnabled
		{
			get { return _bNestedTriggersEnabled; }
			set { _bNestedTriggersEnabled = value; }
		}
		[GlobalizedCategory(" Containment")]
		[GlobalizedName("Transform noise words enabled")]
		[GlobalizedDescription("The words included in the stopwords list are ignored and the full-text searching is performed.")]
		[Browsable(true)]
		[PropertyOrder(240)]
		public bool TransformNoiseWordsEnabled
		{
			get { return _bTransformNoiseWordsEnabled; }
			set { _bTransformNoiseWordsEnabled = value; }
		}
		[GlobalizedCategory(" Containment")]
		[GlobalizedName("Two digit year cutoff")]
		[GlobalizedDescription("Set the cutoff year to interpret two digit year values into four digit year values.")]
		[TypeConverter(typeof(Int32ConverterWValidation))]
		[PropertyOrder(240)]
		[Browsable(true)]
		public int TwoDigitalYearCutoff
		{
			// There is no range check here. The bounds are applied by OnValidateValue through
			// ValueValidating.
			get { return _nTwoDigitalYearCutoff; }
			set { _nTwoDigitalYearCutoff = value; }
		}
      
		public ContainmentProperties(ITrl itrl, EnumActionType actionType, ScriptOptions scriptOptions, bool bIsSnapshot)
		{
			// ScriptOptions and Trl are assigned before Init and OnInit_End, so the hooks run with
			// both in place.
			this.ScriptOptions = scriptOptions;
			this.Trl = itrl;
			Init();
			OnInit_End(itrl);
		}

		public ContainmentProperties(ITrl itrl, EnumActionType actionType, bool bIsSnapshot)
			: this(itrl, actionType, new ScriptOptions(), bIsSnapshot)
		{
			// Only a Create action seeds values from the server. Other actions keep the field
			// defaults.
			if (actionType == EnumActionType.Create)
			{
				ServerPropertiesTrl trlSP = ServerPropertiesTrl.GetTrl(itrl.Connection);
				// When there are no server properties or the table has no columns,
				// NestedTriggersEnabled stays false.
				if (trlSP != null && trlSP.FastTable.Columns.Count > 0)
				{
					string s = AttributeUtils.GetScriptString(EnumServerConfigureOptions.nested_triggers);
					int whatIs = 0;
					// Every row is scanned, and the last row whose Name matches the
					// nested_triggers option string, ignoring case, supplies RunValue.
					foreach (FastData.FastRow fastRow in trlSP.FastTable.Rows)
					{
						if (DoeUtils.CompareOrdinalStrings(
							DoeUtils.ReadSqlStringField(fastRow, "Name"), s, true) == 0)
						{
							whatIs = DoeUtils.ReadSqlInt32Field(fastRow, "RunValue");
						}
					}
					// Only a run value of exactly 1 enables it. A value of 0, any other value, or
					// no matching row leaves it false.
					NestedTriggersEnabled = (whatIs == 1 ? true : false);
				}
				// Both languages start as the server's default language.
				DefaultLanguage = LanguageTrl.GetServerDefaultLanguageTrl(itrl.Connection);
				DefaultLanguageFulltext = LanguageTrl.GetServerDefaultLanguageTrl(itrl.Connection);
			}
		}
		
		private void Init()
		{
			DefaultEditable = true;
			DefaultVisible = true;
		}

		private void OnInit_End(ITrl itrl)
		{
			ActivatePropertiesValidator();
		}

		/// <summary>
		/// For a system database the answer comes from
		/// DatabaseProperties.IsEditablePropertySystemDB, keyed by object name and platform. Every
		/// other object is editable.
		/// </summary>
		private bool IsEditableProperty(string sPropertyName)
		{
			bool bReturn = true;
			if (SystemObject)
			{
				bReturn = DatabaseProperties.IsEditablePropertySystemDB(ObjectId.ObjectName, 
					sPropertyName, SSPlatforms);
			}
			return bReturn;
		}

		protected override void CalculateVisible()
		{
			// The base call runs first, and the five containment properties are then shown only on
			// 2012 or later.
			base.CalculateVisible();
			SetVisible(DefaultLanguage_PropertyName, SSPlatforms.Is2012OrLater);
			SetVisible(DefaultLanguageFulltext_PropertyName, SSPlatforms.Is2012OrLater);
			SetVisible(NestedTriggersEnabled_PropertyName, SSPlatforms.Is2012OrLater);
			SetVisible(TransformNoiseWordsEnabled_PropertyName, SSPlatforms.Is2012OrLater);
			SetVisible(TwoDigitalYearCutoff_PropertyName, SSPlatforms.Is2012OrLater);
		}

		protected override void CalculateEditable()
		{
			base.CalculateEditable();
			// Editability needs 2012 or later plus a containment status other than None. Each
			// property is also checked against the system-database rule.
			bool bIsContainmentVisible = SSPlatforms.Is2012OrLater &&
					!(ContainmentStatus == EnumDatabaseContainmentStatus.None);
			
			SetEditable(DefaultLanguage_PropertyName, bIsContainmentVisible 
				&& IsEditableProperty(DefaultLanguage_PropertyName));
			SetEditable(DefaultLanguageFulltext_PropertyName, bIsContainmentVisible
				&& IsEditableProperty(DefaultLanguage_PropertyName));
			SetEditable(NestedTriggersEnabled_PropertyName, bIsContainmentVisible 
				&& IsEditableProperty(NestedTriggersEnabled_PropertyName));
			SetEditable(TransformNoiseWordsEnabled_PropertyName, bIsContainmentVisible
				&& IsEditableProperty(TransformNoiseWordsEnabled_PropertyName));
			SetEditable(TwoDigitalYearCutoff_PropertyName, bIsContainmentVisible
				&& IsEditableProperty(TwoDigitalYearCutoff_PropertyName));
		}

		public override void ActivatePropertiesValidator()
		{
			// Removing the handler before adding it keeps a single subscription even if this is
			// called more than once.
			ValueValidating -= OnValidateValue;
			ValueValidating += OnValidateValue;
		}

		/// <summary>
		/// This returns null to accept a value or a localized message to reject it. Only
		/// TwoDigitalYearCutoff is checked, and other names pass through.
		/// </summary>
		private static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, 
			CancelEventArgs cancelEventArgs)
		{
			string sLastMessage = null;
			switch (propName)
			{
				case TwoDigitalYearCutoff_PropertyName:
					// The cast requires the value to arrive as a boxed int. For example, 1752 and
					// 10000 are rejected, while 1753 and 9999 are accepted.
					int nValue = (int)oValueActual;
					if (nValue < TwoDigitalYearCutoff_DownLimit || nValue > TwoDigitalYearCutoff_UpLimit)
					{
						// The sender is cast to GlobalizedObject to get the property's display
						// name for the message.
						sLastMessage = Global.GetString(typeof(ContainmentProperties),
							"'{0}' is invalid. Value  of '{1}' option should be between '{2}' and '{3}'", 
							oValueActual, ((GlobalizedObject)oSender).GetProperty(propName).DisplayName, 
							TwoDigitalYearCutoff_DownLimit, TwoDigitalYearCutoff_UpLimit);
					}
					break;
			}
			return sLastMessage;
		}

		[Browsable(false)]
		public IsEditableValue IsEditableValueDelegate
		{
			get
			{
				// A delegate that reports every property as not editable is created once per
				// instance and then reused.
				if (_bIsEditableValueDelegate == null)
				{
					_bIsEditableValueDelegate = (propName) =>
					{ bool bRet = false; return bRet; };
				}
				return _bIsEditableValueDelegate;
			}
		}
		#region ICloneable members
		public object Clone()
		{
			// The deep copy comes from the base CloneDeep and is cast back to this type.
			ContainmentProperties ret = (ContainmentProperties)CloneDeep();
			return ret;
		}
		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CompareIgnore]
		[Browsable(false)]
		public override IList<string> CompareIgnorePropertiesNames
		{
			get
			{
				// The instance field is filled from the shared static list on first read.
				if (_ilstCompareIgnorePropertiesNames == null)
				{
					_ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_ContainmentProperties;
				}
				return _ilstCompareIgnorePropertiesNames;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		private static IList<string> CompareIgnorePropertiesNames_ContainmentProperties
		{
			get
			{
				// The list is built once by AttributesUtils.GetIgnoredPropertyNames for this type
				// and kept for all later reads.
				if (s_ilstCompareIgnorePropertiesNames_ContainmentProperties == null)
				{
					s_ilstCompareIgnorePropertiesNames_ContainmentProperties =
						AttributesUtils.GetIgnoredPropertyNames(typeof(ContainmentProperties));
				}
				return s_ilstCompareIgnorePropertiesNames_ContainmentProperties;
			}
		}
	}
}
