/*
 * Extends the collapsible splitter so it keeps two docked panes inside a host at usable sizes, and
 * can block collapsing. Setting Control1, Control2, ControlHost or CollapseEnabled each reruns
 * testForCollapse. That picks a ControlToHide once collapsing is off and both panes are known.
 * Resizing the host triggers _controlHost_SizeChanged, which adjusts the pane that is not docked
 * Fill against MinSize and MinExtra. If the splitter collapses while collapsing is disabled, the
 * toggle handler expands it again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// Base Splitter control
    /// </summary>
    public sealed class BaseSplitterControl : NJFLib.Controls.CollapsibleSplitter
    {
        /// <summary>
        /// See NJFLib.Controls.CollapsibleSplitter facade implementation.
        /// </summary>
        public BaseSplitterControl()
        {
            // Lets the splitter undo a collapse the user triggers while CollapseEnabled is false.
            SplitterStateToggled += BaseSplitterControl_SplitterStateToggled;
        }

        /// <summary>
        /// Split control 1
        /// </summary>
        [Category("Collapsing Options")]
        [Bindable( true )]
        [DefaultValue( "" )]
        [Description( "Split control 1" )]
        public Control Control1
        {
            get { return _control1; }
            set
            {
                _control1 = value;

                testForCollapse();
            }
        }

        /// <summary>
        /// Split control 2
        /// </summary>
        [Category("Collapsing Options")]
        [Bindable( true )]
        [DefaultValue( "" )]
        [Description( "Split control 2" )]
        public Control Control2
        {
            get { return _control2; }
            set
            {
                _control2 = value;

                testForCollapse();
            }
        }

        /// <summary>
        /// Host control. It contain splitter, control1, control2.
        /// </summary>
        [Category( "Collapsing Options" )]
        [Bindable( true )]
        [DefaultValue( "" )]
        [Description( "Host control. It contain splitter, control1, control2." )]
        public Control ControlHost
        {
            get { return _controlHost; }
            set
            {
                // Assigning the same host again skips subscribing, so its SizeChanged handler is
                // not attached twice.
                if ( value != _controlHost )
                {
                    _controlHost = value;

                    if ( _controlHost != null )
                    {
                        _controlHost.SizeChanged += _controlHost_SizeChanged;
                    }
                }

                testForCollapse();
            }
        }

        /// <summary>
        /// Enabled/Disabled collapse functionality
        /// </summary>
        [Category( "Collapsing Options" )]
        [Bindable( true )]
        [Description( "Enabled/Disabled collapse functionality" )]
        public bool CollapseEnabled
        {
            get { return _collapseEnabled; }
            set
            {
                _collapseEnabled = value;

                testForCollapse();
            }
        }

        private void _controlHost_SizeChanged( object sender, EventArgs e )
        {
            // Does nothing until both panes and the host are set, because every branch below reads
            // all three.
            if ( Control1 == null || ControlHost == null || Control2 == null )
            {
                return;
            }

            Control controlFill = null;
            Control controlDock = null;

            // Sizes are written to controlFill, the pane not docked Fill. The Fill-docked pane
            // then takes the space that remains.
            if ( Control1.Dock == DockStyle.Fill )
            {
                controlDock = Control1;
                controlFill = Control2;
            }
            else
            {
                controlDock = Control2;
                controlFill = Control1;
            }

            // A splitter docked Top or Bottom divides heights; one docked Left or Right divides
            // widths.
            if ( Dock == DockStyle.Bottom || Dock == DockStyle.Top )
            {
                if ( controlDock.Height < MinExtra )
                {
                    // When the space beside the splitter is smaller than MinSize + MinExtra, it is
                    // split in proportion. For example, host 300, splitter 8, MinSize 200,
                    // MinExtra 100: 292 < 300, so the pane gets 292*200/300 = 194 by integer
                    // division.
                    if ( ControlHost.Height - Height < MinSize + MinExtra )
                    {
                        controlFill.Height = ( ControlHost.Height - Height ) * MinSize / ( MinSize + MinExtra );
                        return;
                    }
                    else if ( controlFill.Height > ControlHost.Height - Height - MinExtra )
                    {
                        controlFill.Height = ControlHost.Height - Height - MinExtra;
                        return;
                    }
                }
                else if ( ControlHost.Height >= Height + MinSize + MinExtra )
                {
                    if ( controlFill.Height < MinSize )
                    {
                        controlFill.Height = MinSize;
                        return;
                    }
                }
            }
            else if ( Dock == DockStyle.Right || Dock == DockStyle.Left )
            {
                if ( controlDock.Width < MinExtra )
                {
                    if ( ControlHost.Width - Width < MinSize + MinExtra )
                    {
                        controlFill.Width = ( ControlHost.Width - Width ) * MinSize / ( MinSize + MinExtra );
                        return;
                    }
                    else if ( controlFill.Width > ControlHost.Width - Width - MinExtra )
                    {
                        controlFill.Width = ControlHost.Width - Width - MinExtra;
                        return;
                    }
                }
                else if ( ControlHost.Width >= Width + MinSize + MinExtra )
                {
                    if ( controlFill.Width < MinSize )
                    {
                        controlFill.Width = MinSize;
                    }
                }
            }
        }

        private void BaseSplitterControl_SplitterStateToggled( object sender, EventArgs e )
        {
            // Runs only when collapsing is disabled and the splitter has just become collapsed.
            // Animations are switched off first, and stay off, so Expand takes effect at once.
            if ( !CollapseEnabled && IsCollapsed )
            {
                if ( UseAnimations )
                {
                    UseAnimations = false;
                }

                Expand();
            }
        }

        private void testForCollapse()
        {
            // Runs from every setter, so the order in which properties are set does not matter.
            // ControlToHide is chosen once, and only while it is still null.
            if ( !CollapseEnabled && ControlToHide == null && Control1 != null && Control2 != null )
            {
                Control controlDock = null;
                // Picks Control1 if it is docked Fill, and otherwise Control2.
                if ( Control1.Dock == DockStyle.Fill )
                {
                    controlDock = Control1;
                }
                else
                {
                    controlDock = Control2;
                }

                ControlToHide = controlDock;
            }
        }

        #region Private members

        /// <summary>
        /// Starts as true, so no ControlToHide is assigned until CollapseEnabled is set to false.
        /// </summary>
        private bool _collapseEnabled = true;
        private Control _control1;
        private Control _control2;
        private Control _controlHost;

        #endregion Private members
    }
}
