/*
 * Shows a popup that edits one sub-device record with a style-driven BaseDeviceSettingControl and
 * OK/Cancel buttons. The constructor loads the given bytes into the control. OK joins the edited
 * field blocks and decodes model, address and name according to the record length. It then asks
 * the caller's CheckAddress whether the address is taken, and only after that stores the record
 * and closes with Ok. Callers read GetFieldData and the decoded text properties after an Ok
 * result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 添加/编辑级联设备: 按配置的级联部分的样式与字段配置编辑一条级联设备记录
    /// 记录格式: 36字节(型号 0-1, 地址 2-3, 名称 4-23) 或旧格式40字节(型号 0-1, 地址 4, 名称 16-35), 名称为GB2312
    /// </summary>
    public class EditSubDeviceDialog : BasePopupDialog
    {
        private DeviceSettingConfigInfo m_DeviceConfigInfo;
        private BaseDeviceSettingControl m_Control;
        private byte[] m_FieldData;

        public EditSubDeviceDialog(DeviceSettingConfigInfo configInfo, byte[] data)
        {
            m_DeviceConfigInfo = configInfo;
            this.Width = 400;
            this.Height = 300;

            m_Control = new BaseDeviceSettingControl();
            m_Control.Init(configInfo.ModelId, configInfo.SubDeviceConfigInfo.StyleFile, configInfo.SubDeviceConfigInfo.StyleKey);
            // With null data nothing is loaded, and OldSettingData stays null for the later
            // GetDeviceData.
            if (data != null)
            {
                m_Control.SetDeviceData(data, configInfo.SubDeviceConfigInfo.ReadFieldConfigFile);
            }

            Button btnOK = new Button();
            btnOK.Content = "确定";
            btnOK.Width = 80;
            btnOK.Margin = new Thickness(0, 0, 10, 0);
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            Button btnCancel = new Button();
            btnCancel.Content = "取消";
            btnCancel.Width = 80;
            btnCancel.Click += (sender, e) => this.DialogResult = VCom.Windows.DialogResult.Cancel;

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Margin = new Thickness(10);
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            // The buttons are docked at the bottom and added first, so the last child, the
            // settings control, fills the remaining space.
            DockPanel.SetDock(buttons, Dock.Bottom);

            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(m_Control);
            this.Content = panel;
        }

        /// <summary>
        /// 地址是否已被其他级联设备使用
        /// </summary>
        public Func<string, bool> CheckAddress { get; set; }

        public string ModelName { get; private set; }

        public string DeviceAddress { get; private set; }

        public string DeviceName { get; private set; }

        /// <summary>
        /// 编辑后的级联设备记录
        /// </summary>
        public byte[] GetFieldData()
        {
            return m_FieldData;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            List<byte[]> datas = new List<byte[]>();
            // If any field fails to convert, the dialog stays open and nothing is stored.
            if (!m_Control.GetDeviceData(m_DeviceConfigInfo.SubDeviceConfigInfo.WriteFieldConfigFile, datas))
            {
                return;
            }
            List<byte> data = new List<byte>();
            foreach (byte[] item in datas)
            {
                data.AddRange(item);
            }
            byte[] record = data.ToArray();
            // In a 36-byte record, the address bytes 2-3 read as 0x05 0x00 give "5" on a
            // little-endian machine. Any other length is rejected before the address check.
            if (record.Length == 36)
            {
                this.ModelName = DeviceModelManager.Single.GetSubDeviceModelString(BitConverter.ToUInt16(record, 0));
                this.DeviceAddress = BitConverter.ToUInt16(record, 2).ToString();
                // The 20-byte name is decoded as GB2312, and NULs are trimmed from both ends.
                this.DeviceName = Encoding.GetEncoding("GB2312").GetString(record, 4, 20).Trim('\0');
            }
            else if (record.Length == 40)
            {
                this.ModelName = DeviceModelManager.Single.GetSubDeviceModelString(BitConverter.ToUInt16(record, 0));
                // The longer format holds a one-byte address, so its values range from 0 to 255.
                this.DeviceAddress = record[4].ToString();
                this.DeviceName = Encoding.GetEncoding("GB2312").GetString(record, 16, 20).Trim('\0');
            }
            else
            {
                UiMessageBox.ShowDialog("级联设备数据长度不对!");
                return;
            }
            // CheckAddress receives the decimal address string, and returning true rejects it. A
            // caller editing an existing record has to leave that record's own address out of the
            // check, or an unchanged address is refused.
            if (this.CheckAddress != null && this.CheckAddress(this.DeviceAddress))
            {
                UiMessageBox.ShowDialog("该地址已被其他级联设备使用!");
                return;
            }
            // Stored only after every check passes, so GetFieldData returns null unless the dialog
            // closed with Ok.
            m_FieldData = record;
            this.DialogResult = VCom.Windows.DialogResult.Ok;
        }
    }
}
