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
            // Every pair of colors compares as equal.
            return 0;
        }
        #endregion Public Methods
    }
}
