/*
 * Extension methods that lazily walk the visual or logical tree below a parent and yield the
 * descendants that are of type T, depth-first, with each match yielded before its own descendants.
 * A null parent yields nothing. Passing false for bRecurse limits the walk to direct children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MainUI
{
    public static class ExtensionMethods
    {
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject oParent, bool bRecurse = true) where T : DependencyObject
        {
            if (oParent != null)
            {
                // GetChildrenCount is read again on each pass, so the loop follows the child count
                // at the moment each lazy step runs.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(oParent); i++)
                {
                    DependencyObject oChild = VisualTreeHelper.GetChild(oParent, i);
                    if (oChild != null && oChild is T)
                    {
                        yield return oChild as T;
                    }
                    if (bRecurse)
                    {
                        // The recursive call keeps the default bRecurse of true, which matches the
                        // caller because this branch runs only when bRecurse is true.
                        foreach (T oGrandChild in FindVisualChildren<T>(oChild))
                        {
                            yield return oGrandChild;
                        }
                    }
                }
            }
        }

        public static IEnumerable<T> FindLogicalChildren<T>(this DependencyObject oParent, bool bRecurse = true) where T : DependencyObject
        {
            if (oParent != null)
            {
                foreach (Object oChild in LogicalTreeHelper.GetChildren(oParent))
                {
                    if (oChild != null && oChild is T)
                    {
                        yield return oChild as T;
                    }

                    // Logical children can be plain objects such as strings, so only
                    // DependencyObjects are descended into.
                    if (bRecurse && oChild is DependencyObject)
                    {
                        DependencyObject oDepChild = oChild as DependencyObject;
                        foreach (T oGrandChild in FindLogicalChildren<T>(oDepChild))
                        {
                            yield return oGrandChild;
                        }
                    }
                }
            }
        }
    }
}
