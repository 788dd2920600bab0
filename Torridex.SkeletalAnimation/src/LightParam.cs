/*
 * Holds one part's lighting values and writes them into shader parameters named Ac, Ai, Si, Dc, Sc
 * and, when colour is enabled, gColor. Each setter stores its value and, if the parent part
 * already has an effect, writes that single parameter at once. SetParameter writes the whole set
 * into a given effect, so values set before an effect exists are applied later. Whether colour is
 * used is fixed when the object is built.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Torridex.SkeletalAnimation
{
    public class LightParam
    {
        #region parameters
        /// <summary>
        /// The parent part supplies the Effect the setters write to. That effect may be null, and
        /// every setter checks for it.
        /// </summary>
        private PartParam _parent_part;

        public Vector3 AmbientLightColor { get; private set; }

        public float AmbientIntensity { get; private set; }

        public float SpecularIntensity { get; private set; }
        /// <summary>
        /// Diffuse color weakness 漫反射弱化
        /// </summary>
        public Vector3 DiffuseWeak { get; private set; }
        /// <summary>
        /// Specular color weakness 高光弱化
        /// </summary>
        public Vector3 SpecularWeak { get; private set; }

        public Vector4 Color { get; private set; }

        public bool ColorEnable { get; private set; }

        #endregion
        #region Ctor
        /// <summary>
        /// The defaults are a 0.4 grey ambient, ambient intensity 1, specular intensity 20,
        /// weakening factors of 1 (no weakening) and a colour of (1,1,1,1).
        /// </summary>
        internal LightParam(PartParam parent_part, bool bColor)
        {
            this._parent_part = parent_part;
            ColorEnable = bColor;
            AmbientLightColor = new Vector3(0.4f);
            AmbientIntensity = 1;
            SpecularIntensity = 20;
            DiffuseWeak = new Vector3(1f);
            SpecularWeak = new Vector3(1f);
            Color = new Vector4(1f);
        }
        #endregion
        #region Method

        /// <summary>
        /// The null check is on the parent part's Effect, but the values are written to the effect
        /// argument. Nothing is written while the parent has no effect. Each named parameter must
        /// exist in the target effect.
        /// </summary>
        internal void SetParameter(Effect effect)
        {
            if (null != _parent_part.Effect)
            {
                effect.Parameters["Ac"].SetValue(this.AmbientLightColor);
                effect.Parameters["Ai"].SetValue(this.AmbientIntensity);
                effect.Parameters["Si"].SetValue(this.SpecularIntensity);
                effect.Parameters["Dc"].SetValue(this.DiffuseWeak);
                effect.Parameters["Sc"].SetValue(this.SpecularWeak);
                // gColor is touched only when colour is enabled, so only those effects need that
                // parameter.
                if (ColorEnable)
                {
                    effect.Parameters["gColor"].SetValue(this.Color);
                }
            }
        }

        /// <summary>
        /// The value is stored before the effect check, so it is kept even when there is no effect
        /// yet.
        /// </summary>
        public void SetAmbientLightColor(Vector3 value)
        {
            AmbientLightColor = value;
            if(null != _parent_part.Effect)
            _parent_part.Effect.Parameters["Ac"].SetValue(AmbientLightColor);
        }

        public void SetAmbientIntensity(float value)
        {
            AmbientIntensity = value;
            if (null != _parent_part.Effect)
            _parent_part.Effect.Parameters["Ai"].SetValue(AmbientIntensity);
        }

        public void SetSpecularIntensity(float value)
        {
            SpecularIntensity = value;
            if (null != _parent_part.Effect)
            _parent_part.Effect.Parameters["Si"].SetValue(SpecularIntensity);
        }

        public void SetDiffuseWeak(Vector3 value)
        {
            DiffuseWeak = value;
            if (null != _parent_part.Effect)
            _parent_part.Effect.Parameters["Dc"].SetValue(DiffuseWeak);
        }

        public void SetSpecularWeak(Vector3 value)
        {
            SpecularWeak = value;
            if (null != _parent_part.Effect)
            _parent_part.Effect.Parameters["Sc"].SetValue(SpecularWeak);
        }

        /// <summary>
        /// Unlike the other setters, this one stores the colour only when colour is enabled and an
        /// effect exists. Otherwise the call is ignored and Color keeps its old value.
        /// </summary>
        public void SetColor(Vector4 color)
        {
            if (ColorEnable && null != _parent_part.Effect)
            {
                Color = color;
                _parent_part.Effect.Parameters["gColor"].SetValue(Color);
            }
        }
        #endregion
    }
}
