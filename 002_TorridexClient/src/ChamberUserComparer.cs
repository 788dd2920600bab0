using Torridex.Renderer;
using Torridex.Service.Data;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Torridex.Client
{
    public class ChamberUserComparer : IComparer<ChamberUserView>
    {
        public static ChamberUserComparer Instance = new ChamberUserComparer();
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsOnline(ChamberUserView c)
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(ChamberUserView x, ChamberUserView y)
        {
            // Returning zero makes every pair compare equal, so sorting leaves no defined order;
            // List.Sort is unstable and may still reorder participants.
            return 0;
        }
    }
}
