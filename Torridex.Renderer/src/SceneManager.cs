using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    /// <summary>
    /// Owns the camera and the entity managers of a scene. The camera reads the viewport size,
    /// aspect ratio and planes from here and is moved once per Render.
    /// </summary>
    public class SceneManager
    {
        private int _width;
        private int _height;
        private float _nearPlaneDistance = 0.1f;
        private float _farPlaneDistance = 1000f;
        private Camera _camera;
        /// <summary>
        /// key:emid (EntityManager.Get); value:entity manager
        /// </summary>
        private Dictionary<ulong, EntityManager> _emcd = new Dictionary<ulong, EntityManager>();

        public SceneManager()
        {
            _camera = new Camera(this);
        }

        public int Width { get { return _width; } set { _width = value; } }
        public int Height { get { return _height; } set { _height = value; } }
        /// <summary>
        /// Width / Height; only read while both are non-zero.
        /// </summary>
        public float AspectRatio { get { return (float)_width / _height; } }
        public float NearPlaneDistance { get { return _nearPlaneDistance; } set { _nearPlaneDistance = value; } }
        public float FarPlaneDistance { get { return _farPlaneDistance; } set { _farPlaneDistance = value; } }
        public Camera Camera { get { return _camera; } }
        public Dictionary<ulong, EntityManager> Emcd { get { return _emcd; } }
        public SceneRoot Root { get { return _root ?? (_root = new SceneRoot(this)); } }
        private SceneRoot _root;

        /// <summary>
        /// Called once per frame: moves the camera from this frame's mouse deltas.
        /// </summary>
        public virtual void Render(GameTime gameTime)
        {
            _camera.Update(gameTime);
        }

        /// <summary>
        /// Places a scene model as an entity (scale, rotation, then position), filed by its owner
        /// (emid) and cell. With a content manager the model named by ModelName is loaded into the
        /// entity's mesh and its triangles (object space) become the collision data.
        /// </summary>
        public Entity AddEntity(SceneModelData smd, ContentManager cm)
        {
            var entity = new Entity
            {
                Transform = Matrix.CreateScale(smd.Scale) * Matrix.CreateFromYawPitchRoll(smd.Rotation.Y, smd.Rotation.X, smd.Rotation.Z) * Matrix.CreateTranslation(smd.Position),
                CollisionDetectionType = CollisionDetectionType.Metope | CollisionDetectionType.Ground | CollisionDetectionType.Camera
            };
            if (cm != null)
            {
                var model = cm.Load<Model>(smd.ModelName);
                foreach (var mesh in model.Meshes)
                {
                    entity.Mesh.Content = entity.Mesh.Content ?? mesh;
                    foreach (var part in mesh.MeshParts)
                        entity.ReducedModelData.TriangleList.AddRange(GetTriangles(part));
                }
            }
            EntityManager em;
            if (!_emcd.TryGetValue(smd.OwnerId, out em))
                _emcd.Add(smd.OwnerId, em = new EntityManager(new SpaceDescription(smd.Units, smd.Units, SpaceType.ThreeDimension)));
            var cell = SpaceCell.FromPosition(smd.Position, em.Description);
            HashSet<Entity> entities;
            if (!em.Space.Cells.TryGetValue(cell, out entities))
                em.Space.Cells.Add(cell, entities = new HashSet<Entity>());
            entities.Add(entity);
            return entity;
        }

        private static IEnumerable<Triangle> GetTriangles(ModelMeshPart part)
        {
            int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
            var vertices = new Vector3[part.NumVertices];
            part.VertexBuffer.GetData(part.VertexOffset * stride, vertices, 0, part.NumVertices, stride);
            var indices = new int[part.PrimitiveCount * 3];
            if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                var shorts = new ushort[indices.Length];
                part.IndexBuffer.GetData(part.StartIndex * 2, shorts, 0, shorts.Length);
                for (int i = 0; i < shorts.Length; i++) indices[i] = shorts[i];
            }
            else
            {
                part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, indices.Length);
            }
            for (int i = 0; i < indices.Length; i += 3)
                yield return new Triangle(vertices[indices[i]], vertices[indices[i + 1]], vertices[indices[i + 2]]);
        }

        /// <summary>
        /// Draws the entities that hold a loaded model with the camera's view.
        /// </summary>
        public void DrawEntities()
        {
            foreach (var entity in Root.Children)
            {
                var mesh = entity.Mesh.Content;
                if (mesh == null) continue;
                foreach (var effect in mesh.Effects)
                {
                    var matrices = effect as IEffectMatrices;
                    if (matrices == null) continue;
                    matrices.World = mesh.ParentBone.Transform * entity.GetTransform();
                    matrices.View = _camera.View;
                    matrices.Projection = _camera.Projection;
                }
                mesh.Draw();
            }
        }
    }
}
