/*
 * Wizard page that edits up to 16 cascaded sub-device records, each one a 40-byte block, held in
 * the lbSubDevice list. EnterPage decodes the blocks from DeviceSettingInfo.SubDeviceSettingData
 * once. The add and edit dialogs create or update SubDeviceInfo items with the block returned by
 * EditSubDeviceDialog. ExitPage packs the list back into a 16-slot byte array stored in
 * SubDeviceSettingReturnData. The 16-slot limit is enforced in btnAdd_Click and by the fixed loop
 * counts in both wizard methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// OldSubDeviceSettingPage1.xaml 的交互逻辑
    /// </summary>
    public partial class OldSubDeviceSettingPage1 : UserControl, IWizardContent
    {
        private DeviceSettingConfigInfo m_DeviceConfigInfo = null;
        /// <summary>
        /// Set after the first EnterPage, so that returning to this page does not append the stored
        /// devices to the list a second time.
        /// </summary>
        private bool m_IsLoadData = false;

        public OldSubDeviceSettingPage1(DeviceSettingConfigInfo configInfo)
        {
            InitializeComponent();
            m_DeviceConfigInfo = configInfo;
            Init();
            lbSubDevice.SelectedItemsChanged += new EventHandler<EventArgs>(lbSubDevice_SelectedItemsChanged);
        }

        void lbSubDevice_SelectedItemsChanged(object sender, EventArgs e)
        {
            if (lbSubDevice.SelectedItems.Count > 0)
            {
                this.btnDelete.IsEnabled = true;
                // Delete works on any number of selected rows; edit works only when exactly one
                // row is selected.
                this.btnEdit.IsEnabled = lbSubDevice.SelectedItems.Count == 1;
            }
            else
            {
                this.btnEdit.IsEnabled = false;
                this.btnDelete.IsEnabled = false;
            }
        }

        private void Init()
        {
            lbSubDevice.AddOrderField("序号", 60);
            lbSubDevice.AddField("型号", "DataItem.ModelName", 100);
            lbSubDevice.AddField("地址", "DataItem.Address", 70);
            lbSubDevice.AddField("名称", "DataItem.DeviceName", 150);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Caps the list at the 16 slots that ExitPage writes; any item beyond the 16th would
            // be dropped when packing.
            if (lbSubDevice.DataItems.Count >= 16)
            {
                UiMessageBox.ShowDialog("最多只能添加16个级联设备!");
                return;
            }
            EditSubDeviceDialog dialog = new EditSubDeviceDialog(m_DeviceConfigInfo,null);
            // Returns true when any current row already uses the given address, so true means the
            // address is taken.
            dialog.CheckAddress = (string address) =>
            {
                foreach (object item in lbSubDevice.DataItems)
                {
                    SubDeviceInfo subDevice = item as SubDeviceInfo;
                    if (subDevice != null)
                    {
                        if (subDevice.Address == address)
                        {
                            return true;
                        }
                    }
                }
                return false;
            };
            dialog.Header = "添加级联设备";
            dialog.Height = 200;
            dialog.ShowDialog((object obj, UiWindowStateChangedEventArgs args) => 
            {
                if (dialog.DialogResult == VCom.Windows.DialogResult.Ok)
                {
                    byte[] data = dialog.GetFieldData();
                    var SubInfo = new SubDeviceInfo();
                    SubInfo.Data = data;
                    SubInfo.ModelName = dialog.ModelName;
                    SubInfo.Address = dialog.DeviceAddress;
                    SubInfo.DeviceName = dialog.DeviceName;
                    // The raw block from GetFieldData is kept in Data and written back as is by
                    // ExitPage, while the other properties feed the list columns.
                    lbSubDevice.SetItem(SubInfo);
                }
            });
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (lbSubDevice.SelectedDataItem.Count > 0)
            {
                SubDeviceInfo subDevice = lbSubDevice.SelectedDataItem[0] as SubDeviceInfo;
                if (subDevice != null)
                {
                    EditSubDeviceDialog dialog = new EditSubDeviceDialog(m_DeviceConfigInfo,subDevice.Data);
                    dialog.CheckAddress = (string address) =>
                    {
                        foreach (object item in lbSubDevice.DataItems)
                        {
                            SubDeviceInfo subDeviceItem = item as SubDeviceInfo;
                            // The row being edited is excluded by reference, so keeping its own
                            // address is not reported as a duplicate.
                            if (subDeviceItem != null && (object)subDeviceItem != (object)subDevice)
                            {
                                if (subDeviceItem.Address == address)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    };

                    dialog.Header = "编辑级联设备";
                    dialog.Height = 200;
                    dialog.ShowDialog((object obj, UiWindowStateChangedEventArgs args) =>
                    {
                        if (dialog.DialogResult == VCom.Windows.DialogResult.Ok)
                        {
                            byte[] data = dialog.GetFieldData();
                            // The existing object is updated in place, so its position in the
                            // list, and therefore its slot in ExitPage, stays the same.
                            subDevice.Data = data;
                            subDevice.ModelName = dialog.ModelName;
                            subDevice.Address = dialog.DeviceAddress;
                            subDevice.DeviceName = dialog.DeviceName;
                        }
                    });
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.OKAndCanelEvenTreatment methodMpw = null;
            if (lbSubDevice.SelectedDataItem.Count > 0)
            {
                string content = "是否删除勾选的级联设备？";
                string title = "提示";
                UiMessageButtons buttons = UiMessageButtons.OkAndCancel;
                if (methodMpw == null)
                    methodMpw = (VCom.Windows.DialogResult result) =>
                    {
                        if (result == VCom.Windows.DialogResult.Yes)
                        {
                            // Rows are removed only inside the callback, after the user answers,
                            // and only when the callback receives Yes.
                            this.lbSubDevice.DeleteSelectedItem();
                        }
                    };
                UiMessageBox.ShowDialog(content, title, buttons, methodMpw);
            }
        }

        #region IWizardContent 成员

        public string WizardContentTitle
        { get; set; }

        public bool EnterPage(object initiator)
        {
            if (!m_IsLoadData)
            {
                DeviceSettingInfo deviceSettingInfo = initiator as DeviceSettingInfo;
                if (deviceSettingInfo != null)
                {
                    if (deviceSettingInfo.SubDeviceSettingData != null)
                    {
                        try
                        {
                            // offset moves 40 bytes for each slot read. When fewer than 40 bytes
                            // remain, ReadSubDeviceInfo returns null without moving it, so short
                            // data just ends the useful reads.
                            int offset = 0;
                            for (int i = 0; i < 16; i++)
                            {
                                SubDeviceInfo subDeviceInfo = ReadSubDeviceInfo(deviceSettingInfo.SubDeviceSettingData, ref offset);
                                if (subDeviceInfo != null)
                                {
                                    // Empty slots are skipped, so the list is compacted: if slots
                                    // 0 and 2 are filled and slot 1 is empty, two rows load, and
                                    // ExitPage later writes them to slots 0 and 1.
                                    lbSubDevice.SetItem(subDeviceInfo);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                }
                // Any exception during decoding ends loading with the rows added so far, and the
                // page is still marked as loaded.
                m_IsLoadData = true;
            }

            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            //子级联器传感器配置参数 -- 需要写入的全部数据
            List<byte> data = new List<byte>();

            //遍历列表里面的项进行封装
            for (int i = 0; i < 16; i++)
            {
                // Each of the 16 slots takes the next list item's stored block, or a filler block
                // once the list runs out.
                if (lbSubDevice.DataItems.Count > i)
                {
                    object item = lbSubDevice.DataItems[i];
                    SubDeviceInfo subInfo = item as SubDeviceInfo;
                    if (subInfo != null)
                    {
                        // Item blocks are appended without a length check, so the output is 16 ×
                        // 40 = 640 bytes only when every stored Data array is 40 bytes long.
                        data.AddRange(subInfo.Data);
                    }
                }
                else
                {
                    // The filler block starts with 0xFF 0xFF, which ReadSubDeviceInfo treats as an
                    // unused slot, followed by 38 zero bytes, making 40 bytes in total.
                    data.AddRange(new byte[] { 0xff, 0xff });//添加
                    byte[] empty = new byte[38];//添加
                    data.AddRange(empty);
                }
            }

            DeviceSettingInfo deviceSettingInfo = dataAccepter as DeviceSettingInfo;
            if (deviceSettingInfo != null)
            {
                // The result goes to SubDeviceSettingReturnData, a different property from the
                // SubDeviceSettingData that EnterPage reads.
                deviceSettingInfo.SubDeviceSettingReturnData = data.ToArray();
            }
            return true;
        }

        private SubDeviceInfo ReadSubDeviceInfo(byte[] data, ref int offset)
        {
            SubDeviceInfo subDeviceInfo = null;

            int singleDataLen = 40;
            // For example, with 80 bytes of data, offsets 0 and 40 decode; at offset 80 the check
            // fails and null is returned.
            if (data.Length >= singleDataLen + offset)
            {
                try
                {
                    byte[] buffer = new byte[singleDataLen];
                    Array.Copy(data, offset, buffer, 0, buffer.Length);
                    offset += singleDataLen;

                    // The first two bytes give the sub-device type. 0xFFFF marks an unused slot
                    // and yields null, while the 40 bytes are still consumed.
                    ushort subDeviceType = BitConverter.ToUInt16(buffer, 0);
                    if (subDeviceType != 0xFFFF)
                    {
                        subDeviceInfo = new SubDeviceInfo();
                        subDeviceInfo.ModelName = DeviceModelManager.Single.GetSubDeviceModelString(subDeviceType);
                        // Byte 4 is the address, shown in decimal; for example, 0x0A gives "10".
                        subDeviceInfo.Address = buffer[4].ToString();
                        // Bytes 16 to 35 hold the GB2312 name, and zero padding is trimmed from
                        // both ends.
                        subDeviceInfo.DeviceName = Encoding.GetEncoding("GB2312").GetString(buffer, 16, 20).Trim('\0');
                        // The whole 40-byte block is kept, so ExitPage writes it back unchanged if
                        // the item is never edited.
                        subDeviceInfo.Data = buffer;
                    }
                }
                catch
                {
                }
            }
            return subDeviceInfo;
        }
        #endregion
    }
}
