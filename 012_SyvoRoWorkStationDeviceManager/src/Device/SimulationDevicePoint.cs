/*
 * Editor page for an analog point. Below the common rows it adds the normal range, units,
 * threshold, precision, two saving schemes and a conversion expression. The point classes go to
 * the base editor at construction. An existing point fills the controls once; its floats are
 * written with the invariant culture, so the ToFloat getters read them back unchanged. The
 * conversion expression lives in its own container, which gets the connection, the point and the
 * device id, and Conversion reads the edited expression from it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Wizard page of an analog point: the common fields, normal range, conversion expression,
    /// units, thresholds, saving and precision.
    /// </summary>
    public class SimulationDevicePoint : DevicePointEditControl
    {
        private readonly TextBox m_txtMin = new TextBox { Text = "0" };
        private readonly TextBox m_txtMax = new TextBox { Text = "0" };
        private readonly TextBox m_txtUnits = new TextBox();
        private readonly TextBox m_txtThreshold = new TextBox { Text = "0" };
        private readonly TextBox m_txtAccuracy = new TextBox { Text = "2" };
        private readonly CheckBox m_chkSaveToDataBase = new CheckBox();
        private readonly TextBox m_txtSaveTime = new TextBox { Text = "0" };
        private readonly CheckBox m_chkPointSaveToDB = new CheckBox();
        private readonly TextBox m_txtSaveThreshold = new TextBox { Text = "0" };
        private readonly TextBox m_txtPointIntervalTime = new TextBox { Text = "0" };
        private readonly UiDevicePointConvertContainer m_Conversion;

        /// <summary>
        /// Edits <paramref name="devicePoint"/> of device <paramref name="deviceId"/>.
        /// </summary>
        public SimulationDevicePoint(UiAnalogPoint devicePoint, int deviceId, UiServerTcpCommunication comm, List<UiDevicePointClass> pointClasses)
            : this(comm, deviceId, pointClasses, devicePoint)
        {
        }

        public SimulationDevicePoint(UiServerTcpCommunication comm, int deviceId, List<UiDevicePointClass> pointClasses, UiAnalogPoint nameObject = null)
        {
            Comm = comm;
            AddRow("正常状态最小值:", m_txtMin);
            AddRow("正常状态最大值:", m_txtMax);
            AddRow("单位:", m_txtUnits);
            AddRow("阈值:", m_txtThreshold);
            AddRow("精度(0-10):", m_txtAccuracy);
            AddRow("保存到数据库:", m_chkSaveToDataBase);
            AddRow("保存间隔(秒):", m_txtSaveTime);
            AddRow("按阈值保存:", m_chkPointSaveToDB);
            AddRow("保存阈值:", m_txtSaveThreshold);
            AddRow("保存时间间隔:", m_txtPointIntervalTime);
            // The container gets the point even when it is null, along with the device id, so it
            // can build its expression for this device.
            m_Conversion = new UiDevicePointConvertContainer(comm, nameObject, deviceId) { Height = 160 };
            AddRow("转换表达式:", m_Conversion);
            // Setting the class list here still lets the caller set SelectItem afterwards, because
            // SelectClass matches by id in either order.
            NameObjectData = pointClasses;
            if (nameObject != null)
            {
                ShowPoint(nameObject);
                CommonStateMinValue = nameObject.MinValue;
                CommonStateMaxValue = nameObject.MaxValue;
                PointUnits = nameObject.Units;
                // With the invariant culture a threshold of 0.5 is written "0.5", which
                // PointThreshold reads back as 0.5 even where the comma is the decimal separator.
                m_txtThreshold.Text = nameObject.Threshold.ToString(CultureInfo.InvariantCulture);
                // The precision is kept as text on the point, and AccuracyValue reads it as an
                // integer, so text that is not a whole number reads back as 0.
                m_txtAccuracy.Text = nameObject.Format;
                SaveToDataBase = nameObject.SaveToDBCondition == "1";
                m_txtSaveTime.Text = nameObject.IntervalTime.ToString();
                m_chkPointSaveToDB.IsChecked = nameObject.PointSaveToDB;
                m_txtSaveThreshold.Text = nameObject.SaveThreshold.ToString(CultureInfo.InvariantCulture);
                m_txtPointIntervalTime.Text = nameObject.PointIntervalTime.ToString();
                // Loads the stored expression into the container, so Conversion returns it
                // unchanged unless it is edited.
                m_Conversion.Convert(nameObject.Conversion);
            }
        }

        public float CommonStateMinValue
        {
            get { return ToFloat(m_txtMin.Text); }
            set { m_txtMin.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float CommonStateMaxValue
        {
            get { return ToFloat(m_txtMax.Text); }
            set { m_txtMax.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The conversion expression as edited.
        /// </summary>
        public string Conversion
        {
            get { return m_Conversion.DevicePointExpress; }
        }

        public string PointUnits
        {
            get { return m_txtUnits.Text; }
            set { m_txtUnits.Text = value; }
        }

        public double PointThreshold
        {
            // Parsed as a float and widened to double, so the value keeps float precision: "0.1"
            // reads as about 0.100000001.
            get { return ToFloat(m_txtThreshold.Text); }
        }

        public int AccuracyValue
        {
            get { return ToInt(m_txtAccuracy.Text); }
        }

        public bool SaveToDataBase
        {
            get { return m_chkSaveToDataBase.IsChecked == true; }
            set { m_chkSaveToDataBase.IsChecked = value; }
        }

        public int SaveTime
        {
            get { return ToInt(m_txtSaveTime.Text); }
        }

        public bool PointSaveToDB
        {
            get { return m_chkPointSaveToDB.IsChecked == true; }
        }

        public float SaveThreshold
        {
            get { return ToFloat(m_txtSaveThreshold.Text); }
        }

        public int PointIntervalTime
        {
            get { return ToInt(m_txtPointIntervalTime.Text); }
        }
    }
}
