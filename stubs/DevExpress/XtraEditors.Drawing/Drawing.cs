// Stand-in for DevExpress.XtraEditors.Drawing: the painters named when editors are registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Drawing
{
	/// <summary>Paints an editor from its view info.</summary>
	public class BaseEditPainter { }
	public class ImageComboBoxEditPainter : BaseEditPainter { }
}
