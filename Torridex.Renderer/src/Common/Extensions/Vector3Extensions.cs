using Microsoft.Xna.Framework;

namespace Torridex.Common.Extensions
{
    public static class Vector3Extensions
    {
        /// <summary>
        /// From the scene editor's Z-up right-handed axes to XNA's Y-up: (x, y, z) gives (x, z, -y).
        /// </summary>
        public static Vector3 ToXnaCoordinateSystem(this Vector3 value)
        {
            return new Vector3(value.X, value.Z, -value.Y);
        }

        /// <summary>
        /// Degrees to radians, per component.
        /// </summary>
        public static Vector3 ToRadians3(this Vector3 value)
        {
            return new Vector3(MathHelper.ToRadians(value.X), MathHelper.ToRadians(value.Y), MathHelper.ToRadians(value.Z));
        }
    }
}
