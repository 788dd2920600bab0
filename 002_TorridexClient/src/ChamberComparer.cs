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
        /// Returns 0 for every pair, so sorting treats all rooms as equal.
        /// </summary>
        public int Compare(ChamberView x, ChamberView y)
        {
            return 0;
        }
    }
}
