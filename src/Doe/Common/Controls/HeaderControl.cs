/*
 * Lays out labelled rows of controls stacked inside a user control, one borderless panel per row
 * docked to the bottom. Each Add call builds a row panel holding a fixed-width label followed by
 * the given controls placed left to right, then grows the running height and MinimumSize and
 * raises MinimalSizeChanged. Text changes in any row control are re-raised as this control's
 * TextChanged, and visibility changes recompute the height from the visible rows. Outside design
 * mode, SetLabelWidth must be called before the first Add, because each row copies the label width
 * when it is built.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using Quest.Toad.Exceptions;

    /// <summary>
    /// Usercontrol for represent header control
    /// </summary>
    public class HeaderControl : XtraUserControl
    {
        //required designer variable
        private IContainer components = null;

        /// <summary>
        /// clean up any resources being used
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// helper for designer
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            //Usercontrol HeaderControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            this.Name = "HeaderControl";
            this.Size = new System.Drawing.Size(200, 97);
            ResumeLayout(false);
        }
        #region constructor

        /// <summary>
        /// Running sum of the heights of every row panel added, visible or not;
        /// ControlVisibleChanged computes its own total from the visible panels and does not update
        /// this field.
        /// </summary>
        private int _height = 0;
        /// <summary>
        /// our event for Text change;
        /// </summary>
        static readonly object textChangedEvent = new object();

        /// <summary>
        /// change text event handler 
        /// </summary>
        public event EventHandler TextChanged
        {
            add
            {
                // Handlers are stored in the component's Events list under a private key, so they
                // run only when RaiseTextChangeEvent fires for a row control.
                Events.AddHandler(textChangedEvent, value);
            }

            remove
            {
                Events.RemoveHandler(textChangedEvent, value);
            }
        }

        /// <summary>
        /// Raise TextChanged event to handle it
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">event args</param>
        private void RaiseTextChangeEvent(Object sender, EventArgs e)
        {
            // Events[key] returns the combined delegate stored for the key, or null when no
            // handler is attached.
            EventHandler targetDelegate = (EventHandler)Events[textChangedEvent];
            if (targetDelegate != null)
            {
                // sender is the row control whose text changed, not this control, so handlers can
                // tell which field was edited.
                targetDelegate(sender, e);
            }
        }

        /// <summary>
        /// Row panels are kept in insertion order so the visible height can be summed in
        /// ControlVisibleChanged.
        /// </summary>
        private List<Control> CustomControlCollection = new List<Control>();
        /// <summary>
        /// Layout metrics in pixels: a row is at least 26 high, the label starts 5 from the left,
        /// and content sits 1 below the row top.
        /// </summary>
        private int _minPanelHeight = 26;
        private int _minPanelWidth = 200;
        private int _rightPadding = 1;
        private int _leftPadding = 5;
        private int _topShift = 1;
        //maximal size text for left side
        private int _textWidth = 75;

        /// <summary>
        /// our event for Text change;
        /// </summary>
        static readonly object sizeChangedEvent = new object();

        /// <summary>
        /// minimal size changed event handler 
        /// </summary>
        public event EventHandler MinimalSizeChanged
        {
            add
            {
                Events.AddHandler(sizeChangedEvent, value);
            }

            remove
            {
                Events.RemoveHandler(sizeChangedEvent, value);
            }
        }

        /// <summary>
        /// Raise MinimalSizeChanged event to handle it
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">event args</param>
        private void RaiseMinimalSizeChangeEvent(Object sender, EventArgs e)
        {
            EventHandler targetDelegate = (EventHandler)Events[sizeChangedEvent];
            if (targetDelegate != null)
            {
                targetDelegate(sender, e);

                // The form is invalidated only when at least one MinimalSizeChanged handler
                // exists.
                var wParent = FindForm();
                if (wParent != null)
                    wParent.Invalidate(); // hack for property grid.
            }
        }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public HeaderControl()
        {
            InitializeComponent();
            // At design time a large placeholder label fills the control; because Controls.Count
            // is then above zero, SetLabelWidth skips its guard in design mode.
            if (Quest.Toad.Util.Global.InDesignMode)
            {
                Label wLabel = new Label();
                wLabel.AutoSize = false;
                wLabel.Location = new Point(_leftPadding, _topShift);
                wLabel.Dock = DockStyle.Fill;
                wLabel.Font = new Font(FontFamily.GenericMonospace, 16, FontStyle.Bold);
                wLabel.Text = "Layout Control";

                Controls.Add(wLabel);
            }
            // MinimumSize starts at one empty row, 200 by 26.
            this.MinimumSize = new Size(_minPanelWidth, _minPanelHeight);
        }
        #endregion

        /// <summary>
        /// Set width of text before all controls
        /// </summary>
        /// <param name="textWidth">text width</param>
        public void SetLabelWidth(int textWidth)
        {
            // Rows already added keep the old label width, so this guard throws IgnoredException
            // once any row exists outside design mode.
            if (!Util.Global.InDesignMode && Controls.Count > 0)
            {
                throw new IgnoredException("You have to set width of text before adding controls");
            }
            _textWidth = textWidth;
        }

        /// <summary>
        /// Add controls 
        /// </summary>
        /// <param name="Label">Text Label</param>
        /// <param name="Container">Just container</param>
        public void Add(string Label, Control Container)
        {
            // The Control created here is replaced by the out assignment, and the row label is not
            // handed back to the caller.
            Control wControl = new Control();
            Add(Label, Container, out wControl);
        }
        /// <summary>
        /// Add controls 
        /// </summary>
        /// <param name="LineLabel">Text Label</param>
        /// <param name="ErrorPlace">Place for error</param>
        /// <param name="ControlContainers">General place</param>
        public void Add(string LineLabel, out Control ErrorPlace, params Control[] ControlContainers)
        {
            XtraPanel wXtraPanel = new XtraPanel();
            // A new GUID keeps every row panel and label name unique across repeated Add calls.
            wXtraPanel.Name = Guid.NewGuid().ToString() + "_Panel";
            wXtraPanel.BackColor = System.Drawing.Color.Transparent;
            wXtraPanel.BorderStyle = BorderStyle.None;
            wXtraPanel.Dock = DockStyle.Bottom;
            wXtraPanel.Height = _minPanelHeight;
            wXtraPanel.Width = _minPanelWidth;

            //label
            LabelControl wLabel = new LabelControl();
            wLabel.Name = Guid.NewGuid().ToString() + "_Label";
            wLabel.Location = new Point(_leftPadding, _topShift);
            wLabel.AutoSizeMode = LabelAutoSizeMode.None;
            wLabel.Height = _minPanelHeight - 2 * _topShift;
            wLabel.Width = _textWidth;
            wLabel.Anchor = (AnchorStyles.Left | AnchorStyles.Top);
            wLabel.BackColor = System.Drawing.Color.Transparent;
            wLabel.Text = LineLabel;


            //Container for label
            AnchorStyles wAnchorStyles = (AnchorStyles.Left | AnchorStyles.Right);
            // The only control, or the last of several, anchors left and right so it stretches
            // with the row, while earlier controls keep their width.
            bool wIsOneContainer = ControlContainers.Length == 1;
            int wControlWidthAccumulator = 0;
            int wHeight = 24;
            for (int i = 0; i < ControlContainers.Length; i++)
            {
                Control wControlContainer = ControlContainers[i];
                wControlContainer.Padding = new Padding(0, 0, 0, 0);
                // X is 25 plus the label width plus the widths already placed plus right padding,
                // with an extra 5 before every control after the first. With the default label
                // width of 75, the first control starts at 25+75+0+1 = 101. A first control 100
                // wide puts the second at 25+75+101+1+5 = 207.
                wControlContainer.Location = new Point(25 + _textWidth + wControlWidthAccumulator + _rightPadding + _leftPadding * (i > 0 ? 1 : 0), _topShift);
                if (wIsOneContainer || i == (ControlContainers.Length - 1))
                {
                    wControlContainer.Anchor = wAnchorStyles;
                }

                // AutoHeight is turned off so the text editor accepts the fixed height set below.
                if (wControlContainer is TextEdit)
                    ((TextEdit)wControlContainer).Properties.AutoHeight = false;

                // Memo editors and panels keep their own height; other controls are centred,
                // fitted to their text, or forced to 24.
                if (!(wControlContainer is MemoEdit) && !(wControlContainer is PanelControl) && !(wControlContainer is XtraPanel) && !(wControlContainer is Panel))
                {
                    if (wControlContainer is CheckEdit)
                    {
                        // Check boxes are centred vertically; a check box 19 high gets a top of 1
                        // + (26 - 19) / 2 = 4 with integer division.
                        wControlContainer.Top = _topShift + (_minPanelHeight - wControlContainer.Height) / 2;
                    }
                    else if (wControlContainer is LabelControl)
                    {
                        wControlContainer.Location = new Point(wControlContainer.Location.X, _topShift);
                        ((LabelControl)wControlContainer).AutoSizeMode = LabelAutoSizeMode.None;
                        Graphics wGraph = wControlContainer.CreateGraphics();
                        // The label's width is fitted to its measured text, truncated to whole
                        // pixels, and its height is raised to at least 24.
                        int wWidth = (int)wGraph.MeasureString(wControlContainer.Text, wControlContainer.Font).Width;
                        wGraph.Dispose();
                        wControlContainer.Width = wWidth;
                        wControlContainer.Height = wControlContainer.Height < (_minPanelHeight - 2 * _topShift) ? _minPanelHeight - 2 * _topShift : wControlContainer.Height;
                        wControlContainer.Anchor = (AnchorStyles.Left | AnchorStyles.Top);
                        wControlContainer.BackColor = System.Drawing.Color.Transparent;
                    }
                    else
                    {
                        wControlContainer.Height = 24;
                    }
                }
                wControlContainer.Visible = true;
                wControlContainer.TabStop = true;
                // Every row control feeds this control: its text edits reach TextChanged
                // subscribers and its visibility changes trigger a resize of the stack.
                wControlContainer.TextChanged += new EventHandler(RaiseTextChangeEvent); // to reset errors
                wControlContainer.VisibleChanged += new EventHandler(this.ControlVisibleChanged);
                wControlWidthAccumulator += wControlContainer.Width + _leftPadding * (i > 0 ? 1 : 0) + _rightPadding;

                // The row is as tall as its tallest control, and never less than 24.
                if (wHeight < wControlContainer.Height)
                    wHeight = wControlContainer.Height;
            }
            // Panel height adds _topShift above and below, for example 24 + 1 + 1 = 26, and the
            // width covers the label column plus all controls.
            wXtraPanel.Height = wHeight + _topShift + _topShift;
            wXtraPanel.Width = wControlWidthAccumulator + (25 + _textWidth) + _rightPadding;

            wXtraPanel.Controls.Add(wLabel);
            foreach (Control wControlContainer in ControlContainers)
            {
                wXtraPanel.Controls.Add(wControlContainer);
            }

            Controls.Add(wXtraPanel);
            CustomControlCollection.Add(wXtraPanel);

            // MinimumSize uses the running total of all rows plus the two top margins, and then
            // MinimalSizeChanged is raised.
            _height += wXtraPanel.Height;
            this.MinimumSize = new Size(_minPanelWidth, _height + _topShift + _topShift);
            RaiseMinimalSizeChangeEvent(this, new EventArgs());

            // The row's label is returned as the error place, so callers can mark this row through
            // it.
            ErrorPlace = wLabel;
        }

        private void ControlVisibleChanged(object sender, EventArgs e)
        {
            Control wControl = sender as Control;
            // Only controls sitting directly in a row panel are handled; the form's layout is
            // suspended as well so the resize happens in one pass.
            if (wControl.Parent is XtraPanel)
            {
                SuspendLayout();
                var wParent = FindForm();
                if (wParent != null)
                {
                    wParent.SuspendLayout();
                }

                ((XtraPanel)wControl.Parent).Visible = wControl.Visible || !((XtraPanel)wControl.Parent).Visible;

                // The height is recomputed from scratch over the visible row panels rather than by
                // adjusting _height.
                int wHeightNow = 0;
                foreach (Control wCustomControl in CustomControlCollection)
                {
                    if (wCustomControl.Visible)
                    {
                        wHeightNow += wCustomControl.Height;
                    }
                }
                this.MinimumSize = new Size(this.MinimumSize.Width, wHeightNow);
                this.Size = new Size(this.Size.Width, wHeightNow + _topShift + _topShift);
                RaiseMinimalSizeChangeEvent(this, new EventArgs());

                ResumeLayout();
                
                if (wParent != null)
                {
                    wParent.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Add controls 
        /// </summary>
        /// <param name="LineLabel">Text Label</param>
        /// <param name="ControlContainers">General place</param>
        public void Add(string LineLabel, params Control[] ControlContainers)
        {
            // Convenience overload for callers that do not need the row label back.
            Control wErrorPlace = new Control();
            Add(LineLabel, out wErrorPlace, ControlContainers);
        }
        /// <summary>
        /// Add controls 
        /// </summary>
        /// <param name="Label">Label</param>
        /// <param name="ControlContainer">General place</param>
        /// <param name="ErrorPlace">Place for error</param>
        public void Add(string Label, Control ControlContainer, out Control ErrorPlace)
        {
            Add(Label, out ErrorPlace, ControlContainer);
        }
    }
}
