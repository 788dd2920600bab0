using System;
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// A cube of Units on each side; a two-dimension space keeps Y at 0.
    /// </summary>
    public struct SpaceCell : IEquatable<SpaceCell>
    {
        public int X;
        public int Y;
        public int Z;

        public SpaceCell(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Floors position / Units per axis, so -0.5 falls in cell -1.
        /// </summary>
        public static SpaceCell FromPosition(Vector3 position, SpaceDescription description)
        {
            var cell = position / description.Units;
            return new SpaceCell((int)Math.Floor(cell.X),
                description.Type == SpaceType.TwoDimension ? 0 : (int)Math.Floor(cell.Y),
                (int)Math.Floor(cell.Z));
        }

        public bool Equals(SpaceCell other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is SpaceCell && Equals((SpaceCell)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
    }
}
