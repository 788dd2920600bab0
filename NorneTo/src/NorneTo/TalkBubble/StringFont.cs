using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace NorneTo.TalkBubble {
	/// <summary>
	/// Each value equals the edge length in pixels of a square glyph map.
	/// </summary>
	internal enum WordMapSize {
        Size64x64 = 64,
        Size32x32 = 32,
        Size16x16 = 16
	}
	internal struct StringFontInfo {
		public string FontName;

		public FontStyle Style;

		public TextRenderingHint Hint;

		public float DrawSize;
		public WordMapSize MapSize;
		/// <summary>
		/// Contrast value passed to System.Drawing text rendering.
		/// </summary>
		public int TextContrast;
	}

	/// <summary>
	/// Draws each char once with GDI+ into its own MapSize x MapSize texture and keeps it. The
	/// glyph is white with premultiplied alpha, so SpriteBatch tints it with the text colour.
	/// </summary>
	internal class StringFont {
		private GraphicsDevice _graphics_device;
		private StringFontInfo _info;
		private Dictionary<char, CharInfo> _char_maps = new Dictionary<char, CharInfo>();

		private Font _font;
		private Bitmap _bitmap;
		private Graphics _graphics;
		private StringFormat _format;

		public StringFont(GraphicsDevice graphics_device, StringFontInfo info) {
			_graphics_device = graphics_device;
			_info = info;
		}

		public int MapSize {
			get { return (int)_info.MapSize; }
		}

		public CharInfo GetCharMap(char c) {
			CharInfo info;
			if ( !_char_maps.TryGetValue(c, out info) ) {
				info = CreateCharMap(c);
				_char_maps.Add(c, info);
			}
			return info;
		}

		private CharInfo CreateCharMap(char c) {
			int map_size = MapSize;
			// GDI+ is set up with the first glyph.
			if ( _font == null ) {
				// DrawSize is in pixels, like the map.
				_font = new Font(_info.FontName, _info.DrawSize, _info.Style, GraphicsUnit.Pixel);
				_bitmap = new Bitmap(map_size, map_size, PixelFormat.Format32bppArgb);
				_graphics = Graphics.FromImage(_bitmap);
				_graphics.TextRenderingHint = _info.Hint;
				_graphics.TextContrast = _info.TextContrast;
				// No padding before the glyph, and a space keeps its width.
				_format = (StringFormat)StringFormat.GenericTypographic.Clone();
				_format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			}

			string text = c.ToString();
			SizeF size = _graphics.MeasureString(text, _font, PointF.Empty, _format);
			_graphics.Clear(System.Drawing.Color.Transparent);
			_graphics.DrawString(text, _font, Brushes.White, 0, 0, _format);

			var bytes = new byte[map_size * map_size * 4];
			var data = _bitmap.LockBits(new System.Drawing.Rectangle(0, 0, map_size, map_size),
				System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
			_bitmap.UnlockBits(data);

			// Format32bppArgb is B,G,R,A in memory; SurfaceFormat.Color is R,G,B,A, premultiplied.
			for ( int i = 0; i < bytes.Length; i += 4 ) {
				int a = bytes[i + 3];
				byte b = bytes[i];
				bytes[i] = (byte)(bytes[i + 2] * a / 255);
				bytes[i + 1] = (byte)(bytes[i + 1] * a / 255);
				bytes[i + 2] = (byte)(b * a / 255);
			}
			var map = new Texture2D(_graphics_device, map_size, map_size, false, SurfaceFormat.Color);
			map.SetData(bytes);

			return new CharInfo(new Vector2(size.Width, size.Height), map);
		}
	}
}
