/*
 * Turns loaded mesh part content into runtime parts that can be drawn. The SkinModelMeshPart
 * constructor copies the draw range and name from a SkinPartContent and converts each
 * TextureInfoContent into a TextureInfo. It stores those in a read-only TextureInfoCollection.
 * Render then applies each pass of the effect's current technique and draws the stored range as an
 * indexed triangle list, so the device needs the matching vertex and index buffers set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torridex.SkeletalAnimation.Content;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.SkeletalAnimation
{
    /// <summary> 由多邊形模型部分組成的系統材質貼圖描述類別 </summary>
    class SkinModelMeshPart
    {
        /// <summary>  根據多邊形文件內容生成Model渲染用的多邊形  </summary>
        /// <param name="src"> 多邊形文件內容 </param>
        public SkinModelMeshPart(SkinPartContent src)
        {
            // These four values are copied without checks and later passed straight to
            // DrawIndexedPrimitives in Render.
            _baseVertex = src.BaseVertex;
            _numVertices = src.NumVertices;
            _startIndex = src.StartIndex;
            _primitiveCount = src.PrimitiveCount;

            _name = src.Name;

            // Each content record is wrapped one to one, keeping the file order of the texture
            // list.
            List<TextureInfoContent> tex_cont_list = src.TextureInfos;
            List<TextureInfo> tex_info_list = new List<TextureInfo>(tex_cont_list.Count);
            foreach (TextureInfoContent ticont in tex_cont_list)
                tex_info_list.Add(new TextureInfo(ticont));
            // The read-only wrapper keeps callers from adding or replacing texture entries once
            // the part is built.
            _tex_info_list = new TextureInfoCollection(tex_info_list);
        }
        public String Name
        {
            get { return _name; }
        }
        public TextureInfoCollection TexInfos
        {
            get { return _tex_info_list; }
        }
        /// <summary>
        /// Always returns null.
        /// </summary>
        public Effect Effect
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Draws once for every pass of the current technique; the index buffer values are relative
        /// to the part's BaseVertex.
        /// </summary>
        public void Render(GraphicsDevice device, Effect effect)
        {
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                // Apply must come before the draw call so the draw uses this pass's state rather
                // than the previous pass's.
                pass.Apply();

                // With a triangle list each primitive takes three indices, so StartIndex 30 and
                // PrimitiveCount 4 read indices 30 through 41.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    BaseVertex, 0, NumVertices, StartIndex, PrimitiveCount);
            }
        }

        public int BaseVertex
        {
            get { return _baseVertex; }
        }
        public int NumVertices
        {
            get { return _numVertices; }
        }
        public int StartIndex
        {
            get { return _startIndex; }
        }
        public int PrimitiveCount
        {
            get { return _primitiveCount; }
        }

        /// <summary>
        /// These are set only in the constructor, so a part's draw range stays fixed for its
        /// lifetime.
        /// </summary>
        private int _baseVertex;
        private int _numVertices;
        private int _startIndex;
        private int _primitiveCount;
        private TextureInfoCollection _tex_info_list;
        private string _name;
    }
    
    internal sealed class SkinModelMeshPartCollection
        : System.Collections.ObjectModel.ReadOnlyCollection<SkinModelMeshPart>
    {
        public SkinModelMeshPartCollection(IList<SkinModelMeshPart> parts)
            : base(parts)
        {
        }
    }
    
    /// <summary>
    /// Filter and address settings stay as the strings read from content; nothing here parses them
    /// into graphics settings.
    /// </summary>
    class TextureInfo
    {
        public TextureInfo(TextureInfoContent src)
        {
            texcoord_pass_id = src.texcoord_pass_id;
            // Only the bare file name is kept, so a name with a folder and extension becomes just
            // the name itself.
            texture_name = Path.GetFileNameWithoutExtension(src.texture_name);
            minfilter = src.minfilter;
            magfilter = src.magfilter;
            mipfilter = src.mipfilter;
            address_u = src.address_u;
            address_v = src.address_v;
        }
        public int texcoord_pass_id;
        public string texture_name;
        public string minfilter;
        public string magfilter;
        public string mipfilter;
        public string address_u;
        public string address_v;
    }
    sealed class TextureInfoCollection
        : ReadOnlyCollection<TextureInfo>
    {
        public TextureInfoCollection(IList<TextureInfo> infos)
            : base(infos)
        { }
    }
}
