/*
 * Models a SQL Server trace for creation: it builds TraceProperties with default size and stop
 * time, loads the trace list TRL to fill in the trace file name, and writes a T-SQL script that
 * calls sp_trace_create, sp_trace_setevent and sp_trace_setfilter. Properties are set up in
 * Initialize when a connection is given or the action is Create, and otherwise lazily in
 * StartLoadTrls, which first moves itself onto the dispatcher thread. DefineTrlsToLoad, GetTrl and
 * LoadTrl work through the single Traces flag: any non-None state requests it, GetTrl fetches the
 * list TRL, and LoadTrl copies the file name from the matching TraceTrl.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Text;
using System.Windows;
using System.Collections.Specialized;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Doe;
using Quest.FastData;
using Quest.Toad.Exceptions;
using Quest.Toad.Notification;
using Quest.Toad.GlobalizedProperties;

using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Processes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;

namespace Quest.Toad.SqlServer.Doe.Traces
{
	public sealed class TraceSqlObject
		: BaseSqlObjectScripts<TraceProperties>,
		IToadObjectTyped
	{
		#region CONSTANTS
		public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;
		#endregion

		#region ENUMS
		/// <summary>
		/// Only Traces is defined, so every mask built here is either None or Traces.
		/// </summary>
		[FlagsAttribute]
		public enum EnumTrls
		{
			None = 0x00000000,
			Traces = 0x00000001,
		}
		#endregion

		#region STATIC PROPERTIES
		/// <summary>
		/// The two column lists can be bound but are only assigned through private setters;
		/// ProfilerRunner is settable from outside.
		/// </summary>
		public static readonly DependencyProperty TableColumnsProperty
			= DependencyProperty.Register("TableColumns", typeof(IEnumerable<string>), typeof(TraceSqlObject));
		public static readonly DependencyProperty TraceTableColumnsProperty
			= DependencyProperty.Register("TraceTableColumns", typeof(IEnumerable<string>), typeof(TraceSqlObject));
		public static readonly DependencyProperty ProfilerRunnerProperty
			= DependencyProperty.Register("ProfilerRunner", typeof(SSSqlProfilerRunner), typeof(TraceSqlObject));
		#endregion

		#region MEMBERS
		public const string TraceIdVariable_ScriptString = "@NewTraceId";
		public const string MaxFileSizeVariable_ScriptString = "@MaxFileSizeValue";
		public const string StopTimeVariable_ScriptString = "@StopTimeValue";

		/// <summary>
		/// Latest UseSqlProfiler value reported by OnPropertiesUpdated; null before any update.
		/// </summary>
		private bool? _bnUseSqlProfiler = null;

		/// <summary>
		/// InitializeProperties reads these public defaults, so a change must come before it runs;
		/// with 30 minutes, a setup at 10:00 local time gives a StopTime of 10:30.
		/// </summary>
		public int TraceFileMaxSizeLimitDefaultMbs = 50;
		public TimeSpan TraceStopTimeDefault = TimeSpan.FromMinutes(30);
		#endregion

		#region CONSTRUCTION
		/// <summary>
		/// Uses a null connection and foreground loading, so Initialize builds properties only for
		/// Create.
		/// </summary>
		public TraceSqlObject(string sLocation, Common.Enums.EnumActionType actionType)
			: this(sLocation, actionType, null, false)
		{
		}
		public TraceSqlObject(string sLocation, Common.Enums.EnumActionType actionType, IConnection iconnection, bool bBackground)
			: base(typeof(SequenceActivity), sLocation, actionType, iconnection, bBackground)
		{
		}
		#endregion

		#region PROPERTIES
		public IEnumerable<string> TableColumns
		{
			get { return (IEnumerable<string>)GetValue(TableColumnsProperty); }
			private set { SetValue(TableColumnsProperty, value); }
		}
		public IEnumerable<string> TraceTableColumns
		{
			get { return (IEnumerable<string>)GetValue(TraceTableColumnsProperty); }
			private set { SetValue(TraceTableColumnsProperty, value); }
		}
		public SSSqlProfilerRunner ProfilerRunner
		{
			get { return (SSSqlProfilerRunner)GetValue(ProfilerRunnerProperty); }
			set { SetValue(ProfilerRunnerProperty, value); }
		}
		#endregion

		#region IToadObjectTyped Members
		public ToadObjectType ObjectType
		{
			get { return ToadObjectType.Trace; }
		}
		#endregion

		#region DEFINE_TRLS_TO_LOAD
		protected override Enum DefineTrlsToLoad(BaseSqlObject<TraceProperties>.EnumStates enumStates, IConnection iconnection)
		{
			EnumTrls enumTrlsMaskToLoad = EnumTrls.None;

			// Any non-None state requests the Traces TRL; the individual state bits are not
			// inspected.
			if (enumStates != BaseSqlObject<TraceProperties>.EnumStates.None)
			{
				enumTrlsMaskToLoad |= EnumTrls.Traces;
			}

			return enumTrlsMaskToLoad;
		}
		#endregion

		#region LoadTrls
		public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
		{
			// Off the owning thread, the call is rerun synchronously through Dispatcher.Invoke,
			// because DependencyObject state can only be touched on its own thread.
			if (!CheckAccess())
			{
				Dispatcher.Invoke((Action<Enum, IConnection, Boolean>)StartLoadTrls, enumTrlsMaskToLoad, iconnection, bBackground);
				return;
			}

			// Covers the case where Initialize skipped property setup, for example when there was
			// no connection and the action was not Create.
			if (PropertiesTarget == null)
				InitializeProperties(iconnection);

			base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
		}
		#endregion

		#region INITIALIZE
		protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
		{
			Enum enumTrlsToPreload = base.Initialize(iconnection, enumStatesToLoad, bBackground);

			if ((iconnection != null) || (ActionType == EnumActionType.Create))
			{
				InitializeProperties(iconnection);
			}

			return enumTrlsToPreload;
		}

		protected override void OnInitializationEnd()
		{
		}

		/// <summary>
		/// Builds a new TraceProperties on every call and replaces any earlier one; the schema
		/// parsed from BaseLocation becomes the trace's object id.
		/// </summary>
		private void InitializeProperties(IConnection iconnection)
		{
			PropertiesTarget = new TraceProperties();

			PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
			PropertiesTarget.MaxFileSizeLimit = TraceFileMaxSizeLimitDefaultMbs;
			PropertiesTarget.StopTime = DateTime.Now + TraceStopTimeDefault;

			ITrlParser qtrp = new TrlParser(BaseLocation);
			DBObjectIDStruct dboid = new DBObjectIDStruct(qtrp.Schema, ToadObjectType.Trace);
			PropertiesTarget.ObjectId = dboid;
			PropertiesTarget.ActionType = ActionType;

			PropertiesTarget.PropertiesUpdated += OnPropertiesUpdated;
			// States is copied into a BitVector32, whose indexer takes the flag as a bit mask, so
			// this one flag is cleared and the others are left as they were.
			BitVector32 bvState = new BitVector32((int)States);

			// No need to do any changes other than create at any circumstances
			bvState[(int)(EnumStateFlags.AllowedToChangeProperties)] = false;
			States = (EnumStates)bvState.Data;
		}
		#endregion

		#region GetTrl
		protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
		{
			BaseSqlTrl baseSqlTrl = null;

			// Disposed objects yield null, and so does any mask other than exactly Traces.
			if (IsDisposed) return baseSqlTrl;

			var enEnumTrlsSelected = (EnumTrls)enumTrls;
			if (enEnumTrlsSelected == EnumTrls.Traces)
			{
				baseSqlTrl = TraceListTrl.GetTrl(iconnection);
			}

			return baseSqlTrl;
		}
		#endregion

		#region LoadTrl
		protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
		{
			if (IsDisposed) return;

			var enEnumTrlsSelected = (EnumTrls)enumTrls;
			switch (enEnumTrlsSelected)
			{
				case EnumTrls.Traces:
					// The cast relies on GetTrl having returned a TraceListTrl for this flag.
					OnPropertiesLoaded((TraceListTrl)baseSqlTrl);
					break;
			}
		}

		/// <summary>
		/// The list TRL only supplies the connection; the trace itself is looked up by ObjectName
		/// to get its full file path.
		/// </summary>
		private void OnPropertiesLoaded(TraceListTrl traceListTrl)
		{
			TraceProperties traceProperties = PropertiesTarget;
			TraceTrl traceTrl = TraceTrl.GetTrl(traceListTrl.Connection, traceProperties.ObjectId.ObjectName);

			traceProperties.FileName = traceTrl.TraceFileFull;
		}

		public void LoadTraceTableColumns(IConnection iconnection)
		{
			TraceProperties traceProperties = PropertiesTarget;

			// With no file name no columns can be read, so the list is reset to null.
			if (String.IsNullOrEmpty(traceProperties.FileName))
			{
				TraceTableColumns = null;
				return;
			}
			TraceTableColumnsTrl traceTableColumnsTrl = TraceTableColumnsTrl.GetTrl(iconnection, traceProperties.FileName);

			// Select is lazy, so column names are read from FastTable each time the sequence is
			// enumerated.
			TraceTableColumns = traceTableColumnsTrl.FastTable
				.Columns
				.Cast<FastColumn>()
				.Select(fastColumn => fastColumn.ColumnName);
		}
		#endregion

		#region Event Handlers

		private void OnPropertiesUpdated(object sender, EventArgs eUnused)
		{
			TraceProperties traceProperties = (TraceProperties)sender;

			if (_bnUseSqlProfiler != traceProperties.UseSqlProfiler)
			{
				_bnUseSqlProfiler = traceProperties.UseSqlProfiler;
			}
		}

		#endregion

		#region GetLastScriptingNotifications
		public NotificationInfoCollection GetLastScriptingNotifications(IConnection iconnection)
		{
			// A positive ObjectID fetches that trace's TRL by id; zero or a negative id falls back
			// to the trace list TRL.
			Int32 nOnjectId = PropertiesTarget.ObjectId.ObjectID;

			ITrl iTrl = (nOnjectId > 0)
				? (ITrl)TraceTrl.GetTrl(iconnection, nOnjectId.ToString())
				: (ITrl)GetTrl(EnumTrls.Traces, iconnection);

			var notificationInfo = new NotificationInfo(ObjectActivity.Save, iTrl);

			var ntc = new NotificationInfoCollection(notificationInfo);

			return ntc;
		}
		#endregion

		#region GetScript

		public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			TraceSqlObject.GetScript(this, sbScript, scriptOptions);
		}

		public static void GetScript(TraceSqlObject traceSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			if (traceSqlObject.IsDisposed) return;

			TraceProperties traceProperties = traceSqlObject.PropertiesTarget;

			String sGlobalizedName = DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.int_].GlobalizedName;
			// The trace id variable name comes from the properties, while the size and stop time
			// names are the class constants.
			ScriptUtils.GetScriptDeclareVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, traceProperties.TraceId_ScriptString, sGlobalizedName).AppendLine();

			sGlobalizedName = DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.bigint_].GlobalizedName;
			ScriptUtils.GetScriptDeclareVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, TraceSqlObject.MaxFileSizeVariable_ScriptString, sGlobalizedName).AppendLine();

			sGlobalizedName = DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.datetime_].GlobalizedName;
			ScriptUtils.GetScriptDeclareVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, TraceSqlObject.StopTimeVariable_ScriptString, sGlobalizedName).AppendLine();

			ScriptUtils.GetScriptSetVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, TraceSqlObject.MaxFileSizeVariable_ScriptString, traceProperties.MaxFileSizeLimit.ToString())
				.AppendLine();

			// StopTime is read through Value, so it must be set (InitializeProperties does this);
			// it is formatted with the universal short pattern and quoted.
			ScriptUtils.GetScriptSetVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, TraceSqlObject.StopTimeVariable_ScriptString,
				traceProperties.StopTime.Value.ToString(ConstStrings.DataFormat_UniversalTimeShort).EncloseInScriptString()
				)
				.AppendLine();

			// The value, parameter-name and flag arrays line up by index, with one entry for each
			// of the five sp_trace_create parameters.
			ScriptUtils.GetScriptExecSP(
				sbScript,
				scriptOptions,
				ConstStrings.SysName_sp_trace_create,
				null,
				"master",
				new[] {
					traceProperties.TraceId_ScriptString + ConstStrings.SqlDelimiter_Blank + ConstStrings.SqlKeyWord_OUTPUT,
					ConstStrings.SqlConstValue_4,
					traceProperties.FileName.EncloseInScriptString(),
					TraceSqlObject.MaxFileSizeVariable_ScriptString,
					TraceSqlObject.StopTimeVariable_ScriptString
				},
				new[] {
					ConstStrings.SysNameParam_traceid,
					ConstStrings.SysNameParam_options,
					ConstStrings.SysNameParam_tracefile,
					ConstStrings.SysNameParam_maxfilesize,
					ConstStrings.SysNameParam_stoptime
				},
				new[] { false, false, true, true, false }
				);
			ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);

			// Turn On
			sGlobalizedName = DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.bit_].GlobalizedName;
			// The leading AppendLine starts the turn-on block on a new line after the create
			// call's terminator.
			ScriptUtils.GetScriptDeclareVariable(
				sbScript.AppendLine(), scriptOptions, traceProperties.SSPlatforms, "@TurnOn", sGlobalizedName
				)
				.AppendLine();
			ScriptUtils.GetScriptSetVariable(sbScript, scriptOptions, traceProperties.SSPlatforms, "@TurnOn", ConstStrings.SqlConstValue_1);

			// events and columns
			Action<Int32, Int32> fnInsertSetEvent =
				(nEventIdPar, nColumnIdPar) =>
				{
					// Each call writes one sp_trace_setevent on a new line, with @TurnOn as its
					// last argument, followed by a semicolon as the options allow.
					ScriptUtils.GetScriptExecSP(sbScript.AppendLine(), scriptOptions, ConstStrings.SysName_sp_trace_setevent, null, "master",
						new[] { traceProperties.TraceId_ScriptString, nEventIdPar.ToString(), nColumnIdPar.ToString(), "@TurnOn" },
						new[] {
							ConstStrings.SysNameParam_traceid,
							ConstStrings.SysNameParam_eventid,
							ConstStrings.SysNameParam_columnid,
							ConstStrings.SysNameParam_on
						}, null
						);

					ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
				};

			// The 14 values are each passed as the second argument with 13 and then 12 as the
			// first; all but 1 are then passed with 10, giving 14 × 2 + 13 = 41 setevent calls.
			int[] arrEventsToSet = new[] { 10, 8, 12, 9, 18, 13, 15, 11, 6, 16, 14, 1, 17, 2 };

			foreach (int nEvenId in arrEventsToSet)
			{
				fnInsertSetEvent(13, nEvenId);
				fnInsertSetEvent(12, nEvenId);
			}

			// Except also drops duplicates, but this array has none, so only the value 1 is
			// removed.
			foreach (int nColumnId in arrEventsToSet.Except(new[] { 1 }))
			{
				fnInsertSetEvent(10, nColumnId);
			}

			// Filters
			Action<Int32, String> fnInsertSetFilter =
				(nColumnId, sFilterValue) =>
				{
					// A null or empty value writes nothing, so a filter appears only for
					// properties that are set.
					if (!String.IsNullOrEmpty(sFilterValue))
					{
						// Both operator arguments are 0, and the filter value is written as a
						// quoted string literal.
						ScriptUtils.GetScriptExecSP(sbScript.AppendLine(), scriptOptions, ConstStrings.SysName_sp_trace_setfilter, null, "master",
							new[] {	traceProperties.TraceId_ScriptString,
							nColumnId.ToString(),
							0.ToString(),
							0.ToString(),
							sFilterValue.EncloseInScriptString() },
							new[] {
							ConstStrings.SysNameParam_traceid,
							ConstStrings.SysNameParam_columnid,
							ConstStrings.SysNameParam_logical_operator,
							ConstStrings.SysNameParam_comparison_operator,
							ConstStrings.SysNameParam_value
							}, null
							);

						ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
					}
				};
			// The application name goes to column 10 and the host name to column 8; no other
			// filters are written.
			fnInsertSetFilter(10, traceProperties.ProcessApplicationName);
			fnInsertSetFilter(8, traceProperties.ProcessHostName);
		}
		#endregion
	}
}
