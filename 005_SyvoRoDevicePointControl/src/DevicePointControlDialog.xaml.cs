/*
 * Shows a device-point control inside a popup dialog and sizes the dialog to fit that control.
 * When OK is pressed, it sends the control's value through DevicePointControlManager.
 * SetDevicePointInfo must run before OK does anything, because until then the stored point and
 * control are null and the OK handler does nothing. The dialog closes with OK only after a
 * successful write has been confirmed to the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 控制设备点对话框
    /// </summary>
    public partial class DevicePointControlDialog : BasePopupDialog
    {
        private BaseDevicePointControl m_DevicePointControl;

        private UiDevicePoint m_DevicePoint;

        private UiServerTcpCommunication m_Communication;
        public DevicePointControlDialog()
        {
            InitializeComponent();
            btnOK.IsDefault = true;
            Header = "控制设备点";
        }

        /// <summary>
        /// Any earlier control is removed before ctrl is hosted, and the three arguments are stored
        /// for btnOK_Click. A size that is not positive (such as an unset WPF Width, which is NaN)
        /// falls back to 250 by 70. Margins of 40 and 75 are then added, so a 300 by 100 control
        /// gives a 340 by 175 dialog.
        /// </summary>
        public void SetDevicePointInfo(UiServerTcpCommunication communication, UiDevicePoint devicePoint, BaseDevicePointControl ctrl)
        {
            gridContent.Children.Clear();
            gridContent.Children.Add(ctrl);
            m_Communication = communication;
            m_DevicePointControl = ctrl;
            m_DevicePoint = devicePoint;
            ctrl.SetDevicePointControlParam(devicePoint);
            double width = 250;
            double height = 70;
            if (ctrl.Width > 0)
            {
                width = ctrl.Width;
            }
            if (ctrl.Height > 0)
            {
                height = ctrl.Height;
            }
            Width = width + 40;
            Height = height + 75;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (m_DevicePoint != null && m_DevicePointControl != null)
            {
                object value = m_DevicePointControl.GetDevicePointValue();
                // A null value means no write is sent and the dialog stays open.
                if (value != null)
                {
                    DateTime timeNow = DateTime.Now;
                    DevicePointControlManager.Single.SetDevicePointValue(m_Communication, m_DevicePoint, value, (result) =>
                    {
                        double ms = (DateTime.Now - timeNow).TotalMilliseconds;
                        if (result)
                        {
                            string information = "控制点值成功!";
                            // DialogResult is set only after the user dismisses the success box. A
                            // failure leaves the dialog open so the value can be sent again.
                            UiMessageBox.ShowDialog(information, (dialogResult) =>
                            {
                                DialogResult = VCom.Windows.DialogResult.OK;
                            });
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("控制点值失败!", null);
                        }
                    });
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
