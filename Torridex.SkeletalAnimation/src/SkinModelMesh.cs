/*
 * Builds the GPU buffers for one skinned mesh from loaded content and binds them for drawing. The
 * constructor copies the material values, creates an index buffer whose element size follows the
 * type of the index array, and builds a vertex declaration from the element descriptions. It then
 * fills a vertex buffer from raw bytes and wraps each part's content in a collection. If one of
 * the library's own load exceptions occurs, the buffers created so far are disposed before the
 * exception reaches the caller. SetRenderBuffer binds both buffers to the animator's device, and
 * Dispose releases them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.SkeletalAnimation
{
    internal class SkinModelMesh : IDisposable
    {
        private float[] _ambient; // back up
        private float[] _specialar; // back up
        private float _shininess; // back up
        private string _mesh_name;
        private IndexBuffer _indices; // Index buffer
        private int _vertex_stride;
        private VertexBuffer _vertex_buffer; // Vertex buffer
        private SkinModelMeshPartCollection _skinModelMeshParts; // Mesh part collection
        private Animator _animator; // Animation controller


        private static IndexBuffer CreateIndexBuffer(Array indices, Animator animator)
        {
            IndexBuffer ib;
            // Type of index
            if (indices.GetType() == typeof(UInt16[]))
            {
                ib = new IndexBuffer(animator.Device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
                ib.SetData((UInt16[])indices);
            }
            else if (indices.GetType() == typeof(UInt32[]))
            {
                ib = new IndexBuffer(animator.Device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
                ib.SetData((UInt32[])indices);
            }
            else if (indices.GetType() == typeof(Int32[]))
            {
                ib = new IndexBuffer(animator.Device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
                ib.SetData((Int32[])indices);
            }
            else
                throw new ErrorSrcTypeException("indexbuffer", indices.GetType().ToString(), "not support type of index stream: " + indices.GetType() + ".at SkinModelMesh.CreateIndexBuffer()");
            return ib;
        }
        private static VertexDeclaration CreateVertexDeclaration(VertexElement[] elements)
        {
            VertexDeclaration vd;
            // Only these two argument exceptions are turned into ErrorSrcTypeException; any other
            // exception passes through unchanged.
            try
            {
                vd = new VertexDeclaration(elements);
            }
            catch (ArgumentNullException)
            { throw new ErrorSrcTypeException("elements", typeof(VertexElement[]).ToString(), "Vertex elements null"); }
            catch (ArgumentOutOfRangeException)
            { throw new ErrorSrcTypeException("elements", typeof(VertexElement[]).ToString(), "Vertex elements out of range"); }
            return vd;
        }
        private static VertexBuffer CreateVertexBuffer(byte[] buffer, VertexDeclaration vertex_del, Animator animator)
        {
            // The vertex count is the byte length divided by the stride; 960 bytes with a 32-byte
            // stride gives 30 vertices, and any remainder is dropped by integer division.
            VertexBuffer vs = new VertexBuffer(animator.Device, vertex_del, buffer.Length / vertex_del.VertexStride, BufferUsage.WriteOnly);
            try
            {
                vs.SetData(buffer);
            }
            catch (ArgumentNullException)
            {
                if (vs!= null) vs.Dispose(); // If creat buffer successfully, should dispose it, as it will not affect the orginal data.
                throw new ErrorSrcTypeException("buffer", typeof(byte[]).ToString(), "The vertex data is null");
            }
            return vs;
        }

        #region PROPERTY
        public string Name
        { get { return _mesh_name; } }
        public SkinModelMeshPartCollection MeshParts
        { get { return _skinModelMeshParts; } }
        public int VertexStride
        { get { return _vertex_stride; } }
        public VertexBuffer Vertices
        { get { return _vertex_buffer; } }
        public IndexBuffer Indices
        { get { return _indices; } }
        #endregion

        internal SkinModelMesh(Content.SkinMeshContent src, Animator animator)
        {
            // Copy the basic parameter
            _animator = animator;
            _mesh_name = src.name;
            _ambient = src.ambient;
            _specialar = src.specialar;
            _shininess = src.shininess;
            // Stored from the content as given, separately from the stride that the vertex
            // declaration computes.
            _vertex_stride = src.vertex_stride;

            // create the vertex buffer
            try
            {
                _indices = CreateIndexBuffer(src.indices, _animator); // Create the index buffer
                // Create the VertexElement[] content
                VertexElement[] elements = new VertexElement[src.vertexElements.Length];
                for (int i = 0; i < elements.Length; i++)
                {
                    Content.VertexElementContent vec = src.vertexElements[i];
                    elements[i] = new VertexElement(vec.Offset, vec.ElementFormat, vec.ElementUsage, vec.UsageIndex);
                }
                // The declaration is used only to create the vertex buffer and is not kept in a
                // field.
                VertexDeclaration _vertex_del = CreateVertexDeclaration(elements); // create teh vertex declaration
                _vertex_buffer = CreateVertexBuffer(src.vertexBuffer, _vertex_del, _animator); // create the vertex buffer

                //  Create SkinModelMeshParts
                List<Content.SkinPartContent> list = src.skinModelMeshPart;
                List<SkinModelMeshPart> _skinModelMeshPart = new List<SkinModelMeshPart>(list.Count);
                foreach (Content.SkinPartContent p in list)
                {
                    _skinModelMeshPart .Add(new SkinModelMeshPart(p));
                }
                _skinModelMeshParts = new SkinModelMeshPartCollection(_skinModelMeshPart);
            }
            catch (LackSrcException e)
            {
                Dispose();
                throw e;
            }
            catch (ErrorSrcTypeException e)
            {
                Dispose();
                throw e;
            }
        }

        public void Dispose()
        {
            // The null checks let this run from the constructor's failure path, when only some
            // buffers were created.
            if (_indices != null) _indices.Dispose();
            if (_vertex_buffer != null) _vertex_buffer.Dispose();
        }

        /// <summary>
        /// Uses vertex offset 0 and must run before draw calls for this mesh, since it replaces
        /// whatever buffers the device had bound.
        /// </summary>
        public void SetRenderBuffer()
        {
            GraphicsDevice device = _animator.Device;
            device.SetVertexBuffer(_vertex_buffer, 0);
            device.Indices = _indices;
        }
    }
}
