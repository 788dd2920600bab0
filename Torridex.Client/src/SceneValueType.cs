namespace Torridex.Client
{
    /// <summary>
    /// 场景值类型，表示场景值顺序。
    /// </summary>
    public enum SceneValueType
    {
        /// <summary>
        /// 默认值。
        /// </summary>
        None,

        /// <summary>
        /// 升序。
        /// </summary>
        Ascending,

        /// <summary>
        /// 降序。
        /// </summary>
        Descending
    }
}
