/*
 * Builds the 36 vertices of an axis-aligned box centred on the origin, for drawing as a
 * non-indexed triangle list with one texture mapped whole onto each face. Each face has its own
 * normal and UV corners, so corner positions repeat rather than being shared, which gives flat
 * shading per face. Slots are written out of order; read by slot, every triangle winds clockwise
 * seen from outside its face, the order XNA's default CullCounterClockwise state draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer.Graphics
{
    public struct CubePrimitiveData
    {
        /// <summary>
        /// An array is a reference, so copies of this struct share the same vertices.
        /// </summary>
        public VertexPositionNormalTexture[] Vertices;
        public CubePrimitiveData(float width, float height, float depth)
        {
            Vertices = new VertexPositionNormalTexture[36];
            // Corners sit at plus or minus half of each extent: width 2, height 4 and depth 6 give
            // corners at (±1, ±2, ±3).
            Vector3 topLeftFront = new Vector3(-width / 2.0f, height / 2.0f, depth / 2.0f);
            Vector3 bottomLeftFront = new Vector3(-width / 2.0f, -height / 2.0f, depth / 2.0f);
            Vector3 topRightFront = new Vector3(width / 2.0f, height / 2.0f, depth / 2.0f);
            Vector3 bottomRightFront = new Vector3(width / 2.0f, -height / 2.0f, depth / 2.0f);
            Vector3 topLeftBack = new Vector3(-width / 2.0f, height / 2.0f, -depth / 2.0f);
            Vector3 topRightBack = new Vector3(width / 2.0f, height / 2.0f, -depth / 2.0f);
            Vector3 bottomLeftBack = new Vector3(-width / 2.0f, -height / 2.0f, -depth / 2.0f);
            Vector3 bottomRightBack = new Vector3(width / 2.0f, -height / 2.0f, -depth / 2.0f);

            // Texture v grows downward, so the upper edge of a face takes v 0.
            Vector2 uvLeftTop = new Vector2(0.0f, 0.0f);
            Vector2 uvRightTop = new Vector2(1.0f, 0.0f);
            Vector2 uvLeftBottom = new Vector2(0.0f, 1.0f);
            Vector2 uvRightBottom = new Vector2(1.0f, 1.0f);

            // One outward unit normal per face, matching the axis the face lies across.
            Vector3 frontNoraml = new Vector3(0.0f, 0.0f, 1.0f);
            Vector3 backNoraml = new Vector3(0.0f, 0.0f, -1.0f);
            Vector3 topNoraml = new Vector3(0.0f, 1.0f, 0.0f);
            Vector3 bottomNoraml = new Vector3(0.0f, -1.0f, 0.0f);
            Vector3 leftNoraml = new Vector3(-1.0f, 0.0f, 0.0f);
            Vector3 rightNoraml = new Vector3(1.0f, 0.0f, 0.0f);

            //	上下左右前后6个面，每个面上2个三角形，每个三角形3个顶点，总计36个顶点
            Vertices[0] = new VertexPositionNormalTexture(topLeftFront, frontNoraml, uvLeftTop);
            // Front face at +Z, as the triangles in slots 0 to 2 and 3 to 5.
            Vertices[2] = new VertexPositionNormalTexture(bottomLeftFront, frontNoraml, uvLeftBottom);
            Vertices[1] = new VertexPositionNormalTexture(topRightFront, frontNoraml, uvRightTop);
            Vertices[3] = new VertexPositionNormalTexture(bottomLeftFront, frontNoraml, uvLeftBottom);
            Vertices[5] = new VertexPositionNormalTexture(bottomRightFront, frontNoraml, uvRightBottom);
            Vertices[4] = new VertexPositionNormalTexture(topRightFront, frontNoraml, uvRightTop);

            // Back face UVs are mirrored in u, with topLeftBack at u 1, so the texture reads left
            // to right when seen from behind.
            Vertices[6] = new VertexPositionNormalTexture(topLeftBack, backNoraml, uvRightTop);
            Vertices[8] = new VertexPositionNormalTexture(topRightBack, backNoraml, uvLeftTop);
            Vertices[7] = new VertexPositionNormalTexture(bottomLeftBack, backNoraml, uvRightBottom);
            Vertices[9] = new VertexPositionNormalTexture(bottomLeftBack, backNoraml, uvRightBottom);
            Vertices[11] = new VertexPositionNormalTexture(topRightBack, backNoraml, uvLeftTop);
            Vertices[10] = new VertexPositionNormalTexture(bottomRightBack, backNoraml, uvLeftBottom);

            // Top face: the front edge takes v 1 and the back edge v 0, so the image's top faces
            // -Z.
            Vertices[12] = new VertexPositionNormalTexture(topLeftFront, topNoraml, uvLeftBottom);
            Vertices[14] = new VertexPositionNormalTexture(topRightBack, topNoraml, uvRightTop);
            Vertices[13] = new VertexPositionNormalTexture(topLeftBack, topNoraml, uvLeftTop);
            Vertices[15] = new VertexPositionNormalTexture(topLeftFront, topNoraml, uvLeftBottom);
            Vertices[17] = new VertexPositionNormalTexture(topRightFront, topNoraml, uvRightBottom);
            Vertices[16] = new VertexPositionNormalTexture(topRightBack, topNoraml, uvRightTop);

            // Bottom face: the front edge takes v 0, the reverse of the top face.
            Vertices[18] = new VertexPositionNormalTexture(bottomLeftFront, bottomNoraml, uvLeftTop);
            Vertices[20] = new VertexPositionNormalTexture(bottomLeftBack, bottomNoraml, uvLeftBottom);
            Vertices[19] = new VertexPositionNormalTexture(bottomRightBack, bottomNoraml, uvRightBottom);
            Vertices[21] = new VertexPositionNormalTexture(bottomLeftFront, bottomNoraml, uvLeftTop);
            Vertices[23] = new VertexPositionNormalTexture(bottomRightBack, bottomNoraml, uvRightBottom);
            Vertices[22] = new VertexPositionNormalTexture(bottomRightFront, bottomNoraml, uvRightTop);

            // Left face: the front edge takes u 1 and the back edge u 0, matching a view from -X.
            Vertices[24] = new VertexPositionNormalTexture(topLeftFront, leftNoraml, uvRightTop);
            Vertices[26] = new VertexPositionNormalTexture(bottomLeftBack, leftNoraml, uvLeftBottom);
            Vertices[25] = new VertexPositionNormalTexture(bottomLeftFront, leftNoraml, uvRightBottom);
            Vertices[27] = new VertexPositionNormalTexture(topLeftBack, leftNoraml, uvLeftTop);
            Vertices[29] = new VertexPositionNormalTexture(bottomLeftBack, leftNoraml, uvLeftBottom);
            Vertices[28] = new VertexPositionNormalTexture(topLeftFront, leftNoraml, uvRightTop);

            // Right face: the front edge takes u 0 and the back edge u 1, matching a view from +X.
            Vertices[30] = new VertexPositionNormalTexture(topRightFront, rightNoraml, uvLeftTop);
            Vertices[32] = new VertexPositionNormalTexture(bottomRightFront, rightNoraml, uvLeftBottom);
            Vertices[31] = new VertexPositionNormalTexture(bottomRightBack, rightNoraml, uvRightBottom);
            Vertices[33] = new VertexPositionNormalTexture(topRightBack, rightNoraml, uvRightTop);
            Vertices[35] = new VertexPositionNormalTexture(topRightFront, rightNoraml, uvLeftTop);
            Vertices[34] = new VertexPositionNormalTexture(bottomRightBack, rightNoraml, uvRightBottom);
        }
    }
}
