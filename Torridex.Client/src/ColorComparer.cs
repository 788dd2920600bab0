/*
 * Sorts WPF colors by converting each to a System.Drawing.Color, comparing hue first and breaking
 * ties by brightness; the stateless Instance can be shared by all callers.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// This comparer can be shared through Instance because it holds no state.
    /// </summary>
    public class ColorComparer : IComparer<Color>
    {
        ////////////////////////////////////////////////////////////////////
        // Singleton
        public static ColorComparer Instance = new ColorComparer();

        //****************************************************************
        // Constructors
        //****************************************************************
        #region Constructors
        public ColorComparer()
        {
        }
        #endregion Constructors

        //****************************************************************
        // Public Methods
        //****************************************************************
        #region Public Methods
        public int Compare(Color x, Color y)
        {
            // 按色相，再按亮度
            System.Drawing.Color a = System.Drawing.Color.FromArgb(x.A, x.R, x.G, x.B), b = System.Drawing.Color.FromArgb(y.A, y.R, y.G, y.B);
            // Hue runs from 0 to 360 degrees, and grays (R = G = B) get hue 0, so they sort among
            // pure reds.
            int result = a.GetHue().CompareTo(b.GetHue());
            // Brightness is (max + min) / 2 of R, G and B, so pure red gives 0.5 and sorts before
            // gray 128 (about 0.502); equal hue and brightness return 0 even if alpha differs.
            return result != 0 ? result : a.GetBrightness().CompareTo(b.GetBrightness());
        }
        #endregion Public Methods
    }
}
