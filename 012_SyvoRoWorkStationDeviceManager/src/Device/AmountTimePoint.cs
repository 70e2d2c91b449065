using System;
using System.Windows.Controls;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Editor of a date/time point: the common fields, threshold and the string format of the
    /// date; shown in a popup dialog, OK/Cancel raise Finshed.
    /// </summary>
    public class AmountTimePoint : DevicePointEditControl
    {
        private readonly TextBox m_txtThreshold = new TextBox { Text = "0" };
        private readonly ComboBox m_cmbFormat = new ComboBox();

        public event Action<bool> Finshed;

        public AmountTimePoint(UiDateTimePoint devicePoint = null)
        {
            OutputVisibility = System.Windows.Visibility.Collapsed;
            AddRow("阈值:", m_txtThreshold);
            AddRow("时间格式:", m_cmbFormat);
            m_cmbFormat.ItemsSource = Enum.GetValues(typeof(DTStringFormat));
            m_cmbFormat.SelectedIndex = 0;
            DevicePointObject = devicePoint;
            if (devicePoint != null)
            {
                ShowPoint(devicePoint);
                Threshold = devicePoint.Threshold;
                m_cmbFormat.SelectedItem = devicePoint.DateType;
            }
            AddOkCancel(ok =>
            {
                if (Finshed != null)
                {
                    Finshed(ok);
                }
            });
        }

        /// <summary>
        /// The point being edited; null when a new one is made.
        /// </summary>
        public UiDateTimePoint DevicePointObject { get; private set; }

        public int Threshold
        {
            get { return ToInt(m_txtThreshold.Text); }
            set { m_txtThreshold.Text = value.ToString(); }
        }

        public DTStringFormat SelectedDTStringFormat
        {
            get { return m_cmbFormat.SelectedItem is DTStringFormat ? (DTStringFormat)m_cmbFormat.SelectedItem : default(DTStringFormat); }
        }
    }
}
