using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// Box and ray helpers for the avatar's collision tests.
    /// </summary>
    public static class CollisionExtensionMethods
    {
        /// <summary>
        /// The box spanned by two corners given in any order.
        /// </summary>
        public static BoundingBox GetAabb(this Vector3 corner, Vector3 otherCorner)
        {
            return new BoundingBox(Vector3.Min(corner, otherCorner), Vector3.Max(corner, otherCorner));
        }

        /// <summary>
        /// The axis-aligned box around this box's corners moved by transform.
        /// </summary>
        public static BoundingBox SetBoundings(this BoundingBox box, Matrix transform)
        {
            var corners = box.GetCorners();
            Vector3.Transform(corners, ref transform, corners);
            return BoundingBox.CreateFromPoints(corners);
        }

        /// <summary>
        /// The distance along the ray to the triangle; null when the ray misses it.
        /// </summary>
        public static float? Intersects(this Ray ray, Triangle triangle)
        {
            float? distance;
            ray.Intersects(triangle, out distance);
            return distance;
        }
    }

    /// <summary>
    /// The scene's top level: every entity its entity managers hold.
    /// </summary>
    public class SceneRoot
    {
        private readonly SceneManager _sceneManager;

        public SceneRoot(SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
        }

        public System.Collections.Generic.IEnumerable<Entity> Children
        {
            get
            {
                var children = new System.Collections.Generic.HashSet<Entity>();
                foreach (var entityManager in _sceneManager.Emcd.Values)
                    foreach (var cell in entityManager.Space.Cells.Values)
                        children.UnionWith(cell);
                return children;
            }
        }
    }

    /// <summary>
    /// The scene editor's state: the entity being dragged and the one selected.
    /// </summary>
    public class EntityEditor
    {
        public static readonly EntityEditor Instance = new EntityEditor();

        public Entity DragEntity { get; set; }

        public Entity SelectedEntity { get; set; }
    }
}
