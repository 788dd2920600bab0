using Microsoft.Xna.Framework;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    /// <summary>包含处理一个模型网格所需要的任何东西，包括从Content manager中加载的Material的信息
    /// </summary>
    public class Mesh
    {
        /// <summary>对底层Model Mesh实例的引用
        /// <para>可以包含此类中未定义的其它方法和属性</para>
        /// </summary>
        ModelMesh content;
        /// <summary>这个网格所在的实体
        /// </summary>
        Entity parent;
        /// <summary>从模型数据中抽取的材质或光影数据描述
        /// </summary>
        ModelMeshDescription description;

        /// <summary>这个网格所需的材质和（光影属性）使用的纹理贴图集合
        /// </summary>
        Dictionary<int, Texture2D> textures;

        /// <summary>是否为焦点
        /// </summary>
        bool hightlight;

        /// <summary>
        /// Plain accessors with no checks. A field never set stays null, or false for Hightlight.
        /// </summary>
        public ModelMesh Content { get => content; set => content = value; }
        public Entity Parent { get => parent; set => parent = value; }
        public ModelMeshDescription Description { get => description; set => description = value; }
        public Dictionary<int, Texture2D> Textures { get => textures; set => textures = value; }
        public bool Hightlight { get => hightlight; set => hightlight = value; }

        /// <summary>
        /// The parts tested for collisions: one submesh over the parent's triangles
        /// (ReducedModelData, object space).
        /// </summary>
        public IEnumerable<Submesh> Submeshes
        {
            get { return parent == null ? new Submesh[0] : new[] { new Submesh(parent) }; }
        }

        /// <summary>
        /// In object space: the model mesh's sphere, or one around the parent's triangles.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get
            {
                if (content != null) return content.BoundingSphere;
                var points = parent == null ? new List<Vector3>() : parent.ReducedModelData.TriangleList.SelectMany(t => new[] { t.Vertex0, t.Vertex1, t.Vertex2 }).ToList();
                return points.Count == 0 ? new BoundingSphere() : BoundingSphere.CreateFromPoints(points);
            }
        }
    }
}
