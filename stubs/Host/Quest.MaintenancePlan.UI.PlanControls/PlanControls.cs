// Stand-in for the maker's maintenance plan library: the plan editor control and the splash shown while a plan loads.
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.MaintenancePlan.Interfaces.Edit;

namespace Quest.MaintenancePlan.UI.PlanControls
{
	public static class PlanEditor
	{
		/// <summary>A new editor for plans of servers from 2005 on.</summary>
		public static PlanControl CreateEditor2005()
		{
			return new PlanControl();
		}
	}

	/// <summary>Shows a plan's name, description and subplans; edits go straight to the plan.</summary>
	public class PlanControl : UserControl
	{
		private readonly TextBox _name = new TextBox();
		private readonly TextBox _description = new TextBox();
		private readonly ListBox _subplans = new ListBox();
		private IPlanEdit2005 _plan;

		public PlanControl()
		{
			TableLayoutPanel layout = new TableLayoutPanel();
			layout.Dock = DockStyle.Fill;
			layout.ColumnCount = 2;
			layout.RowCount = 3;
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 60f));
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

			_name.Dock = DockStyle.Fill;
			_description.Dock = DockStyle.Fill;
			_description.Multiline = true;
			_subplans.Dock = DockStyle.Fill;
			_subplans.IntegralHeight = false;

			layout.Controls.Add(NewLabel("Name:"), 0, 0);
			layout.Controls.Add(_name, 1, 0);
			layout.Controls.Add(NewLabel("Description:"), 0, 1);
			layout.Controls.Add(_description, 1, 1);
			layout.Controls.Add(NewLabel("Subplans:"), 0, 2);
			layout.Controls.Add(_subplans, 1, 2);
			Controls.Add(layout);

			_name.TextChanged += delegate { if (_plan != null) _plan.Name = _name.Text; };
			_description.TextChanged += delegate { if (_plan != null) _plan.Description = _description.Text; };
		}

		/// <summary>The plan shown.</summary>
		public IPlanEdit2005 Plan
		{
			get { return _plan; }
		}

		public void OpenPlan(IPlanEdit2005 plan)
		{
			_plan = null;
			_name.Text = plan == null ? string.Empty : plan.Name;
			_description.Text = plan == null ? string.Empty : plan.Description;
			_subplans.Items.Clear();
			if (plan != null)
				_subplans.Items.AddRange(plan.SubplanNames);
			_plan = plan;
		}

		private static Label NewLabel(string text)
		{
			return new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 3) };
		}
	}

	/// <summary>A "loading" panel whose progress bar moves one step each time ExecStep is called.</summary>
	public class MaintenancePlanSplashScreenControl : UserControl
	{
		private readonly Label _label = new Label();
		private readonly ProgressBar _progress = new ProgressBar();

		public MaintenancePlanSplashScreenControl()
		{
			_label.Dock = DockStyle.Top;
			_label.TextAlign = ContentAlignment.MiddleCenter;
			_label.Height = 40;
			_progress.Dock = DockStyle.Top;
			_progress.Minimum = 0;
			_progress.Maximum = 20;
			Controls.Add(_progress);
			Controls.Add(_label);
		}

		public void InitSplashScreen()
		{
			_label.Text = "Loading the maintenance plan...";
			_progress.Value = 0;
		}

		public void ExecStep()
		{
			_progress.Value = _progress.Value >= _progress.Maximum ? 0 : _progress.Value + 1;
		}
	}
}
