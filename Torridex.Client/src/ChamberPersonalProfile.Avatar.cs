/*
 * Edits the preview avatar in the personal profile window and defines the 64-bit avatar value it
 * produces. Bodies are numbered male first, then female, so one sex's bodies run from first to
 * first + count - 1. The sex, body and hair changes move within that range and then call
 * ApplyPreview, which packs hair, body texture, body and sex into the low four bytes of the value
 * loaded on the preview. Avatar reads the sex back from byte 3, and ThemeConfiguration caches the
 * theme background as a packed XNA colour.
 */
using System;
using System.Linq;

namespace Torridex.Client
{
    public partial class ChamberPersonalProfile
    {
        /// <summary>
        /// 换性别：发型从第一个开始，身体换成该性别的最后一个身体。
        /// </summary>
        private void ChangeSex(bool isMale)
        {
            _isMale = isMale;
            if (_charactar != null)
                _charactar.IsMale = isMale;
            _hairIndex = 0;
            // Example: with 3 male and 2 female bodies, choosing female gives first 3 and count 2,
            // so the body becomes 4, the last female one.
            int first = isMale ? 0 : Charactar.MaleBodys.Length;
            int count = isMale ? Charactar.MaleBodys.Length : Charactar.FemaleBodys.Length;
            if (count > 0)
                SetBody(first + count - 1);
            ApplyPreview();
        }

        /// <summary>
        /// 该性别的下一个（或上一个）身体，到头后从另一端开始。
        /// </summary>
        private void ChangeBody(bool next)
        {
            int first = _isMale ? 0 : Charactar.MaleBodys.Length;
            int count = _isMale ? Charactar.MaleBodys.Length : Charactar.FemaleBodys.Length;
            if (count == 0)
                return;
            // The body index is made relative to first, moved by one, wrapped by Util.mod over
            // count and then offset back. Example: with 3 male bodies, female body 4 has offset 1.
            SetBody(first + Util.mod(_bodyIndex - first + (next ? 1 : -1), count));
            ApplyPreview();
        }

        /// <summary>
        /// 下一个（或上一个）发型，到头后从另一端开始。
        /// </summary>
        private void ChangeHair(bool next)
        {
            if (_hairCount == 0)
                return;
            _hairIndex = Util.mod(_hairIndex + (next ? 1 : -1), _hairCount);
            ApplyPreview();
        }

        /// <summary>
        /// 预览的角色换上选定的发型、身体与性别（形象编号的前四个字节）。
        /// </summary>
        private void ApplyPreview()
        {
            // Each index is cast to a byte, which keeps only its low eight bits. Example: hair 2,
            // texture 1, body 4 and male give the bytes 2, 1, 4, 1, read in the machine's byte
            // order; on a little-endian machine that is 0x01040102.
            if (_charactar != null)
                _charactar.Load(BitConverter.ToInt64(new byte[] { (byte)_hairIndex, (byte)_bodyTextureIndex, (byte)_bodyIndex, (byte)(_isMale ? 1 : 0), 0, 0, 0, 0 }, 0), true);
        }

        /// <summary>
        /// 身体按男、女的顺序编号；其贴图为该性别贴图中的序号（_bodyTextureList）。
        /// </summary>
        private void SetBody(int bodyIndex)
        {
            _bodyIndex = bodyIndex;
            int textureIndex;
            // Texture keys start at 1, so body index n uses key n + 1; when the key is missing,
            // the previous texture index stays.
            if (_bodyTextureList != null && _bodyTextureList.TryGetValue(bodyIndex + 1, out textureIndex))
                _bodyTextureIndex = textureIndex;
        }
    }

    /// <summary>
    /// 形象编号（long）的各个字节：发型、身体贴图、身体、性别（1 为男）、身体数、发型数。
    /// </summary>
    public struct Avatar
    {
        private readonly long _value;

        private Avatar(long value)
        {
            _value = value;
        }

        public static explicit operator Avatar(long value)
        {
            return new Avatar(value);
        }

        public bool IsMale
        {
            // Byte 3 holds the sex, matching the order in which ApplyPreview writes it.
            get { return BitConverter.GetBytes(_value)[3] == 1; }
        }
    }

    public static class ByteExtensionMethods
    {
        /// <summary>
        /// 一个字节。
        /// </summary>
        public static byte[] ToBytes(this byte value)
        {
            return new[] { value };
        }

        /// <summary>
        /// 接在后面。
        /// </summary>
        public static byte[] Combine(this byte[] first, byte[] second)
        {
            // Enumerable.Concat throws when either array is null.
            return first.Concat(second).ToArray();
        }
    }

    /// <summary>
    /// 当前主题的颜色。
    /// </summary>
    public class ThemeConfiguration
    {
        public static readonly ThemeConfiguration CurrenetConfiguration = new ThemeConfiguration();

        private string _source;
        private uint _backgroundColor = Microsoft.Xna.Framework.Color.White.PackedValue;

        /// <summary>
        /// 个人设置中的主题背景色（打包的 XNA 颜色值）；没有设置、或设置的不是颜色时为白色。
        /// </summary>
        public uint BackgroundColor
        {
            get
            {
                string background = AppData.PersonalSettings == null ? null : AppData.PersonalSettings.ThemeBackground;
                // The string is compared by reference, so the colour is parsed again only when the
                // settings hold a different string instance.
                if (!ReferenceEquals(background, _source))
                {
                    _source = background;
                    var color = System.Windows.Media.Colors.White;
                    try
                    {
                        // Empty or missing text stays white. Text that is not a colour raises
                        // FormatException, which is caught and also leaves white.
                        if (!string.IsNullOrEmpty(background))
                            color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(background);
                    }
                    catch (FormatException)
                    {
                    }
                    // All four channels of the WPF colour, alpha included, are copied into an XNA
                    // Color and stored as its packed value.
                    _backgroundColor = new Microsoft.Xna.Framework.Color(color.R, color.G, color.B, color.A).PackedValue;
                }
                return _backgroundColor;
            }
        }
    }
}
