/*
 * Supplies a property-grid drop-down calendar that only allows today or later. EditValue builds a
 * DateTimeUI bounded from today's date to DateTime.MaxValue, seeds it with Start, and waits in
 * DropDownControl until the calendar closes the drop-down. A date selection or Return stores the
 * calendar's SelectionStart and closes it. EditValue then reads Value, which is still the incoming
 * value if nothing was picked, and End clears the control's references.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
  /// <summary>
  /// Drop-down date editor that does not allow dates before today.
  /// </summary>
  [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
  public class DateEditorEx : UITypeEditor
  {
    private DateTimeUI dateTimeControl;

    public DateEditorEx()
    {
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (provider != null)
      {
        IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (editorService == null)
        {
          return value;
        }

        // The minimum is today at midnight, so the time part of now does not block picking today.
        dateTimeControl = new DateTimeUI(DateTime.Now.Date, DateTime.MaxValue);
        dateTimeControl.Start(editorService, value);
        editorService.DropDownControl(dateTimeControl);
        // Read before End, because End resets the stored value to null.
        value = dateTimeControl.Value;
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

    private class DateTimeUI : Control
    {
      private IWindowsFormsEditorService edSvc;
      private object value;
      private MonthCalendar monthCalendar = new DateTimeMonthCalendar();

      public DateTimeUI()
      {
        InitializeComponent();
        // Sizing to one month makes the drop-down show a single month.
        Size = monthCalendar.SingleMonthSize;
      }

      public DateTimeUI(DateTime minDate, DateTime maxDate)
        : this()
      {
        monthCalendar.MinDate = minDate;
        monthCalendar.MaxDate = maxDate;
      }

      public object Value
      {
        get { return value; }
      }

      public void Start(IWindowsFormsEditorService edSvc, object value)
      {
        this.edSvc = edSvc;
        this.value = value;
        if (value != null)
        {
          DateTime date = (DateTime)value;
          // SetDate rejects dates below MinDate, so an earlier stored date is shown as today;
          // Value itself keeps the old date until a pick is made.
          monthCalendar.SetDate(date < monthCalendar.MinDate ? monthCalendar.MinDate : date);
        }
      }

      public void End()
      {
        edSvc = null;
        value = null;
      }

      private void InitializeComponent()
      {
        monthCalendar.Dock = DockStyle.Fill;
        monthCalendar.DateSelected += new DateRangeEventHandler(OnDateSelected);
        monthCalendar.KeyDown += new KeyEventHandler(MonthCalKeyDown);
        monthCalendar.Resize += new EventHandler(MonthCalResize);
        Controls.Add(monthCalendar);
      }

      private void MonthCalKeyDown(object sender, KeyEventArgs e)
      {
        if (e.KeyCode == Keys.Return)
        {
          // Return confirms the highlighted date the same way a click does; the null event args
          // are not read.
          OnDateSelected(sender, null);
        }
      }

      private void MonthCalResize(object sender, EventArgs e)
      {
        Size = monthCalendar.SingleMonthSize;
      }

      private void OnDateSelected(object sender, DateRangeEventArgs e)
      {
        value = monthCalendar.SelectionStart;
        // Closing the drop-down hands control back to DropDownControl in EditValue.
        edSvc.CloseDropDown();
      }

      protected override void OnGotFocus(EventArgs e)
      {
        base.OnGotFocus(e);
        // Forwards focus to the calendar so that keys such as Return reach it.
        monthCalendar.Focus();
      }

      private class DateTimeMonthCalendar : MonthCalendar
      {
        public DateTimeMonthCalendar()
        {
        }

        protected override bool IsInputKey(Keys keyData)
        {
          // Return counts as an input key, so the calendar receives it in KeyDown instead of the
          // form treating it as a dialog key.
          return keyData == Keys.Return || base.IsInputKey(keyData);
        }
      }
    }
  }
}
