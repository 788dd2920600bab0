/*
 * Defines an ObservableCollection subclass that adds nothing, and a helper that adds an item only
 * when Contains does not find it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torridex.WpfUI
{
    /// <summary>
    /// 界面列表的数据集合（聊天室列表、最近访问列表）。
    /// </summary>
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// 列表框数据的操作。
    /// </summary>
    public static class Listbox
    {
        /// <summary>
        /// 加入一项；已在列表中的不重复加入。
        /// </summary>
        public static void Add<T>(ICollection<T> collection, T item)
        {
            // Contains uses the item's equality, so two equal but distinct objects count as the
            // same item and the second is not added.
            if (!collection.Contains(item))
                collection.Add(item);
        }
    }
}
