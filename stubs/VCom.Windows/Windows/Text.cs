// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// Text, the language keys of its texts that the project's XAML names through {x:Static}.
namespace VCom.Windows
{
    public static class Text
    {
        public const string CustomAlarmClassManageDialog_alarminfo = "CustomAlarmClassManageDialog.alarminfo";
        public const string CustomAlarmClass_Add = "CustomAlarmClass.Add";
        public const string CustomAlarmClass_Delete = "CustomAlarmClass.Delete";
        public const string CustomAlarmClass_Edit = "CustomAlarmClass.Edit";
        public const string CustomAlarmClass_Info = "CustomAlarmClass.Info";
    }
}
