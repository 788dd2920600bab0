/*
 * Draws a framed picture in the 3D chamber scene with XNA and keeps its world-space bounds. The
 * constructor builds the frame mesh from PictureFrameData, uploads the vertex and index buffers
 * and takes an untransformed bounding box. After Position or Transform changes, ApplyTransform
 * must run to update the translation, the event sphere and the box. Render draws the frame with
 * the shared BasicEffect; RenderMedia draws embedded media after LoadMediaTexture has prepared its
 * texture and quad. CreateText builds the name and comment labels, and Dispose releases them
 * together with the frame texture.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Client
{
    public partial class PictureFrame : IDisposable
    {
        public BoundingSphere EventSphere
        {
            get{return _eventSphere;}
        }

        public Torridex.Service.Data.EmbeddedMedia EmbeddedMedia
        {
            get { return _embeddedMedia; }
            set { _embeddedMedia = value; }
        }

        /// <summary>
        /// Offset along the frame's local Z at which ApplyTransform places the event sphere's
        /// centre.
        /// </summary>
        private const float EventSphereRadius = 5f;

        VertexBuffer _vertexBuffer;
        PictureFrameData _data;
        BasicEffect _effect;
        bool _visabled;
        int _index;

        Matrix _transform = Matrix.Identity;
        /// <summary>
        /// _originalAabb is the box in the frame's own space, taken in the constructor; _aabb is
        /// the world box that ApplyTransform recomputes.
        /// </summary>
        BoundingBox _originalAabb, _aabb;
        GraphicsDevice _gd;

        Texture2D _texture;

        Torridex.Renderer.MappedText _textName;
        Torridex.Renderer.MappedText _textComment;
        bool _textCreated;

        Torridex.Service.Data.EmbeddedMedia _embeddedMedia;

        BoundingSphere _eventSphere;

        bool _highlight;

        Texture2D _mediaTexture;
        BasicData _mediaData;

        Vector3 _position;
        Vector3 _rotation;

        public bool TextCreated
        {
            get { return _textCreated; }
            set { _textCreated = value; }
        }
        public Renderer.MappedText TextComment
        {
            get { return _textComment; }
            set { _textComment = value; }
        }
        
        public Renderer.MappedText TextName
        {
            get { return _textName; }
            set { _textName = value; }
        }


        public BoundingBox Aabb
        {
            get { return _aabb; }
        }

        public Matrix Transform
        {
            get
            {
                return _transform;
            }
            set
            {
                _transform = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public bool Visabled
        {
            get{return _visabled;}
            set{_visabled = value;}
        }

        public Vector3 Position
        { 
            get {return _position;} 
            set { _position = value; }
        }

        public Vector3 Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public PictureFrame(
            GraphicsDevice graphicsDevice,
            BasicEffect effect,
            float width,
            float height,
            float depth,
            int pixelWidth,
            int pixelHeight,
            Texture2D texture = null)
        {
            _gd = graphicsDevice;
            _effect = effect;
            // The frame takes ownership of this texture: Dispose disposes it, so it must not be
            // shared with anything that outlives the frame.
            _texture = texture;
            // Until ApplyTransform runs, the sphere sits near the local origin with radius 10;
            // ApplyTransform later moves only its centre.
            _eventSphere = new BoundingSphere(new Vector3(0, 0, 0.01f), 10);

            _data = new PictureFrameData(width, height, depth);
            // The shape is calculated before the buffers below are created from its vertex and
            // index data.
            _data.CalculateShape(pixelWidth, pixelHeight);

            _vertexBuffer = new VertexBuffer(graphicsDevice, _data.VertexDeclaration,
                _data.VertexBufferData.Length, BufferUsage.WriteOnly);
            _vertexBuffer.SetData(_data.VertexBufferData);
            // With 16-bit indices the mesh can address at most 65,536 vertices.
            _data.IndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, _data.Indices.Length, BufferUsage.WriteOnly);
            _data.IndexBuffer.SetData(_data.Indices);

            _originalAabb = BoundingBox.CreateFromPoints(_data.TransformedBoundingPoints);
            _aabb = _originalAabb;



        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The labels exist only after CreateText has run, hence the null checks.
                if (_textName != null)
                    _textName.Dispose();

                if (_textComment != null)
                    _textComment.Dispose();

                if (_texture != null)
                    _texture.Dispose();
            }
        }

        #endregion

        public void ApplyTransform()
        {
            // Position replaces whatever translation Transform held, while its rotation and scale
            // are kept. Example: with Position (1,2,3) and an unscaled rotation, the sphere centre
            // lands 5 units along the frame's rotated Z from (1,2,3).
            _transform.Translation = Position;

            _eventSphere.Center = Vector3.Transform(new Vector3(0,0,EventSphereRadius), Transform);

            // The world box is built from the mesh's bounding points under the full Transform, so
            // after a rotation it still encloses the frame along the world axes.
            _aabb = BoundingBox.CreateFromPoints(_data.TransformBoundingBox(Transform));
        }

        internal void LoadMediaTexture(Microsoft.Xna.Framework.Content.ContentManager cm)
        {
            // Nothing happens without media. Only texture media is loaded, from the content path
            // "Data/" followed by the file name.
            if (EmbeddedMedia == null) return;

            if (EmbeddedMedia.Type == Torridex.Service.Data.SceneAssetType.Texture)
            {
                _mediaTexture = cm.Load<Texture2D>("Data/" + EmbeddedMedia.Filename);

                // Half the media width and height are passed; for example, 640x480 media gives 320
                // and 240.
                var data = new BasicData(EmbeddedMedia.Width / 2, EmbeddedMedia.Height / 2);
                data.Translation = Vector3.Zero;

                data.VertexBuffer = new VertexBuffer(_gd, data.VertexDeclaration,
                    data.VertexBufferData.Length, BufferUsage.WriteOnly);
                data.VertexBuffer.SetData(data.VertexBufferData);

                // _mediaData gets its own vertex buffer filled with the temporary data's vertices.
                // RenderMedia draws with _mediaData and _mediaTexture, so for texture media this
                // must run before it.
                _mediaData = new BasicData(EmbeddedMedia.Width / 2, EmbeddedMedia.Height / 2);
                _mediaData.VertexBuffer = new VertexBuffer(_gd, data.VertexDeclaration,
                    data.VertexBufferData.Length, BufferUsage.WriteOnly);
                _mediaData.VertexBuffer.SetData(data.VertexBufferData);

                _mediaData.Normal = new Vector3(0, 0, 1);
            }
        }

        public void RenderMedia(ChamberRenderer renderer)
        {
            if (EmbeddedMedia == null) return;

            // With PlaneIndices set, the media is drawn once in grey at identity, then in white
            // without the texture argument on each scope plane whose index is listed. For example,
            // PlaneIndices {0,2} with four planes draws on planes 0 and 2.
            if (_embeddedMedia.PlaneIndices != null)
            {
                _effect.FogEnabled = false;
                _effect.DiffuseColor = new Vector3(0.6f, 0.6f, 0.6f);

                PictureFrameData.Render(_effect, _mediaData, Matrix.Identity, renderer, _gd, _mediaTexture);

                for (int i = 0; i < renderer.Engine.ScopePlanes.Length; i++)
                {
                    if (!_embeddedMedia.PlaneIndices.Contains(i)) continue;

                    _effect.DiffuseColor = new Vector3(1, 1, 1);

                    // A listed index i draws on plane i.
                    Matrix mPlane = renderer.Engine.ScopePlanes[i];
                    PictureFrameData.Render(_effect, _mediaData, mPlane, renderer, _gd);
                }
            }
            else
            {
                // Without plane indices the media is drawn once, opaque and white, with its
                // texture.
                _gd.BlendState = BlendState.Opaque;
                _effect.FogEnabled = false;
                _effect.VertexColorEnabled = false;
                _effect.DiffuseColor = new Vector3(1, 1, 1);

                PictureFrameData.Render(_effect, _mediaData, Matrix.Identity, renderer, _gd, _mediaTexture);
            }
            
        }

        public void Render()
        {            
            _gd.SetVertexBuffer(_vertexBuffer);

            _effect.World = Transform;
            _effect.FogEnabled = true;
            _effect.VertexColorEnabled = false;

            // Highlighted frames are tinted (0.5,1,0). The effect is shared, so any setting not
            // assigned here, such as TextureEnabled in this branch, carries over from earlier
            // draws.
            if (_highlight)
            {
                _effect.DiffuseColor = new Vector3(0.5f, 1.0f, 0);
                _effect.LightingEnabled = false;
                _effect.EnableDefaultLighting();
            }
            else
            {
                _effect.DiffuseColor = new Vector3(1, 1, 1);
                _effect.LightingEnabled = true;
                _effect.EnableDefaultLighting();
                _effect.TextureEnabled = true;
            }

            _effect.Texture = _texture;

            foreach (EffectPass pass in _effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                _gd.Indices = _data.IndexBuffer;
                _gd.SetVertexBuffer(_vertexBuffer);

                // The same index buffer is drawn both as lines and as triangles; with 12 indices
                // the counts are 6 lines and 4 triangles.
                _gd.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, _data.Vertices.Length, 0,
                     _data.IndexBuffer.IndexCount / 2);

                _gd.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _data.Vertices.Length, 0,
                     _data.IndexBuffer.IndexCount / 3);
            }
        }

        internal void Highlight(bool value)
        {
            _highlight = value;
        }

        internal void DrawText(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {

        }

        /// <summary>
        /// The name text is created with 200, 200 and a font option, and the comment text with 400,
        /// 300 and default options. TextCreated then reports that both exist, and Dispose frees
        /// them.
        /// </summary>
        internal void CreateText(Torridex.Renderer.MappedTextManager mtm, string name, string comment)
        {
            _textName = mtm.CreateMappedText(name, 200, 200, 
                new Renderer.MappedTextOptions() { Font = "Microsoft Sans Serif(16)" });
            _textComment = mtm.CreateMappedText(comment, 400, 300);

            _textCreated = true;
        }
    }
}
