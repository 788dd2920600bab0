/*
 * Holds a model's geometry as a triangle list and a list of axis-aligned boxes; the triangle list
 * starts empty while the box list starts null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Torridex.Renderer
{
    public class ReducedModelData
    {
        private List<BoundingBox> _aabbList;
        public List<Triangle> TriangleList { get { return _triangleList; } set { _triangleList = value; } }
        public List<BoundingBox> AabbList { get { return _aabbList; } set { _aabbList = value; } }
        private List<Triangle> _triangleList = new List<Triangle>();
    }
}
