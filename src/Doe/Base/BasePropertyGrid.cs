using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Base
{
    /// <summary>
    /// The property grid of the object editors: a grid over globalized objects that refreshes
    /// when their values change, with the selection of a property by name.
    /// </summary>
    public class BasePropertyGrid : LivePropertyGrid
    {
        /// <summary>
        /// Shows or hides the toolbar. Setting it while the grid can't lay out its toolbar (before
        /// its handle exists, on a platform without one) is ignored rather than raised.
        /// </summary>
        [DefaultValue(true)]
        public bool ToolbarVisibleWithoutFail
        {
            get { return ToolbarVisible; }
            set
            {
                try
                {
                    ToolbarVisible = value;
                }
                catch (InvalidOperationException)
                {
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        /// <summary>
        /// The name of the selected property; setting it selects the grid item of that property,
        /// when the selected object has one.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedProperty
        {
            get
            {
                GridItem item = SelectedGridItem;
                return item == null || item.PropertyDescriptor == null ? null : item.PropertyDescriptor.Name;
            }
            set
            {
                GridItem item = FindItem(value);
                if (item != null)
                {
                    item.Select();
                }
            }
        }

        private GridItem FindItem(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            GridItem root = SelectedGridItem;
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }
            return root == null ? null : FindItem(root, propertyName);
        }

        private static GridItem FindItem(GridItem parent, string propertyName)
        {
            foreach (GridItem item in parent.GridItems)
            {
                if (item.PropertyDescriptor != null && item.PropertyDescriptor.Name == propertyName)
                {
                    return item;
                }
                GridItem found = FindItem(item, propertyName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
