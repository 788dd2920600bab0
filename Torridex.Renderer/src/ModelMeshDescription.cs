/*
 * Plain settings bag for one model mesh: specular and ambient values, cull and transparency flags,
 * an effect description and a texture list that stays null until assigned.
 */
using System.Collections.Generic;

namespace Torridex.Renderer
{
    public class ModelMeshDescription
    {
        public string Name { get; set; }
        public float SpecularColor { get; set; }
        public float SpecularIntensity { get; set; }
        public bool CullNone { get; set; }
        public float AmbientBias { get; set; }
        public bool Transparency { get; set; }
        public EffectDescription EffectDescription { get; set; }
        public List<TextureDescription> TextureList { get; set; }
    }
}
