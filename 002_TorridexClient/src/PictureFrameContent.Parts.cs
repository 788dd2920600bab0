using System.Windows.Media.Animation;

namespace Torridex.Client
{
    public partial class PictureFrameContent
    {
        private Storyboard _storyboard1;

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
        public Storyboard Storyboard1
        {
            get { return _storyboard1; }
            set
            {
                _storyboard1 = value;
                if (value != null)
                    value.Begin();
            }
        }
    }
}
