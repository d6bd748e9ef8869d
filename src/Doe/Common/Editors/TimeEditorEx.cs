/*
 * Edits a time of day through a spin-style DateTimePicker shown as a property-grid drop-down. It
 * returns the time as a string in a 12- or 24-hour format chosen from the current culture. The
 * picker and the editor service are fields, so they carry over between edits.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
  /// <summary>
  /// Drop-down editor for a time of day.
  /// </summary>
  public class TimeEditorEx : UITypeEditor
  {
    private IWindowsFormsEditorService editorService;
    private DateTimePicker picker = new DateTimePicker();

    public TimeEditorEx()
    {
      picker.Format = DateTimePickerFormat.Custom;
      picker.CustomFormat = GetTimeFormat(CultureInfo.CurrentCulture);
      picker.Value = DateTime.Now;
      picker.ShowUpDown = true;
    }

    /// <summary>
    /// Returns a 12-hour format for cultures with an AM designator, otherwise a 24-hour format.
    /// </summary>
    public static string GetTimeFormat(CultureInfo c)
    {
      string format;
      // Example: with AMDesignator "AM", 14:05:09 is written as "02:05:09 PM"; with an empty
      // designator it stays "14:05:09".
      if (c.DateTimeFormat.AMDesignator != string.Empty)
      {
        format = "hh:mm:ss tt";
      }
      else
      {
        format = "HH:mm:ss";
      }
      return format;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (provider != null)
      {
        // When provider is null, the service found on an earlier call is used again.
        editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      }

      if (editorService != null)
      {
        if (value != null)
        {
          // A null value leaves the picker at its last value.
          picker.Value = DateTime.Parse(value.ToString());
        }
        editorService.DropDownControl(picker);
        // In this branch the result becomes a formatted string, whatever type came in.
        value = picker.Value.ToString(picker.CustomFormat);
      }
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }
  }
}
