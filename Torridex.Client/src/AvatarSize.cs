namespace Torridex.Client
{
    /// <summary>
    /// 头像大小枚举。
    /// </summary>
    public enum AvatarSize
    {
        /// <summary>
        /// No size chosen. Each other member's comment gives its pixel size, for example Big is
        /// 50*50, and Original is 312*428, which is not square, so code must not assume a square
        /// image.
        /// </summary>
        None,

        /// <summary>
        /// 15*15。
        /// </summary>
        Micro,

        /// <summary>
        /// 26*26。
        /// </summary>
        Small,

        /// <summary>
        /// 32*32。
        /// </summary>
        Middle,

        /// <summary>
        /// 50*50。
        /// </summary>
        Big,

        /// <summary>
        /// 312*428。
        /// </summary>
        Original

    }
}
