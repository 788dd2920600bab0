using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 二频道场景类型
    /// </summary>
    internal enum ChamberSceneType
    {
        /// <summary>
        /// The explicit values 0 and 1 keep the numbers fixed if members are reordered, so any
        /// stored or transmitted value still maps to the same type.
        /// </summary>
        Normal              = 0,
        /// <summary>
        /// Gallery halls and normal halls share the same scene class; code should branch on this
        /// value rather than on the hall layout.
        /// </summary>
        SpecialGallery      = 1,
    }


    /// <summary>
    /// 二频道渲染器状态
    /// </summary>
    internal enum ChamberRendererState
    {
        /// <summary>
        /// 无状态
        /// </summary>
        None = 0,

        /// <summary>
        /// 正在初始化
        /// </summary>
        Initializing,

        /// <summary>
        /// 初始化完成
        /// </summary>
        Initialized,

        /// <summary>
        /// 正在加载
        /// </summary>
        Loading,

        /// <summary>
        /// 加载完成
        /// </summary>
        Loaded,
    }


    /// <summary>
    /// 场景任务状态
    /// </summary>
    [Flags]
    internal enum SceneTaskState
    {
        /// <summary>
        /// 无任务
        /// </summary>
        None = 0,

        /// <summary>
        /// 正在下载
        /// </summary>
        Downloading = 1,

        /// <summary>
        /// 正在处理资源
        /// </summary>
        ProcessingAsset = 2,
    }
}
