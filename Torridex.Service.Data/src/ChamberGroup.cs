/*
 * Holds one node of a tree of groups whose children are either subgroups or chamber views, plus a
 * separate list of hanged views kept out of the displayed children. Lookups and removals by id
 * look only at this node's direct children, while Reset and the active check walk the subgroups
 * recursively.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Torridex.Service.Data
{
    /// <summary>
    /// 展厅树的一个分组：子项是分组（ChamberGroup）或展厅（ChamberView）。
    /// 不可见（挂起）的展厅放在 HangedChilds 中，不在树中显示。
    /// </summary>
    public class ChamberGroup
    {
        public string Name { get; set; }

        public int ItemCategory { get; set; }

        public int Index { get; set; }

        public ObservableCollection<object> Childs { get; } = new ObservableCollection<object>();

        public ObservableCollection<ChamberView> HangedChilds { get; } = new ObservableCollection<ChamberView>();

        /// <summary>
        /// 清空各级分组中的展厅（显示的与挂起的），分组保留。
        /// </summary>
        public void Reset()
        {
            // The matching views are first copied to a list, because removing items from an
            // ObservableCollection while enumerating it throws.
            foreach (var c in Childs.OfType<ChamberView>().ToList())
                Childs.Remove(c);
            HangedChilds.Clear();
            // Only views are removed, so the subgroups stay in Childs and each is reset in turn,
            // leaving an empty tree of groups.
            foreach (var g in Childs.OfType<ChamberGroup>())
                g.Reset();
        }

        public void AppendChild(object child)
        {
            Childs.Add(child);
        }

        public void AppendHangedChild(ChamberView chamberView)
        {
            HangedChilds.Add(chamberView);
        }

        /// <summary>
        /// 是否有名为 name 的子分组。
        /// </summary>
        public bool IsExistChildsByName(string name)
        {
            return Childs.OfType<ChamberGroup>().Any(g => g.Name == name);
        }

        public bool IsExistChild(int chamberId)
        {
            return Childs.OfType<ChamberView>().Any(c => c.ID == chamberId);
        }

        public bool IsContainHangedChild(int chamberId)
        {
            return HangedChilds.Any(c => c.ID == chamberId);
        }

        /// <summary>
        /// 以新的展厅资料替换同号的挂起展厅。
        /// </summary>
        public void SetChamberView(ChamberView chamberView)
        {
            // Every hanged view with the same ID is replaced. When none matches, nothing is added.
            for (int i = 0; i < HangedChilds.Count; i++)
            {
                if (HangedChilds[i].ID == chamberView.ID)
                    HangedChilds[i] = chamberView;
            }
        }

        public void RemoveChild(int chamberId)
        {
            foreach (var c in Childs.OfType<ChamberView>().Where(c => c.ID == chamberId).ToList())
                Childs.Remove(c);
        }

        public void RemoveHangedChild(int chamberId)
        {
            foreach (var c in HangedChilds.Where(c => c.ID == chamberId).ToList())
                HangedChilds.Remove(c);
        }

        /// <summary>
        /// 树中（各级分组）是否有显示着的（活动的）展厅。
        /// </summary>
        public bool IsExistActiveVisitedChambers()
        {
            // Returns at the first active view found, checking this node's direct views before
            // descending. Hanged views are never checked.
            return Childs.OfType<ChamberView>().Any(c => c.Active())
                || Childs.OfType<ChamberGroup>().Any(g => g.IsExistActiveVisitedChambers());
        }
    }
}
