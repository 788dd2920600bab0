/*
 * Serializable data classes describe a skinned mesh: its material values, a raw vertex byte buffer
 * with its per-element layout, 16-bit indices, and a list of parts. Each SkinPartContent marks a
 * range inside the owning mesh's shared buffers and carries its own texture settings.
 * TextureInfoContent holds sampler settings as strings, and VertexElementContent mirrors the
 * fields of an XNA vertex element.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Torridex.SkeletalAnimation.Content
{
    [Serializable]
    public class SkinMeshContent
    {
        public string name { get; set; }
        /// <summary>
        /// The constructor replaces these default four-float arrays with the caller's array
        /// references. The initial zeroed arrays survive only on the parameterless path.
        /// </summary>
        public float[] ambient = new float[4];
        public float[] specialar = new float[4];
        public float shininess = 0;
        /// <summary>
        /// 16-bit indices mean each index can address at most vertex 65535.
        /// </summary>
        public ushort[] indices;
        public VertexElementContent[] vertexElements;
        public int offset_in_bytes;
        /// <summary>
        /// vertexBuffer is raw bytes, with vertex_stride bytes per vertex. For example, 3200 bytes
        /// with a stride of 32 hold 100 vertices.
        /// </summary>
        public int vertex_stride;
        public byte[] vertexBuffer;
        public List<SkinPartContent> skinModelMeshPart;

        /// <summary>
        /// Only code inside this class can use the parameterless constructor. On that path, fields
        /// keep their initializers: zeroed arrays, shininess 0, and null buffers and parts.
        /// </summary>
        private SkinMeshContent() { }
        public SkinMeshContent(
            string name,
            float[] ambient,
            float[] specialar,
            float shininess,
            VertexElementContent[] vertexElements,
            int offset_in_bytes,
            int vertex_stride,
            byte[] vertexBuffer,
            ushort[] indices,
            List<SkinPartContent> skinModelMeshPart)
        {
            this.name = name;
            this.ambient = ambient;
            this.specialar = specialar;
            this.shininess = shininess;
            this.vertexElements = vertexElements;
            this.offset_in_bytes = offset_in_bytes;
            this.vertex_stride = vertex_stride;
            this.vertexBuffer = vertexBuffer;
            this.indices = indices;
            this.skinModelMeshPart = skinModelMeshPart;
        }
    }
    [Serializable]
    public class SkinPartContent
    {
        public string Name { get; set; }
        /// <summary>
        /// These four integers locate the part inside its mesh's shared vertex and index buffers;
        /// the part holds no geometry of its own.
        /// </summary>
        public int BaseVertex;
        public int NumVertices;
        public int StartIndex;
        public int PrimitiveCount;

        public List<TextureInfoContent> TextureInfos;

        /// <summary>
        /// The texture list is stored by reference, not copied, and nothing checks it for null.
        /// </summary>
        public SkinPartContent(
            string partname,
            int baseVertex,
            int numVertices,
            int startIndex,
            int primitiveCount,
            List<TextureInfoContent> textureInfos) 
        {
            this.BaseVertex = baseVertex;
            this.NumVertices = numVertices;
            this.StartIndex = startIndex;
            this.PrimitiveCount = primitiveCount;
            this.TextureInfos = textureInfos;
            this.Name = partname;
        }
    }
    [Serializable]
    public class TextureInfoContent
    {
        public string texture_name { get; set; }
        public int texcoord_pass_id = -1;
        /// <summary>
        /// Filters and addressing are kept as strings rather than XNA enums, so they must be
        /// converted before a sampler can use them. They default to NONE and WRAP.
        /// </summary>
        public string minfilter = "NONE";
        public string magfilter = "NONE";
        public string mipfilter = "NONE";
        public string address_u = "WRAP";
        public string address_v = "WRAP";
        
    }
    /// <summary>
    /// The Offset field is measured from the start of one vertex. For example, a Vector3 position
    /// at offset 0 takes 12 bytes, so the next element can start at 12.
    /// </summary>
    [Serializable]
    public struct VertexElementContent
    {
        public VertexElementContent(
            int offset,
            VertexElementFormat elementFormat,
            VertexElementUsage elementUsage,
            int usageIndex)
        {
            this.Offset = offset;
            this.ElementFormat = elementFormat;
            this.ElementUsage = elementUsage;
            this.UsageIndex = usageIndex;
        }

        /// <summary>
        /// Vertex element data offset, in bytes.
        /// </summary>
        public int Offset;
        /// <summary>
        /// Vertex element format.
        /// </summary>
        public VertexElementFormat ElementFormat;
        /// <summary>
        /// Vertex element semantic.
        /// </summary>
        public VertexElementUsage ElementUsage;
        /// <summary>
        /// When multiple elements use the same usage, this specifies which one applies to us.
        /// </summary>
        public int UsageIndex;
    }
}
