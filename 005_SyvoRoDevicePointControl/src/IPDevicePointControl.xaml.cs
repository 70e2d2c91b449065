/*
 * IP-address editor: it shows the point's ValueString and, on read, returns the validated address
 * as a uint, or null after an error message.
 */
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// IPDevicePointControl.xaml 的交互逻辑
    /// </summary>
    public partial class IPDevicePointControl : BaseDevicePointControl
    {
        public IPDevicePointControl()
        {
            InitializeComponent();
            this.Width = 250;
            this.Height = 70;
        }
        public override void SetDevicePointControlParam(WelneTro.UiObject.UiDevicePoint devicePoint)
        {
            if (devicePoint != null)
            {
                txtIP.Value = devicePoint.ValueString;
            }
        }

        public override object GetDevicePointValue()
        {
            object value = null;
            if (txtIP.Verify(txtIP.Value))
            {
                // The entry must pass txtIP.Verify first; the converted number is cast to uint as
                // the value sent to the device.
                value = (uint)DeviceDataParse.IPStringToInt(txtIP.Value,false);
            }
            else
            {
                UiMessageBox.ShowDialog("IP输入格式不正确!");
            }
            return value;
        }
    }
}
