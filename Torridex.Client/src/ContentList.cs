using System.Collections.Generic;
using System.Windows;

namespace Torridex.Client
{
    /// <summary>
    /// 一条消息显示用的元素（文字、图片……），按顺序排列。
    /// </summary>
    public class ContentList : List<UIElement>
    {
    }
}
