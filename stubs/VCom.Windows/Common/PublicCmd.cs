// Stand-in for the maker's VCom.Windows library (outside code that can't be had): PublicCmd, its table of
// equipment model numbers. The numbers of these modules are not in this code or its data; until they are
// known, the members hold negative values that no device reports, so no device is taken for one of them.
namespace VCom.Windows.Common
{
    public static class PublicCmd
    {
        public enum EquipmentModel
        {
            DzI型直流保护判据模块 = -1,
            DzⅡ型多电源联络设备 = -2,
            DzⅢ型多电源联络设备 = -3
        }
    }
}
