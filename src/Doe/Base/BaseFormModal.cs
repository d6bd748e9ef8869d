/*
 * Shows a modal dialog that starts fully transparent and becomes opaque on the first tick of a 50
 * ms timer started from Shown. When given a parent form, it pins its location to the centre of
 * that form until it is shown. The pin works through shared state: setInitialLocation fills
 * _fixedLocation and sets _onlyFixedLocation, the LocationChanged handler snaps every move back
 * while the flag is set, and Shown clears the flag. It also raises events for Escape and Ctrl+F
 * characters seen during key preview, keeps an Editable flag with an overridable change hook, and
 * sets the window icon from the global image list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Controls;
using Quest.Toad.Gui;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Doe.Base
{
	/// <summary>
	/// Base modal dialog form.
	/// </summary>
	public class BaseFormModal : BaseDialogForm, IEditable
	{
		#region Member Variables

		/// <summary>
		/// Created anew in each Shown and discarded on its first tick, so it fires only once per
		/// showing.
		/// </summary>
		private System.Windows.Forms.Timer _timerForSetOpacity;

		//For fixing Form Location
		private Point _fixedLocation;
		/// <summary>
		/// While true, every LocationChanged moves the form back to _fixedLocation.
		/// </summary>
		private bool _onlyFixedLocation;

		private bool _bEditable = true;

		#endregion

		#region Contructors and
		/// <summary>
		/// Opacity is raised to 1 only by the timer tick that follows Shown, so the form stays
		/// invisible while it is laid out and placed.
		/// </summary>
		public BaseFormModal()
		{
			//For fixing Form Location
			Opacity = 0;
			MinimumSize = new Size(180, 120);
			_fixedLocation = Location;
			LocationChanged += BaseFormModal_LocationChanged;
			Shown += BaseFormModal_Shown;
		}

		/// <summary>
		/// This Form will be shown in the center of the '<see cref="MainForm"/>'
		/// </summary>
		/// <param name="parentForm"></param>
		public BaseFormModal(Control parentForm)
			: this()
		{
			setInitialLocation(parentForm);
		}

		/// <summary>
		/// A main Form on which center will be shown this Form.
		/// </summary>
		public Control MainForm
		{
			set { setInitialLocation(value); }
		}

		private void setInitialLocation(Control parentForm)
		{
			Form mainForm = parentForm as Form;
			// A control that is not a Form is resolved to its containing form; if none is found,
			// nothing is pinned. A null parentForm throws here.
			if (mainForm == null) mainForm = parentForm.FindForm();
			if (mainForm != null)
			{
				_onlyFixedLocation = true;
				// Centring uses this form's current Width and Height, so the size must be final
				// before this call; a later resize does not re-centre.
				_fixedLocation = GetChildLocation(mainForm, this);
			}
		}

		private void BaseFormModal_LocationChanged(object sender, EventArgs e)
		{
			if (_onlyFixedLocation) Location = _fixedLocation;
			else _fixedLocation = Location;
		}

		private void BaseFormModal_Shown(object sender, EventArgs e)
		{
			// From here on, moves by the user or by code are kept and recorded in _fixedLocation.
			_onlyFixedLocation = false;
			_timerForSetOpacity = new System.Windows.Forms.Timer();
			_timerForSetOpacity.Interval = 50;
			_timerForSetOpacity.Tick += new EventHandler(_timerForSetOpacity_Tick);
			_timerForSetOpacity.Start();
		}

		private void _timerForSetOpacity_Tick(object sender, EventArgs e)
		{
			if (_timerForSetOpacity != null)
			{
				_timerForSetOpacity.Stop();
				_timerForSetOpacity.Tick -= new EventHandler(_timerForSetOpacity_Tick);
				_timerForSetOpacity = null;
			}

			// The tick can arrive after the dialog has been closed and disposed, so opacity is
			// only set on a live form.
			if (!Disposing && !IsDisposed)
			{
				// backward compatibility
				if (Environment.OSVersion.Version.Major < 6)
				{
					Refresh();
				}

				this.Opacity = 1;
			}
		}
		#endregion

		#region IEditable Members

		public virtual bool Editable 
		{ 
			[System.Diagnostics.DebuggerStepThrough]
			get { return _bEditable; } 
			set 
			{ 
				_bEditable = value; 
				// Fires even when the value does not change, and passes null event args, so
				// overrides must not read them.
				OnEditableChanged(this, null); 
			} 
		}

		#endregion

		#region KEYPRESSED events

		public event KeyPressedEventHandler KeyEscapePressed;
		public event KeyPressedEventHandler KeyFindPressed;

		protected override bool ProcessKeyPreview(ref Message m)
		{
			bool ret = base.ProcessKeyPreview(ref m);
			// 0x0102 is WM_CHAR; 27 is the Escape character and 6 the Ctrl+F control character.
			// The base result is returned unchanged, so these events observe the key without
			// consuming it.
			if (m.Msg == 0x0102)
			{
				if (m.WParam.ToInt32() == 27 && KeyEscapePressed != null)
				{
					KeyEscapePressed(this, null);
				}
				else if (m.WParam.ToInt32() == 6 && KeyFindPressed != null)
				{
					KeyFindPressed(this, null);
				}
			}

			return ret;
		}

		#endregion

		#region InitializeComponent

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseFormModal));
			this.SuspendLayout();
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "BaseFormModal";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);

		}
		#endregion

		#region SetIcon
		public void SetIcon(int[] iconIDs)
		{
			// Resolves several icon IDs to one composite image index, then uses the single-index
			// overload.
			int ind = CompositeImageManager.CompositeImageIndex(iconIDs);
			SetIcon(ind);
		}
		public void SetIcon(int iconID)
		{
			Image img = Global.ImageList.Images[iconID];
			// If the image list has no image at this index, the current icon is kept.
			if (img != null)
			{
				Bitmap bmp = new Bitmap(img);
				Icon = System.Drawing.Icon.FromHandle(bmp.GetHicon());
				UseDefaultIcon = false;
			}
		}
		#endregion

		#region OnEditableChanged(object sender,EventArgs e)
		protected virtual void OnEditableChanged(object oSender, EventArgs eventArgsUnused)
		{
			// a no-op
			// implemented to allow DESCENDANTS OF THE CLASS TO CAPTUTE THIS EVENT			
		}
		#endregion

		#region MISC
		public static Point GetChildLocation(Control parentControl, Control childControl)
		{
			int x;
			int y;
			// Integer division truncates; a parent at (100,50) sized 800x600 and a child sized
			// 300x200 give x = 100+400-150 = 350 and y = 50+300-100 = 250.
			x = parentControl.Location.X + parentControl.Width / 2 -
				childControl.Width / 2;
			y = parentControl.Location.Y + parentControl.Height / 2 -
				childControl.Height / 2;
			return new Point(x, y);
		}
		#endregion
	}
}
