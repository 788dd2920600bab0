/*
 * Picks the world point under the mouse from the camera's click ray: scene geometry first, then
 * the ground plane, then the camera target.
 */
using Microsoft.Xna.Framework;
using Torridex.Client;
using Torridex.Renderer;

namespace Torridex.Grappling
{
    /// <summary>
    /// 鼠标在场景中指向的点。
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// 鼠标 (x, y) 的射线碰到的场景中的点；什么也没碰到时，取它与地面（Y = 0）的交点，
        /// 射线与地面平行时为相机的目标点。
        /// </summary>
        public static Vector3 GetMouseRayHitPosition(int x, int y, Camera camera)
        {
            var ray = camera.GetClickRay(x, y);
            var hit = camera.CollisionDetect(ray);
            if (hit.HasValue)
                return hit.Value;
            var ground = ray.Intersects(new Plane(Vector3.Up, 0));
            // Intersects gives a distance along the ray, or null when there is no hit; a ray from
            // (0,10,0) pointing along (0,-1,0) hits at distance 10, giving (0,0,0).
            return ground.HasValue ? ray.Position + ray.Direction * ground.Value : camera.Target;
        }
    }
}
