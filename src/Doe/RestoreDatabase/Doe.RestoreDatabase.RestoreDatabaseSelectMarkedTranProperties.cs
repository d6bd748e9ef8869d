#region

using System;
using System.Collections.Generic;

#endregion

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
	/// <summary>
	/// The properties which will be used during restore process
	/// if the restore is going to use transaction logs
	/// </summary>
	/// <returns>
	/// Nothing
	/// </returns>
	/// <remarks>
	/// None.
	/// </remarks>
	public sealed class RestoreDatabaseSelectMarkedTranProperties
	{
		#region private fields

		/// <summary>
		/// Field store information whether to include in restore using transaction logs
		/// </summary>
		/// <remarks>
		/// None.
		/// </remarks>
		private Boolean _include;

		/// <summary>
		/// Field store path to transaction logs, which was selected by user
		/// </summary>
		/// <remarks>
		/// None.
		/// </remarks>
		private List<RestoreDatabaseTransactionProperties> _listTransactions;


		#endregion

		
		#region constructors
		
		/// <summary>
		/// Standart constructor
		/// </summary>
		/// <returns>
		/// void
		/// </returns>
		/// <remarks>
		/// None.
		/// </remarks>
		public RestoreDatabaseSelectMarkedTranProperties(RestoreDatabaseSourceProperties _source)
		{
            // Shares the source's list instance, so adding or removing items through
            // ListTransactions also changes the source. A null source throws here.
            _listTransactions = _source.ListMarkTransactions;

		}

		#endregion




		#region public properties

		/// <summary>
		/// path to files which will be added to resoring process
		/// </summary>
		/// <returns>
		/// <returns>path to files</returns>
		/// </returns>
		/// <remarks>
		/// None.
		/// </remarks>
		public List<RestoreDatabaseTransactionProperties> ListTransactions
		{
			get
			{
				return _listTransactions;
			}

			set
			{
				_listTransactions = value;
			}
		}

		/// <summary>
		/// Information whettwer to retore database using transaction logs
		/// </summary>
		/// <returns>
		/// <returns>true if should be restored using transaction logs</returns>
		/// </returns>
		/// <remarks>
		/// None.
		/// </remarks>
		public Boolean Include
		{
			get
			{
				// Defaults to false until it is set.
				return _include;
			}

			set
			{
				_include = value;
			}
		}

		#endregion
	}
}
