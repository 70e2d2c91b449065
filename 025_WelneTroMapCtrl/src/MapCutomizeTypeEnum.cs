/*
 * Modification modes: None is 0, then General 1, Numeral 2, Curve 3.
 */
namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 修改模式枚举
    /// </summary>
    public enum MapCutomizeTypeEnum
    {
        None = 0,
        General  = 1,
        Numeral,
        Curve
    }

}
