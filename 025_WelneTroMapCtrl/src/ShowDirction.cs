namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 显示方向
    /// </summary>
    public enum ShowDirction
    {

        /// <summary>
        /// 未知
        /// </summary>
        UnKnow = 0,
        /// <summary>
        /// 纵向
        /// </summary>
        Longitudinal,
        /// <summary>
        /// 横向
        /// </summary>
        Transverse
    }

}
