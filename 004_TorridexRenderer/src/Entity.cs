using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// A placed model: its world transform, which collision tests it takes part in and the
    /// triangles and boxes those tests use (in object space).
    /// </summary>
    public class Entity
    {
        private Matrix _transform = Matrix.Identity;
        private CollisionDetectionType _collisionDetectionType = CollisionDetectionType.None;
        private ReducedModelData _reducedModelData = new ReducedModelData();

        public Matrix Transform { get { return _transform; } set { _transform = value; } }
        public CollisionDetectionType CollisionDetectionType { get { return _collisionDetectionType; } set { _collisionDetectionType = value; } }
        public ReducedModelData ReducedModelData { get { return _reducedModelData; } set { _reducedModelData = value; } }
    }
}
