using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

using NorneTo.TalkBubble;

using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Zdh {
    /// <summary>
    /// What the chat bubbles of one chamber share: the font their glyphs are drawn with and the
    /// background textures, picked by the backgroundIndex given to ChatBubble.Add.
    /// </summary>
    public class ChatBubbleManager {
        private StringFont _stringFont;
        private List<Texture2D> _bubbleBackgroundList = new List<Texture2D>();

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="graphicsDevice">the device the glyph textures are made on</param>
        public ChatBubbleManager(GraphicsDevice graphicsDevice) {
            // 12 px glyphs in 16 x 16 maps, for the 13 px line spacing of ChatBubble.
            _stringFont = new StringFont(graphicsDevice, new StringFontInfo {
                FontName = "微软雅黑",
                Style = FontStyle.Regular,
                Hint = TextRenderingHint.AntiAliasGridFit,
                DrawSize = 12f,
                MapSize = WordMapSize.Size16x16,
                TextContrast = 4
            });
        }

        internal StringFont StringFont {
            get { return _stringFont; }
        }

        /// <summary>
        /// 말풍선 배경 (filled by the owner, e.g. from its ContentManager)
        /// </summary>
        public List<Texture2D> BubbleBackgroundList {
            get { return _bubbleBackgroundList; }
        }
    }
}
