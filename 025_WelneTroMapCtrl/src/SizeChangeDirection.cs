/*
 * Resize corner codes: None is 0, then LeftUp through RightDown, 1 to 4.
 */
namespace  WelneTro.MapCtrl
{
    /// <summary>
    /// 改变大小方向
    /// </summary>
    public enum SizeChangeDirection
    {
        None = 0,
        LeftUp = 1,
        LeftDown,
        RightUp,
        RightDown
    }
}
