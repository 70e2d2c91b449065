/*
 * Edits a baud-rate point with a combo box filled from the serial-port baud-rate list. The
 * constructor fills the list and selects its first entry. SetDevicePointControlParam then selects
 * the point's current rate. GetDevicePointValue returns the matching baud-rate code, or the plain
 * rate when no code applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WelneTro.UiObject;
using VCom.Windows;
using VCom.Windows.Common;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// BaudRateDevicePointControl.xaml 的交互逻辑
    /// </summary>
    public partial class BaudRateDevicePointControl : BaseDevicePointControl
    {
        /// <summary>
        /// Model id used to look up the point's address configuration when the value is read back.
        /// </summary>
        private int m_ModelId;
        private UiDevicePoint m_DevicePoint;


        public BaudRateDevicePointControl(int modelId)
        {
            InitializeComponent();
            this.Width = 250;
            this.Height = 70;
            m_ModelId = modelId;
            Init();
        }

        private void Init()
        {
            // Starts with the first listed rate, so a value is selected before any point is
            // loaded.
            cmbBaudRate.ItemsSource = SerialPortCommonManager.Single.GetBaudrateList();
            if (cmbBaudRate.Items.Count > 0)
            {
                cmbBaudRate.SelectedIndex = 0;
            }
        }

        public override void SetDevicePointControlParam(UiDevicePoint devicePoint)
        {
            m_DevicePoint = devicePoint;
            if (devicePoint != null)
            {
                UiNumericPoint numericPoint = devicePoint as UiNumericPoint;
                if (numericPoint != null)
                {
                    // ValueString is tried first; when it doesn't parse as an integer, the numeric
                    // Value is used, e.g. "9600" gives 9600.
                    int baudRate = numericPoint.Value;
                    if (!int.TryParse(numericPoint.ValueString, out baudRate))
                    {
                        baudRate = numericPoint.Value;
                    }
                    cmbBaudRate.SelectedValue = baudRate;
                }
            }
        }

        public override object GetDevicePointValue()
        {
            object value = null;
            if (cmbBaudRate.SelectedValue!=null)
            {
                // A direct cast, so the combo's selected value must be a boxed int.
                int baudRate = (int)cmbBaudRate.SelectedValue;
                try
                {
                    if (m_DevicePoint != null)
                    {
                        DevicePointConfigInfo info = DevicePointConfigManager.Single.GetDevicePointConfigInfo(m_ModelId);
                        if (info != null)
                        {
                            Dictionary<int, DevicePointRelationInfo> pointList = DevicePointConfigManager.Single.GetDevicePointRelationInfoList(info);
                            if (pointList != null && pointList.ContainsKey(m_DevicePoint.Index))
                            {
                                //波特率地址位数为1
                                if (pointList[m_DevicePoint.Index].AddressCount == 1)
                                {
                                    // Only points configured with one address are stored as a
                                    // code; the code is the key of the pair whose text equals the
                                    // selected rate, e.g. a pair with text "9600" yields its key.
                                    List<KeyValuePair<int, string>> kvList = SerialPortCommonManager.Single.GetBaudrateCodeList();
                                    foreach (var kv in kvList)
                                    {
                                        if (kv.Value == baudRate.ToString())
                                        {
                                            value = kv.Key;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { 
                }

                //如果获取到的码值为null则设置为下拉框的值
                if (value == null)
                {
                    // Falls back to the plain rate when no code matched, the point spans more than
                    // one address, the configuration is missing or a lookup threw.
                    value = baudRate;
                }
            }

            return value;
        }
    }
}
