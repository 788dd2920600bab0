/*
 * BinaryReader extensions that decode binary model and skeleton data into content objects. Every
 * array is stored as an Int32 count followed by that many elements, and strings use BinaryReader's
 * length-prefixed form. Fields must therefore be read in exactly the order they were written,
 * since one misread field shifts everything after it. ReadSkinModelContent and ReadSkeletonContent
 * are the public entry points and call the smaller readers in the fixed sequence of their formats.
 * A zero or negative count gives an empty array, and a stream that ends mid-field throws
 * EndOfStreamException.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Torridex.SkeletalAnimation.Content;


namespace Torridex.SkeletalAnimation
{
    public static class ExtensionMethods
    {
        #region for SkinModel

        /// <summary> 纹理信息 </summary>
        static internal TextureInfoContent ReadTextureInfoContent(this BinaryReader reader)
        {
            // Texture record layout: an Int32 texcoord pass id, then six strings for the texture
            // name, the min, mag and mip filters and the U and V address modes. The strings are
            // kept as text with no validation.
            int texcoord_pass_id = reader.ReadInt32();
            string texture_name = reader.ReadString();
            string minfilter = reader.ReadString();
            string magfilter = reader.ReadString();
            string mipfilter = reader.ReadString();
            string address_u = reader.ReadString();
            string address_v = reader.ReadString();
            return new TextureInfoContent()
            {
                texcoord_pass_id = texcoord_pass_id,
                texture_name = texture_name,
                minfilter = minfilter,
                magfilter = magfilter,
                mipfilter = mipfilter,
                address_u = address_u,
                address_v = address_v
            };
        }
        /// <summary> 纹理信息列表 </summary>
        static internal List<TextureInfoContent> ReadTextureInfoContentArray(this BinaryReader reader)
        {
            // Layout: an Int32 count, then that many texture records in the ReadTextureInfoContent
            // layout.
            List<TextureInfoContent> result = 
                new List<TextureInfoContent>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                TextureInfoContent content = ReadTextureInfoContent(reader);
                result.Add(content);
            }
            return result;
        }

        static internal SkinPartContent ReadSkinPartContent(this BinaryReader reader)
        {
            // Part layout: four Int32 values (base vertex, vertex count, start index, primitive
            // count), then the texture list, with the part name last, after its textures.
            int BaseVertex = reader.ReadInt32();
            int NumVertices = reader.ReadInt32();
            int StartIndex = reader.ReadInt32();
            int PrimitiveCount = reader.ReadInt32();
            List<TextureInfoContent> tiList
                = ReadTextureInfoContentArray(reader);
            string name = reader.ReadString();
            return new SkinPartContent(name, BaseVertex, NumVertices,
                StartIndex, PrimitiveCount, tiList);
        }
        static internal List<SkinPartContent> ReadSkinPartContentArray(this BinaryReader reader)
        {
            List<SkinPartContent> result = 
                new List<SkinPartContent>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                SkinPartContent content = ReadSkinPartContent(reader);
                result.Add(content);
            }
            return result;
        }
        static internal VertexElementContent ReadVertexElementContent(this BinaryReader reader)
        {
            // Vertex element layout: offset, format, usage and usage index as four Int32 values.
            // Format and usage are cast to the XNA enums without checking, so a value outside
            // either enum passes through unchanged.
            int offset = reader.ReadInt32();
            VertexElementFormat fmt 
                = (VertexElementFormat)reader.ReadInt32();
            VertexElementUsage usage 
                = (VertexElementUsage)reader.ReadInt32();
            int usage_index = reader.ReadInt32();
            return new VertexElementContent(offset, fmt, usage, usage_index);
        }
        static internal VertexElementContent[] ReadVertexElementContentArray(this BinaryReader reader)
        {
            List<VertexElementContent> result = new List<VertexElementContent>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                VertexElementContent content
                    = ReadVertexElementContent(reader);
                result.Add(content);
            }
            return result.ToArray();
        }
        static internal ushort[] ReadUInt16Array(this BinaryReader reader)
        {
            List<ushort> result =
                new List<ushort>();
            // The count is a full Int32 even though each element is only 16 bits, so an index list
            // of 3 takes 4 + 3 * 2 = 10 bytes.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                ushort content
                    = reader.ReadUInt16();
                result.Add(content);
            }
            return result.ToArray();
        }
        static internal float[] ReadSingleArray(this BinaryReader reader)
        {
            List<float> result =
                new List<float>();
            // Each element is a 4-byte single, so an array of 6 takes 4 + 6 * 4 = 28 bytes
            // including the count.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                float content
                    = reader.ReadSingle();
                result.Add(content);
            }
            return result.ToArray();
        }
        /// <summary>
        /// Mesh layout, in order: name, bounding box and bounding sphere as float arrays, sphere
        /// radius, 16-bit index array, vertex declaration, buffer size and stride, a byte count
        /// with the raw vertex bytes, then the parts.
        /// </summary>
        static internal SkinMeshContent ReadSkinMeshContent(this BinaryReader reader)
        {
            string name = reader.ReadString();
            float[] bounding_box = reader.ReadSingleArray();
            float[] bounding_sphere = reader.ReadSingleArray();
            float sphere_radius = reader.ReadSingle();
            ushort[] indices = reader.ReadUInt16Array();
            VertexElementContent[] VertexDeclaration 
                = reader.ReadVertexElementContentArray();
            // VertexBufferSize and the byte count that follows are stored as given; nothing here
            // compares them.
            int VertexBufferSize = reader.ReadInt32();
            int VertexStride = reader.ReadInt32();
            int length = reader.ReadInt32();
            // ReadBytes returns fewer bytes instead of throwing when the stream ends early, so a
            // short buffer only shows up in later reads.
            byte[] VertexBuffer = reader.ReadBytes(length);
            List<SkinPartContent> SkinParts 
                = reader.ReadSkinPartContentArray();

            return new SkinMeshContent(name, bounding_box, 
                bounding_sphere, sphere_radius, VertexDeclaration,
                VertexBufferSize, VertexStride, VertexBuffer,
                indices, SkinParts);
        }
        static internal List<SkinMeshContent> ReadSkinMeshContentArray(this BinaryReader reader)
        {
            List<SkinMeshContent> result = new List<SkinMeshContent>();
            // Meshes follow the count back to back, each in the ReadSkinMeshContent layout with no
            // separator or per-mesh length.
            int size = reader.ReadInt32();
            for (int i = 0; i < size; ++i)
            {
                SkinMeshContent smm = reader.ReadSkinMeshContent();
                result.Add(smm);
            }
            return result;
        }
        /// <summary>
        /// Public entry for a model: a name, then the mesh array. The empty list that
        /// SkinModelContent creates is replaced by the one read.
        /// </summary>
        static public SkinModelContent ReadSkinModelContent(this BinaryReader reader)
        {
            SkinModelContent smc = new SkinModelContent();
            smc.Name = reader.ReadString();
            smc.Meshs = reader.ReadSkinMeshContentArray();

            return smc;
        }

        #endregion

        #region for Skeleton

        /// <summary>
        /// A keyframe is stored with its transforms first and its time second, the reverse of the
        /// Keyframe constructor's argument order.
        /// </summary>
        static internal Keyframe ReadKeyframe(this BinaryReader reader)
        {
            BoneTransform[] transforms = ReadBoneTransformArray(reader);
            float Time = reader.ReadSingle();
            return new Keyframe(Time, transforms);
        }

        static internal Keyframe[] ReadKeyframeArray(this BinaryReader reader)
        {
            // Keyframes are read in stored order, and AnimationPlayer's key search assumes their
            // times rise from one key to the next.
            int count = reader.ReadInt32();
            List<Keyframe> key_frames = new List<Keyframe>();
            for (int i = 0; i < count; ++i)
            {
                Keyframe keyframe = ReadKeyframe(reader);
                key_frames.Add(keyframe);
            }
            return key_frames.ToArray();
        }

        /// <summary>
        /// Animation layout: name, keyframes, driven bone indices, owning skeleton id and duration.
        /// The id is applied through SetParentSkeID after construction, because the constructor
        /// sets it to an empty string.
        /// </summary>
        static public AnimationContent ReadAnimationContent(this BinaryReader reader)
        {
            string AnimationName = reader.ReadString();
            Keyframe[] Keyframes = ReadKeyframeArray(reader);
            int[] BoneInxdices = ReadInt32Array(reader);
            string ParentSkeID = reader.ReadString();
            float DurationTime = reader.ReadSingle();
            AnimationContent animation = new AnimationContent(
                    AnimationName,
                    Keyframes, BoneInxdices, DurationTime);
            animation.SetParentSkeID(ParentSkeID);
            return animation;
        }

        static internal AnimationContentCollection ReadAnimationContentCollection(this BinaryReader reader)
        {
            AnimationContentCollection animations 
                = new AnimationContentCollection();
            // Animations follow the count one after another, each in the ReadAnimationContent
            // layout.
            int animationCount = reader.ReadInt32();
            for (int i = 0; i < animationCount; ++i)
            {
                AnimationContent animation =
                    reader.ReadAnimationContent();
                animations.Add(animation);
            }
            return animations;
        }

        static internal string[] ReadStringArray(this BinaryReader reader)
        {
            // Each string carries its own length prefix, so names of any length follow one another
            // without padding.
            int count = reader.ReadInt32();
            List<string> result = new List<string>();
            for (int i = 0; i < count; ++i)
            {
                string str = reader.ReadString();
                result.Add(str);
            }
            return result.ToArray();
        }

        static internal int[] ReadInt32Array(this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<int> result = new List<int>();
            for (int i = 0; i < count; ++i)
            {
                int d = reader.ReadInt32();
                result.Add(d);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Each matrix is 16 singles in row order from M11 to M44, which matches XNA's Matrix
        /// fields, with the translation in M41 to M43.
        /// </summary>
        static internal Matrix[] ReadMatrixArray(this BinaryReader reader)
        {
            int v = reader.ReadInt32();
            List<Matrix> result = new List<Matrix>();
            for (int i = 0; i < v; ++i)
            {
                Matrix m = new Matrix();
                m.M11 = reader.ReadSingle();
                m.M12 = reader.ReadSingle();
                m.M13 = reader.ReadSingle();
                m.M14 = reader.ReadSingle();

                m.M21 = reader.ReadSingle();
                m.M22 = reader.ReadSingle();
                m.M23 = reader.ReadSingle();
                m.M24 = reader.ReadSingle();

                m.M31 = reader.ReadSingle();
                m.M32 = reader.ReadSingle();
                m.M33 = reader.ReadSingle();
                m.M34 = reader.ReadSingle();

                m.M41 = reader.ReadSingle();
                m.M42 = reader.ReadSingle();
                m.M43 = reader.ReadSingle();
                m.M44 = reader.ReadSingle();
                result.Add(m);
            }
            return result.ToArray();
        }

        static internal Vector3 ReadVector3(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Components are read as x, y, z and then w last, matching the order of the Quaternion
        /// constructor.
        /// </summary>
        static internal Quaternion ReadQuaternion(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            float w = reader.ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        /// <summary>
        /// Each bone transform is 10 singles, 40 bytes: the rotation quaternion, then scale, then
        /// translation. This read order, not the order of the struct's fields, defines the stored
        /// layout.
        /// </summary>
        static internal BoneTransform[] ReadBoneTransformArray
            (this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<BoneTransform> result =
                new List<BoneTransform>();
            for (int i = 0; i < count; ++i)
            {
                BoneTransform bt = new BoneTransform();
                bt.Rotation = reader.ReadQuaternion();
                bt.Scale = reader.ReadVector3();
                bt.Translation = reader.ReadVector3();
                result.Add(bt);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Skeleton layout: id, bind pose transforms, inverse bind matrices, parent indices, bone
        /// names, then all the animations. The arrays are not checked against each other, so each
        /// per-bone array should have one entry per bone in the same order; AnimationPlayer sizes
        /// its buffers by bone count and walks parents by index.
        /// </summary>
        static public SkeletonContent ReadSkeletonContent(this BinaryReader reader)
        {
            SkeletonContent ske = new SkeletonContent();
            ske.ID = reader.ReadString();
            ske.bind_pose = reader.ReadBoneTransformArray();
            ske.inv_bind_pose = reader.ReadMatrixArray();
            ske.parent_indices = reader.ReadInt32Array();
            ske.bone_names = reader.ReadStringArray();
            ske.animations = reader.ReadAnimationContentCollection();

            return ske;
        }

        #endregion

    }


}
