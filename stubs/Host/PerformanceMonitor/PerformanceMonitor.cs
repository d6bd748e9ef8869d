// Stand-in for the host IDE's performance monitor: live line charts of server counters fed by a plug-in's data source.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.PerformanceMonitor
{
	/// <summary>A source of counter values: raises NewDataPoint (time, value per counter key) every IntervalTime ms once resumed.</summary>
	public interface IPerformanceData : IDisposable
	{
		event Action<DateTime, Dictionary<string, double>> NewDataPoint;
		void PrepareGetData();
		void Pause();
		void Resume();
		int IntervalTime { get; set; }
	}

	/// <summary>A Trl that opens the performance monitor.</summary>
	public interface IPerformanceMonitorTrl
	{
		PerformanceController GetPermormanceMonitorController();
	}

	/// <summary>A chart of the monitor.</summary>
	public class PerformanceChart
	{
		public PerformanceChart(string id, string title, bool autoValue)
		{
			Id = id;
			Title = title;
			AutoValue = autoValue;
			Counters = new List<PerformanceCounter>();
		}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public bool AutoValue { get; private set; }
		public List<PerformanceCounter> Counters { get; private set; }
	}

	/// <summary>A counter drawn on a chart, with the values received.</summary>
	public class PerformanceCounter
	{
		public PerformanceCounter(string key, string name, string category, Color color, string format, string unit, bool hidden, bool secondaryAxis, decimal scale)
		{
			Key = key;
			Name = name;
			Category = category;
			Color = color;
			Format = format;
			Unit = unit;
			Hidden = hidden;
			SecondaryAxis = secondaryAxis;
			Scale = scale;
			Values = new List<KeyValuePair<DateTime, double>>();
		}

		public string Key { get; private set; }
		public string Name { get; private set; }
		public string Category { get; private set; }
		public Color Color { get; private set; }
		public string Format { get; private set; }
		public string Unit { get; private set; }
		public bool Hidden { get; private set; }
		public bool SecondaryAxis { get; private set; }
		public decimal Scale { get; private set; }
		public List<KeyValuePair<DateTime, double>> Values { get; private set; }
	}

	/// <summary>Defines a database type's charts and counters, and where their values come from.</summary>
	public abstract class PerformanceController
	{
		private readonly List<PerformanceChart> _charts = new List<PerformanceChart>();

		/// <summary>The values kept per counter.</summary>
		public int MaxPoints { get; set; }

		protected PerformanceController()
		{
			MaxPoints = 120;
		}

		public IList<PerformanceChart> Charts
		{
			get { return _charts; }
		}

		protected abstract IPerformanceData GetPerformanceData(IConnection connection);

		protected abstract void InitCharts();

		protected void CreateChart(string id, string title, bool autoValue)
		{
			_charts.Add(new PerformanceChart(id, title, autoValue));
		}

		protected void CreateCounter(string chartId, string key, string name, string category, Color color, string format, string unit, bool hidden, bool secondaryAxis, decimal scale)
		{
			PerformanceChart chart = _charts.Find(c => c.Id == chartId);
			if (chart == null) throw new ArgumentException("No chart " + chartId + " was created.", "chartId");
			chart.Counters.Add(new PerformanceCounter(key, name, category, color, format, unit, hidden, secondaryAxis, scale));
		}

		/// <summary>Builds the charts and the data source of the connection.</summary>
		public IPerformanceData Start(IConnection connection)
		{
			_charts.Clear();
			InitCharts();
			IPerformanceData data = GetPerformanceData(connection);
			data.NewDataPoint += OnNewDataPoint;
			return data;
		}

		/// <summary>Raised (on the data source's thread) after values were added.</summary>
		public event EventHandler Updated;

		private void OnNewDataPoint(DateTime time, Dictionary<string, double> values)
		{
			lock (_charts)
			{
				foreach (PerformanceChart chart in _charts)
				{
					foreach (PerformanceCounter counter in chart.Counters)
					{
						double value;
						if (values == null || !values.TryGetValue(counter.Key, out value)) continue;
						counter.Values.Add(new KeyValuePair<DateTime, double>(time, value * (double)counter.Scale));
						if (counter.Values.Count > MaxPoints) counter.Values.RemoveAt(0);
					}
				}
			}
			if (Updated != null) Updated(this, EventArgs.Empty);
		}
	}

	/// <summary>The monitor view of a performance monitor Trl: one line chart per chart of its controller.</summary>
	public class PerformanceControl : UserControl
	{
		private readonly ShowTrl _trl;
		private readonly PerformanceController _controller;
		private IPerformanceData _data;
		private readonly FlowLayoutPanel _panel = new FlowLayoutPanel();

		public PerformanceControl(ShowTrl trl)
		{
			_trl = trl;
			_panel.Dock = DockStyle.Fill;
			_panel.AutoScroll = true;
			Controls.Add(_panel);
			IPerformanceMonitorTrl monitorTrl = trl as IPerformanceMonitorTrl;
			_controller = monitorTrl == null ? null : monitorTrl.GetPermormanceMonitorController();
		}

		public ShowTrl Trl
		{
			get { return _trl; }
		}

		/// <summary>Keeps the counters' settings (which are shown) for the next time the monitor opens.</summary>
		public void SaveCounterProperties()
		{
			if (_controller == null) return;
			foreach (PerformanceChart chart in _controller.Charts)
			{
				foreach (PerformanceCounter counter in chart.Counters)
				{
					s_savedHidden[chart.Id + "." + counter.Key] = counter.Hidden;
				}
			}
		}

		private static readonly Dictionary<string, bool> s_savedHidden = new Dictionary<string, bool>();

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (_controller == null || _data != null || _trl == null) return;
			_data = _controller.Start(_trl.Connection);
			foreach (PerformanceChart chart in _controller.Charts)
			{
				ChartPanel panel = new ChartPanel(chart);
				panel.Size = new Size(360, 180);
				_panel.Controls.Add(panel);
			}
			_controller.Updated += delegate
			{
				if (IsHandleCreated && !IsDisposed) BeginInvoke((MethodInvoker)delegate { foreach (Control c in _panel.Controls) c.Invalidate(); });
			};
			_data.PrepareGetData();
			_data.Resume();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _data != null)
			{
				_data.Pause();
				_data.Dispose();
				_data = null;
			}
			base.Dispose(disposing);
		}

		private sealed class ChartPanel : Control
		{
			private readonly PerformanceChart _chart;

			public ChartPanel(PerformanceChart chart)
			{
				_chart = chart;
				DoubleBuffered = true;
				BackColor = SystemColors.Window;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				Graphics g = e.Graphics;
				Rectangle area = new Rectangle(4, 20, Width - 8, Height - 40);
				g.DrawRectangle(SystemPens.ControlDark, area);
				g.DrawString(_chart.Title ?? _chart.Id, Font, SystemBrushes.WindowText, 4, 2);
				double max = 0;
				foreach (PerformanceCounter counter in _chart.Counters)
				{
					if (counter.Hidden) continue;
					foreach (KeyValuePair<DateTime, double> point in counter.Values.ToArray()) max = Math.Max(max, point.Value);
				}
				if (max <= 0) max = 1;
				int legendX = 4;
				foreach (PerformanceCounter counter in _chart.Counters)
				{
					if (counter.Hidden) continue;
					KeyValuePair<DateTime, double>[] values = counter.Values.ToArray();
					using (Pen pen = new Pen(counter.Color, 2))
					{
						for (int i = 1; i < values.Length; i++)
						{
							float x1 = area.Left + area.Width * (i - 1) / (float)Math.Max(values.Length - 1, 1);
							float x2 = area.Left + area.Width * i / (float)Math.Max(values.Length - 1, 1);
							float y1 = area.Bottom - (float)(values[i - 1].Value / max) * area.Height;
							float y2 = area.Bottom - (float)(values[i].Value / max) * area.Height;
							g.DrawLine(pen, x1, y1, x2, y2);
						}
					}
					string last = values.Length == 0 ? string.Empty : " " + values[values.Length - 1].Value.ToString(counter.Format) + " " + counter.Unit;
					using (Brush brush = new SolidBrush(counter.Color))
					{
						g.DrawString(counter.Name + last, Font, brush, legendX, Height - 18);
					}
					legendX += (int)g.MeasureString(counter.Name + last, Font).Width + 8;
				}
			}
		}
	}
}
