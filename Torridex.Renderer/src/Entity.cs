using System;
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

        private Mesh _mesh;

        /// <summary>
        /// The mesh whose triangles (ReducedModelData, object space) the avatar collides with.
        /// </summary>
        public Mesh Mesh { get { return _mesh ?? (_mesh = new Mesh { Parent = this }); } set { _mesh = value; } }

        public Vector3 Position { get { return _transform.Translation; } }

        /// <summary>
        /// The rotation of Transform as (pitch, yaw, roll), the angles Matrix.CreateFromYawPitchRoll takes.
        /// </summary>
        public Vector3 EulerAngles
        {
            get
            {
                Vector3 scale, translation;
                Quaternion q;
                _transform.Decompose(out scale, out q, out translation);
                float pitch = (float)Math.Asin(MathHelper.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
                float yaw = (float)Math.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y));
                float roll = (float)Math.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z));
                return new Vector3(pitch, yaw, roll);
            }
        }

        public Vector3 Scale
        {
            get
            {
                Vector3 scale, translation;
                Quaternion q;
                _transform.Decompose(out scale, out q, out translation);
                return scale;
            }
        }

        /// <summary>
        /// Mouse picking takes every entity that takes part in some collision test.
        /// </summary>
        public bool IsDetectableMouseRay { get { return _collisionDetectionType != CollisionDetectionType.None; } }

        /// <summary>
        /// The downward (gravity) ray finds only ground.
        /// </summary>
        public bool IsDetectableRayRay { get { return (_collisionDetectionType & CollisionDetectionType.Ground) == CollisionDetectionType.Ground; } }

        public Matrix GetTransform()
        {
            return _transform;
        }

        /// <summary>
        /// Scale (left out when withScale is false), then the rotation (pitch, yaw, roll), then the
        /// translation.
        /// </summary>
        public Matrix GetTransform(Vector3 position, Vector3 eulerAngles, Vector3 scale, bool withScale)
        {
            return (withScale ? Matrix.CreateScale(scale) : Matrix.Identity)
                * Matrix.CreateFromYawPitchRoll(eulerAngles.Y, eulerAngles.X, eulerAngles.Z)
                * Matrix.CreateTranslation(position);
        }

        /// <summary>
        /// The nearest point where the ray meets one of the triangles, in world space; null when
        /// it meets none.
        /// </summary>
        public Vector3? Intersects(Ray ray)
        {
            var objectSpaceRay = ray.GetObjectSpaceRay(_transform);
            float? nearest = null;
            Vector3? hit = null;
            foreach (var triangle in _reducedModelData.TriangleList)
            {
                float? distance;
                Vector3? position;
                if (!objectSpaceRay.Intersects(triangle, out distance, out position)) continue;
                if (nearest.HasValue && nearest.Value <= distance.Value) continue;
                nearest = distance;
                hit = position;
            }
            return hit.HasValue ? Vector3.Transform(hit.Value, _transform) : (Vector3?)null;
        }
    }
}
