/*
 * WPF control that lists databases in mainList, where each row's container holds a nested ListBox
 * named checkersList. It tracks which database and which checker are focused, and raises
 * FocusedDatabaseChanged and FocusedCheckerChanged. When the database selection moves, it unhooks
 * the previous nested list and hooks the new row's nested list. It then either pushes the
 * remembered checker into that list or adopts the checker the list already shows. Assigning Items
 * selects the first row. The preview mouse-down handler selects the database row that contains the
 * clicked element, so a click inside the nested list also switches the database.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    using Converters;

    /// <summary>
    /// Interaction logic for WPFDatabaseViewerControl.xaml
    /// </summary>
    partial class WPFDatabaseViewerControl
    {
        /// <summary>
        /// The callback selects the first row whenever a non-null list arrives through SetValue,
        /// including data binding, which never calls the CLR setter.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", 
                                                                                              typeof(List<DatabaseHealthCheckInfoWPF>), 
                                                                                              typeof(WPFDatabaseViewerControl),
                                                                                              new FrameworkPropertyMetadata(default(List<DatabaseHealthCheckInfoWPF>), FrameworkPropertyMetadataOptions.AffectsRender, ItemsPropertyChangedCallback));

        public event EventHandler FocusedDatabaseChanged;

        public event EventHandler FocusedCheckerChanged;

        /// <summary>
        /// The checker list of the currently selected row, or null. Only this list has
        /// FocusedCheckers_SelectionChanged attached.
        /// </summary>
        ListBox _focusedCheckers;
        /// <summary>
        /// The last checker chosen, kept across database switches so the same checker can be
        /// reapplied to the next row's list.
        /// </summary>
        DatabaseHealthCheckers _focusedChecker;

        private void OnFocusedCheckerChanged()
        {
            if(FocusedCheckerChanged != null)
            {
                FocusedCheckerChanged(this, EventArgs.Empty);
            }
        }

        private static void ItemsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Assigning null leaves the current selection alone.
            if(e.NewValue != null)
            {
                var control = (WPFDatabaseViewerControl)d;
                control.mainList.SelectedIndex = 0;
            }
        }

        public WPFDatabaseViewerControl()
        {
            InitializeComponent();

            // Single selection, so SelectedItem and SelectedIndex always name at most one
            // database.
            mainList.SelectionMode = SelectionMode.Single;
            mainList.SelectionChanged += MainList_SelectionChanged;
        }

        public DatabaseHealthCheckInfoWPF FocusedDatabase
        {
            get
            {
                return (DatabaseHealthCheckInfoWPF)mainList.SelectedItem;
            }
        }

        public DatabaseHealthCheckers FocusedChecker
        {
            get
            {
                return _focusedChecker;
            }
            set
            {
                // The value is stored even when no nested list is hooked, so
                // MainList_SelectionChanged can apply it later.
                _focusedChecker = value;
                if(_focusedCheckers != null)
                {
                    _focusedCheckers.SelectedValue = value;
                }
            }
        }

        public List<DatabaseHealthCheckInfoWPF> Items
        {
            get { return (List<DatabaseHealthCheckInfoWPF>)GetValue(ItemsProperty); }
            set
            {
                SetValue(ItemsProperty, value);
                // Unlike the callback, this runs even when the new value is null.
                mainList.SelectedIndex = 0;
            }
        }

        private void MainList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detach first, so the previous row's list no longer updates _focusedChecker.
            if (_focusedCheckers != null)
                _focusedCheckers.SelectionChanged -= FocusedCheckers_SelectionChanged;

            _focusedCheckers = null;
            ListBoxItem lbi = null;

            if (mainList.SelectedIndex != -1)
                lbi = (ListBoxItem)this.mainList.ItemContainerGenerator.ContainerFromIndex(mainList.SelectedIndex);

            if (lbi != null)
                _focusedCheckers = lbi.FindChild<ListBox>("checkersList");

            if (_focusedCheckers != null)
            {
                _focusedCheckers.SelectionChanged += FocusedCheckers_SelectionChanged;

                // If the row's list shows nothing or None, the remembered checker is pushed into
                // it, unless that is None too. Otherwise the row already has a checker, so the
                // handler is called directly to adopt it, because no selection change would fire
                // for it.
                if (_focusedCheckers.SelectedValue == null 
                    || (DatabaseHealthCheckers)_focusedCheckers.SelectedValue == DatabaseHealthCheckers.None)
                {
                    if (_focusedChecker != DatabaseHealthCheckers.None)
                        _focusedCheckers.SelectedValue = _focusedChecker;
                }
                else
                {
                    // The handler ignores its arguments, so nulls are passed.
                    FocusedCheckers_SelectionChanged(null, null);
                }
            }

            // Raised after the checker is settled, so listeners can read both FocusedDatabase and
            // FocusedChecker.
            if (!ReferenceEquals(FocusedDatabaseChanged, null))
                FocusedDatabaseChanged(this, EventArgs.Empty);
        }

        private void FocusedCheckers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection keeps the previous focused checker.
            if (_focusedCheckers.SelectedValue != null)
            {
                _focusedChecker = (DatabaseHealthCheckers)_focusedCheckers.SelectedValue;
                OnFocusedCheckerChanged();
            }
        }

        private void WPFDatabaseViewerControl_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element that was hit, which may sit deep inside a
            // nested checker item.
            var obj = (DependencyObject)e.OriginalSource;

            //find the parent node to mark it selected.                        
            while (obj != null)
            {
                // Walks outward through ListBoxItem ancestors. An item of the nested checker list
                // does not hold a DatabaseHealthCheckInfoWPF, so the search continues past it
                // until it reaches the outer database row.
                var item = obj.GetVisualAncestorExt<ListBoxItem>();

                if (item == null)
                {
                    break;
                }
                else if(item.Content is DatabaseHealthCheckInfoWPF)
                {
                    mainList.SelectedItem = item.Content;
                    break;
                }
               
                // Continue the search from above the item just checked.
                obj = item; 
            }

        }
    }
}
