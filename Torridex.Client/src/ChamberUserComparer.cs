/*
 * Orders chamber users for display. Online users come first, then users are ordered by Role's own
 * ordering, then by name under the current culture. One shared static instance serves every
 * caller.
 */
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
            // Hide counts as offline here, so hidden users sort together with offline ones.
            return c.Status != ContactStatus.Offline && c.Status != ContactStatus.Hide;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(ChamberUserView x, ChamberUserView y)
        {
            // 在线的在前，再按身份（拥有者、管理员……访客），再按名字
            if (IsOnline(x) != IsOnline(y))
                return IsOnline(x) ? -1 : 1;
            if (x.Role != y.Role)
                return x.Role.CompareTo(y.Role);
            return string.Compare(x.Name, y.Name, System.StringComparison.CurrentCulture);
        }
    }
}
