/*
 * A Texture2D carrying two extra integers, TextWidth and TextHeight, that callers set apart from
 * the texture's allocated Width and Height; the constructor only forwards to the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    public class CharTexture2D : Texture2D
    {
        private int _textWidth; 
        private int _textHeight;
        public int TextHeight { get { return _textHeight; } set { _textHeight = value; } }
        public int TextWidth { get { return _textWidth; } set { _textWidth = value; } }
        public CharTexture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format) :
            base(graphicsDevice, width, height, mipMap, format)
        {
        }
    }
}
