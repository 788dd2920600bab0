/*
 * Lays out a string as a block of glyph textures and draws it with SpriteBatch. The constructor
 * fetches one glyph per char from the shared StringFont. BuildLocal then wraps the glyphs into
 * lines whose width brings the block's width-to-height ratio near aspect_ratio, and records the
 * block's size and wrap count. Render offsets every glyph so the block is centred on Coord_x with
 * its bottom on Coord_y, applies the shared scale, tint, rotation and depth, and draws nothing
 * while Visable is false.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble {
    internal class WordsBuilder {
        /// <summary>
        /// After layout, each entry keeps its glyph texture, but its size field holds the glyph's
        /// top-left position in the block rather than its measured size.
        /// </summary>
        private List<CharInfo> _str_list;
        private int _line_count;
        private float _str_width;
        private float _str_height;
        private int _word_map_size;

        private Color _color;

        /// <summary>
        /// Added to every glyph position in Render: minus half the block width and minus its full
        /// height, truncated to whole pixels.
        /// </summary>
        private float _temp_bias_x;
        private float _temp_bias_y;

        private float _scale_x = 1f;
        private float _scale_y = 1f;
        private float _rotation = 0f;
        private Vector2 _origin = Vector2.Zero;


        private float _coord_x;
        private float _coord_y;

        private float _depth;

        //true : Render 
        private bool _visible;

        /// <summary>
        /// An empty list gives no glyphs, a width of 0 and a height of one line.
        /// </summary>
        private static List<CharInfo> BuildLocal(
            List<CharInfo> list,
            int str_height, float aspect_ratio,
            out int line_count,
            out float str_width,
            out float final_height) {

            float str_len = 0;
            float char_max_width = 0;

            // get the length of the complete string and get the maximum width for a char
            // 전체 문자열 길이를 가져오고 문자의 최대 너비를 얻는다.
            foreach ( CharInfo c in list ) {
                var iwidth = c.size.X;
                if ( char_max_width < iwidth ) {
                    char_max_width = iwidth;
                }
                str_len += iwidth;
            }

            var text_area = str_len * str_height;
            // With line width W, the text needs about str_len / W lines, so the block is str_len *
            // str_height / W tall. Setting W divided by that height equal to aspect_ratio gives W
            // = sqrt(str_len * str_height * aspect_ratio).
            var estimatedMinLineWidth = (float)Math.Sqrt(text_area * aspect_ratio);
            // if a char does not fit before the line end => 
            // put this char in the next line.
            var line_width = (int)(estimatedMinLineWidth + char_max_width);

            List<CharInfo> out_pos = new List<CharInfo>(list.Count);

            float x_pos = 0, y_pos = 0;
            line_count = 0;
            //총 라인길이
            float line_end = 0;

            //문자열의 너비를 계산
            str_width = 0;

            foreach ( CharInfo c in list ) {
                line_end = x_pos + c.size.X;

                // In the example, the sixth char would end at 72 > 64, so it opens line two at y
                // 13, and the finished line's end, 60, becomes the width so far.
                if ( line_end > line_width ) {
                    y_pos += str_height;
                    ++line_count;

                    out_pos.Add(new CharInfo(new Vector2(0, y_pos), c.map));
                    x_pos = c.size.X;

                    var line_size_check = line_end - c.size.X;

                    if ( line_size_check > str_width ) {
                        str_width = (int)line_size_check;
                    }
                    continue;
                }

                out_pos.Add(new CharInfo(new Vector2(x_pos, y_pos), c.map));
                x_pos = line_end;
            }//] foreach

            //구해진 Y의 값에 1라인의 높이를 더함
            final_height = (int)y_pos + str_height;

            // The last line (the only one with no wrap) is not measured inside the loop, so its
            // end is compared here.
            if ( x_pos > str_width ) {
                str_width = (int)x_pos;
            }

            // In the example, both lines end at 60, so the block is 60 wide and 26 tall (last y 13
            // plus one line), with line_count 1.
            return out_pos;
        }//]func

        #region Properties
        //중심점의 좌표
        public float Coord_x {
            // Render centres the text block horizontally on this point and puts the block's bottom
            // edge on Coord_y.
            get { return _coord_x; }
            set {
                _coord_x = value;
            }
        }

        public float Coord_y {
            get { return _coord_y; }
            set {
                _coord_y = value;
            }
        }

        public float Depth {
            get { return _depth; }
            set { _depth = value; }
        }

        public bool Visable {
            get { return _visible; }
            set { _visible = value; }
        }

        //문자열 n번째 라인수
        public int LineCount {
            // Counts wraps, so a single line gives 0.
            get { return _line_count; }
        }
        //문자열의 너비
        public float TextAreaWidth {
            get { return _str_width; }
        }
        //문자열의 높이
        public float TextAreaHeight {
            get { return _str_height; }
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

        /// <summary>
        /// Rotation and Origin go to every Draw call, so each glyph turns about its own draw point
        /// rather than the block turning as a whole.
        /// </summary>
        public float Rotaion {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Vector2 Origin {
            get { return _origin; }
            set { _origin = value; }
        }
        #endregion

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="string_font"></param>
        /// <param name="words"></param>
        /// <param name="line_spacing"></param>
        /// <param name="aspect_ratio"></param>
        public WordsBuilder(StringFont string_font, string words,
                            int line_spacing, float aspect_ratio) {
            var char_list = new List<CharInfo>();

            foreach ( var word in words ) {
                char_list.Add(string_font.GetCharMap(word));
            }

            _str_list = WordsBuilder.BuildLocal(char_list,
                line_spacing, aspect_ratio,
                out _line_count, out _str_width, out _str_height);

            _word_map_size = string_font.MapSize;

            // Example: width 60 and height 26 give biases -30 and -26.
            _temp_bias_x = (int)(_str_width * -0.5f);
            _temp_bias_y = (int)(-_str_height);

            _visible = true;
        }


        /// <summary>
        /// 지속적으로 그림을 렌더합니다.
        /// </summary>
        /// <param name="batch"></param>
        public void Render(SpriteBatch batch) {
            if ( _visible ) {
                Vector2 target;

                var scale = new Vector2(_scale_x, _scale_y);
                foreach ( var chr in _str_list ) {
                    // Shifts the block so its bottom-centre sits at zero; in the example, a glyph
                    // at (12, 13) becomes (-18, -13).
                    float x = chr.size.X + _temp_bias_x;
                    float y = chr.size.Y + _temp_bias_y;

                    // The offset is scaled about the anchor and then truncated to whole pixels;
                    // the tiny epsilon lifts a sum that float error left just under an integer.
                    // With Coord (100, 200) and scale 1, that glyph lands at (82, 187).
                    target.X = (int)(_coord_x + x * _scale_x + 0.000001f);
                    target.Y = (int)(_coord_y + y * _scale_y + 0.000001f);

                    batch.Draw(chr.map, target, null, _color, _rotation, _origin,
                          scale, SpriteEffects.None, _depth);
                }
            }

        }

    }
}
