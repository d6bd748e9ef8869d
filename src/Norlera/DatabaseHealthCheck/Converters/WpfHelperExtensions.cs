using System.Windows;
using System.Windows.Media;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck.Converters
{
    /// <summary>
    /// Extension helpers for searching WPF element trees. Each search returns null when nothing
    /// matches.
    /// </summary>
    internal static class WpfHelperExtensions
    {
        #region FindChild

        /// <summary>
        /// Obtains the child control of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the child control.</typeparam>
        /// <param name="parent">The parent control.</param>
        /// <param name="childName">
        /// The name of the child control.
        /// If null, only the type is taken into account.
        /// </param>
        /// <returns>The child control of the specified type, if it exists; otherwise, null.</returns>
        public static T FindChild<T>(this DependencyObject parent, string childName)
            where T : DependencyObject
        {
            // A null parent yields null instead of starting a search.
            if (parent == null) return null;

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            // Depth-first search in child order. A child's whole subtree is searched before its
            // next sibling, so the first match in that order wins.
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var childType = child as T;
                // Only children that are not T are descended into. A T whose name does not match
                // is skipped together with its subtree.
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);
                    // If the child is found, break so we do not overwrite the founChild
                    if (foundChild != null)
                    {
                        break;
                    }
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // Name matching needs a FrameworkElement. Any other T never matches when a
                    // name is given.
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            // Null when no descendant matched. The parent itself is never tested.
            return foundChild;
        }

        #endregion FingChild

        #region Logical Tree Methods

        /// <summary>
        /// Extension method returning the parent of the object in the WPF logical tree.
        /// </summary>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static DependencyObject LogicalParent(this DependencyObject obj)
        {
            return LogicalTreeHelper.GetParent(obj);
        }

        /// <summary>
        /// Extension method to walk a WPF logical tree from leaf to root picking up the first instance of the type
        /// specified in T.  This method will walk through elements like PropertyGridTableCell that are styled as
        /// ContentElement so it is wholly WPF Logical Tree specific.
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static T GetLogicalAncestorExt<T>(this DependencyObject obj) where T : DependencyObject
        {
            var parent = default(T);
            var current = obj;
            var itterated = obj;
            // Each step prefers the logical parent and falls back to TemplatedParent only when
            // there is none. This lets the walk leave a template and continue in the element that
            // hosts it. The starting object itself is never tested.
            while (parent == null && ((itterated = LogicalTreeHelper.GetParent(current)) != null ||
                                      (current is FrameworkElement &&
                                       (itterated = (current as FrameworkElement).TemplatedParent) != null) ||
                                      (current is FrameworkContentElement &&
                                       (itterated = (current as FrameworkContentElement).TemplatedParent) != null)))
            {
                // A non-T ancestor leaves parent null and the loop climbs on. It stops at the
                // first T, or when no logical or templated parent remains.
                parent = itterated as T;
                current = itterated;
            }
            return parent;
        }

        /// <summary>
        /// Extension method to walk a WPF logical tree from leaf to root picking up the first instance of the type
        /// specified in T.  This method will stop if the tree jumps a styled content element and thus will stop if it
        /// hits a PropertyGridTable for example.
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static T GetLogicalAncestor<T>(this DependencyObject obj) where T : DependencyObject
        {
            var parent = default(T);

            var current = obj;
            // Follows logical parents only, so the walk ends at the root of a template instead of
            // crossing into its host. The starting object is not tested.
            while (parent == null && ((current = LogicalTreeHelper.GetParent(current)) != null))
            {
                parent = current as T;
            }
            return parent;
        }

        /// <summary>
        /// Extension method to walk a WPF logical tree from leaf to root picking up the first instance of the type
        /// specified in T.  
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <param name="followTemplatedParent">Follow the logical tree into a templated parent.</param>
        /// <returns></returns>
        public static T GetLogicalAncestor<T>(this DependencyObject obj, bool followTemplatedParent) where T : DependencyObject
        {
            // False uses the plain logical walk. True also crosses into templated parents.
            if (!followTemplatedParent)
            {
                return obj.GetLogicalAncestor<T>();
            }
            return obj.GetLogicalAncestorExt<T>();
        }

        #endregion Logical Tree Methods

        #region Visual Tree Methods

        /// <summary>
        /// Extension method returning the parent of the object in the WPF visual tree.
        /// </summary>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static DependencyObject VisualParent(this DependencyObject obj)
        {
            return VisualTreeHelper.GetParent(obj);
        }

        /// <summary>
        /// Extension method to walk a WPF Visual tree from leaf to root picking up the first instance of the type
        /// specified in T.  This method will walk through elements like PropertyGridTableCell that are styled as
        /// ContentElement so it is wholly WPF Visual Tree specific.
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static T GetVisualAncestorExt<T>(this DependencyObject obj) where T : DependencyObject
        {
            var parent = default(T);

            var current = obj;
            var itterated = obj;
            // Same fallback order as the logical version: visual parent first, then
            // TemplatedParent. The starting object is never tested.
            while (parent == null && ((itterated = VisualTreeHelper.GetParent(current)) != null ||
                            (current is FrameworkElement &&
                             (itterated = (current as FrameworkElement).TemplatedParent) != null) ||
                            (current is FrameworkContentElement &&
                             (itterated = (current as FrameworkContentElement).TemplatedParent) != null)))
            {
                parent = itterated as T;
                current = itterated;
            }
            return parent;
        }


        /// <summary>
        /// Extension method to walk a WPF Visual tree from leaf to root picking up the first instance of the type
        /// specified in T.  This method will stop if the tree jumps a styled content element and thus will stop if it
        /// hits a PropertyGridTable for example.
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <returns></returns>
        public static T GetVisualAncestor<T>(this DependencyObject obj) where T : DependencyObject
        {
            var parent = default(T);

            var current = obj;
            // Visual parents only. The walk ends at the visual root and obj itself is not tested.
            while (parent == null && ((current = VisualTreeHelper.GetParent(current)) != null))
            {
                parent = current as T;
            }
            return parent;
        }

        /// <summary>
        /// Extension method to walk a WPF Visual tree from leaf to root picking up the first instance of the type
        /// specified in T.  
        /// </summary>
        /// <typeparam name="T">The type to look for as we walk up the tree.</typeparam>
        /// <param name="obj">The DependencyObject we will start from on this instance method.</param>
        /// <param name="followTemplatedParent">Follow the visual tree into a templated parent.</param>
        /// <returns></returns>
        public static T GetVisualAncestor<T>(this DependencyObject obj, bool followTemplatedParent) where T : DependencyObject
        {
            // False uses the plain visual walk. True also crosses into templated parents.
            if (!followTemplatedParent)
            {
                return obj.GetVisualAncestor<T>();
            }
            return obj.GetVisualAncestorExt<T>();
        }

        #endregion VisualTree Methods

        /// <summary>
        /// Converts WPF point to drawing point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        public static System.Drawing.Point ToDrawingPoint(this Point point)
        {
            // Convert.ToInt32 rounds to the nearest integer, ties to even: X = 2.5 gives 2 and X =
            // 3.5 gives 4. NaN or values outside the Int32 range throw OverflowException.
            return new System.Drawing.Point(System.Convert.ToInt32(point.X), System.Convert.ToInt32(point.Y));
        }


        public static void PrintVisualTree(this DependencyObject obj)
        {
            PrintVisualTree(obj, 0);
        }

        /// <summary>
        /// Visits every descendant depth first. Depth starts at 0 for the object passed in and
        /// grows by one per level below it.
        /// </summary>
        static void PrintVisualTree(DependencyObject obj, int depth)
        {
            int numVisualChildren = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < numVisualChildren; i++)
            {
                PrintVisualTree(VisualTreeHelper.GetChild(obj, i), depth + 1);
            }
        }
    }
}
