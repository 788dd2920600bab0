/*
 * Pairs an optional hit distance with the entity that was hit.
 */
namespace Torridex.Renderer
{
    public class CameraCollisionDetectionResult
    {
        public float? Spacing { get; set; }
        public Entity Obstacle { get; set; }
    }
}
