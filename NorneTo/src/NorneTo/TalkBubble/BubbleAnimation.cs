using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble {
    /// <summary>
    /// The talk bubbles of one speaker, stacked upward from Coord_x/Coord_y: the newest at the
    /// bottom, older ones pushed above it. Each bubble fades in (Start), stays (Run), then fades
    /// out where it is (Stop); one pushed out of the stack fades out while it rises (HandUp).
    /// Times are in milliseconds.
    /// </summary>
    internal class BubbleAnimation {
        private class Item {
            public TalkBubble Bubble;
            public BubbleState State;
            // milliseconds left in the state
            public float Time;
            // current y offset from Coord_y (upward is negative)
            public float Offset;
            public Color TextColor;
            public Color BubbleColor;
        }

        private List<Item> _items = new List<Item>();

        private int _max_count;
        private float _rise_speed;
        private int _start_time;
        private int _spacing;
        private int _run_time;
        private int _covered_run_time;
        private int _stop_time;
        private int _hand_up_time;

        private float _coord_x;
        private float _coord_y;
        private float _depth;

        /// <param name="max_count">most bubbles shown at once; one more hands the oldest up</param>
        /// <param name="rise_speed">pixels per millisecond a bubble moves on y (negative: up) toward its place in the stack</param>
        /// <param name="start_time">fade-in time</param>
        /// <param name="spacing">pixels between stacked bubbles</param>
        /// <param name="run_time">time the newest bubble stays</param>
        /// <param name="covered_run_time">most time a bubble stays once a newer one is added</param>
        /// <param name="stop_time">fade-out time at the end of Run</param>
        /// <param name="hand_up_time">fade-out time of a bubble handed up</param>
        public BubbleAnimation(int max_count, float rise_speed, int start_time, int spacing,
                               int run_time, int covered_run_time, int stop_time, int hand_up_time) {
            _max_count = max_count;
            _rise_speed = rise_speed;
            _start_time = start_time;
            _spacing = spacing;
            _run_time = run_time;
            _covered_run_time = covered_run_time;
            _stop_time = stop_time;
            _hand_up_time = hand_up_time;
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

        public void AddTalkBubble(TalkBubble talk_bubble) {
            int shown = 0;
            for ( int i = _items.Count - 1; i >= 0; --i ) {
                var item = _items[ i ];
                if ( item.State == BubbleState.Start || item.State == BubbleState.Run ) {
                    if ( ++shown >= _max_count ) {
                        item.State = BubbleState.HandUp;
                        item.Time = _hand_up_time;
                    } else if ( item.State == BubbleState.Run ) {
                        item.Time = Math.Min(item.Time, _covered_run_time);
                    }
                }
            }

            _items.Add(new Item {
                Bubble = talk_bubble,
                State = BubbleState.Start,
                Time = _start_time,
                TextColor = talk_bubble.WordBulder.Color,
                BubbleColor = talk_bubble.Bubble.Color
            });
        }

        public void Update(GameTime gameTime) {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // the newest bubble sits on Coord_y; each older one above all newer ones
            float place = 0;

            for ( int i = _items.Count - 1; i >= 0; --i ) {
                var item = _items[ i ];
                item.Time -= elapsed;
                while ( item.Time <= 0 ) {
                    if ( item.State == BubbleState.Start ) {
                        item.State = BubbleState.Run;
                        item.Time += i == _items.Count - 1 ? _run_time : Math.Min(_run_time, _covered_run_time);
                    } else if ( item.State == BubbleState.Run ) {
                        item.State = BubbleState.Stop;
                        item.Time += _stop_time;
                    } else {
                        break;
                    }
                }

                // rises toward its place (a newer bubble below pushed it), without passing it
                item.Offset = Math.Max(place, item.Offset + _rise_speed * elapsed);
                place -= item.Bubble.Height + _spacing;
            }

            _items.RemoveAll(item => item.Time <= 0);
        }

        /// <summary>
        /// Fades and places each bubble by its state, then draws it.
        /// </summary>
        public void Render(SpriteBatch sb) {
            foreach ( var item in _items ) {
                float alpha = 1f;
                if ( item.State == BubbleState.Start ) {
                    alpha = 1f - item.Time / _start_time;
                } else if ( item.State == BubbleState.Stop ) {
                    alpha = item.Time / _stop_time;
                } else if ( item.State == BubbleState.HandUp ) {
                    alpha = item.Time / _hand_up_time;
                }
                alpha = MathHelper.Clamp(alpha, 0f, 1f);
                item.Bubble.WordBulder.Color = item.TextColor * alpha;
                item.Bubble.Bubble.Color = item.BubbleColor * alpha;

                item.Bubble.Coord_x = _coord_x;
                item.Bubble.Coord_y = _coord_y + item.Offset;
                item.Bubble.Depth = _depth;
                item.Bubble.Render(sb);
            }
        }
    }
}
