using Microsoft.Win32;

namespace Torridex.Client
{
    /// <summary>
    /// 选取要发送的图片，放入聊天面板的编辑框。
    /// </summary>
    public class PictureShare
    {
        private readonly ChatInterfaceHandler _handler;

        public PictureShare(ChatInterfaceHandler handler)
        {
            _handler = handler;
        }

        public void ShowMe()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                _handler.PostInterface_SendImageBySourceFile(openFileDialog.FileNames);
            }
        }
    }
}
