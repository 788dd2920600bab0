/*
 * Shows chambers in a tree of groups. Each group's Data holds a RangeObservableCollection of
 * ChamberView, which is bound as the group's children. SetItemSource replaces a chamber with the
 * same ID wherever it is found, or else adds it to the first group, so adding a chamber again
 * replaces it rather than duplicating it. Refresh takes its data from Cache.Chamber.ChamberList,
 * and the two redraw methods rebuild rows without changing the data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;
using Torridex.WpfUI;

namespace Torridex.Client
{
    /// <summary>
    /// 进入过的聊天室的列表，按组显示在树中。
    /// </summary>
    public class ChamberListUserControl : UserControl
    {
        public ChamberListUserControl()
        {
            // The first group must exist, because SetItemSource adds unknown chambers at index 0.
            RangeObservableCollection.Add(new Group { Name = "Chambers", Data = new RangeObservableCollection<ChamberView>() });
            TreeView = new TreeView();
            // Each group's children come from its Data property.
            TreeView.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new System.Windows.Data.Binding("Data") };
            TreeView.ItemsSource = RangeObservableCollection;
            Content = TreeView;
        }

        public TreeView TreeView { get; private set; }

        /// <summary>
        /// 组；每组的 Data 为其聊天室（RangeObservableCollection&lt;ChamberView&gt;）。
        /// </summary>
        public RangeObservableCollection<Group> RangeObservableCollection = new RangeObservableCollection<Group>();

        /// <summary>
        /// 换上聊天室的新资料；不在列表中的加入第一组。
        /// </summary>
        public void SetItemSource(ChamberView cv)
        {
            foreach (Group group in RangeObservableCollection)
            {
                var views = (RangeObservableCollection<ChamberView>)group.Data;
                for (int i = 0; i < views.Count; i++)
                {
                    if (views[i].ID == cv.ID)
                    {
                        // Setting by index replaces the item in place so the tree redraws that
                        // row, and the search stops at the first match.
                        views[i] = cv;
                        return;
                    }
                }
            }
            ((RangeObservableCollection<ChamberView>)RangeObservableCollection[0].Data).Add(cv);
        }

        public void SetItemSource(IList<ChamberView> source)
        {
            foreach (ChamberView cv in source)
                SetItemSource(cv);
        }

        /// <summary>
        /// 重新显示这个聊天室（取缓存中的资料）。
        /// </summary>
        public void Refresh(int chamberId)
        {
            ChamberView cv;
            // Chambers missing from the cache are left as they are.
            if (Cache.Chamber.ChamberList.TryGetValue(chamberId, out cv))
                SetItemSource(cv);
        }

        /// <summary>
        /// 重新显示各聊天室的在线人数。
        /// </summary>
        public void RefreshChannelOnlineNumber()
        {
            TreeView.Items.Refresh();
        }

        /// <summary>
        /// 清除树中生成的各行（选中、展开的状态），按数据重新生成。
        /// </summary>
        public void TreeViewAllInstanceClear()
        {
            // Clearing ItemsSource drops all generated rows before the same collection is set
            // back.
            TreeView.ItemsSource = null;
            TreeView.ItemsSource = RangeObservableCollection;
        }
    }

    /// <summary>
    /// 列表中的一组。
    /// </summary>
    public class Group
    {
        public string Name { get; set; }

        public object Data { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
