/*
 * Builds an axis-aligned box of cells from any two corner cells by taking the smaller and the
 * larger coordinate on each axis separately.
 */
using System;

namespace Torridex.Renderer
{
    /// <summary>
    /// The cells from Min to Max, both included.
    /// </summary>
    public struct SpaceBound
    {
        public SpaceCell Min;
        public SpaceCell Max;

        public static SpaceBound FromCell(SpaceCell cell0, SpaceCell cell1)
        {
            // Example: (3,1,5) and (0,4,2) give Min (0,1,2) and Max (3,4,5), so the corners may
            // come in any order.
            return new SpaceBound
            {
                Min = new SpaceCell(Math.Min(cell0.X, cell1.X), Math.Min(cell0.Y, cell1.Y), Math.Min(cell0.Z, cell1.Z)),
                Max = new SpaceCell(Math.Max(cell0.X, cell1.X), Math.Max(cell0.Y, cell1.Y), Math.Max(cell0.Z, cell1.Z))
            };
        }
    }
}
