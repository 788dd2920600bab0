using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble {
    /// <summary>
    /// One sentence: its laid-out text on a background scaled to fit it. Coord_x/Coord_y mark
    /// the bottom centre of the background (the tip of its tail).
    /// </summary>
    internal class TalkBubble {
        private WordsBuilder _words;
        private IBubble _bubble;

        // the text's bottom centre, relative to Coord_x/Coord_y
        private float _text_x;
        private float _text_y;

        private float _coord_x;
        private float _coord_y;
        private float _depth;

        /// <summary>
        /// text_area is the rectangle (x, y, width, height) of the background that holds the
        /// text, in fractions of its size; the background is scaled so that the text fills it,
        /// and is never narrower than min_text_width pixels of text area.
        /// </summary>
        public TalkBubble(StringFont string_font, string text, int line_spacing,
                          Texture2D background, Vector4 text_area, float aspect_ratio, int min_text_width) {
            _words = new WordsBuilder(string_font, text, line_spacing, aspect_ratio);
            _bubble = new Bubble(background);

            float text_width = Math.Max(_words.TextAreaWidth, min_text_width);
            _bubble.WidthScale = text_width / (text_area.Z * background.Width);
            _bubble.HeightScale = _words.TextAreaHeight / (text_area.W * background.Height);

            _text_x = (text_area.X + text_area.Z * 0.5f - 0.5f) * _bubble.Width;
            _text_y = (text_area.Y + text_area.W - 1f) * _bubble.Height;
        }

        public WordsBuilder WordBulder {
            get { return _words; }
        }

        public IBubble Bubble {
            get { return _bubble; }
        }

        public float Height {
            get { return _bubble.Height; }
        }

        public float Coord_x {
            get { return _coord_x; }
            set { _coord_x = value; }
        }

        public float Coord_y {
            get { return _coord_y; }
            set { _coord_y = value; }
        }

        public float Depth {
            get { return _depth; }
            set { _depth = value; }
        }

        /// <summary>
        /// The text is drawn after the background and a little in front of it.
        /// </summary>
        public void Render(SpriteBatch sb) {
            _bubble.Coord_x = _coord_x;
            _bubble.Coord_y = _coord_y;
            _bubble.Depth = _depth;
            _words.Coord_x = _coord_x + _text_x;
            _words.Coord_y = _coord_y + _text_y;
            _words.Depth = Math.Max(0f, _depth - 0.00001f);

            _bubble.Render(sb);
            _words.Render(sb);
        }
    }
}
