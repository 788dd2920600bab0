namespace Torridex.Client
{
    /// <summary>
    /// 场景的着色效果（渲染器加载场景时准备）。
    /// </summary>
    public class EffectManager
    {
    }
}
