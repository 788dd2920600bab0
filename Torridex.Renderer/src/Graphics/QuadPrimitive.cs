/*
 * Wraps one textured quad as GPU vertex and index buffers plus an unlit BasicEffect, all built
 * once from QuadPrimitiveData in the constructor. Each frame Update copies the camera's matrices
 * into the effect and places the quad at Position, then Render binds the buffers and draws the
 * indices as a triangle list for every effect pass. Dispose releases the buffers and effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer.Graphics
{
    public class QuadPrimitive : IDisposable
    {
        private VertexBuffer _vertexBuffer;
        private IndexBuffer _indexBuffer;
        private QuadPrimitiveData _data;
        private BasicEffect _effect;
        public bool Visabled { get { return _visabled; } set { _visabled = value; } }
        public Vector3 Position { get; set; }

        private bool _visabled = true;

        public QuadPrimitive(GraphicsDevice graphicsDevice, Vector3 normal, Vector3 up, float width, float height, Texture2D texture = null)
        {
            Position = Vector3.Zero;
            // The geometry is built around the origin, so a later Position moves the quad only
            // through the world matrix in Update.
            _data = new QuadPrimitiveData(Position, normal, up, width, height);
            _vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture), _data.Vertices.Length, BufferUsage.None);
            _vertexBuffer.SetData<VertexPositionNormalTexture>(_data.Vertices);
            _indexBuffer = new IndexBuffer(graphicsDevice, typeof(ushort), _data.Indexes.Length, BufferUsage.None);
            // The buffer is declared with 16-bit ushort elements and filled from 16-bit shorts, so
            // element sizes agree.
            _indexBuffer.SetData<short>(_data.Indexes);
            _effect = new BasicEffect(graphicsDevice);
            _effect.TextureEnabled = true;
            _effect.LightingEnabled = false;
            _effect.Texture = texture;

        }
        ~QuadPrimitive()
        {
            // Passing false skips the other GPU objects, since they may already have been
            // finalized.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_vertexBuffer != null) _vertexBuffer.Dispose();
                if (_indexBuffer != null) _indexBuffer.Dispose();
                if (_effect != null) _effect.Dispose();
            }
        }

        public void Update(Camera camera)
        {
            // Render uses whatever matrices were set last, so Update must run after camera or
            // Position changes for them to show.
            _effect.World = Matrix.CreateTranslation(Position);
            _effect.View = camera.View;
            _effect.Projection = camera.Projection;
        }

        public void Render()
        {
            // A hidden quad does no device binding at all.
            if (Visabled)
            {
                var graphicsDevice = _effect.GraphicsDevice;
                graphicsDevice.SetVertexBuffer(_vertexBuffer);
                graphicsDevice.Indices = _indexBuffer;
                foreach (var ep in _effect.CurrentTechnique.Passes)
                {
                    ep.Apply();
                    // Each triangle uses three indices, so six indices would draw two triangles.
                    int primitives = _data.Indexes.Length / 3;
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, _data.Vertices.Length, 0, primitives);
                }
            }
        }
    }
}
