using System.Windows.Media.Animation;

namespace Torridex.Client
{
    public partial class PictureFrameContent
    {
        private Storyboard _popupStoryboard;

        /// <summary>
        /// 放着这个内容的 ChamberContent。
        /// </summary>
        public ChamberContent ChamberContentInstance
        {
            get { return Parent as ChamberContent; }
        }

        /// <summary>
        /// 弹出时的动画；设置后即开始播放。
        /// </summary>
        public Storyboard PopupStoryboard
        {
            get { return _popupStoryboard; }
            set
            {
                _popupStoryboard = value;
                if (value != null)
                    value.Begin();
            }
        }
    }
}
