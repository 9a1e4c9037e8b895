/*
 * Stand-in for Infragistics.Windows.Utilities (Infragistics WPF controls): the visual-tree search
 * the shell uses to find the ribbon's tab control.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>
        /// Returns the first element below <paramref name="parent"/> in the visual tree (depth
        /// first) whose type is <paramref name="type"/>, or derives from it when
        /// <paramref name="allowSubclasses"/> is set; null when there is none.
        /// </summary>
        public static DependencyObject GetDescendantFromType(DependencyObject parent, Type type, bool allowSubclasses)
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child.GetType() == type || (allowSubclasses && type.IsInstanceOfType(child)))
                    return child;
                var descendant = GetDescendantFromType(child, type, allowSubclasses);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }
    }
}
