using System.Collections.Generic;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public class ChamberComparer : IComparer<ChamberView>
    {
        /// <summary>
        /// A single shared instance, since the comparer holds no state.
        /// </summary>
        public static readonly ChamberComparer Instance = new ChamberComparer();

        /// <summary>
        /// 按名字，同名的按号码。
        /// </summary>
        public int Compare(ChamberView x, ChamberView y)
        {
            int result = string.Compare(x.Name, y.Name, System.StringComparison.CurrentCulture);
            return result != 0 ? result : x.ID.CompareTo(y.ID);
        }
    }
}
