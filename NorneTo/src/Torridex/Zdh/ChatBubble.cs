/*
 * Wraps one BubbleAnimation and the texts queued on it. Add turns non-empty text into a TalkBubble
 * built from the manager's shared StringFont and the chosen background, hands it to the animation
 * and remembers it as CurrentText. Update pushes the caller's position and depth into the
 * animation before advancing it, and Render only delegates the drawing.
 */
using NorneTo.TalkBubble;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Zdh {
    /// <summary>
    /// 출력되는 캐릭터의 말풍선 하나하나 
    /// </summary>
    public class ChatBubble {
        private BubbleAnimation _bubbleAnimation;
        private string _currentText;
        private ChatBubbleManager _manager;

        /// <summary>
        /// 현재 채팅말풍선의 문장
        /// </summary>
        public string CurrentText {
            get { return _currentText; }
            set { _currentText = value; }
        }


        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="manager"></param>
        public ChatBubble(ChatBubbleManager manager) {
            _manager = manager;
            _bubbleAnimation = new BubbleAnimation(
                4,
                -0.24f,
                800,
                0,
                30000,
                10000,
                2000,
                2000 );
        }

        /// <summary>
        /// 렌더
        /// </summary>
        /// <param name="sb"></param>
        public void Render(SpriteBatch sb) {
            _bubbleAnimation.Render(sb);
        }

        /// <summary>
        /// 갱신
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="depth"></param>
        public void Update(GameTime gameTime, int x, int y, float depth) {
            // Position and depth are set before the animation's Update, so each frame's update
            // works from the values just passed in.
            _bubbleAnimation.Coord_x = x;
            _bubbleAnimation.Coord_y = y;
            _bubbleAnimation.Depth = depth;

            _bubbleAnimation.Update(gameTime);
        }


        /// <summary>
        /// 문장을 채팅말풍선에 추가
        /// </summary>
        /// <param name="text"></param>
        /// <param name="backgroundIndex"></param>
        public void Add(string text, int backgroundIndex) {
            // Null or empty text adds nothing and leaves CurrentText as it was.
            if ( !string.IsNullOrEmpty(text) ) {
                // backgroundIndex selects from the manager's BubbleBackgroundList. Every bubble
                // shares one StringFont, so glyph textures drawn for one bubble are reused by the
                // next.
                TalkBubble talkBubble = new TalkBubble(_manager.StringFont, text, 13,
                    _manager.BubbleBackgroundList[ backgroundIndex ], new Vector4(0.16f, 0.16f, 0.68f, 0.54f), 1.7777778f, 48);
                // Text is drawn near-black and opaque, while the white tint leaves the background
                // texture's own colours unchanged.
                talkBubble.WordBulder.Color = new Color(32, 32, 32, 255);
                talkBubble.Bubble.Color = Color.White;
                _bubbleAnimation.AddTalkBubble(talkBubble);

                _currentText = text;
            }
        }
    }
}
