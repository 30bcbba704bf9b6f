/*
 * Walks the logical tree below an element lazily, in pre-order. Each match is yielded before its
 * own descendants, and the search still continues inside matches.
 */
using System.Collections.Generic;
using System.Windows;

namespace IxteTia.Controls
{
    public static class LogicalTreeExtensions
    {
        /// <summary>
        /// All elements of type T below the element in the logical tree, depth first.
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject element = child as DependencyObject;
                // Logical children can be plain objects such as string content; they have no
                // children to visit and are skipped.
                if (element == null)
                {
                    continue;
                }
                if (element is T)
                {
                    yield return (T)element;
                }
                foreach (T grandChild in FindLogicalChildren<T>(element))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
