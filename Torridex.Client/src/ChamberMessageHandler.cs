/*
 * Turns a flat list of message parts into WPF elements and supplies two comparers for contact
 * data. Receive walks the list once, using each part and the one after it to choose between
 * wrapped text, an underlined file name, or a picture whose path and extension arrive as two
 * separate parts. Every picture it actually loads is recorded in UpdatedPictures.
 * ChamberAutoEqualityComparer matches ChamberAuto records field by field, and ContactGroupComparer
 * orders ContactGroup values by Name under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// A class to parse a flat message to a visual component.
    /// </summary>
    public class ChamberMessageHandler
    {
        #region Properties

        /// <summary>
        /// Rebuilt on every Receive call, so it lists only the pictures of the latest message; it
        /// is null until Receive first runs.
        /// </summary>
        private List<string> _updatedPictures;

        public List<string> UpdatedPictures
        {
            get { return _updatedPictures; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Parses the parts of a message ("&lt;html/&gt;" text, a picture path followed by its extension,
        /// a file name followed by "&lt;a_filename&gt;") to visual elements, in order.
        /// </summary>
        public ContentList Receive(List<string> data)
        {
            ContentList result = new ContentList();
            _updatedPictures = new List<string>();

            for (int i = 0; i < data.Count; i++)
            {
                string item = data[i];
                // Look-ahead at the following part. On the last part it is null, so a trailing
                // item never pairs with a marker and falls through to plain text.
                string next = i + 1 < data.Count ? data[i + 1] : null;

                if (item.StartsWith("<html/>"))
                {
                    result.Add(new TextBlock() { Text = item.Substring("<html/>".Length), TextWrapping = TextWrapping.Wrap });
                }
                else if (next == "<a_filename>")
                {
                    result.Add(new TextBlock() { Text = item, TextDecorations = TextDecorations.Underline });
                    // The marker part is consumed together with the name, so "report",
                    // "<a_filename>" yields one underlined block and the loop resumes after the
                    // marker.
                    i++;
                }
                else if (next == ".png" || next == ".jpg" || next == ".x-ms-bmp")
                {
                    // The path and extension are joined, e.g. "pics\a" and ".png" give
                    // "pics\a.png". The i++ below skips the extension part whether or not the file
                    // exists.
                    string path = item + next;
                    if (System.IO.File.Exists(path))
                    {
                        _updatedPictures.Add(path);
                        result.Add(new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(path)), MaxWidth = 200 });
                    }
                    else
                    {
                        // A missing file still yields a visible entry showing only the file name,
                        // and it is not recorded in UpdatedPictures.
                        result.Add(new TextBlock() { Text = System.IO.Path.GetFileName(path) });
                    }
                    i++;
                }
                else
                {
                    result.Add(new TextBlock() { Text = item, TextWrapping = TextWrapping.Wrap });
                }
            }

            return result;
        }

        #endregion
    }
    /// <summary>
    /// Value equality over Id, GroupId and the three string fields, with the strings compared
    /// ordinally.
    /// </summary>
    public class ChamberAutoEqualityComparer : IEqualityComparer<ChamberAuto>
    {
        #region Properties

        /// <summary>
        /// Defines the globally shared singleton instance.
        /// </summary>
        public static ChamberAutoEqualityComparer Instance = new ChamberAutoEqualityComparer();

        #endregion
        #region Methods

        public bool Equals(ChamberAuto x, ChamberAuto y)
        {
            // Any null argument, even when both are null, compares unequal.
            if (x == null || y == null)
            {
                return false;
            }

            return x.Id == y.Id
                && x.GroupId == y.GroupId
                && StringComparer.Ordinal.Equals(x.Name, y.Name)
                && StringComparer.Ordinal.Equals(x.CellphoneNumbers, y.CellphoneNumbers)
                && StringComparer.Ordinal.Equals(x.Comment, y.Comment);
        }

        /// <summary>
        /// Folds the fields together with the multiply-by-397-then-XOR pattern, e.g. Id 1 and
        /// GroupId 2 give 1, then 397 ^ 2 = 399. Null strings are skipped, and the multiplications
        /// wrap on overflow in the default unchecked context.
        /// </summary>
        public int GetHashCode(ChamberAuto obj)
        {
            int result = 0;

            result = (result * 397) ^ obj.Id;
            result = (result * 397) ^ obj.GroupId;

            if (obj.Name != null)
            {
                result = (result * 397) ^ obj.Name.GetHashCode();
            }
            if (obj.CellphoneNumbers != null)
            {
                result = (result * 397) ^ obj.CellphoneNumbers.GetHashCode();
            }
            if (obj.Comment != null)
            {
                result = (result * 397) ^ obj.Comment.GetHashCode();
            }

            return result;
        }

        #endregion
    }

    public class ContactGroupComparer : IComparer<ContactGroup>
    {
        #region Properties

        /// <summary>
        /// Defines the globally shared singleton instance.
        /// </summary>
        public static ContactGroupComparer Instance = new ContactGroupComparer();

        #endregion
        #region Methods

        /// <summary>
        /// Both arguments must be non-null because Name is read directly. A null Name sorts before
        /// any other name under string.Compare.
        /// </summary>
        public int Compare(ContactGroup x, ContactGroup y)
        {
            // 分组按名字
            return string.Compare(x.Name, y.Name, System.StringComparison.CurrentCulture);
        }

        #endregion
    }
}
