/*
 * Value record of one scene change: a change type, an Emid and a SpaceCell.
 */
using System;

namespace Torridex.Renderer
{
    public struct SceneUpdateDescription
    {
        public SceneUpdateType Type { get; set; }
        public ulong Emid { get; set; }
        public SpaceCell Cell { get; set; }
    }
}
