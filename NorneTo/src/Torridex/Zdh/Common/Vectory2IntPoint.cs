using Microsoft.Xna.Framework;

namespace Torridex.Zdh.Common
{
    /// <summary>
    /// 화면 좌표(Vector2)를 픽셀 좌표(Point)로 바꾼다.
    /// </summary>
    public static class Vectory2IntPoint
    {
        /// <summary>
        /// 소수점 아래는 버린다.
        /// </summary>
        public static Point V2IPoint(Vector2 value)
        {
            return new Point((int)value.X, (int)value.Y);
        }
    }
}
