using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble {
    /// <summary>
    /// One glyph of a StringFont: size.X is its advance, map its square texture (MapSize).
    /// WordsBuilder.BuildLocal reuses size for the glyph's top-left position.
    /// </summary>
    internal struct CharInfo {
        public Vector2 size;
        public Texture2D map;

        public CharInfo(Vector2 size, Texture2D map) {
            this.size = size;
            this.map = map;
        }
    }
}
