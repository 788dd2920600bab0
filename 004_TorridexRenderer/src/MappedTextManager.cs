using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    /// <summary>
    /// Draws glyphs of Font in Color (on BackgroundColor when set) into textures, one per
    /// character, kept for reuse.
    /// </summary>
    public class MappedTextManager
    {
        private GraphicsDevice _graphicsDevice;
        private System.Drawing.Font _font;
        private Color _color = Color.White;
        private Color? _backgroundColor = null;
        private Dictionary<char, CharTexture2D> _charTextures = new Dictionary<char, CharTexture2D>();

        public MappedTextManager(GraphicsDevice graphicsDevice, System.Drawing.Font font)
        {
            _graphicsDevice = graphicsDevice;
            _font = font;
        }

        public GraphicsDevice GraphicsDevice { get { return _graphicsDevice; } }
        public System.Drawing.Font Font { get { return _font; } }
        public Color Color { get { return _color; } set { _color = value; } }
        public Color? BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

        public CharTexture2D GetCharTexture(char character)
        {
            CharTexture2D texture;
            if (!_charTextures.TryGetValue(character, out texture))
            {
                texture = this.CreateCharTexture(character);
                _charTextures.Add(character, texture);
            }
            return texture;
        }
    }
}
