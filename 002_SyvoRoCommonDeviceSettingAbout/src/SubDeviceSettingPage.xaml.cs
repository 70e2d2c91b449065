/*
 * Keeps the list of cascaded sub-devices for a device as one wizard page, with add, edit and
 * delete buttons whose enabled state follows the checked rows. EnterPage decodes a byte block
 * once, turning a 4-byte count and 36-byte records into SubDeviceInfo rows. ExitPage encodes the
 * rows back as the count plus 16 slots of 36 bytes, with unused slots zero-filled. The add and
 * edit dialogs produce each record's bytes and display fields and can check an address against the
 * other rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using VCom.Windows;
using VCom.Windows.Common;
using System.Windows.Controls.Primitives;

namespace SyvoRo.Common.DeviceSettingAbout {
    /// <summary>
    /// SubDeviceSettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SubDeviceSettingPage : UserControl, IWizardContent {

        #region Data Member

        /// <summary>
        /// 设备信息
        /// </summary>
        private DeviceSettingConfigInfo m_DeviceConfigInfo;

        /// <summary>
        /// 是否加载数据
        /// </summary>
        private bool m_IsLoadData = false;

        #endregion

        #region Contruct Function

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configInfo">配置信息</param>
        public SubDeviceSettingPage(DeviceSettingConfigInfo configInfo) {
            InitializeComponent();
            m_DeviceConfigInfo = configInfo;
            Init();

            this.lbSubDevice.SelectedItemsChanged += new EventHandler<EventArgs>(lbSubDevice_SelectedItemsChanged);
        }

        #endregion

        #region Event

        /// <summary>
        /// 勾选项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbSubDevice_SelectedItemsChanged(object sender, EventArgs e) {
            // Delete works on any number of checked rows, while edit needs exactly one because it
            // opens a single record.
            if (this.lbSubDevice.SelectedItems.Count > 0) {
                btnDelete.IsEnabled = true;
                if (this.lbSubDevice.SelectedItems.Count == 1) {
                    btnEdit.IsEnabled = true;
                } else {
                    btnEdit.IsEnabled = false;
                }
            } else {
                btnEdit.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }
        }

        #endregion

        #region Private Member

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init() {

            // After a running order-number column, the columns bind through DataItem to the
            // ModelName, Address and DeviceName of each row.
            lbSubDevice.AddOrderField("序号", 60.0);
            lbSubDevice.AddField("型号", "DataItem.ModelName", 100.0);
            lbSubDevice.AddField("地址", "DataItem.Address", 70.0);
            lbSubDevice.AddField("名称", "DataItem.DeviceName", 150.0);
        }

        /// <summary>
        /// 添加级联设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e) {

            // The cap of 16 matches the 16 fixed slots ExitPage writes; it is checked before the
            // dialog opens, so a full list never shows the dialog.
            if (lbSubDevice.DataItems.Count >= 16) {
                UiMessageBox.ShowDialog("最多只能添加16个级联设备!");
                return;
            }
            EditSubDeviceDialog dialog = new EditSubDeviceDialog(m_DeviceConfigInfo, null);
            // Returns true when any existing row already has the entered address.
            dialog.CheckAddress = address => {
                foreach (var item in lbSubDevice.DataItems) {
                    SubDeviceInfo info = item as SubDeviceInfo;
                    if (info != null && info.Address == address) {
                        return true;
                    }
                }
                return false;
            };
            dialog.Header = "添加级联设备";
            // The new row is built in the close callback, and only when the dialog ended with Ok;
            // its Data holds the dialog's field bytes, which ExitPage writes out as that device's
            // record.
            dialog.ShowDialog(
                (obj, args) => {
                    if (dialog.DialogResult == VCom.Windows.DialogResult.Ok) {
                        byte[] data = dialog.GetFieldData();
                        SubDeviceInfo info = new SubDeviceInfo();
                        info.Data = data;
                        info.ModelName = dialog.ModelName;
                        info.Address = dialog.DeviceAddress;
                        info.DeviceName = dialog.DeviceName;
                        lbSubDevice.SetItem(info, false);
                    }
                },
                false,
                false
            );
        }

        /// <summary>
        /// 编辑级联设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e) {

            // Edit uses the first selected data item and changes that SubDeviceInfo in place, so
            // ExitPage later writes the updated Data.
            if (lbSubDevice.SelectedDataItem.Count > 0) {
                SubDeviceInfo info = lbSubDevice.SelectedDataItem[0] as SubDeviceInfo;
                if (info != null) {
                    EditSubDeviceDialog dialog = new EditSubDeviceDialog(m_DeviceConfigInfo, info.Data);
                    // Unlike the add check, the row being edited is skipped, so keeping its own
                    // address does not count as a duplicate.
                    dialog.CheckAddress = address => {
                        foreach (var item in lbSubDevice.DataItems) {
                            SubDeviceInfo s = item as SubDeviceInfo;
                            if (s != null && s != info && s.Address == address) {
                                return true;
                            }
                        }
                        return false;
                    };
                    dialog.Header = "编辑级联设备";
                    dialog.ShowDialog(
                        (obj, args) => {
                            if (dialog.DialogResult == VCom.Windows.DialogResult.Ok) {
                                byte[] data = dialog.GetFieldData();
                                info.Data = data;
                                info.ModelName = dialog.ModelName;
                                info.Address = dialog.DeviceAddress;
                                info.DeviceName = dialog.DeviceName;
                            }
                        },
                        false,
                        false
                    );
                }
            }
        }

        /// <summary>
        /// 删除级联设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e) {

            UiMessageBox.OKAndCanelEvenTreatment onMessageClosed = null;

            // When no row is selected, nothing is asked or removed; DeleteSelectedItem runs only
            // from the confirmation callback.
            if (lbSubDevice.SelectedDataItem.Count > 0) {
                string message = "是否删除勾选的级联设备？";
                string header = "提示";
                UiMessageButtons btnType = UiMessageButtons.OKAndCancel;
                if (onMessageClosed == null) {
                    onMessageClosed = result => {
                        if (result == DialogResult.Yes) {
                            lbSubDevice.DeleteSelectedItem();
                        }
                    };
                }
                UiMessageBox.ShowDialog(
                    message,
                    header,
                    btnType,
                    onMessageClosed
                );
            }
        }

        #endregion



        #region IWizardContent 成员

        public string WizardContentTitle {
            get;
            set;
        }

        /// <summary>
        /// 进入页
        /// </summary>
        /// <param name="initiator"></param>
        /// <returns></returns>
        public bool EnterPage(object initiator) {

            if (!m_IsLoadData) {
                DeviceSettingInfo info = initiator as DeviceSettingInfo;
                if (info != null && info.SubDeviceSettingData != null) {
                    // A block of 4 bytes or fewer is ignored; otherwise its first 4 bytes give the
                    // record count in the machine's byte order.
                    if (info.SubDeviceSettingData.Length > 4) {
                        try {
                            int offset = 0;
                            int count = BitConverter.ToInt32(info.SubDeviceSettingData, offset);
                            offset += 4;
                            // Reading stops early when ReadSubDeviceInfo finds fewer than 36 bytes
                            // left, and exceptions are swallowed, so rows added before a failure
                            // stay. For example, 76 bytes with count 2 give two rows (4 + 2*36).
                            for (int i = 0; i < count; i++) {
                                SubDeviceInfo sInfo = ReadSubDeviceInfo(info.SubDeviceSettingData, ref offset);
                                if (sInfo == null) {
                                    break;
                                }
                                lbSubDevice.SetItem(sInfo, false);
                            }
                        } catch {
                        }
                    }
                }
                // The flag is set even when nothing was decoded, so re-entering the page keeps the
                // user's edits instead of reloading.
                m_IsLoadData = true;
            }
            return true;
        }

        /// <summary>
        /// 退出页
        /// </summary>
        /// <param name="dataAccepter"></param>
        /// <returns></returns>
        public bool ExitPage(object dataAccepter) {

            // The layout mirrors EnterPage: a 4-byte count, then one slot per index up to 16.
            // Existing rows contribute their Data and missing ones get 36 zero bytes. With two
            // rows whose Data is 36 bytes each, the result is 4 + 2*36 + 14*36 = 580 bytes.
            List<byte> result = new List<byte>();
            var list = lbSubDevice.DataItems;
            int count = list.Count;
            result.AddRange(BitConverter.GetBytes(count));
            for (int i = 0; i < 16; i++) {
                if (lbSubDevice.DataItems.Count > i) {
                    SubDeviceInfo info = list[i] as SubDeviceInfo;
                    if (info != null) {
                        result.AddRange(info.Data);
                    }
                } else {
                    for (int j = 0; j < 36; j++) {
                        result.Add(0);
                    }
                }
            }
            DeviceSettingInfo finfo = dataAccepter as DeviceSettingInfo;
            if (finfo != null) {
                finfo.SubDeviceSettingReturnData = result.ToArray();
            }
            // No check here blocks leaving the page.
            return true;
        }

        #endregion

        #region Tool Fuc

        /// <summary>
        /// Reads one 36-byte record starting at offset and moves offset past it; when too few bytes
        /// remain, it returns null and leaves offset unchanged.
        /// </summary>
        private SubDeviceInfo ReadSubDeviceInfo(byte[] data, ref int offset) {

            SubDeviceInfo info = null;
            int len = 36;

            if (data.Length >= len + offset) {
                byte[] one = new byte[len];
                Array.Copy(data, offset, one, 0, one.Length);
                offset += len;

                info = new SubDeviceInfo();
                // Bytes 0–1 hold the sub-device model code, which DeviceModelManager turns into a
                // display name; bytes 2–3 hold the address, kept as decimal text.
                info.ModelName = VCom.Windows.Common.DeviceModelManager.Single.GetSubDeviceModelString(BitConverter.ToUInt16(one, 0));
                info.Address = BitConverter.ToUInt16(one, 2).ToString();
                // Bytes 4–23 hold the name in GB2312, with zero bytes trimmed from both ends; the
                // last 12 bytes are not decoded but stay in Data, which ExitPage writes back
                // unchanged.
                info.DeviceName = System.Text.Encoding.GetEncoding("GB2312").GetString(one, 4, 20).Trim('\0');
                info.Data = one;
            }
            return info;
        }

        #endregion
    }
}
