using System.Windows;
using System.Windows.Media;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Class to help with VisualTree parsing
    /// </summary>
    public static class VisualTree
    {
        /// <summary> 
        /// Finds a Parent of a given item on the visual tree. 
        /// </summary> 
        /// <typeparam name="T">The type of the queried item.</typeparam> 
        /// <param name="childObject">A direct or indirect child of the queried item.</param> 
        /// <returns>The first parent item that matches the submitted type parameter.  
        /// If not matching item can be found,  
        /// a null reference is being returned.</returns> 
        public static T FindVisualParent<T>(object childObject) where T : Visual
        {
            // start with the given item 
            DependencyObject parentObject = childObject as DependencyObject;

            // we've reached the end of the tree 
            if (parentObject == null)
            {
                // A null or non-DependencyObject start ends the search; this also stops the
                // recursion at the root.
                return null;
            }

            // check if the parent matches the type we're looking for 
            if (parentObject is T parent)
            {
                // The start item itself is tested first, so it is returned when it already matches
                // T.
                return parent;
            }

            // Follows only visual parents, so content elements outside the visual tree end the
            // search.
            return parentObject is Visual || parentObject is System.Windows.Media.Media3D.Visual3D
                ? FindVisualParent<T>(VisualTreeHelper.GetParent(parentObject))
                : null;
        }
        /// <summary>
        /// Find Visual Child
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="parentObject"></param>
        /// <returns></returns>
        public static childItem FindVisualChild<childItem>(DependencyObject parentObject) where childItem : DependencyObject
        {
            if (parentObject != null)
            {
                // Depth-first, pre-order: a child is tested before its own descendants, then the
                // next sibling.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parentObject); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parentObject, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Find Visual Child
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="parentObject"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static childItem FindVisualChild<childItem>(DependencyObject parentObject, string name) where childItem : DependencyObject
        {
            if (parentObject != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parentObject); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parentObject, i);
                    // Throws if a matching child of type T is not a FrameworkElement, because Name
                    // is read on a null.
                    if (child != null && child is childItem && (child as FrameworkElement).Name.Equals(name))
                        return (childItem)child;
                    else
                    {
                        // Depth-first, like the overload without a name, and returns the first
                        // match whose Name equals the given name.
                        childItem childOfChild = FindVisualChild<childItem>(child, name);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="child">A direct or indirect child of thequeried item.</param>
        /// <param name="name"></param>
        /// <returns>The first parent item that matches the submitted type parameter. If not matching item can be found, a null reference is being returned.</returns>
        public static T FindAncestor<T>(this DependencyObject child, string name) where T : DependencyObject
        {
            // With no name given, the nearest ancestor of type T is returned whatever its name.
            if (string.IsNullOrEmpty(name))
            {
                return FindAncestor<T>(child);
            }

            // Uses GetParentObject, so logical parents of content elements are also walked.
            var parentObject = child.GetParentObject();
            if (parentObject is null)
            {
                return null;
            }

            var parentItem = parentObject as T;

            // Matching needs both type T and an exact, case-sensitive name match; other ancestors
            // are skipped.
            if (parentItem is FrameworkElement frameworkElement && frameworkElement.Name.Equals(name))
            {
                return parentItem;
            }

            return parentObject.FindAncestor<T>(name);
        }

        /// <summary>
        /// Finds aBody parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="child">A direct or indirect child of thequeried item.</param>
        /// <returns>The first parent item that matches the submitted type parameter. If not matching item can be found, a null reference is being returned.</returns>
        public static T FindAncestor<T>(this DependencyObject child) where T : DependencyObject
        {
            // The child itself is never tested; the search starts at its parent.
            var parentObject = child.GetParentObject();
            var parentItem = parentObject as T;
            if (parentItem != null)
            {
                return parentItem;
            }
            else
            {
                if (parentObject is null)
                {
                    return null;
                }
                else
                {
                    return parentObject.FindAncestor<T>();
                }
            }
        }

        /// <summary>
        /// This method is an alternative to WPF's VisualTreeHelper.GetParent,
        /// which also supports content elements (do note, that for content elements,
        /// this method falls back to the logical parent).
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            // A null child gives null, which ends the FindAncestor recursion.
            if (child is null)
            {
                return null;
            }

            var contentElement = child as ContentElement;

            if (!(contentElement is null))
            {
                // For content elements, the content parent is tried first and the logical parent
                // second.
                if (ContentOperations.GetParent(contentElement) is DependencyObject parent)
                {
                    return parent;
                }

                if (!(contentElement is FrameworkContentElement fce))
                {
                    return null;
                }

                return fce.Parent;
            }

            // For other elements, the logical parent is preferred, with the visual parent as the
            // fallback.
            var childParent = (child as FrameworkElement)?.Parent;
            return childParent is null ? VisualTreeHelper.GetParent(child) : childParent;
        }
    }
}
