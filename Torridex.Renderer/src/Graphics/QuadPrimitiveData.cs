/*
 * Builds a flat rectangle facing a given normal. The constructor derives the four corner positions
 * from origin, up, width and height. FillVertices then turns them into four textured vertices that
 * all carry the normal, plus six indices for two triangles that share the upper-left to
 * lower-right diagonal.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer.Graphics
{
    public struct QuadPrimitiveData
    {
        #region 字段及属性
        /// <summary>
        /// 平面原点
        /// </summary>
        public Vector3 Origin;

        /// <summary>
        /// 左上角
        /// </summary>
        public Vector3 UpperLeft;


        public Vector3 LowerLeft;


        public Vector3 UpperRight;

        /// <summary>
        /// 右下角
        /// </summary>
        public Vector3 LowerRight;

        /// <summary>
        /// 平面法线
        /// </summary>
        public Vector3 Normal;


        public Vector3 Up;


        public Vector3 Left;

        #endregion

        #region 构造函数
        public QuadPrimitiveData(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            // A struct constructor may call an instance method only after every field is assigned,
            // so the arrays are created here and every corner is set before FillVertices runs.
            this.Vertices = new VertexPositionNormalTexture[4];
            this.Indexes = new short[6];

            this.Origin = origin;
            this.Normal = normal;
            this.Up = up;
            // Cross product of the normal vector and the up vector
            this.Left = Vector3.Cross(normal, this.Up);

            // center is the midpoint of the upper edge, so origin lands in the middle of the quad;
            // e.g. origin (0,0,0), up (0,1,0) and height 2 put the upper corners at y = 1 and the
            // lower ones at y = -1.
            Vector3 center = (this.Up * (height / 2f)) + origin;
            // With normal (0,0,1) and up (0,1,0), Left is (-1,0,0), so UpperLeft lies at negative
            // X; the sides match width and height only when normal and up are perpendicular unit
            // vectors.
            this.UpperLeft = center + (this.Left * (width / 2f));

            this.UpperRight = center - (this.Left * (width / 2f));

            this.LowerLeft = this.UpperLeft - (this.Up * height);

            this.LowerRight = this.UpperRight - (this.Up * height);

            this.FillVertices();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 定义该图元的顶点
        /// </summary>
        private void FillVertices()
        {
            Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
            Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
            Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
            Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

            for (int i = 0; i < this.Vertices.Length; i++)
            {
                this.Vertices[i].Normal = this.Normal;
            }

            // Provide a position and texture coordinate for each vertex
            this.Vertices[0].Position = this.LowerLeft;
            this.Vertices[0].TextureCoordinate = textureLowerLeft;

            this.Vertices[1].Position = this.UpperLeft;
            this.Vertices[1].TextureCoordinate = textureUpperLeft;

            this.Vertices[2].Position = this.LowerRight;
            this.Vertices[2].TextureCoordinate = textureLowerRight;

            this.Vertices[3].Position = this.UpperRight;
            this.Vertices[3].TextureCoordinate = textureUpperRight;

            // Set the index buffer for each vertex, using
            // clockwise winding
            this.Indexes[0] = 0;
            this.Indexes[1] = 1;
            this.Indexes[2] = 2;
            this.Indexes[3] = 2;
            this.Indexes[4] = 1;
            this.Indexes[5] = 3;
        }
        #endregion
        public VertexPositionNormalTexture[] Vertices;

        public short[] Indexes;
    }
}
