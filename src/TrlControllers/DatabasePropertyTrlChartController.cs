/*
 * Feeds a chart with the space figures of a DatabasePropertiesTrl. The title and the values are
 * produced only once the trl reports a filled table. A non-Azure database shows the total size and
 * five slices, while Azure shows a capacity percentage and unused and data slices.
 */
using System;
using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using DevExpress.XtraCharts;

namespace Quest.Toad.SqlServer.TrlControllers
{
  public class DatabasePropertyTrlChartController : TrlChartController
  {
    private DatabasePropertiesTrl propertyTrl = null;

    public DatabasePropertyTrlChartController(DatabasePropertiesTrl trl) : base()
    {
      this.propertyTrl = trl;
    }

    protected override String GetTitle()
    {
      // Only the success of the lookup matters here. Without filled data, the title is empty.
      if (((BaseSqlTrl)this.propertyTrl).TryGetFastTableFilled(out FastTable filled))
      {
        if (this.propertyTrl.IsAzure == false)
        {
          // TotalSize is scaled by 1024 × 1024 before formatting, so 5 becomes 5,242,880.
          return Global.GetString(typeof(DatabasePropertyTrlChartController), "Total space: ") +
                 DoeUtils.IntToStringWithKB_MB_GB(1024d * 1024d * (double)this.propertyTrl.TotalSize);
        }
        else
        {
          // A negative capacity shows as "Unknown", and 37 shows as "37 %".
          string capacityStr = this.propertyTrl.Capacity < 0 ? "Unknown" : this.propertyTrl.Capacity.ToString() + " %";
          return Global.GetString(typeof(DatabasePropertyTrlChartController), "Capacity: ") + capacityStr;
        }
      }
      return String.Empty;
    }

    protected override String GetShowLegendText(Series series)
    {
      // The legend shows only the first value of the series' first point, with the same 1024 ×
      // 1024 scaling as the title.
      return series.Name + ": " + DoeUtils.IntToStringWithKB_MB_GB(1024d * 1024d * series.Points[0].Values[0]);
    }

    protected override void FillValues()
    {
      // Without filled data, no values are added and the chart stays empty.
      if (((BaseSqlTrl)this.propertyTrl).TryGetFastTableFilled(out FastTable filled))
      {
        if (this.propertyTrl.IsAzure == false)
        {
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Unallocated"), this.propertyTrl.UnallocatedSpace);
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Log"), this.propertyTrl.LogSpace);
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Indexes"), this.propertyTrl.IndexesSpace);
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Data"), this.propertyTrl.DataSpace);
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Unused"), this.propertyTrl.UnusageSpace);
        }
        else
        {
          // The Azure size is multiplied by 1024 before TotalSize is subtracted, then rounded to 2
          // places. A size of 2 with TotalSize 500.5 gives 2048 − 500.5 = 1547.5.
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Unused"), Math.Round(this.propertyTrl.DBSizeAzure * 1024d - this.propertyTrl.TotalSize, 2));
          // A negative TotalSize is shown as 0.
          this.AddValue(Global.GetString(typeof(DatabasePropertyTrlChartController), "Data"), this.propertyTrl.TotalSize < 0 ? 0 : this.propertyTrl.TotalSize);
        }
      }
    }
  }
}
