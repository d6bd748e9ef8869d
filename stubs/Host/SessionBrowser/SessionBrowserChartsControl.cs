// Stand-in for the host IDE's session browser charts: up to four chart panels, each showing a chart chosen from a list over the session data.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

namespace Quest.Toad.SessionBrowser
{
	/// <summary>A chart panel: a list of chart definitions and the chart of the chosen one over a data table.</summary>
	public class ChartComboControl : UserControl
	{
		private readonly ComboBox _combo = new ComboBox();
		private readonly DevExpress.XtraCharts.ChartControl _chart = new DevExpress.XtraCharts.ChartControl();
		private DataTable _data;

		public ChartComboControl()
		{
			_combo.Dock = DockStyle.Top;
			_combo.DropDownStyle = ComboBoxStyle.DropDownList;
			_chart.Dock = DockStyle.Fill;
			Controls.Add(_chart);
			Controls.Add(_combo);
			_combo.SelectedIndexChanged += delegate { ShowChart(); };
		}

		public void AddChartData(object chartData)
		{
			_combo.Items.Add(chartData);
		}

		public void SelectByIndex(int index)
		{
			if (index >= 0 && index < _combo.Items.Count) _combo.SelectedIndex = index;
		}

		/// <summary>The data the charts are drawn from.</summary>
		public void SetChartDataSource(DataTable data)
		{
			_data = data;
			ShowChart();
		}

		/// <summary>
		/// Draws the chosen chart over the data: its title, and a point per row for each series of its layout (argument and
		/// value by the layout's data members), the largest values first and the top count only when the layout says so.
		/// </summary>
		private void ShowChart()
		{
			_chart.DataSource = _data;
			_chart.Series.Clear();
			_chart.Titles.Clear();
			object chosen = _combo.SelectedItem;
			string xml = chosen == null ? null : chosen.GetType().GetProperty("ChartXml").GetValue(chosen, null) as string;
			if (string.IsNullOrEmpty(xml)) return;
			XElement chart = XElement.Parse(xml).Element("Chart");
			foreach (XElement title in chart.Elements("Titles").Elements()) _chart.Titles.Add(new DevExpress.XtraCharts.ChartTitle { Text = (string)title.Attribute("Text") });
			foreach (XElement item in chart.Elements("SeriesSerializable").Elements())
			{
				DevExpress.XtraCharts.Series series = new DevExpress.XtraCharts.Series { Name = (string)item.Attribute("Name") };
				string argument = (string)item.Attribute("ArgumentDataMember"), value = (string)item.Attribute("ValueDataMembersSerializable");
				if (_data != null && _data.Columns.Contains(argument) && _data.Columns.Contains(value))
				{
					IEnumerable<DataRow> rows = _data.Rows.Cast<DataRow>().Where(r => !(r[value] is DBNull));
					if ((string)item.Attribute("SeriesPointsSorting") == "Descending") rows = rows.OrderByDescending(r => Convert.ToDouble(r[value]));
					XElement topN = item.Element("TopNOptions");
					if (topN != null && (string)topN.Attribute("Enabled") == "true") rows = rows.Take((int?)topN.Attribute("Count") ?? 5);
					foreach (DataRow row in rows) series.Points.Add(new DevExpress.XtraCharts.SeriesPoint(Convert.ToString(row[argument]), Convert.ToDouble(row[value])));
				}
				_chart.Series.Add(series);
			}
			_chart.Invalidate();
		}
	}

	/// <summary>Lays out the chart panels.</summary>
	public class ChartsLayout
	{
		private readonly TableLayoutPanel _panel;

		internal ChartsLayout(TableLayoutPanel panel)
		{
			_panel = panel;
		}

		/// <summary>Gives the visible panels equal shares of the space.</summary>
		public void BestFit()
		{
			int visible = 0;
			foreach (Control control in _panel.Controls) if (control.Visible) visible++;
			_panel.ColumnStyles.Clear();
			_panel.ColumnCount = Math.Max(visible, 1);
			for (int i = 0; i < _panel.ColumnCount; i++) _panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / _panel.ColumnCount));
		}
	}

	/// <summary>The session browser's chart panels.</summary>
	public class SessionBrowserChartsControl : UserControl
	{
		private readonly TableLayoutPanel _panel = new TableLayoutPanel();
		private readonly ChartComboControl[] _combos = new ChartComboControl[4];
		private readonly ChartsLayout _layout;

		public SessionBrowserChartsControl()
		{
			_panel.Dock = DockStyle.Fill;
			_panel.RowCount = 1;
			for (int i = 0; i < _combos.Length; i++)
			{
				_combos[i] = new ChartComboControl();
				_combos[i].Dock = DockStyle.Fill;
				_panel.Controls.Add(_combos[i]);
			}
			_layout = new ChartsLayout(_panel);
			_layout.BestFit();
			Controls.Add(_panel);
		}

		public ChartComboControl ChartCombo1 { get { return _combos[0]; } }
		public ChartComboControl ChartCombo2 { get { return _combos[1]; } }
		public ChartComboControl ChartCombo3 { get { return _combos[2]; } }
		public ChartComboControl ChartCombo4 { get { return _combos[3]; } }

		public ChartsLayout LayoutControl
		{
			get { return _layout; }
		}

		/// <summary>Offers the chart definition in every panel.</summary>
		public void AddChartData<TSection>(Quest.Toad.Controls.Charts.ChartData<TSection> chartData)
		{
			foreach (ChartComboControl combo in _combos) combo.AddChartData(chartData);
		}

		public void HideChart3()
		{
			_combos[2].Visible = false;
		}

		public void HideChart4()
		{
			_combos[3].Visible = false;
		}
	}
}
