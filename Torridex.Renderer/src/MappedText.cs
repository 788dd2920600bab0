using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    /// <summary>
    /// A text laid out from the manager's glyph textures inside a box (ArtSize): characters run
    /// left to right and wrap at the box width, lines past the box height are dropped. Drawn at
    /// RenderPoint moved by XOffset and YOffset.
    /// </summary>
    public class MappedText : IDisposable
    {
        private readonly List<Tuple<CharTexture2D, Point>> _glyphs = new List<Tuple<CharTexture2D, Point>>();
        private System.Drawing.Size _artSize;

        internal MappedText(MappedTextManager manager, string text, int width, int height, System.Drawing.Font font)
        {
            Fonts = new[] { font };
            int x = 0, y = 0, lineHeight = 0, right = 0;
            foreach (char c in text ?? "")
            {
                if (c == '\n' || c == '\r')
                {
                    if (c == '\n') { x = 0; y += lineHeight; lineHeight = 0; }
                    continue;
                }
                CharTexture2D glyph = manager.GetCharTexture(c);
                if (x > 0 && x + glyph.TextWidth > width)
                {
                    x = 0;
                    y += lineHeight;
                    lineHeight = 0;
                }
                if (y + glyph.TextHeight > height)
                    break;
                _glyphs.Add(Tuple.Create(glyph, new Point(x, y)));
                x += glyph.TextWidth;
                right = Math.Max(right, x);
                lineHeight = Math.Max(lineHeight, glyph.TextHeight);
            }
            _artSize = new System.Drawing.Size(right, y + lineHeight);
        }

        /// <summary>
        /// The size the laid-out text takes.
        /// </summary>
        public System.Drawing.Size ArtSize { get { return _artSize; } }

        /// <summary>
        /// The fonts the glyphs were drawn with.
        /// </summary>
        public System.Drawing.Font[] Fonts { get; private set; }

        public Point RenderPoint { get; set; }
        public int XOffset { get; set; }
        public int YOffset { get; set; }

        /// <summary>
        /// Draws into a sprite batch that is between Begin and End.
        /// </summary>
        public void Render(SpriteBatch spriteBatch)
        {
            foreach (var glyph in _glyphs)
            {
                spriteBatch.Draw(glyph.Item1, new Vector2(RenderPoint.X + XOffset + glyph.Item2.X, RenderPoint.Y + YOffset + glyph.Item2.Y), Color.White);
            }
        }

        /// <summary>
        /// The glyph textures belong to the manager and are kept for other texts.
        /// </summary>
        public void Dispose()
        {
            _glyphs.Clear();
        }
    }

    /// <summary>
    /// Font = "Name(Size)", e.g. "Microsoft Sans Serif(16)".
    /// </summary>
    public class MappedTextOptions
    {
        public string Font { get; set; }
    }
}
