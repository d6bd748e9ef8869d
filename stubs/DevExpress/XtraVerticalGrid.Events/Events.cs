// Stand-in for DevExpress.XtraVerticalGrid.Events: event args of the vertical grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid.Events
{
	/// <summary>Asks for (IsGetData) or hands over (IsSetData) the value of an unbound cell.</summary>
	public class CustomDataEventArgs : EventArgs
	{
		public CustomDataEventArgs(BaseRow row, RowProperties rowProperties, int listSourceRowIndex, object value, bool isGetData)
		{ Row = row; RowProperties = rowProperties; ListSourceRowIndex = listSourceRowIndex; Value = value; IsGetData = isGetData; }
		public BaseRow Row { get; }
		public RowProperties RowProperties { get; }
		public int ListSourceRowIndex { get; }
		public object Value { get; set; }
		public bool IsGetData { get; }
		public bool IsSetData { get { return !IsGetData; } }
	}
	public delegate void CustomDataEventHandler(object sender, CustomDataEventArgs e);
	/// <summary>Paint arguments of the separator between cells of a multi-editor row.</summary>
	public class CustomDrawSeparatorEventArgs : EventArgs
	{
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawSeparatorEventHandler(object sender, CustomDrawSeparatorEventArgs e);
}
