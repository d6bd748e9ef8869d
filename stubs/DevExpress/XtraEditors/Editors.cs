// Stand-in for DevExpress.XtraEditors: the data editors (text, button, combo, check, spin, radio, picture, progress, track bar), built on WinForms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
	/// <summary>Base of the suite's controls: look and feel and tool tips.</summary>
	public class BaseControl : Control
	{
		UserLookAndFeel lookAndFeel;
		ToolTipController toolTipController;
		string toolTip;
		public BaseControl() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel ?? (lookAndFeel = new UserLookAndFeel(this)); } }
		public string ToolTip { get { return toolTip; } set { toolTip = value; (toolTipController ?? sharedTips).SetToolTip(this, value); foreach (Control c in Controls) sharedTips.SetToolTip(c, value); } }
		public ToolTipController ToolTipController
		{
			get { return toolTipController; }
			set { toolTipController = value; value?.Attach(this); }
		}
		static readonly ToolTipController sharedTips = new ToolTipController();
	}

	/// <summary>Draw arguments of a list item.</summary>
	public class ListBoxDrawItemEventArgs : EventArgs
	{
		public ListBoxDrawItemEventArgs(Utils.Drawing.GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
		{ Cache = cache; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state; }
		public Utils.Drawing.GraphicsCache Cache { get; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public AppearanceObject Appearance { get; }
		public Rectangle Bounds { get; }
		public object Item { get; }
		public int Index { get; }
		public DrawItemState State { get; }
		public bool Handled { get; set; }
	}
	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

	/// <summary>Base of the editors: holds the settings (Properties) and the edit value, and raises the value events.</summary>
	public class BaseEdit : BaseControl, ISupportInitialize
	{
		public void BeginInit() { properties.BeginInit(); }
		public void EndInit() { properties.EndInit(); }
		readonly RepositoryItem properties;
		object editValue, oldEditValue;
		BaseEditViewInfo viewInfo;
		bool modified;
		public BaseEdit()
		{
			properties = CreateRepositoryItem();
			properties.OwnerEdit = this;
			properties.PropertiesChanged += (s, e) => { viewInfo = null; OnPropertiesChanged(); };
			Validating += (s, e) => properties.RaiseValidating(this, e);
			Size = new Size(100, 20);
		}
		/// <summary>The registered name of this editor kind.</summary>
		public virtual string EditorTypeName { get { return "BaseEdit"; } }
		/// <summary>Creates the settings object registered for EditorTypeName.</summary>
		protected virtual RepositoryItem CreateRepositoryItem()
		{
			var info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
			return info != null && info.PropertiesType != null ? (RepositoryItem)Activator.CreateInstance(info.PropertiesType) : new RepositoryItem();
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RepositoryItem Properties { get { return properties; } }
		public event EventHandler EditValueChanged { add { editValueChanged += value; } remove { editValueChanged -= value; } }
		EventHandler editValueChanged;
		public event ChangingEventHandler EditValueChanging;
		public event EventHandler Modified;
		/// <summary>True while the settings are being initialised.</summary>
		public bool IsLoading { get { return properties.IsLoading; } }
		public bool IsModified { get { return modified; } set { modified = value; } }
		public object OldEditValue { get { return oldEditValue; } }
		public virtual string ErrorText { get; set; }
		public Utils.Menu.IDXMenuManager MenuManager { get; set; }
		public virtual bool IsEditorActive { get { return ContainsFocus; } }
		public virtual bool IsPopupOpen { get { return false; } }
		public virtual bool ReadOnly { get { return properties.ReadOnly; } set { properties.ReadOnly = value; } }
		public new BorderStyles BorderStyle { get { return properties.BorderStyle; } set { properties.BorderStyle = value; } }
		[Bindable(true)]
		public virtual object EditValue
		{
			get { return editValue; }
			set { SetEditValueCore(value); }
		}
		void SetEditValueCore(object value)
		{
			if (Equals(editValue, value) && (editValue == null || editValue.GetType() == value.GetType())) return;
			if (!IsLoading)
			{
				var changing = new ChangingEventArgs(editValue, value);
				OnEditValueChanging(changing);
				if (changing.Cancel) { UpdateDisplay(); return; }
				value = changing.NewValue;
			}
			oldEditValue = editValue;
			editValue = value;
			OnEditValueChanged();
		}
		protected virtual void OnEditValueChanging(ChangingEventArgs e)
		{
			properties.RaiseEditValueChanging(this, e);
			EditValueChanging?.Invoke(this, e);
		}
		protected virtual void OnEditValueChanged()
		{
			UpdateDisplay();
			if (ContainsFocus) { modified = true; Modified?.Invoke(this, EventArgs.Empty); properties.RaiseModified(this, EventArgs.Empty); }
			properties.RaiseEditValueChanged(this, EventArgs.Empty);
			editValueChanged?.Invoke(this, EventArgs.Empty);
		}
		protected virtual void OnPropertiesChanged() { UpdateDisplay(); }
		/// <summary>The text shown for the current value, worked out by the item's view info.</summary>
		public virtual string GetDisplayText()
		{
			if (viewInfo == null) viewInfo = properties.CreateViewInfo();
			viewInfo.UpdateEditValue();
			return viewInfo.DisplayText ?? "";
		}
		/// <summary>Shows the current value in the inner control.</summary>
		protected virtual void UpdateDisplay() { Invalidate(); }
		public override string Text { get { return GetDisplayText(); } set { EditValue = value; } }
		public virtual void Reset() { EditValue = null; }
		public virtual void SelectAll() { }
		/// <summary>Forwards the inner control's input events as this editor's.</summary>
		protected void HookInner(Control inner)
		{
			inner.KeyDown += (s, e) => { OnKeyDown(e); if (!e.Handled) properties.RaiseKeyDown(this, e); };
			inner.KeyUp += (s, e) => OnKeyUp(e);
			inner.KeyPress += (s, e) => { OnKeyPress(e); if (!e.Handled) properties.RaiseKeyPress(this, e); };
			inner.Click += (s, e) => { OnClick(e); properties.RaiseClick(this, e); };
			inner.DoubleClick += (s, e) => { OnDoubleClick(e); properties.RaiseDoubleClick(this, e); };
			inner.MouseDown += (s, e) => { OnMouseDown(TranslateMouse(inner, e)); properties.RaiseMouseDown(this, e); };
			inner.MouseUp += (s, e) => { OnMouseUp(TranslateMouse(inner, e)); properties.RaiseMouseUp(this, e); };
			inner.MouseMove += (s, e) => OnMouseMove(TranslateMouse(inner, e));
			inner.MouseEnter += (s, e) => OnMouseEnter(e);
			inner.MouseLeave += (s, e) => OnMouseLeave(e);
			inner.Enter += (s, e) => properties.RaiseEnter(this, e);
			inner.Leave += (s, e) => properties.RaiseLeave(this, e);
		}
		MouseEventArgs TranslateMouse(Control inner, MouseEventArgs e)
		{
			var p = PointToClient(inner.PointToScreen(e.Location));
			return new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
		}
	}

	/// <summary>A single-line text editor on a TextBox.</summary>
	public class TextEdit : BaseEdit
	{
		protected readonly TextBox textBox;
		bool updating;
		public TextEdit()
		{
			textBox = CreateTextBox();
			textBox.Dock = DockStyle.Fill;
			textBox.TextChanged += (s, e) => { if (!updating) { Typing = true; try { OnTextBoxTextChanged(); } finally { Typing = false; } } };
			textBox.Validating += (s, e) => { if (!Properties.Mask.IsMatch(textBox.Text)) { e.Cancel = true; ErrorText = "Invalid value"; } };
			HookInner(textBox);
			Controls.Add(textBox);
			ApplyProperties();
			Height = textBox.PreferredHeight;
		}
		protected virtual TextBox CreateTextBox() { return new TextBox(); }
		public override string EditorTypeName { get { return "TextEdit"; } }
		public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }
		/// <summary>The inner text box.</summary>
		/// <summary>Typed text becomes the edit value.</summary>
		protected virtual void OnTextBoxTextChanged()
		{
			EditValue = textBox.Text;
			OnTextChanged(EventArgs.Empty);
		}
		/// <summary>True while typed text is being turned into the edit value; the typed text is then left as typed.</summary>
		protected bool Typing { get; private set; }
		protected override void UpdateDisplay()
		{
			if (Typing) { base.UpdateDisplay(); return; }
			string text = GetDisplayText();
			if (textBox.Text != text)
			{
				updating = true;
				try { textBox.Text = text; } finally { updating = false; }
				OnTextChanged(EventArgs.Empty);
			}
			base.UpdateDisplay();
		}
		protected override void OnPropertiesChanged() { ApplyProperties(); base.OnPropertiesChanged(); }
		protected virtual void ApplyProperties()
		{
			var p = Properties;
			textBox.ReadOnly = p.ReadOnly || IsTextReadOnly;
			// A MaxLength of 0 gives the inner TextBox a cap of 32767 characters here, unlike
			// DevExpress, where 0 means the text length has no limit.
			textBox.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
			textBox.UseSystemPasswordChar = p.UseSystemPasswordChar;
			textBox.PasswordChar = p.PasswordChar;
			textBox.CharacterCasing = p.CharacterCasing;
			textBox.BorderStyle = p.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
			if (p.Appearance.Options.UseBackColor) textBox.BackColor = p.Appearance.BackColor;
			if (p.Appearance.Options.UseForeColor) textBox.ForeColor = p.Appearance.ForeColor;
			if (p.Appearance.Options.UseFont) textBox.Font = p.Appearance.Font;
			textBox.TextAlign = p.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : p.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
		}
		/// <summary>True when the text may not be typed (set by button editors' TextEditStyle).</summary>
		protected virtual bool IsTextReadOnly { get { return false; } }
		public override string Text { get { return textBox.Text; } set { EditValue = value; } }
		public int SelectionStart { get { return textBox.SelectionStart; } set { textBox.SelectionStart = value; } }
		public int SelectionLength { get { return textBox.SelectionLength; } set { textBox.SelectionLength = value; } }
		/// <summary>Replaces the selected text; an editor whose text can't be typed keeps its text, as a drop-down list does.</summary>
		public string SelectedText { get { return textBox.SelectedText; } set { if (!IsTextReadOnly) textBox.SelectedText = value; } }
		public override void SelectAll() { textBox.SelectAll(); }
		public void Select(int start, int length) { textBox.Select(start, length); }
		public void DeselectAll() { textBox.DeselectAll(); }
		public void ScrollToCaret() { textBox.ScrollToCaret(); }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); if (textBox.Visible) textBox.Focus(); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); textBox.Font = Font; }
	}

	/// <summary>A multi-line text editor.</summary>
	public class MemoEdit : TextEdit
	{
		public MemoEdit() { textBox.Multiline = true; ApplyProperties(); Height = 96; }
		public override string EditorTypeName { get { return "MemoEdit"; } }
		public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }
		protected override void ApplyProperties()
		{
			base.ApplyProperties();
			var p = base.Properties as RepositoryItemMemoEdit;
			if (p == null) return;
			textBox.Multiline = true;
			textBox.ScrollBars = p.ScrollBars;
			textBox.WordWrap = p.WordWrap;
			textBox.AcceptsReturn = p.AcceptsReturn;
			textBox.AcceptsTab = p.AcceptsTab;
		}
		public string[] Lines { get { return textBox.Lines; } set { textBox.Lines = value; EditValue = textBox.Text; } }
	}

	/// <summary>A text editor with buttons; raises ButtonPressed and ButtonClick.</summary>
	public class ButtonEdit : TextEdit
	{
		readonly System.Collections.Generic.List<Button> shownButtons = new System.Collections.Generic.List<Button>();
		public ButtonEdit()
		{
			RebuildButtons();
		}
		public override string EditorTypeName { get { return "ButtonEdit"; } }
		public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }
		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;
		protected override bool IsTextReadOnly { get { return Properties.TextEditStyle != TextEditStyles.Standard; } }
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			RebuildButtons();
		}
		/// <summary>The buttons this editor shows (Properties.Buttons unless a derived editor has its own).</summary>
		protected virtual System.Collections.IEnumerable GetShownButtons() { return Properties.Buttons; }
		/// <summary>Shows one WinForms button per visible editor button, docked at the editor's right (or left) edge.</summary>
		protected void RebuildButtons()
		{
			SuspendLayout();
			foreach (var old in shownButtons) { Controls.Remove(old); old.Dispose(); }
			shownButtons.Clear();
			foreach (EditorButton eb in GetShownButtons())
			{
				if (!eb.Visible) continue;
				var btn = new Button
				{
					Text = "",
					Image = eb.Image,
					Enabled = eb.Enabled && Enabled,
					FlatStyle = FlatStyle.Flat,
					Margin = Padding.Empty,
					Padding = Padding.Empty,
					TabStop = false,
					Dock = eb.IsLeft ? DockStyle.Left : DockStyle.Right,
					Width = eb.Width > 0 ? Math.Max(eb.Width, 16) : (eb.Caption.Length > 0 ? TextRenderer.MeasureText(eb.Caption, Font).Width + 10 : 20),
				};
				btn.FlatAppearance.BorderSize = 1;
				btn.Paint += (s, e) => PaintButtonGlyph(e.Graphics, btn, eb);
				if (!string.IsNullOrEmpty(eb.ToolTip)) toolTips.SetToolTip(btn, eb.ToolTip);
				btn.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) OnButtonPressed(eb); };
				btn.Click += (s, e) => OnClickButton(eb);
				Controls.Add(btn);
				shownButtons.Add(btn);
			}
			textBox.BringToFront();
			ResumeLayout();
		}
		static readonly ToolTip toolTips = new ToolTip();
		/// <summary>Draws a button's caption, or a triangle for the arrow kinds, or "..." otherwise.</summary>
		static void PaintButtonGlyph(Graphics g, Button btn, EditorButton eb)
		{
			if (eb.Image != null) return;
			var r = btn.ClientRectangle;
			var color = btn.Enabled ? SystemColors.ControlText : SystemColors.GrayText;
			int cx = r.Width / 2, cy = r.Height / 2;
			Point[] tri = null;
			if (eb.Caption.Length == 0)
				switch (eb.Kind)
				{
					case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: case ButtonPredefines.SpinDown:
						tri = new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) }; break;
					case ButtonPredefines.Up: case ButtonPredefines.SpinUp:
						tri = new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }; break;
					case ButtonPredefines.Left: case ButtonPredefines.SpinLeft:
						tri = new[] { new Point(cx + 2, cy - 4), new Point(cx + 2, cy + 4), new Point(cx - 2, cy) }; break;
					case ButtonPredefines.Right: case ButtonPredefines.SpinRight:
						tri = new[] { new Point(cx - 2, cy - 4), new Point(cx - 2, cy + 4), new Point(cx + 2, cy) }; break;
				}
			if (tri != null) { using (var b = new SolidBrush(color)) g.FillPolygon(b, tri); return; }
			TextRenderer.DrawText(g, eb.DisplayText, btn.Font, r, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);
		}
		/// <summary>Raises ButtonPressed for a button.</summary>
		protected virtual void OnButtonPressed(EditorButton button)
		{
			var e = new ButtonPressedEventArgs(button);
			Properties.RaiseButtonPressed(this, e);
			ButtonPressed?.Invoke(this, e);
		}
		/// <summary>Raises ButtonClick for a button.</summary>
		protected virtual void OnClickButton(EditorButton button)
		{
			var e = new ButtonPressedEventArgs(button);
			Properties.RaiseButtonClick(this, e);
			ButtonClick?.Invoke(this, e);
		}
		/// <summary>Clicks a button as the user would.</summary>
		public void PerformClick(EditorButton button) { if (button != null) { OnButtonPressed(button); OnClickButton(button); } }
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled) return;
			foreach (EditorButton b in Properties.Buttons)
				if (b.Shortcut != null && b.Shortcut.IsExist && b.Shortcut.Key == e.KeyData) { PerformClick(b); e.Handled = true; return; }
		}
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); RebuildButtons(); }
	}

	/// <summary>A hyperlink editor: shows its text as a link; clicking it raises Click.</summary>
	public class HyperLinkEdit : ButtonEdit
	{
		/// <summary>
		/// In this stub the editor is a plain ButtonEdit: the text sits in an ordinary editable
		/// TextBox with no link styling, and clicking it neither raises an OpenLink event nor opens
		/// the link, unlike DevExpress, whose HyperLinkEdit draws the text as a link and opens it
		/// on click.
		/// </summary>
		public override string EditorTypeName { get { return "HyperLinkEdit"; } }
		public new RepositoryItemHyperLinkEdit Properties { get { return (RepositoryItemHyperLinkEdit)base.Properties; } }
	}

	/// <summary>An editor with a drop-down.</summary>
	public class PopupBaseEdit : ButtonEdit
	{
		public override string EditorTypeName { get { return "PopupBaseEdit"; } }
		public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)base.Properties; } }
		public event CancelEventHandler QueryPopUp;
		public event EventHandler Popup;
		public event CloseUpEventHandler CloseUp;
		public event ClosedEventHandler Closed;
		public PopupBaseEdit()
		{
			textBox.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left && IsTextReadOnly && Properties.ShowDropDown != ShowDropDown.Never && !Properties.ReadOnly) { if (IsPopupOpen) ClosePopup(); else ShowPopup(); } };
			textBox.KeyDown += (s, e) =>
			{
				if ((e.KeyCode == Keys.Down && e.Alt) || e.KeyCode == Keys.F4) { ShowPopup(); e.Handled = true; }
			};
		}
		public override bool IsPopupOpen { get { return false; } }
		protected override void OnClickButton(EditorButton button)
		{
			if ((button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) && !Properties.ReadOnly)
			{
				if (IsPopupOpen) ClosePopup(); else ShowPopup();
			}
			base.OnClickButton(button);
		}
		/// <summary>Opens the drop-down unless a QueryPopUp handler cancels.</summary>
		public void ShowPopup()
		{
			if (IsPopupOpen) return;
			var e = new CancelEventArgs();
			Properties.RaiseQueryPopUp(this, e);
			QueryPopUp?.Invoke(this, e);
			if (e.Cancel) return;
			if (!DoShowPopup()) return;
			Properties.RaisePopup(this, EventArgs.Empty);
			Popup?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>Shows the drop-down content; false when there is none.</summary>
		protected virtual bool DoShowPopup() { return false; }
		public void ClosePopup() { DoClosePopup(true); }
		protected virtual void DoClosePopup(bool accept) { }
		/// <summary>Called when the drop-down has closed: raises CloseUp and, if accepted, takes the value; then Closed.</summary>
		protected void RaiseCloseUp(object value, bool accept)
		{
			var e = new CloseUpEventArgs(value, accept, accept ? PopupCloseMode.Normal : PopupCloseMode.Cancel);
			Properties.RaiseCloseUp(this, e);
			CloseUp?.Invoke(this, e);
			if (e.AcceptValue && accept) EditValue = e.Value;
			var c = new ClosedEventArgs(accept ? PopupCloseMode.Normal : PopupCloseMode.Cancel);
			Properties.RaiseClosed(this, c);
			Closed?.Invoke(this, c);
		}
	}

	/// <summary>A combo box editor: the value is picked from Properties.Items in a drop-down list.</summary>
	public class ComboBoxEdit : PopupBaseEdit
	{
		PopupListBoxForm popupForm;
		int lastIndex = -1;
		public override string EditorTypeName { get { return "ComboBoxEdit"; } }
		public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		public ComboBoxEdit()
		{
			textBox.KeyDown += (s, e) =>
			{
				if (e.Alt || Properties.ReadOnly) return;
				if (e.KeyCode == Keys.Down && SelectedIndex < Properties.Items.Count - 1) { SelectedIndex++; e.Handled = true; }
				else if (e.KeyCode == Keys.Up && SelectedIndex > 0) { SelectedIndex--; e.Handled = true; }
			};
		}
		/// <summary>The drop-down list.</summary>
		protected PopupListBoxForm PopupForm { get { return popupForm ?? (popupForm = new PopupListBoxForm(this)); } }
		public override bool IsPopupOpen { get { return popupForm != null && popupForm.Visible; } }
		protected override bool DoShowPopup() { PopupForm.Show(); return true; }
		protected override void DoClosePopup(bool accept) { if (popupForm != null) popupForm.Close(accept); }
		internal void OnPopupClosed(bool accepted) { RaiseCloseUp(accepted ? PopupForm.ResultValue : EditValue, accepted); if (textBox.Visible) textBox.Focus(); }
		[Browsable(false)]
		public int SelectedIndex
		{
			get { var item = Properties.GetItemByValue(EditValue); return item == null ? -1 : Properties.Items.IndexOf(item); }
			set { EditValue = value < 0 || value >= Properties.Items.Count ? null : Properties.GetValueOfItem(Properties.Items[value]); }
		}
		[Browsable(false)]
		public virtual object SelectedItem
		{
			get { return Properties.GetItemByValue(EditValue); }
			set { EditValue = value == null ? null : Properties.GetValueOfItem(value); }
		}
		protected override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			int i = SelectedIndex;
			if (i != lastIndex)
			{
				lastIndex = i;
				Properties.RaiseSelectedIndexChanged(this, EventArgs.Empty);
				SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
			}
			Properties.RaiseSelectedValueChanged(this, EventArgs.Empty);
			SelectedValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>A combo box whose items carry a description, a value and an image.</summary>
	public class ImageComboBoxEdit : ComboBoxEdit
	{
		public override string EditorTypeName { get { return "ImageComboBoxEdit"; } }
		public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }
	}

	/// <summary>A numeric editor with up and down buttons.</summary>
	public class SpinEdit : ButtonEdit
	{
		/// <summary>
		/// These two buttons are shared by every SpinEdit and are the only ones shown, because
		/// GetShownButtons returns them in place of Properties.Buttons. Buttons added to
		/// Properties.Buttons therefore never appear, unlike DevExpress, where a SpinEdit also
		/// shows custom buttons added to that collection.
		/// </summary>
		static readonly EditorButton[] spinButtons = { new EditorButton(ButtonPredefines.SpinUp), new EditorButton(ButtonPredefines.SpinDown) };
		public SpinEdit()
		{
			base.EditValue = 0m;
			textBox.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Up) { Spin(1); e.Handled = true; }
				else if (e.KeyCode == Keys.Down) { Spin(-1); e.Handled = true; }
			};
			textBox.Leave += (s, e) => UpdateDisplay();
		}
		public override string EditorTypeName { get { return "SpinEdit"; } }
		public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }
		protected override System.Collections.IEnumerable GetShownButtons() { return spinButtons; }
		protected override void OnClickButton(EditorButton button)
		{
			if (button.Kind == ButtonPredefines.SpinUp) Spin(1);
			else if (button.Kind == ButtonPredefines.SpinDown) Spin(-1);
			else base.OnClickButton(button);
		}
		void Spin(int direction) { if (!Properties.ReadOnly) Value = Value + direction * Properties.Increment; }
		/// <summary>The value as a number (0 when empty).</summary>
		public decimal Value
		{
			get { var v = EditValue; if (v == null || v == DBNull.Value) return 0m; try { return Convert.ToDecimal(v); } catch { return 0m; } }
			set { EditValue = Properties.Normalize(value); }
		}
		protected override void OnTextBoxTextChanged()
		{
			decimal d;
			if (decimal.TryParse(textBox.Text, out d)) EditValue = Properties.Normalize(d);
			OnTextChanged(EventArgs.Empty);
		}
	}

	/// <summary>A check box editor; with CheckStyle Radio and a RadioGroupIndex it behaves as a radio button.</summary>
	public class CheckEdit : BaseEdit
	{
		readonly CheckBox check;
		bool updating;
		public CheckEdit()
		{
			check = new CheckBox { Dock = DockStyle.Fill, AutoCheck = false, UseVisualStyleBackColor = true };
			check.Click += (s, e) => { if (!Properties.ReadOnly) Toggle(); };
			HookInner(check);
			Controls.Add(check);
			base.EditValue = false;
			OnPropertiesChanged();
		}
		public override string EditorTypeName { get { return "CheckEdit"; } }
		public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;
		void Toggle()
		{
			var p = Properties;
			if (p.CheckStyle == CheckStyles.Radio && p.RadioGroupIndex >= 0) { Checked = true; return; }
			if (p.AllowGrayed) CheckState = CheckState == CheckState.Unchecked ? CheckState.Checked : CheckState == CheckState.Checked ? CheckState.Indeterminate : CheckState.Unchecked;
			else Checked = !Checked;
		}
		public bool Checked
		{
			get { return CheckState == CheckState.Checked; }
			set { EditValue = value ? Properties.ValueChecked : Properties.ValueUnchecked; }
		}
		public CheckState CheckState
		{
			get
			{
				var v = EditValue;
				if (Equals(v, Properties.ValueChecked)) return CheckState.Checked;
				if (Equals(v, Properties.ValueUnchecked)) return CheckState.Unchecked;
				if (v is bool b) return b ? CheckState.Checked : CheckState.Unchecked;
				return Properties.NullStyle == StyleIndeterminate.Unchecked ? CheckState.Unchecked : Properties.NullStyle == StyleIndeterminate.Checked ? CheckState.Checked : CheckState.Indeterminate;
			}
			set { EditValue = value == CheckState.Checked ? Properties.ValueChecked : value == CheckState.Unchecked ? Properties.ValueUnchecked : Properties.ValueGrayed; }
		}
		protected override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			if (Checked && Properties.RadioGroupIndex >= 0 && Parent != null)
				foreach (Control c in Parent.Controls)
					if (c != this && c is CheckEdit other && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex && other.Checked) other.Checked = false;
			Properties.RaiseCheckedChanged(this, EventArgs.Empty);
			CheckedChanged?.Invoke(this, EventArgs.Empty);
			Properties.RaiseCheckStateChanged(this, EventArgs.Empty);
			CheckStateChanged?.Invoke(this, EventArgs.Empty);
		}
		protected override void UpdateDisplay()
		{
			if (check == null) return;
			updating = true;
			try
			{
				var p = Properties;
				check.ThreeState = p.AllowGrayed;
				check.CheckState = CheckState;
				check.Text = p.Caption;
				check.Appearance = System.Windows.Forms.Appearance.Normal;
				check.CheckAlign = p.GlyphAlignment == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
				check.Enabled = Enabled;
				if (p.Appearance.Options.UseFont) check.Font = p.Appearance.Font;
				if (p.Appearance.Options.UseForeColor) check.ForeColor = p.Appearance.ForeColor;
				if (p.Appearance.Options.UseBackColor) check.BackColor = p.Appearance.BackColor;
			}
			finally { updating = false; }
			base.UpdateDisplay();
		}
		public override string Text { get { return Properties.Caption; } set { Properties.Caption = value; } }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); check.Focus(); }
	}

	/// <summary>A group of radio buttons, one per item of Properties.Items; the value is the picked item's value.</summary>
	public class RadioGroup : BaseEdit
	{
		readonly TableLayoutPanel panel;
		int lastIndex = -1;
		bool updating;
		public RadioGroup()
		{
			panel = new TableLayoutPanel { Dock = DockStyle.Fill, Margin = Padding.Empty };
			Controls.Add(panel);
			Size = new Size(100, 96);
		}
		public override string EditorTypeName { get { return "RadioGroup"; } }
		public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)base.Properties; } }
		public event EventHandler SelectedIndexChanged;
		public int SelectedIndex
		{
			get { return Properties.Items.GetItemIndexByValue(EditValue); }
			set { EditValue = value < 0 || value >= Properties.Items.Count ? null : Properties.Items[value].Value; }
		}
		protected override void OnPropertiesChanged() { BuildButtons(); base.OnPropertiesChanged(); }
		protected override void OnResize(EventArgs e) { base.OnResize(e); BuildButtons(); }
		void BuildButtons()
		{
			if (panel == null) return;
			var items = Properties.Items;
			panel.SuspendLayout();
			panel.Controls.Clear();
			panel.ColumnStyles.Clear();
			panel.RowStyles.Clear();
			int n = Math.Max(1, items.Count);
			int cols = Properties.Columns > 0 ? Properties.Columns : (Height > Width || Height > 2 * (Font.Height + 8) ? 1 : n);
			int rows = (n + cols - 1) / cols;
			panel.ColumnCount = cols; panel.RowCount = rows;
			for (int c = 0; c < cols; c++) panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / cols));
			for (int r = 0; r < rows; r++) panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / rows));
			for (int i = 0; i < items.Count; i++)
			{
				int index = i;
				var rb = new RadioButton { Text = items[i].Description, Enabled = items[i].Enabled && !Properties.ReadOnly, AutoCheck = false, Dock = DockStyle.Fill, Margin = Padding.Empty, Checked = i == SelectedIndex };
				rb.Click += (s, e) => { if (!Properties.ReadOnly) SelectedIndex = index; };
				HookInner(rb);
				panel.Controls.Add(rb, i % cols, i / cols);
			}
			panel.ResumeLayout();
		}
		protected override void UpdateDisplay()
		{
			if (panel == null || updating) return;
			int sel = SelectedIndex;
			for (int i = 0; i < panel.Controls.Count; i++) ((RadioButton)panel.Controls[i]).Checked = i == sel;
			base.UpdateDisplay();
		}
		protected override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			int i = SelectedIndex;
			if (i != lastIndex) { lastIndex = i; SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
		}
	}

	/// <summary>An image editor on a PictureBox; the value is an Image or its bytes.</summary>
	public class PictureEdit : BaseEdit
	{
		readonly PictureBox picture;
		/// <summary>
		/// The inner PictureBox gets no context menu here, so the image can only be set from code
		/// through EditValue or Image, unlike DevExpress, whose PictureEdit by default offers a
		/// menu for cutting, copying, pasting, loading and saving the image.
		/// </summary>
		public PictureEdit()
		{
			picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage };
			HookInner(picture);
			Controls.Add(picture);
		}
		public override string EditorTypeName { get { return "PictureEdit"; } }
		public new RepositoryItemPictureEdit Properties { get { return (RepositoryItemPictureEdit)base.Properties; } }
		public Image Image { get { return ToImage(EditValue); } set { EditValue = value; } }
		static Image ToImage(object v)
		{
			if (v is Image img) return img;
			if (v is byte[] bytes && bytes.Length > 0) { try { return Image.FromStream(new System.IO.MemoryStream(bytes)); } catch (ArgumentException) { } }
			return null;
		}
		protected override void UpdateDisplay()
		{
			if (picture == null) return;
			picture.Image = Image ?? Properties.InitialImage;
			switch (Properties.SizeMode)
			{
				case PictureSizeMode.Stretch: picture.SizeMode = PictureBoxSizeMode.StretchImage; break;
				case PictureSizeMode.Zoom: case PictureSizeMode.Squeeze: picture.SizeMode = PictureBoxSizeMode.Zoom; break;
				default: picture.SizeMode = PictureBoxSizeMode.CenterImage; break;
			}
			if (Properties.Appearance.Options.UseBackColor) picture.BackColor = Properties.Appearance.BackColor;
			base.UpdateDisplay();
		}
	}

	/// <summary>A progress bar; the value is its position.</summary>
	public class ProgressBarControl : BaseEdit
	{
		protected readonly ProgressBar bar;
		public ProgressBarControl()
		{
			bar = new ProgressBar { Dock = DockStyle.Fill };
			HookInner(bar);
			Controls.Add(bar);
			base.EditValue = 0;
		}
		public override string EditorTypeName { get { return "ProgressBarEdit"; } }
		public new RepositoryItemProgressBar Properties { get { return (RepositoryItemProgressBar)base.Properties; } }
		public int Position
		{
			get { var v = EditValue; return v == null || v == DBNull.Value ? 0 : Convert.ToInt32(v); }
			set { EditValue = Math.Max(Properties.Minimum, Math.Min(Properties.Maximum, value)); }
		}
		public void Increment(int value) { Position += value; }
		protected override void UpdateDisplay()
		{
			if (bar == null) return;
			var p = base.Properties as RepositoryItemProgressBar;
			if (p != null)
			{
				bar.Minimum = Math.Min(p.Minimum, p.Maximum);
				bar.Maximum = Math.Max(p.Minimum, p.Maximum);
				bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Position));
			}
			base.UpdateDisplay();
		}
	}

	/// <summary>A progress bar that shows activity of unknown length; Properties.Stopped halts it.</summary>
	public class MarqueeProgressBarControl : BaseEdit
	{
		readonly ProgressBar bar;
		public MarqueeProgressBarControl()
		{
			bar = new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee };
			HookInner(bar);
			Controls.Add(bar);
			UpdateDisplay();
		}
		public override string EditorTypeName { get { return "MarqueeProgressBarControl"; } }
		public new RepositoryItemMarqueeProgressBar Properties { get { return (RepositoryItemMarqueeProgressBar)base.Properties; } }
		protected override void UpdateDisplay()
		{
			if (bar == null) return;
			var p = Properties;
			bar.Style = p.Stopped ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee;
			bar.MarqueeAnimationSpeed = p.Stopped ? 0 : Math.Max(1, p.MarqueeAnimationSpeed);
			if (p.Stopped) bar.Value = bar.Minimum;
			base.UpdateDisplay();
		}
	}

	/// <summary>A track bar; the value is its position.</summary>
	public class TrackBarControl : BaseEdit
	{
		protected readonly TrackBar track;
		bool updating;
		public TrackBarControl()
		{
			track = new TrackBar { Dock = DockStyle.Fill };
			track.ValueChanged += (s, e) => { if (!updating) OnTrackMoved(); };
			HookInner(track);
			Controls.Add(track);
			base.EditValue = 0;
			Height = 45;
		}
		public override string EditorTypeName { get { return "TrackBarControl"; } }
		public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)base.Properties; } }
		public event EventHandler ValueChanged;
		protected virtual void OnTrackMoved() { Value = track.Value; }
		public int Value
		{
			get { var v = EditValue; return v is int i ? i : v == null || v == DBNull.Value || !(v is IConvertible) ? 0 : Convert.ToInt32(v); }
			set { EditValue = value; }
		}
		protected override void OnEditValueChanged() { base.OnEditValueChanged(); ValueChanged?.Invoke(this, EventArgs.Empty); }
		protected override void UpdateDisplay()
		{
			if (track == null) return;
			updating = true;
			try
			{
				var p = Properties;
				track.Minimum = Math.Min(p.Minimum, p.Maximum);
				track.Maximum = Math.Max(p.Minimum, p.Maximum);
				track.TickStyle = p.TickStyle;
				track.TickFrequency = Math.Max(1, p.TickFrequency);
				track.SmallChange = p.SmallChange; track.LargeChange = p.LargeChange;
				UpdateTrack();
			}
			finally { updating = false; }
			base.UpdateDisplay();
		}
		protected virtual void UpdateTrack() { track.Value = Math.Max(track.Minimum, Math.Min(track.Maximum, Value)); }
	}

	/// <summary>A track bar that picks a range: two thumbs, shown as two bars.</summary>
	public class RangeTrackBarControl : TrackBarControl
	{
		readonly TrackBar upper;
		bool updating;
		public RangeTrackBarControl()
		{
			upper = new TrackBar { Dock = DockStyle.Bottom, Height = 24 };
			upper.ValueChanged += (s, e) => { if (!updating) Value = new TrackBarRange(Value.Minimum, upper.Value); };
			HookInner(upper);
			Controls.Add(upper);
			track.Dock = DockStyle.Top; track.Height = 24;
			base.EditValue = new TrackBarRange(0, 0);
			Height = 50;
		}
		public override string EditorTypeName { get { return "RangeTrackBarControl"; } }
		public new RepositoryItemRangeTrackBar Properties { get { return (RepositoryItemRangeTrackBar)base.Properties; } }
		protected override void OnTrackMoved() { Value = new TrackBarRange(track.Value, Value.Maximum); }
		public new TrackBarRange Value
		{
			get { return EditValue is TrackBarRange r ? r : new TrackBarRange(0, 0); }
			set { EditValue = value; }
		}
		protected override void UpdateTrack()
		{
			if (upper == null) return;
			updating = true;
			try
			{
				upper.Minimum = track.Minimum; upper.Maximum = track.Maximum; upper.TickStyle = TickStyle.None;
				var r = Value;
				track.Value = Math.Max(track.Minimum, Math.Min(track.Maximum, r.Minimum));
				upper.Value = Math.Max(upper.Minimum, Math.Min(upper.Maximum, r.Maximum));
			}
			finally { updating = false; }
		}
	}
}
