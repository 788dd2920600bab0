/*
 * Per-mesh render settings for a skin. It wraps a SkinModelMesh and builds one PartParam for each
 * of its parts, all with the same effect type, default-map flag and animator. The stride and the
 * vertex and index buffers come straight from the mesh, and SetRenderBuffer forwards to it.
 * Dispose disposes each non-null part setting and then drops the list, so PartParms returns null
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Torridex.SkeletalAnimation.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Torridex.SkeletalAnimation;

namespace Torridex.SkeletalAnimation
{
    /// <summary>
    /// render parameters of a skin model mesh and its parts
    /// </summary>
    public class MeshParam
    {
        /// <summary> 
        /// internel use
        /// </summary>
        internal MeshParam(SkinModelMesh mesh, EffectType etype,
            bool default_map, Animator animator)
        {
            _animator = animator;
            _mesh = mesh;

            SkinModelMeshPartCollection parts = mesh.MeshParts;
            List<PartParam> part_parms = new List<PartParam>();
            // Part settings follow the order of mesh.MeshParts, so entry i of PartParms belongs to
            // part i; SelectedPlayer relies on this order staying fixed.
            foreach (SkinModelMeshPart part in parts)
            {
                part_parms.Add(new PartParam(part, etype, default_map, animator));
            }
            _part_parm_list = new PartParamCollection(part_parms);
        }

        /// <summary>
        /// internel use
        /// </summary>
        internal void SetRenderBuffer()
        {
            _mesh.SetRenderBuffer();
        }

        public PartParamCollection PartParms { get { return _part_parm_list; } }
        public String ModelMeshName { get { return _mesh.Name; } }
        public void Dispose()
        {
            if (!(null == _part_parm_list))
            {
                foreach (PartParam pp in _part_parm_list)
                {
                    if (null != pp)
                    {
                        pp.Dispose();
                    }
                }
            }
            // The field is nulled even on a second call, and the null check above then skips the
            // loop.
            _part_parm_list = null;
        }
        
        public int VertexStride
        {
            get { return _mesh.VertexStride; }
        }

        public VertexBuffer Vertices
        {
            get { return _mesh.Vertices; }
        }
        public IndexBuffer Indices
        {
            get { return _mesh.Indices; }
        }

        private SkinModelMesh _mesh;
        private PartParamCollection _part_parm_list;
        private Animator _animator;

    }

    /// <summary>
    /// A collection of MeshParam objects
    /// </summary>
    public sealed class MeshParamCollection
        : System.Collections.ObjectModel.ReadOnlyCollection<MeshParam>
    {
        /// <summary>
        /// ReadOnlyCollection wraps the given list instead of copying it, so later changes to that
        /// list show through.
        /// </summary>
        public MeshParamCollection(IList<MeshParam> list)
            : base(list)
        {

        }
    }

}
