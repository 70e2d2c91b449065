/*
 * Editor page for a digital point. Below the common rows of the base editor it adds rows for the
 * type of value 0, the texts of both values, pulse time, saving and save interval. A given point
 * is copied into the controls once, in the constructor. Afterwards the read-only properties turn
 * the controls back into values, and unparsable numbers read as 0.
 */
using System;
using System.Windows.Controls;
using SyvoRo.DevicePointControl;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Wizard page of a digital point: the common fields, the type of value 0, the texts of the two
    /// values, pulse time and saving.
    /// </summary>
    public class OpenAndCloseDevicePoint : DevicePointEditControl
    {
        private readonly ComboBox m_cmbValue0Type = new ComboBox();
        private readonly TextBox m_txtValue0 = new TextBox();
        private readonly TextBox m_txtValue1 = new TextBox();
        private readonly TextBox m_txtPulseTime = new TextBox { Text = "0" };
        private readonly CheckBox m_chkSaveDataBase = new CheckBox();
        private readonly TextBox m_txtSaveintervalTime = new TextBox { Text = "0" };

        public event Action<bool> Finished;

        public OpenAndCloseDevicePoint(UiServerTcpCommunication comm, UiDigitalPoint devicePoint = null)
        {
            Comm = comm;
            DevicePoint = devicePoint;
            AddRow("0值类型:", m_cmbValue0Type);
            m_cmbValue0Type.ItemsSource = Enum.GetValues(typeof(DigtalPointValueType));
            // GetValues lists members in ascending order of their values, so a new point starts
            // with the lowest one.
            m_cmbValue0Type.SelectedIndex = 0;
            AddRow("0值描述:", m_txtValue0);
            AddRow("1值描述:", m_txtValue1);
            AddRow("脉冲时间:", m_txtPulseTime);
            AddRow("保存到数据库:", m_chkSaveDataBase);
            AddRow("保存间隔(秒):", m_txtSaveintervalTime);
            if (devicePoint != null)
            {
                ShowPoint(devicePoint);
                // The stored number is cast to the enum so it equals one of the listed items and
                // can be selected.
                m_cmbValue0Type.SelectedItem = (DigtalPointValueType)devicePoint.Signal0Type;
                m_txtValue0.Text = devicePoint.Signal0Desc;
                m_txtValue1.Text = devicePoint.Signal1Desc;
                m_txtPulseTime.Text = devicePoint.PulseTime.ToString();
                // Only the exact text "1" checks the box; any other value, including null, leaves
                // it clear.
                m_chkSaveDataBase.IsChecked = devicePoint.SaveToDBCondition == "1";
                m_txtSaveintervalTime.Text = devicePoint.IntervalTime.ToString();
            }
        }

        /// <summary>
        /// The point being edited; null when a new one is made.
        /// </summary>
        public UiDigitalPoint DevicePoint { get; private set; }

        public int Value0SelectType
        {
            // Convert.ToInt32 on the boxed enum gives its numeric value, the form in which
            // Signal0Type is stored.
            get { return m_cmbValue0Type.SelectedItem == null ? 0 : Convert.ToInt32(m_cmbValue0Type.SelectedItem); }
        }

        public string Value0Value
        {
            get { return m_txtValue0.Text; }
        }

        public string Value1Value
        {
            get { return m_txtValue1.Text; }
        }

        public int PulseTime
        {
            get { return ToInt(m_txtPulseTime.Text); }
        }

        public bool SaveDataBase
        {
            get { return m_chkSaveDataBase.IsChecked == true; }
        }

        public int SaveintervalTime
        {
            get { return ToInt(m_txtSaveintervalTime.Text); }
        }
    }
}
