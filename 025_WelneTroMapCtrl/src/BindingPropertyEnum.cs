/*
 * Fixed integer codes naming which property a binding targets, from None (0) up to Invaterval (7).
 */
using System.Windows;


namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 绑定属性枚举
    /// </summary>
    public enum BindingPropertyEnum
    {
        None = 0,
        Width = 1,
        Height = 2,
        Angle = 3,
        Transparency = 4   ,
        CustomizeAnimationMotoionData = 5,
        Value = 6,
        Invaterval = 7
    }


}
