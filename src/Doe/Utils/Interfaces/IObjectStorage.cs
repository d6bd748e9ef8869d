/*
 * Exposes an object's storage settings for editing: the partition flag and column, filegroup and
 * partition-scheme names for regular and filestream data, a text filegroup, and compression lists,
 * both general and per partition. The read-only members report what the object permits, whether it
 * was partitioned originally, and its row count.
 */
using System.Collections.Generic;

using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Storage;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IObjectStorage
	{
		bool IsPartitioned
		{
			get; set;
		}

		bool IsFilestreamObject
		{
			get;
		}

		string PartitionColumn
		{
			get; set;
		}

		string StorageFG
		{
			get; set;
		}

		string StorageFGTxt
		{
			get; set;
		}

		string StorageFGFilestream
		{
			get; set;
		}

		string StoragePS
		{
			get; set;
		}

		string StoragePSFilestream
		{
			get; set;
		}

		bool AllowFGTxt
		{
			get;
		}

		bool IsPartitionedEditable
		{
			get;
		}

		bool OriginalObjectIsPartitioned
		{
			get;
		}

		List<PartitionCompressionRecord> Compression
		{
			get; set;
		}

		List<PartitionCompressionRecord> CompressionByPartitions
		{
			get; set;
		}

		long TotalRows
		{
			get;
		}
	}
}
