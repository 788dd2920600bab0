/*
 * Simple scene objects for placing a creature: a world matrix, a point it faces, a height in
 * millimetres and its skeleton handle points. UpdateTransform turns the matrix toward Facing, and
 * CreatureMap derives the head position from the matrix translation and Height, so Frame must be
 * set before either is used.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Torridex.Client
{
    /// <summary>
    /// 另一种角色（按骨架控制点摆放）：Frame 为其世界矩阵，面向点 Facing，身高 Height（毫米）。
    /// </summary>
    public class Creature
    {
        public Creature()
        {
            Frame = Matrix.Identity;
            HandlePoints = new List<CreatureHandlePoint>();
        }

        public Vector3 Facing { get; set; }

        public CreatureMap HostMap { get; set; }

        public Matrix Frame { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// 骨架的控制点。
        /// </summary>
        public List<CreatureHandlePoint> HandlePoints { get; private set; }

        public CreatureHandlePoint HandlePoint(int index)
        {
            return HandlePoints[index];
        }

        /// <summary>
        /// 转向面向点（只在水平面内转）。
        /// </summary>
        public void UpdateTransform()
        {
            // Dropping the vertical part keeps the creature upright; for example, standing at the
            // origin with Facing (3, 5, 4) gives forward (3, 0, 4), normalized to (0.6, 0, 0.8).
            var forward = Facing - Frame.Translation;
            forward.Y = 0;
            // When Facing is straight above, straight below or at the position itself, the
            // flattened vector is zero and cannot be normalized, so the frame is left unchanged.
            if (forward == Vector3.Zero)
                return;
            Frame = Matrix.CreateWorld(Frame.Translation, Vector3.Normalize(forward), Vector3.Up);
        }
    }

    /// <summary>
    /// 角色所在的地图。
    /// </summary>
    public class CreatureMap
    {
        /// <summary>
        /// 头顶的位置：脚下的位置加上身高（毫米换成米）。
        /// </summary>
        public Vector3 GetCreatureHeadPos(Creature creature)
        {
            // For example, Height 1750 lifts the point 1.75 units above the feet.
            return creature.Frame.Translation + Vector3.Up * creature.Height * 0.001f;
        }
    }

    public class CreatureHandlePoint
    {
        public Vector3 SpineDirection { get; set; }
    }
}
