using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Wizard page of a numeric point: the common fields, conversion expression, units, value
    /// descriptions (one "value=text" a line), thresholds, saving and display format.
    /// </summary>
    public class ValueDevicePoint : DevicePointEditControl
    {
        private readonly TextBox m_txtUnits = new TextBox();
        private readonly ComboBox m_cmbDisplayFormat = new ComboBox();
        private readonly CheckBox m_chkSignalType = new CheckBox();
        private readonly TextBox m_txtThreshold = new TextBox { Text = "0" };
        private readonly CheckBox m_chkSaveDataBase = new CheckBox();
        private readonly TextBox m_txtSaveintervalTime = new TextBox { Text = "0" };
        private readonly CheckBox m_chkPointSaveToDB = new CheckBox();
        private readonly TextBox m_txtSaveThreshold = new TextBox { Text = "0" };
        private readonly TextBox m_txtPointIntervalTime = new TextBox { Text = "0" };
        private readonly TextBox m_txtValues = new TextBox { AcceptsReturn = true, Height = 60, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly UiDevicePointConvertContainer m_Conversion;

        public event Action<bool> Finished;

        /// <summary>
        /// Edits <paramref name="nameObject"/> of device <paramref name="deviceId"/>.
        /// </summary>
        public ValueDevicePoint(UiNumericPoint nameObject, int deviceId, UiServerTcpCommunication comm)
            : this(comm, deviceId, nameObject)
        {
        }

        public ValueDevicePoint(UiServerTcpCommunication comm, int deviceId, UiNumericPoint nameObject = null)
        {
            Comm = comm;
            AddRow("单位:", m_txtUnits);
            AddRow("显示格式:", m_cmbDisplayFormat);
            m_cmbDisplayFormat.Items.Add("整数");
            m_cmbDisplayFormat.Items.Add("小数");
            m_cmbDisplayFormat.SelectedIndex = 0;
            AddRow("脉冲信号:", m_chkSignalType);
            AddRow("阈值:", m_txtThreshold);
            AddRow("保存到数据库:", m_chkSaveDataBase);
            AddRow("保存间隔(秒):", m_txtSaveintervalTime);
            AddRow("按阈值保存:", m_chkPointSaveToDB);
            AddRow("保存阈值:", m_txtSaveThreshold);
            AddRow("保存时间间隔:", m_txtPointIntervalTime);
            AddRow("数值描述:", m_txtValues);
            m_Conversion = new UiDevicePointConvertContainer(comm, nameObject, deviceId) { Height = 160 };
            AddRow("转换表达式:", m_Conversion);
            if (nameObject != null)
            {
                ShowPoint(nameObject);
                PointUnits = nameObject.Units;
                m_cmbDisplayFormat.SelectedIndex = nameObject.DataType == 1 ? 1 : 0;
                m_chkSignalType.IsChecked = nameObject.SignalType == 1;
                m_txtThreshold.Text = nameObject.Threshold.ToString();
                m_chkSaveDataBase.IsChecked = nameObject.SaveToDBCondition == "1";
                m_txtSaveintervalTime.Text = nameObject.IntervalTime.ToString();
                m_chkPointSaveToDB.IsChecked = nameObject.PointSaveToDB;
                m_txtSaveThreshold.Text = nameObject.SaveThreshold.ToString();
                m_txtPointIntervalTime.Text = nameObject.PointIntervalTime.ToString();
                if (nameObject.Values != null)
                {
                    m_txtValues.Text = string.Join(Environment.NewLine, nameObject.Values.Select(v => v.Key + "=" + v.Value));
                }
                m_Conversion.Convert(nameObject.Conversion);
            }
        }

        public string Conversion
        {
            get { return m_Conversion.DevicePointExpress; }
        }

        public string PointUnits
        {
            get { return m_txtUnits.Text; }
            set { m_txtUnits.Text = value; }
        }

        /// <summary>
        /// 0 whole number, 1 decimal.
        /// </summary>
        public int DisplayFormat
        {
            get { return m_cmbDisplayFormat.SelectedIndex < 0 ? 0 : m_cmbDisplayFormat.SelectedIndex; }
        }

        /// <summary>
        /// true: pulse signal; false: 存在状态.
        /// </summary>
        public bool SignalType
        {
            get { return m_chkSignalType.IsChecked == true; }
        }

        public int PointThreshold
        {
            get { return ToInt(m_txtThreshold.Text); }
        }

        public bool SaveDataBase
        {
            get { return m_chkSaveDataBase.IsChecked == true; }
        }

        public int SaveintervalTime
        {
            get { return ToInt(m_txtSaveintervalTime.Text); }
        }

        public bool PointSaveToDB
        {
            get { return m_chkPointSaveToDB.IsChecked == true; }
        }

        public int SaveThreshold
        {
            get { return ToInt(m_txtSaveThreshold.Text); }
        }

        public int PointIntervalTime
        {
            get { return ToInt(m_txtPointIntervalTime.Text); }
        }

        /// <summary>
        /// The value descriptions, from lines "value=text"; lines without a whole number before '=' are skipped.
        /// </summary>
        public Dictionary<int, string> DicValueDescription
        {
            get
            {
                Dictionary<int, string> values = new Dictionary<int, string>();
                foreach (string line in m_txtValues.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int split = line.IndexOf('=');
                    int value;
                    if (split > 0 && int.TryParse(line.Substring(0, split).Trim(), out value))
                    {
                        values[value] = line.Substring(split + 1).Trim();
                    }
                }
                return values;
            }
        }
    }
}
