/*
 * Sets up the SQL Server activity monitor's charts and counters on top of the shared
 * PerformanceController. GetPerformanceData gives the base controller a PerformanceMonitorData
 * over the open connection. InitCharts creates five charts by key: "cpu", "batch", "io",
 * "sessions" and "waits". Each CreateCounter call then attaches a counter to one of those keys. A
 * counter's id is its EnumActivityCounterType name, and its label and category are the globalized
 * names of that enum value and of a visible-category enum.
 */
using System.Drawing;
using Quest.Toad.Db;
using Quest.Toad.PerformanceMonitor;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.Activity
{
    public class SqlServerPerformanceController : PerformanceController
    {
        /// <summary>
        /// Hands the base controller a PerformanceMonitorData built over the same connection it was
        /// given, so counters are read from that server.
        /// </summary>
        protected override IPerformanceData GetPerformanceData(IConnection connection)
        {
            return new PerformanceMonitorData(connection);
        }

        protected override void InitCharts()
        {
            // Only the "cpu" chart passes true as the third CreateChart argument; all other charts
            // pass false literally.
            bool autoValue = true;
            // A counter's first argument must match a chart key created by CreateChart, so a new
            // counter needs its chart created by this method under the same string.
            CreateChart("cpu", "", autoValue);
            // CreateCounter arguments in order: chart key, counter id (the enum member name),
            // display name, category name, series color, .NET numeric format string, unit label,
            // two flags, and a decimal factor. CPU and buffer cache hit ratio use "N" and "%", and
            // they differ only in the second flag.
            CreateCounter("cpu", EnumActivityCounterType.CPU.ToString(), EnumActivityCounterType.CPU.GlobalizedName(), EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.CornflowerBlue, "N", "%", false, false, 1m);
            CreateCounter("cpu", EnumActivityCounterType.BufferCacheHitRatio.ToString(), EnumActivityCounterType.BufferCacheHitRatio.GlobalizedName(), EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.ForestGreen, "N", "%", false, true, 1m);
            CreateChart("batch", "", false);

            // Throughput counters use two-decimal formatting ("N2"). Page splits, compilations,
            // recompilations, lazy writes and checkpoint pages set the first flag, and batch
            // requests leaves it false.
            CreateCounter("batch", EnumActivityCounterType.BatchRequests.ToString(), EnumActivityCounterType.BatchRequests.GlobalizedName(),EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.MediumPurple, "N2", "req/s", false, false, 1m);
            CreateCounter("batch", EnumActivityCounterType.PageSplits.ToString(), EnumActivityCounterType.PageSplits.GlobalizedName(),EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.FromArgb(255, 241, 14, 46), "N2", "req/s", true, false, 1m);
            CreateCounter("batch", EnumActivityCounterType.Compilations.ToString(), EnumActivityCounterType.Compilations.GlobalizedName(), EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.FromArgb(255, 102, 219, 125), "N2", "req/s", true, false, 1m);
            CreateCounter("batch", EnumActivityCounterType.Recompilations.ToString(), EnumActivityCounterType.Recompilations.GlobalizedName(), EnumPerformanceCounterVisibleCategory.CPU.GlobalizedName(), Color.FromArgb(255, 143, 164, 71), "N2", "req/s", true, false, 1m);
            // Lazy writes and checkpoint pages are filed under the Memory category but drawn on
            // the "batch" chart, so the category argument is independent of the chart key.
            CreateCounter("batch", EnumActivityCounterType.LazyWritesPerSec.ToString(), EnumActivityCounterType.LazyWritesPerSec.GlobalizedName(), EnumPerformanceCounterVisibleCategory.Memory.GlobalizedName(), Color.FromArgb(255, 23, 98, 39), "N2", "req/s" ,true, false, 1m);
            CreateCounter("batch", EnumActivityCounterType.CheckpointPagesPerSec.ToString(), EnumActivityCounterType.CheckpointPagesPerSec.GlobalizedName(), EnumPerformanceCounterVisibleCategory.Memory.GlobalizedName(), Color.FromArgb(255, 71, 164, 78), "N2", "req/s", true, false, 1m);

            // The I/O chart holds write and read throughput in "Mb/s", and both set the first
            // flag.
            CreateChart("io", "", false);
            CreateCounter("io", EnumActivityCounterType.IOWrite.ToString(), EnumActivityCounterType.IOWrite.GlobalizedName(),EnumPerformanceCounterVisibleCategory.IO.GlobalizedName(), Color.DarkSeaGreen, "N2", "Mb/s", true, false, 1m);
            CreateCounter("io", EnumActivityCounterType.IORead.ToString(), EnumActivityCounterType.IORead.GlobalizedName(),EnumPerformanceCounterVisibleCategory.IO.GlobalizedName(), Color.FromArgb(203, 247, 203), "N2", "Mb/s", true, false, 1m);

            // Session counts use "N0", so they render as whole numbers.
            CreateChart("sessions", "", false);
            CreateCounter("sessions", EnumActivityCounterType.SessionsSystem.ToString(), EnumActivityCounterType.SessionsSystem.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Sessions.GlobalizedName(), Color.FromArgb(255, 102, 0), "N0", "count", false, false, 1m);
            CreateCounter("sessions", EnumActivityCounterType.SessionsUser.ToString(), EnumActivityCounterType.SessionsUser.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Sessions.GlobalizedName(), Color.FromArgb(255, 204, 0), "N0", "count", false, false, 1m);
            CreateCounter("sessions", EnumActivityCounterType.ProcessesBlocked.ToString(), EnumActivityCounterType.ProcessesBlocked.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Sessions.GlobalizedName(), Color.FromArgb(245, 255, 0), "N0", "count", false, false, 1m);

            CreateChart("waits", "", false);
            CreateCounter("waits", EnumActivityCounterType.WaitsTasks.ToString(), EnumActivityCounterType.WaitsTasks.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Waits.GlobalizedName(), Color.Pink, "N2", "ms", false, false, 1m);
            // Page life expectancy is the only counter whose factor is not 1m. It sits on the
            // "waits" chart while its category is Memory.
            CreateCounter("waits", EnumActivityCounterType.PageLifeExpectancy.ToString(), EnumActivityCounterType.PageLifeExpectancy.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Memory.GlobalizedName(), Color.Firebrick, "N2", "s", false, false, 0.001m);
            CreateCounter("waits", EnumActivityCounterType.ParallelismWaits.ToString(), EnumActivityCounterType.ParallelismWaits.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Waits.GlobalizedName(), Color.FromArgb(255, 187, 112, 53), "N2", "ms", false, false, 1m);
            CreateCounter("waits", EnumActivityCounterType.NetworkIOWaits.ToString(), EnumActivityCounterType.NetworkIOWaits.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Waits.GlobalizedName(), Color.FromArgb(255, 168, 148, 133), "N2", "ms", false, false, 1m);
            CreateCounter("waits", EnumActivityCounterType.BufferIOWaits.ToString(), EnumActivityCounterType.BufferIOWaits.GlobalizedName(),EnumPerformanceCounterVisibleCategory.Waits.GlobalizedName(), Color.FromArgb(255, 178, 173, 169), "N2", "ms", false, false, 1m);
        }
    }
}
