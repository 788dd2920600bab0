using System;

namespace Torridex.Client
{
    /// <summary>
    /// 指示渲染级别
    /// </summary>
    public enum RenderLevel
    {
        /// <summary>
        /// 没有渲染
        /// </summary>
        NoRender,

        /// <summary>
        /// 低画质
        /// </summary>
        Low,

        /// <summary>
        /// 中等画质
        /// </summary>
        Medium,

        /// <summary>
        /// 高画质
        /// </summary>
        High
    }


    

    /// <summary>
    /// 右边图标面板中的图标的类型。
    /// </summary>
    public enum PanelIconType
    {
        /// <summary>
        /// 认证信息。
        /// </summary>
        Qualification ,

        /// <summary>
        /// 语音聊天
        /// </summary>
        Phone ,

        /// <summary>
        /// 视频聊天
        /// </summary>
        Vedio ,

        /// <summary>
        /// 传输文件
        /// </summary>
        FileTransfer ,

        /// <summary>
        /// 电子名片
        /// </summary>
        Namecard,

        /// <summary>
        /// 发送新求
        /// </summary>
        NewInformation,

        /// <summary>
        /// 信息人物
        /// </summary>
        InformationPerson,

        /// <summary>
        /// 买卖订单
        /// </summary>
        Order,

        /// <summary>
        /// 邮箱
        /// </summary>
        MailBox,

        /// <summary>
        /// 输入ect.
        /// </summary>
        Input,

        /// <summary>
        /// 智能字典
        /// </summary>
        SmartDictionary,

        /// <summary>
        /// 我的文件夹
        /// </summary>
        FileFolder,

        /// <summary>
        /// 情绪脸谱
        /// </summary>
        Emoticon,

        /// <summary>
        /// 语音合成与识别
        /// </summary>
        PhoneIdentity
    }
}
