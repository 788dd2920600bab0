/*
 * Draws a single texture as a talk bubble's background, scaled separately on each axis. The scale
 * fields drive Width and Height. Render uses those sizes to turn the anchor point into the
 * top-left corner that SpriteBatch needs, so changing a scale moves the drawn edges but keeps the
 * anchor fixed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble {
    /// <summary>
    /// The background sprite of a talk bubble, scaled as a whole. Coord_x/Coord_y mark its
    /// bottom centre (the tip of the tail), as WordsBuilder's do for the text.
    /// </summary>
    internal class Bubble : IBubble {
        private Texture2D _background;
        private Color _color = Color.White;
        private float _scale_x = 1f;
        private float _scale_y = 1f;
        private float _coord_x;
        private float _coord_y;
        private float _depth;

        //true : Render 
        private bool _visible = true;

        /// <summary>
        /// Both scales start at 1, so a new bubble draws at the texture's own size. The White tint
        /// leaves the texture's colours unchanged until Color is set.
        /// </summary>
        public Bubble(Texture2D background) {
            _background = background;
        }

        public Texture2D BackGround {
            get { return _background; }
            set { _background = value; }
        }

        /// <summary>
        /// Width and Height read the current texture each time, so they follow a texture swapped in
        /// through BackGround. A texture must be set before they are read.
        /// </summary>
        public float Width {
            get { return _background.Width * _scale_x; }
        }

        public float Height {
            get { return _background.Height * _scale_y; }
        }

        public Color Color {
            get { return _color; }
            set { _color = value; }
        }

        public float WidthScale {
            get { return _scale_x; }
            set { _scale_x = value; }
        }

        public float HeightScale {
            get { return _scale_y; }
            set { _scale_y = value; }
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

        public bool Visable {
            get { return _visible; }
            set { _visible = value; }
        }

        public void Render(SpriteBatch sprite_batch) {
            if ( _visible ) {
                // Example: a 100x40 texture at scale 1, anchored at (300, 200), is drawn from
                // (250, 160). The int casts truncate toward zero to whole pixels.
                var target = new Vector2((int)(_coord_x - Width * 0.5f), (int)(_coord_y - Height));
                // The origin is zero because the offset is already in target. The scale is passed
                // again here so the texture itself is stretched. _depth goes straight through as
                // the layer depth, and its effect depends on the batch's sort mode.
                sprite_batch.Draw(_background, target, null, _color, 0f, Vector2.Zero,
                    new Vector2(_scale_x, _scale_y), SpriteEffects.None, _depth);
            }
        }
    }
}
