using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Torridex.Renderer.Graphics;

namespace Torridex.Client
{
    /// <summary>
    /// 相框的形状：一个长方体（宽、高、厚），按顺序编号的顶点。
    /// </summary>
    public partial struct PictureFrameData
    {
        private Vector3 _size;

        /// <summary>
        /// 顶点的编号（按顺序，每三个一个三角形）。
        /// </summary>
        public short[] Indices;

        /// <summary>
        /// 装着 Indices 的索引缓冲（由使用者在设备上创建）。
        /// </summary>
        public IndexBuffer IndexBuffer;

        public PictureFrameData(float width, float height, float depth)
            : this()
        {
            _size = new Vector3(width, height, depth);
            Vertices = new CubePrimitiveData(width, height, depth).Vertices;
            Indices = Enumerable.Range(0, Vertices.Length).Select(i => (short)i).ToArray();
        }

        /// <summary>
        /// 按图片的宽高（像素）定形：高度不变，宽度随图片的宽高比。
        /// </summary>
        public void CalculateShape(int pixelWidth, int pixelHeight)
        {
            if (pixelWidth <= 0 || pixelHeight <= 0)
                return;
            _size.X = _size.Y * pixelWidth / pixelHeight;
            Vertices = new CubePrimitiveData(_size.X, _size.Y, _size.Z).Vertices;
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexPositionNormalTexture.VertexDeclaration; }
        }

        public VertexPositionNormalTexture[] VertexBufferData
        {
            get { return Vertices; }
        }

        /// <summary>
        /// 长方体的八个角（物体空间）。
        /// </summary>
        public Vector3[] TransformedBoundingPoints
        {
            get { return new BoundingBox(-_size / 2, _size / 2).GetCorners(); }
        }

        /// <summary>
        /// 八个角经 transform 之后的位置。
        /// </summary>
        public Vector3[] TransformBoundingBox(Matrix transform)
        {
            var corners = TransformedBoundingPoints;
            Vector3.Transform(corners, ref transform, corners);
            return corners;
        }

        /// <summary>
        /// 画一块媒体平面：先移到 data.Translation，再按 world 摆放；以场景的相机观看，有纹理时贴上。
        /// </summary>
        public static void Render(BasicEffect effect, BasicData data, Matrix world, ChamberRenderer renderer, GraphicsDevice gd, Texture2D texture = null)
        {
            var camera = renderer.CurrentCamera;
            effect.World = Matrix.CreateTranslation(data.Translation) * world;
            if (camera != null)
            {
                effect.View = camera.View;
                effect.Projection = camera.Projection;
            }
            effect.TextureEnabled = texture != null;
            if (texture != null)
                effect.Texture = texture;

            gd.SetVertexBuffer(data.VertexBuffer);
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                gd.DrawPrimitives(PrimitiveType.TriangleList, 0, data.VertexBufferData.Length / 3);
            }
        }
    }

    /// <summary>
    /// 一块宽 width、高 height 的平面（面向 +Z），两个三角形。
    /// </summary>
    public class BasicData
    {
        public BasicData(float width, float height)
        {
            var quad = new QuadPrimitiveData(Vector3.Zero, Vector3.Backward, Vector3.Up, width, height);
            VertexBufferData = quad.Indexes.Select(i => quad.Vertices[i]).ToArray();
            Normal = quad.Normal;
        }

        public VertexPositionNormalTexture[] VertexBufferData { get; private set; }

        public VertexDeclaration VertexDeclaration
        {
            get { return VertexPositionNormalTexture.VertexDeclaration; }
        }

        public VertexBuffer VertexBuffer { get; set; }

        public Vector3 Translation { get; set; }

        public Vector3 Normal { get; set; }
    }
}
