/*
 * One row of compression estimates for an index partition: current and estimated sizes, their
 * sample sizes, and the compression type. As a struct, assigning it copies every field.
 */
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Storage
{
    public struct TrlEstimateCompressionRecord
    {
        public string IndexName;
        public int PartitionNumber;
        public long CurrentSize;
        public long EstimatedSize;
        public long CurrentSizeSample;
        public long EstimatedSizeSample;
        public EnumCompression CompressionType;
    }
}
