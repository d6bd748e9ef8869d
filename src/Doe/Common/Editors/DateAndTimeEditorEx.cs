/*
 * Provides a property-grid drop-down for editing a date with a time of day. EditValue parses the
 * incoming value, builds a fresh DateAndTimeUI whose lower bound is one hundred years before now,
 * seeds it through Start, and waits in DropDownControl until the drop-down closes. The nested
 * control records whether the user confirmed with Return, the OK button or a double click on the
 * calendar, or cancelled. Only a confirmed result replaces the value, and End then clears the
 * control's references.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quest.Toad.Grid;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
  /// <summary>
  /// Drop-down editor for a date with a time of day.
  /// </summary>
  public class DateAndTimeEditorEx : UITypeEditor
  {
    /// <summary>
    /// Holds the control of the latest edit; each EditValue call replaces it with a new one.
    /// </summary>
    private DateAndTimeUI dateTimeControl;

    public DateAndTimeEditorEx()
    {
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (provider != null)
      {
        IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (editorService == null)
        {
          // Without the editor service no drop-down can be shown, so the value comes back
          // unchanged.
          return value;
        }

        DateTime current = DateTime.Now;
        if (value != null)
        {
          // Parsing goes through the value's string form, so any object whose ToString yields a
          // parseable date is accepted; a null value leaves the current time as the starting
          // point.
          current = DateTime.Parse(value.ToString());
        }

        dateTimeControl = new DateAndTimeUI();
        dateTimeControl.MinDate = DateTime.Now.AddYears(-100);
        // A starting date older than MinDate falls back to now; e.g. a value from 1900 is earlier
        // than today minus 100 years, so the control opens at the current time instead.
        if (current < dateTimeControl.MinDate)
        {
          dateTimeControl.Start(editorService, DateTime.Now);
        }
        else
        {
          dateTimeControl.Start(editorService, value);
        }

        editorService.DropDownControl(dateTimeControl);
        // Results starts as Cancel, so closing the drop-down without Return, OK or a double click
        // keeps the original value.
        if (dateTimeControl.Results == DialogResult.OK)
        {
          value = dateTimeControl.EditValue;
        }
        dateTimeControl.End();
      }
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    public override bool IsDropDownResizable
    {
      get { return false; }
    }

    private class DateAndTimeUI : DateTimeEditControl
    {
      private IWindowsFormsEditorService edSvc;
      private object value;
      private int lastClickTick;
      private Point lastClickLocation;
      private DialogResult _result = DialogResult.Cancel;

      public DateAndTimeUI()
      {
        monthCalendar.Resize += new EventHandler(monthCalendar_Resize);
        KeyDown += new KeyEventHandler(DateAndTimeUI_KeyDown);
        monthCalendar.MouseDown += new MouseEventHandler(monthCalendar_MouseDown);
        // Sets the last click one full double-click interval back, so a first click made any time
        // later falls outside the window.
        lastClickTick = Environment.TickCount - SystemInformation.DoubleClickTime;
      }

      public DateTime MinDate
      {
        get { return monthCalendar.MinDate; }
        set { monthCalendar.MinDate = value; }
      }

      public DialogResult Results
      {
        get { return _result; }
      }

      public void Start(IWindowsFormsEditorService edSvc, object value)
      {
        this.edSvc = edSvc;
        this.value = value;
        if (value != null)
        {
          EditValue = (DateTime)value;
        }
      }

      public void End()
      {
        edSvc = null;
        value = null;
      }

      private void monthCalendar_MouseDown(object sender, MouseEventArgs e)
      {
        int tick = Environment.TickCount;
        // Two presses count as a double click only when they fall within the system double-click
        // time and on exactly the same pixel; e.g. with 500 ms, presses 300 ms apart at (40,60)
        // confirm, but presses at (40,60) and (41,60) do not.
        if (tick - lastClickTick <= SystemInformation.DoubleClickTime && lastClickLocation == e.Location)
        {
          // a double click on the same spot confirms the selection
          lastClickLocation = Point.Empty;
          btnOk_Click(this, EventArgs.Empty);
          return;
        }
        // Otherwise this press becomes the first half of a possible double click.
        lastClickLocation = e.Location;
        lastClickTick = tick;
      }

      private void DateAndTimeUI_KeyDown(object sender, KeyEventArgs e)
      {
        if (e.KeyCode == Keys.Return)
        {
          _result = DialogResult.OK;
        }
      }

      private void monthCalendar_Resize(object sender, EventArgs e)
      {
        // Keeps the drop-down exactly one calendar month wide whenever the calendar resizes.
        Width = monthCalendar.SingleMonthSize.Width;
      }

      protected override void monthCalendar_or_timeEdit_KeyDown(object sender, KeyEventArgs e)
      {
        // The base handling runs first; Return then marks the result as OK.
        base.monthCalendar_or_timeEdit_KeyDown(sender, e);
        if (e.KeyCode == Keys.Return)
        {
          _result = DialogResult.OK;
        }
      }

      protected override void btnCancel_Click(object sender, EventArgs e)
      {
        base.btnCancel_Click(sender, e);
        _result = DialogResult.Cancel;
      }

      protected override void btnOk_Click(object sender, EventArgs e)
      {
        base.btnOk_Click(sender, e);
        _result = DialogResult.OK;
      }
    }
  }
}
