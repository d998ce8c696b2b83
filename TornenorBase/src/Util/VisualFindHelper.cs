/*
 * Walks the logical tree recursively and lazily, yielding each descendant of the requested type.
 */
using System.Collections.Generic;
using System.Windows;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 元素树查找
    /// </summary>
    public static class VisualFindHelper
    {
        /// <summary>
        /// 逻辑树中 parent 之下（不含 parent）所有 T 类型的元素，按深度优先的先序
        /// </summary>
        public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                // Logical children can be plain objects such as strings; these are skipped and not
                // searched.
                var element = child as DependencyObject;
                if (element == null)
                {
                    continue;
                }
                var match = element as T;
                if (match != null)
                {
                    yield return match;
                }
                // The search continues below matches too, so nested T elements are all returned,
                // each after its ancestor.
                foreach (var descendant in FindLogicalChildren<T>(element))
                {
                    yield return descendant;
                }
            }
        }
    }
}
