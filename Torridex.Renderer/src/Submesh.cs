using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// A part of an entity's mesh: its triangles in object space.
    /// </summary>
    public class Submesh
    {
        private readonly Entity _entity;

        public Submesh(Entity entity)
        {
            _entity = entity;
        }

        public IEnumerable<Triangle> Triangles { get { return _entity.ReducedModelData.TriangleList; } }

        /// <summary>
        /// The submesh's transform into the space given by transform (a submesh sits at its
        /// entity's origin, so this is transform itself).
        /// </summary>
        public Matrix Transform(Matrix transform)
        {
            return transform;
        }

        /// <summary>
        /// Triangles (object space) that may touch the moving volume: their world-space bounds meet
        /// aabb, they are not degenerate, and the volume's corners (world space) are not all on one
        /// side of their plane.
        /// </summary>
        public IEnumerable<Tuple<Submesh, Triangle>> FastIntersectNonPlanarTriangles(BoundingBox aabb, Vector3[] vertices)
        {
            var toWorld = _entity.GetTransform();
            foreach (var triangle in Triangles)
            {
                var world = toWorld * triangle;
                if (Triangle.IsNaN(world)) continue;
                if (!BoundingBox.CreateFromPoints(new[] { world.Vertex0, world.Vertex1, world.Vertex2 }).Intersects(aabb)) continue;
                var plane = new Plane(world.Vertex0, world.Vertex1, world.Vertex2);
                var sides = vertices.Select(v => Math.Sign(plane.DotCoordinate(v))).Distinct().ToList();
                if (sides.Count == 1 && sides[0] != 0) continue;
                yield return Tuple.Create(this, triangle);
            }
        }
    }
}
