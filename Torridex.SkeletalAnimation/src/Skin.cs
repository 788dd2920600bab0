/*
 * Wraps a SkinModel taken from the animator's reference-counted manager and builds one MeshParam
 * per mesh, using the chosen effect type and the default_map flag. SetLight and SetFog push their
 * parameters into every part's effect. Render binds each mesh's buffers and then renders that
 * mesh's parts with one shared array of bone transforms. Dispose returns the model to the manager,
 * raises DisposeEvent and disposes the mesh parameters.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Torridex.SkeletalAnimation
{
    public class Skin
    {
        private SkinModel _skin_model;
        private uint _level;
        private MeshParamCollection _mesh_parms;
        private EffectType _effect_type;

        /// <summary>
        /// Raised inside Dispose with null event arguments, after the model has been released but
        /// before the mesh parameters are disposed.
        /// </summary>
        internal event EventHandler DisposeEvent;
        Animator _animator;

        public bool IsDispose
        {
            get; private set;
        }

        #region Get method

        public uint Level
        {
            get
            {
                return _level;
            }
        }

        /// <summary>
        /// Returns null once the skin is disposed, because Dispose clears the model.
        /// </summary>
        public string SkinName
        {
            get
            {
                if (null != _skin_model)
                    return _skin_model.Name;
                else return null;
            }
        }

        public EffectType EffectType
        {
            get
            {
                return _effect_type;
            }
        }

        public MeshParamCollection MeshParms
        {
            get
            {
                return _mesh_parms;
            }
        }

        internal SkinModel Model
        {
            get
            {
                return _skin_model;
            }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Builds one MeshParam for each mesh, in model order. The model must not be null, because
        /// the loop dereferences it.
        /// </summary>
        internal Skin(SkinModel model,
            uint level,
            EffectType effect_type,
            bool default_map,
            Animator animator)
        {
            _animator = animator;
            _skin_model = model;
            _level = level;
            _effect_type = effect_type;
            List<MeshParam> meshParms = new List<MeshParam>();
            foreach (var mesh in _skin_model.Meshes)
            {
                meshParms.Add(new MeshParam(mesh, _effect_type, default_map, animator));
            }
            _mesh_parms = new MeshParamCollection(meshParms);
            IsDispose = false;
        }
        #endregion

        internal void SetLight(DirectLight light)
        {
            foreach (var mesh_param in _mesh_parms)
            {
                foreach (var part_param in mesh_param.PartParms)
                {
                    light.SetParameter(part_param.Effect);
                }
            }
        }

        internal void SetFog(Fog fog)
        {
            foreach (var mesh_param in _mesh_parms)
            {
                foreach (var part_param in mesh_param.PartParms)
                {
                    fog.SetParameter(part_param.Effect);
                }
            }
        }

        #region internal method

        internal void Render(Matrix[] skin_transform)
        {
            foreach (var mesh_param in _mesh_parms)
            {
                // Each mesh's buffers are set once, before any of its parts render. The same
                // skin_transform array goes to every part.
                mesh_param.SetRenderBuffer();
                foreach (PartParam part_param in mesh_param.PartParms)
                {
                    part_param.Render(skin_transform);

                }
            }
        }

        /// <summary>
        /// Recycle lowers the model's shared count and disposes the model only at zero, so other
        /// skins using the same model keep it. A second call skips the recycle because the model is
        /// already null, but it raises the event again and disposes the meshes again.
        /// </summary>
        internal void Dispose()
        {
            IsDispose = true;
            if (null != _skin_model)
            {
                _animator.SkinModelManager.Recycle(_skin_model);
                _skin_model = null;
            }
            if (null != DisposeEvent)
                DisposeEvent(this, null);
            if (null != _mesh_parms)
            {
                foreach (var mesh in _mesh_parms)
                {
                    if (null != mesh)
                    {
                        mesh.Dispose();
                    }
                }
            }
        }
        #endregion
    }
}
