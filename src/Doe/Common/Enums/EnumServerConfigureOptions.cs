/*
 * Lists SQL Server configuration options, each tied through attributes to its exact option text
 * and, for many members, to a DatabaseVersions value and an AdvancedElement marker. The texts keep
 * the spaces, slashes and bracketed units that the member names turn into underscores or drop, so
 * a member name alone cannot be turned back into its option text. No member sets an explicit
 * number, so values count up from 0 in declaration order. Inserting or reordering members
 * therefore changes the number of every member after the change. The order of attributes inside a
 * bracket varies between members and does not change which attributes a member has.
 */
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
	/// <summary>
	/// specifies the server configure options
	/// </summary>
	public enum EnumServerConfigureOptions
	{
		/// <summary>
		/// Being first, this member has value 0, which is also the value an unset variable of this
		/// type holds.
		/// </summary>
		[ScriptString("Ad Hoc Distributed Queries"), DatabaseVersions("9.0"), AdvancedElement]
		Ad_Hoc_Distributed_Queries,

		[ScriptString("affinity I/O mask"), DatabaseVersions("9.0"), AdvancedElement]
		affinity_I_O_mask,

		[ScriptString("affinity64 I/O mask"), DatabaseVersions("9.0"), AdvancedElement]
		affinity64_I_O_mask,

		[ScriptString("affinity mask"), AdvancedElement]
		affinity_mask,

		[ScriptString("affinity64 mask"), AdvancedElement]
		affinity64_mask,

		[ScriptString("Agent XPs"), DatabaseVersions("9.0"), AdvancedElement]
		Agent_XPs,

		/// <summary>
		/// allow_updates carries neither AdvancedElement nor DatabaseVersions, so a lookup for
		/// either attribute finds nothing on it.
		/// </summary>
		[ScriptString("allow updates")]
		allow_updates,


		[ScriptString("awe enabled"), AdvancedElement]
		awe_enabled,

		[ScriptString("blocked process threshold"), AdvancedElement, DatabaseVersions("9.0")]
		blocked_process_threshold,

		[ScriptString("c2 audit mode"), AdvancedElement]
		c2_audit_mode,

		[ScriptString("clr enabled"), DatabaseVersions("9.0")]
		clr_enabled,

		[ScriptString("common criteria compliance enabled"), DatabaseVersions("9.0"), AdvancedElement]
		common_criteria_compliance_enabled,

		[ScriptString("cost threshold for parallelism"), AdvancedElement]
		cost_threshold_for_parallelism,

		[ScriptString("cross db ownership chaining")]
		cross_db_ownership_chaining,

		[ScriptString("cursor threshold"), AdvancedElement]
		cursor_threshold,

		[ScriptString("Database Mail XPs"), AdvancedElement, DatabaseVersions("9.0")]
		Database_Mail_XPs,

		[ScriptString("default full-text language"), AdvancedElement]
		default_full_text_language,

		[ScriptString("default language")]
		default_language,

		[ScriptString("default trace enabled"), DatabaseVersions("9.0"), AdvancedElement]
		default_trace_enabled,

		[ScriptString("disallow results from triggers"), AdvancedElement, DatabaseVersions("9.0")]
		disallow_results_from_triggers,

		/// <summary>
		/// fill_factor drops the "(%)" of its text entirely, whereas names such as
		/// index_create_memory_KB keep the unit as a suffix.
		/// </summary>
		[ScriptString("fill factor (%)"), AdvancedElement]
		fill_factor,

		[ScriptString("ft crawl bandwidth (max)"), AdvancedElement, DatabaseVersions("9.0")]
		ft_crawl_bandwidth_max,

		[ScriptString("ft crawl bandwidth (min)"), AdvancedElement, DatabaseVersions("9.0")]
		ft_crawl_bandwidth_min,

		[ScriptString("ft notify bandwidth (max)"), AdvancedElement, DatabaseVersions("9.0")]
		ft_notify_bandwidth_max,

		[ScriptString("ft notify bandwidth (min)"), AdvancedElement, DatabaseVersions("9.0")]
		ft_notify_bandwidth_min,

		[ScriptString("index create memory (KB)"), AdvancedElement]
		index_create_memory_KB,

		[ScriptString("in-doubt xact resolution"), AdvancedElement, DatabaseVersions("9.0")]
		in_doubt_xact_resolution,

		[ScriptString("lightweight pooling"), AdvancedElement]
		lightweight_pooling,

		[ScriptString("locks"), AdvancedElement]
		locks,

		[ScriptString("max degree of parallelism"), AdvancedElement]
		max_degree_of_parallelism,

		[ScriptString("max full-text crawl range"), AdvancedElement, DatabaseVersions("9.0")]
		max_full_text_crawl_range,

		[ScriptString("max server memory (MB)"), AdvancedElement]
		max_server_memory_MB,

		[ScriptString("max text repl size (B)")]
		max_text_repl_size_B,

		[ScriptString("max worker threads"), AdvancedElement]
		max_worker_threads,

		[ScriptString("media retention"), AdvancedElement]
		media_retention,

		/// <summary>
		/// Unlike its neighbours, the member name compress_backup does not follow its option text
		/// "backup compression default"; it is one of the members marked DatabaseVersions("10.0").
		/// </summary>
		[ScriptString("backup compression default"), DatabaseVersions("10.0")]
		compress_backup,

		[ScriptString("min memory per query (KB)"), AdvancedElement]
		min_memory_per_query_KB,

		[ScriptString("min server memory (MB)"), AdvancedElement]
		min_server_memory_MB,

		[ScriptString("nested triggers")]
		nested_triggers,

		[ScriptString("network packet size (B)"), AdvancedElement]
		network_packet_size_B,

		[ScriptString("Ole Automation Procedures"), AdvancedElement, DatabaseVersions("9.0")]
		Ole_Automation_Procedures,

		[ScriptString("open objects"), AdvancedElement]
		open_objects,

		[ScriptString("PH timeout (s)"), DatabaseVersions("9.0"), AdvancedElement]
		PH_timeout_s,

		[ScriptString("precompute rank"), DatabaseVersions("9.0"), AdvancedElement]
		precompute_rank,

		[ScriptString("priority boost"), AdvancedElement]
		priority_boost,

		[ScriptString("query governor cost limit"), AdvancedElement]
		query_governor_cost_limit,

		[ScriptString("query wait (s)"), AdvancedElement]
		query_wait_s,

		[ScriptString("recovery interval (min)"), AdvancedElement]
		recovery_interval_min,

		[ScriptString("remote access")]
		remote_access,

		[ScriptString("remote admin connections"), DatabaseVersions("9.0")]
		remote_admin_connections,

		[ScriptString("remote login timeout (s)")]
		remote_login_timeout_s,

		[ScriptString("remote proc trans")]
		remote_proc_trans,

		[ScriptString("remote query timeout (s)")]
		remote_query_timeout_s,

		[ScriptString("Replication XPs"), DatabaseVersions("9.0"), AdvancedElement]
		Replication_XPs,

		[ScriptString("scan for startup procs"), AdvancedElement]
		scan_for_startup_procs,

		[ScriptString("server trigger recursion"), DatabaseVersions("9.0")]
		server_trigger_recursion,


		[ScriptString("set working set size"), AdvancedElement]
		set_working_set_size,

		/// <summary>
		/// show_advanced_options has no AdvancedElement marker itself; in SQL Server, options shown
		/// as advanced by sp_configure can only be changed once this option is set to 1.
		/// </summary>
		[ScriptString("show advanced options")]
		show_advanced_options,

		[ScriptString("SMO and DMO XPs"), AdvancedElement, DatabaseVersions("9.0")]
		SMO_and_DMO_XPs,

		[ScriptString("SQL Mail XPs"), AdvancedElement, DatabaseVersions("9.0")]
		SQL_Mail_XPs,

		[ScriptString("transform noise words"), DatabaseVersions("9.0"), AdvancedElement]
		transform_noise_words,

		[ScriptString("two digit year cutoff"), AdvancedElement]
		two_digit_year_cutoff,

		[ScriptString("user connections"), AdvancedElement]
		user_connections,
		[ScriptString("User Instance Timeout"), AdvancedElement]
		User_Instance_Timeout,

		[ScriptString("user options")]
		user_options,

		[ScriptString("Web Assistant Procedures"), DatabaseVersions("9.0"), AdvancedElement]
		Web_Assistant_Procedures,

		[ScriptString("xp_cmdshell"), DatabaseVersions("9.0"), AdvancedElement]
		xp_cmdshell,

		[ScriptString("filestream access level"), DatabaseVersions("10.0"), AdvancedElement]
		filestream_access_level,

		/// <summary>
		/// The only member marked DatabaseVersions("11.0"); because it is last, appending a member
		/// after it leaves every earlier value unchanged.
		/// </summary>
		[ScriptString("contained database authentication"), DatabaseVersions("11.0")]
		contained_database_authentication
	}
}
