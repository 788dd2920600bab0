using System.Drawing;
using System.Drawing.Text;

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
}
