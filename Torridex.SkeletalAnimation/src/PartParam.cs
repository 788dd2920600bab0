/*
 * Binds one skinned mesh part to its own copy of a shader effect, a list of texture slots and a
 * set of light parameters, all taken from an Animator. The constructor picks the effect file from
 * the EffectType and clones it. It then fills the texture slots from the animator's texture
 * manager or leaves them empty, and caches the four per-frame shader parameters; on a failure it
 * throws. SetMap later swaps one slot, Render pushes bone matrices and camera values before
 * drawing, and Dispose releases the effect copy and returns textures to the manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Torridex.SkeletalAnimation
{
    public class PartParam
    {
        SkinModelMeshPart _part;
        Texture2DSourceCollection _tex2d_list;
        LightParam _light_parm;
        Effect _effect;
        EffectParameter _ep_bones;
        EffectParameter _ep_view;
        EffectParameter _ep_proj;
        EffectParameter _ep_eye;
        Animator _animator;

        public LightParam Light { get { return _light_parm; } }

        public int MapCount
        {
            get { return _tex2d_list.Count; }
        }

        public string PartName { get { return _part.Name; } }
        public int BaseVertex { get { return _part.BaseVertex; } }
        public int NumVertices { get { return _part.NumVertices; } }
        public int StartIndex { get { return _part.StartIndex; } }
        public int PrimitiveCount { get { return _part.PrimitiveCount; } }

        public string GetMapName(int index)
        {
            // An index at or past the slot count returns null rather than throwing.
            if (index >= _tex2d_list.Count)
            {
                return null;
            }
            else
            {
                return _tex2d_list[index].SrcID;
            }
        }

        /// <summary>
        /// Returns false and leaves the slot as it was when the index is out of range or the
        /// manager cannot supply the texture. The new texture is fetched before the old one is
        /// recycled, so a failed lookup loses nothing; the old slot may be null when the part was
        /// built without default maps.
        /// </summary>
        public bool SetMap(string map_name, int index)
        {
            if (index >= MapCount) return false;
            Texture2DSource tex = null;
            try
            {
                tex = _animator.Tex2DManager.GetSource(map_name);
            }catch(LackSrcException)
            {
                return false;
            }

            Texture2DSource old = _tex2d_list[index];
            if (null != old)
            {
                _animator.Tex2DManager.Recycle(old);
            }

            _tex2d_list[index] = tex;

            // Slot i is bound to the shader parameter named FxTexMapName[i], so the same index
            // order must hold on both sides. A slot past the map names is kept unbound, as in the
            // constructor.
            string[] map_names = Animator.FxTexMapName;
            if (index < map_names.Length) _effect.Parameters[map_names[index]].SetValue(_tex2d_list[index].Src);

            return true;
        }

        internal Effect Effect
        {
            get { return _effect; }
        }
        
        /// <summary>
        /// default_map decides whether slots are filled from the part's own texture names or all
        /// start empty for SetMap to fill later.
        /// </summary>
        internal PartParam(SkinModelMeshPart part, EffectType etype, bool default_map, Animator animator) 
        {
            _animator = animator;
            _part = part;

            string model_effect;
            // Only WithColor and AlphaDissolve set this flag, which LightParam receives at the end
            // of construction.
            bool with_color = false;

            if (EffectType.WithColor == etype)
            {
                model_effect = Animator.EffectPath + "\\" + Animator.ModelColor;
                with_color = true;
            }
            else if (EffectType.AlphaDissolve == etype)
            {
                model_effect = Animator.EffectPath + "\\" + Animator.ModelAlphaDissole;
                with_color = true;
            }
            else if(EffectType.Standard == etype)
            {
                model_effect = Animator.EffectPath + "\\" + Animator.ModelStandard;
            }
            else if(EffectType.Simple == etype)
            {
                model_effect = Animator.EffectPath + "\\" + Animator.ModelSimple;
            }
            else
            {
                // Any other value, including Count, loads the alpha simple effect.
                model_effect = Animator.EffectPath + "\\" + Animator.ModelAlphaSimple;
            }

            try
            {
                // ContentManager.Load hands back one cached instance per asset, so cloning gives
                // each part its own parameter values; without it, setting bones for one part would
                // change every part sharing that effect.
                _effect = _animator.Content.Load<Effect>(model_effect).Clone();
            }
            catch (ContentLoadException)
            {
                // No effect or texture list exists yet, so this call has nothing to free.
                Dispose();
                throw new LackSrcException(model_effect, typeof(Effect).ToString());
            }
            
            TextureInfoCollection tex_infos = part.TexInfos;
            List<Texture2DSource> tex2d_list = new List<Texture2DSource>(tex_infos.Count);
            if (default_map)
            {
                try
                {
                    foreach (TextureInfo tex_info in tex_infos)
                    {
                        tex2d_list.Add(_animator.Tex2DManager.GetSource(tex_info.texture_name));
                    }
                }
                catch (LackSrcException e)
                {
                    Dispose();
                    throw e;
                }
            }
            else
            {
                for (int i = 0; i < tex_infos.Count; ++i)
                {
                    // Null slots keep the slot count equal to the part's texture infos, so slot
                    // indexes line up with the shader map names.
                    tex2d_list.Add(null);
                }
            }
            _tex2d_list = new Texture2DSourceCollection(tex2d_list);
            string[] map_names;
            int copy_for;
            try
            {
                _ep_bones = _effect.Parameters["gBones"];
                _ep_view = _effect.Parameters["gView"];
                _ep_proj = _effect.Parameters["gProj"];
                _ep_eye = _effect.Parameters["gEye"];
                if (default_map)
                {
                    map_names = Animator.FxTexMapName;
                    // Slots beyond the known map names stay unbound: with 3 textures and 2 names,
                    // copy_for is 2 and only slots 0 and 1 are bound.
                    copy_for = Math.Min(tex2d_list.Count, map_names.Length);
                    for (int i = 0; i < copy_for; ++i) _effect.Parameters[map_names[i]].SetValue(tex2d_list[i].Src);
                }
            }
            catch
            {
                // Any exception while looking up or binding parameters is reported as an effect
                // that does not fit this model.
                Dispose();
                throw new ErrorSrcTypeException(model_effect, typeof(Effect).ToString(), "Model effect is not match current model");
            }
            // Render needs all four parameters; a null from the lookup is reported with the same
            // message as an exception above.
            if(null == _ep_bones || null == _ep_view || null == _ep_proj || null == _ep_eye)
            {
                throw new ErrorSrcTypeException(model_effect, typeof(Effect).ToString(), "Model effect is not match current model");
            }
            // Light values depend on with_color and are written into this part's effect copy.
            _light_parm = new LightParam(this, with_color);
            _light_parm.SetParameter(_effect);
        }

        /// <summary>
        /// Null checks let the constructor call this on a partly built object; nulling the effect
        /// and clearing the list keep a second call from freeing anything twice.
        /// </summary>
        internal void Dispose()
        {
            if (null != _effect) _effect.Dispose();
            _effect = null;
            if (null != _tex2d_list)
            {
                SourceManager<Texture2DSource> texMan = _animator.Tex2DManager;
                foreach (Texture2DSource tex in _tex2d_list)
                {
                    // Empty slots from a construction without default maps are skipped.
                    if (null != tex) texMan.Recycle(tex);
                }
                _tex2d_list.Clear();
            }
        }

        /// <summary>
        /// skin_transform goes to gBones as the bone palette; view, projection and eye position are
        /// read from the animator on every call, so all parts drawn in one frame share the camera.
        /// They are set before the draw so it uses this frame's values.
        /// </summary>
        internal void Render(Matrix[] skin_transform)
        {
            _ep_bones.SetValue(skin_transform);
            _ep_view.SetValue(_animator.View);
            _ep_proj.SetValue(_animator.Projection);
            _ep_eye.SetValue(_animator.Position);
            _part.Render(_animator.Device, _effect);
        }
    }

    public sealed class PartParamCollection : ReadOnlyCollection<PartParam> 
    {
        /// <summary>
        /// Read-only wrapper over the given list: callers cannot add or remove parts, though each
        /// PartParam can still change its maps.
        /// </summary>
        public PartParamCollection(IList<PartParam> list):base(list){}
    }
}
