using System.Collections.Generic;

namespace Torridex.Service.Data {

    /// <summary>
    /// Media shown with a gallery element: a texture file of Width x Height, or a link (Url). The
    /// kinds of element (none, picture, url, audio, video) are ChamberPlaceElement.
    /// </summary>
    public class EmbeddedMedia {
        public SceneAssetType Type { get; set; }

        public string Filename { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// The scene's scope planes (by index) the media is also shown on; null for none.
        /// </summary>
        public List<int> PlaneIndices { get; set; }

        public string Url { get; set; }
    }

    /// <summary>
    /// A picture at Url, placed at (x, y) with size width x height (0 for the picture's own).
    /// </summary>
    public class PictureMedia : EmbeddedMedia {
        public PictureMedia(string url, int x, int y, int width, int height) {
            Url = url;
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// The link opened for the picture.
        /// </summary>
        public string DirectLink { get { return Url; } }
    }

    /// <summary>
    /// A web page at Url shown in a browser; Mode is its start option (e.g. "autostart").
    /// </summary>
    public class WebBrowserMedia : EmbeddedMedia {
        public WebBrowserMedia(string mode, string url, int x, int y, int width, int height) {
            Mode = mode;
            Url = url;
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public string Mode { get; set; }

        public int X { get; set; }

        public int Y { get; set; }
    }

    /// <summary>
    /// What clicking a gallery element does.
    /// </summary>
    public enum OnClickCall {
        None = 0,
        ShowPicture,
        PictureOpen,
        WebBrowser
    }
}
