/*
 * Renders one character with GDI+ and uploads it as a square power-of-two texture for a
 * MappedTextManager. CreateCharTexture measures the glyph with the shared one-pixel MeasureImage
 * and draws it in the manager's font and colours onto a bitmap of that size. It then copies the
 * raw pixels into the top-left w×h region of the texture, recording w and h as TextWidth and
 * TextHeight. A space gets a texture with nothing drawn, sized from the font size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    internal static class TextExtensionMethods
    {
        /// <summary>
        /// Measures with GenericTypographic, which leaves out GDI+'s extra padding, and floors both
        /// sides, so a 12.7 × 18.9 measurement becomes 12 × 18.
        /// </summary>
        private static Size GetTextSize(string text, Font font)
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(MeasureImage))
            {
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.TextRenderingHint = TextRenderingHint.SystemDefault;

                var size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);

                return new Size((int)Math.Floor(size.Width), (int)Math.Floor(size.Height));
            }
        }

        private static Size GetCharacterSize(char character, Font font)
        {
            return GetTextSize(character.ToString(), font);
        }

        /// <summary>
        /// Returns the smallest power of two at least as large as the larger side, capped at 256.
        /// E.g. 20 × 33 doubles 1, 2, … 32 to 64; a 300-pixel side still returns 256, and 0 returns
        /// 1.
        /// </summary>
        private static int GetTextureSize(int width, int height)
        {
            int max = Math.Max(width, height);
            int textureSize = 1;

            while (max > textureSize)
            {
                if (textureSize >= 256) break;

                textureSize *= 2;
            }

            return textureSize;
        }

        private static Bitmap MeasureImage = new Bitmap(1, 1, PixelFormat.Format32bppArgb);

        internal static CharTexture2D CreateCharTexture(this MappedTextManager manager, char character)
        {
            var size = GetCharacterSize(character, manager.Font);

            int w;
            int h;
            int pow2Size;

            if (character == ' ')
            {
                // The space's width is half the font size plus one, e.g. 13 for Size 24, while its
                // height is the measured one.
                w = (int)(manager.Font.Size / 2) + 1;
                h = size.Height;
                pow2Size = GetTextureSize(w, h);
                return new CharTexture2D(manager.GraphicsDevice, pow2Size, pow2Size, false, SurfaceFormat.Color)
                {
                    TextWidth = w,
                    TextHeight = h
                };
            }
            else
            {
                var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
                System.Drawing.Graphics gra = System.Drawing.Graphics.FromImage(bitmap);

                // PackedValue keeps red in its low byte, which Color.FromArgb reads as blue.
                // Format32bppArgb stores pixels as B, G, R, A bytes while SurfaceFormat.Color
                // reads R, G, B, A, so the two swaps cancel when the bytes are copied raw below.
                Brush brush = new SolidBrush(System.Drawing.Color.FromArgb((int)manager.Color.PackedValue));
                try
                {
                    if (manager.BackgroundColor.HasValue)
                    {
                        var backgroundBrush = new SolidBrush(System.Drawing.Color.FromArgb((int)manager.BackgroundColor.Value.PackedValue));
                        gra.FillRectangle(backgroundBrush, 0, 0, bitmap.Width, bitmap.Height);
                        backgroundBrush.Dispose();
                    }
                    gra.SmoothingMode = SmoothingMode.AntiAlias;
                    gra.TextRenderingHint = TextRenderingHint.AntiAlias;
                    gra.InterpolationMode = InterpolationMode.Default;
                    gra.DrawString(character.ToString(), manager.Font, brush, new PointF(-2, 0));
                }
                finally
                {
                    brush.Dispose();
                    gra.Dispose();
                }

                #region 将GDI+的Bitmap转换为Texture2D
                int width = bitmap.Width;
                int height = bitmap.Height;
                System.Drawing.Rectangle roi = new System.Drawing.Rectangle(0, 0, width, height);
                w = width;
                h = height;

                pow2Size = GetTextureSize(w, h);
                CharTexture2D texture = new CharTexture2D(manager.GraphicsDevice, pow2Size, pow2Size, false, SurfaceFormat.Color)
                {
                    TextWidth = w,
                    TextHeight = h
                };
                BitmapData data = bitmap.LockBits(roi, ImageLockMode.ReadOnly, bitmap.PixelFormat);
                IntPtr pixels = data.Scan0;
                // At 32 bits per pixel the stride is width × 4, so length equals the w × h × 4
                // bytes that SetData needs for the w × h rectangle.
                int length = data.Stride * height;
                byte[] bytes = new byte[length];

                Marshal.Copy(pixels, bytes, 0, length);
                bitmap.UnlockBits(data);

                texture.SetData<byte>(0, new Microsoft.Xna.Framework.Rectangle(0, 0, w, h), bytes, 0, bytes.Length);

                return texture;
                #endregion
            }
        }
    }
}
