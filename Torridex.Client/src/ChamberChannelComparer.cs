/*
 * Orders chamber channels by SortID, and by ID when the SortID values are equal.
 */
using System.Collections.Generic;
using Torridex.Service.Data;

namespace Torridex.Client
{
/// <summary>
    /// 展厅通道比较器
    /// </summary>
    public class ChamberChannelComparer : IComparer<ChamberChannel>
    {
        /// <summary>
        /// One shared instance; the comparer holds no state.
        /// </summary>
        public static ChamberChannelComparer Instance = new ChamberChannelComparer();


        /// <summary>
        /// 按频道的顺序（SortID），相同的按号码。
        /// </summary>
        public int Compare( ChamberChannel x, ChamberChannel y )
        {
            // Both SortIDs 3 with IDs 7 and 5 puts ID 5 first; a null channel throws.
            return x.SortID != y.SortID ? x.SortID.CompareTo(y.SortID) : x.ID.CompareTo(y.ID);
        }
    }
}
