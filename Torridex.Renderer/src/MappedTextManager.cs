/*
 * Turns single characters into textures drawn with one font and colour pair and caches them per
 * character, so repeated text reuses the same texture. MappedText objects are built against a
 * manager and its font. A request that names another font goes to a child manager, created once
 * per font string, which copies the current colours when created and keeps its own glyph cache.
 */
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
        /// <summary>
        /// The cache is keyed by the character alone, so a texture cached before a colour change
        /// keeps being returned after it.
        /// </summary>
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

        public MappedText CreateMappedText(string text, int width, int height)
        {
            return new MappedText(this, text, width, height, _font);
        }

        /// <summary>
        /// With options.Font set, the glyphs come from a manager for that font (same colours),
        /// kept for later texts.
        /// </summary>
        public MappedText CreateMappedText(string text, int width, int height, MappedTextOptions options)
        {
            if (options == null || string.IsNullOrEmpty(options.Font))
                return CreateMappedText(text, width, height);
            MappedTextManager manager;
            if (!_fontManagers.TryGetValue(options.Font, out manager))
            {
                // A font string such as "Arial(12.5)" gives the family before the last '(' and the
                // size after it, parsed with the invariant culture so '.' is always the decimal
                // point. Without '(' the whole string is the family and this manager's size is
                // used.
                int open = options.Font.LastIndexOf('(');
                var font = open < 0 ? new System.Drawing.Font(options.Font, _font.Size) :
                    new System.Drawing.Font(options.Font.Substring(0, open), float.Parse(options.Font.Substring(open + 1).TrimEnd(')'), System.Globalization.CultureInfo.InvariantCulture));
                // The child copies the colours as they are now, so later colour changes on this
                // manager do not reach it.
                manager = new MappedTextManager(_graphicsDevice, font) { Color = _color, BackgroundColor = _backgroundColor };
                _fontManagers.Add(options.Font, manager);
            }
            return new MappedText(manager, text, width, height, manager.Font);
        }

        private Dictionary<string, MappedTextManager> _fontManagers = new Dictionary<string, MappedTextManager>();

        public CharTexture2D GetCharTexture(char character)
        {
            CharTexture2D texture;
            // The texture is built on the first request for a character, and the same instance is
            // returned on every later call.
            if (!_charTextures.TryGetValue(character, out texture))
            {
                texture = this.CreateCharTexture(character);
                _charTextures.Add(character, texture);
            }
            return texture;
        }
    }
}
