using System.Collections.Generic;
using Torridex.Service.Data;

namespace Torridex.Client
{
/// <summary>
    /// 展厅通道比较器
    /// </summary>
    public class ChamberChannelComparer : IComparer<ChamberChannel>
    {
        public static ChamberChannelComparer Instance = new ChamberChannelComparer();


        /// <summary>
        /// Every pair compares equal, so sorting with this comparer imposes no order.
        /// </summary>
        public int Compare( ChamberChannel x, ChamberChannel y )
        {
            return 0;
        }
    }
}
