/*
 * Lays out the visible child controls of a group box left to right in TabIndex order and wraps
 * them onto new rows. Resizing the box calls ArrangeControls again. ArrangeControls sorts the
 * visible children by TabIndex and puts the first at FirstControlLocation. Each following control
 * goes after the previous one, spaced by IntervalX, and drops one IntervalY step when it would
 * overflow the width. With Align set, every slot is as wide as the widest child, so the controls
 * line up in columns. At the end the box's Height is set to RecommendedHeight.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using System;

namespace Quest.Toad.SqlServer.Norlera
{ 
    public class SmartGroupControl : GroupControl
    {
        private int _intervalX = 4;
        private int _intervalY = 21;
        private bool _align = true;
        /// <summary>
        /// Remembers the visibility last set through Visible2.
        /// </summary>
        private bool _visible = true;

        private Point _firstControlLocation = new Point(0, 0);

        public SmartGroupControl()
            : base()
        {
            DoubleBuffered = true;
            // Any change in width or height rearranges the children.
            SizeChanged += new EventHandler(SmartGroupControl_SizeChanged);
        }

        private void SmartGroupControl_SizeChanged(object sender, EventArgs e)
        {
            // ArrangeControls sets Height, which raises SizeChanged again. The handler is detached
            // while it runs so the layout does not call itself recursively.
            SizeChanged -= new EventHandler(SmartGroupControl_SizeChanged);
            ArrangeControls();
            SizeChanged += new EventHandler(SmartGroupControl_SizeChanged);
        }

        public bool Visible2
        {
            get { return _visible; }
            set
            {
                _visible = value;
                this.Visible = _visible;
            }
        }

        /// <summary>
        /// Rows are IntervalY apart whatever the height of the controls, and a wrapped control
        /// starts at the first control's X. Worked example with Align on, Width 200, widest child
        /// 80, IntervalX 4 and the first child at (0,0). The second child has recX 84, and
        /// 84+80=164 is within 212, so it goes at (84,0). The third child has recX 168, and
        /// 168+80=248 is over 212, so it wraps to (0,21).
        /// </summary>
        public void ArrangeControls()
        {
            if (Controls.Count < 1) return;
            Control prevControl = null;
            Control firstControl = null;
            Control baseYControl = null;
            int baseX = 0;
            int recX = 0;
            List<Control> orderedControls = new List<Control>();
            List<Control> visibleControls = new List<Control>();
            foreach (Control c in Controls)
            {
                if (c.Visible) visibleControls.Add(c);
            }
            if (visibleControls.Count < 1)
            {
                return;
            }
            // A single visible control is placed directly and needs no sorting.
            if (visibleControls.Count == 1)
            {
                visibleControls[0].Location = FirstControlLocation;
                this.Height = RecommendedHeight;
                return;
            }
            // Selection sort by TabIndex. Because of "<=", the last control met among equal
            // TabIndex values is taken first.
            while (visibleControls.Count > 0)
            {
                int mintab = int.MaxValue;
                Control curControl = null;
                foreach (Control c in visibleControls)
                {
                    if (c.TabIndex <= mintab || visibleControls.Count == 1)
                    {
                        mintab = c.TabIndex;
                        curControl = c;
                    }
                }
                orderedControls.Add(curControl);
                visibleControls.Remove(curControl);
            }
            orderedControls[0].Location = FirstControlLocation;
            firstControl = orderedControls[0];
            prevControl = orderedControls[0];
            baseYControl = orderedControls[0];
            // In aligned mode every slot uses the widest visible width as its step.
            if (this.Align)
            {
                foreach (Control c in orderedControls)
                {
                    if (c.Visible && c.Width > baseX) baseX = c.Width;
                }
            }
            int indx = 0;
            foreach (Control c in orderedControls)
            {
                indx ++;
                if (indx > 1)
                {
                    if (this.Align)
                    {
                        recX = prevControl.Left + baseX + this.IntervalX;
                        // The width test allows 12 pixels past the box's Width before a control
                        // wraps.
                        if (recX + baseX <= this.Width + 12)
                        {
                            c.Location = new Point(recX, baseYControl.Location.Y);
                        }
                        else
                        {
                            c.Location = new Point(firstControl.Location.X, baseYControl.Location.Y + this.IntervalY);
                            // Later controls share the row of this wrapped control and take its Y.
                            baseYControl = c;
                        }
                    }
                    else
                    {
                        // Without Align the step uses the previous control's real width, and the
                        // test uses the current control's width.
                        recX = prevControl.Left + prevControl.Width + this.IntervalX;
                        if (recX + c.Width <= this.Width + 12)
                        {
                            c.Location = new Point(recX, baseYControl.Location.Y);
                        }
                        else
                        {
                            c.Location = new Point(firstControl.Location.X, baseYControl.Location.Y + this.IntervalY);
                            baseYControl = c;
                        }
                    }
                    prevControl = c;
                }
            }
            this.Height = RecommendedHeight;
        }

        public int IntervalX
        {
            set { _intervalX = value; }
            get { return _intervalX; }
        }

        public int IntervalY
        {
            set { _intervalY = value; }
            get { return _intervalY; }
        }

        public bool Align
        {
            set { _align = value; }
            get { return _align; }
        }

        /// <summary>
        /// The lowest Bottom among the visible children plus a 4-pixel margin, or 4 when no child
        /// is visible.
        /// </summary>
        public int RecommendedHeight
        {
            get
            {
                int res = 0;

                foreach (Control c in Controls)
                {
                    if (c.Visible && c.Bottom > res) res = c.Bottom;
                }

                return res + 4;
            }
        }

        /// <summary>
        /// The first control in order is placed here, and wrapped rows start at its X.
        /// </summary>
        public Point FirstControlLocation
        {
            set { _firstControlLocation = value; }
            get { return _firstControlLocation; }
        }
    }
}
