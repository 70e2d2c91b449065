/*
 * Bindable row models for WPF views: DevicePointData describes one point of a device and
 * ChildDeviceInfo one child device. In both classes every property setter stores the value and
 * then raises PropertyChanged with the property name as a string literal, so a bound view
 * refreshes that column; a renamed property needs its literal renamed too. DevicePointData also
 * turns a raw numeric string into text with as many decimals as its analog point's Format asks
 * for.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Tree;
using WelneTro;
using WelneTro.UiObject;
using WelneTro.TreeView;

namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// 定义点位属性
    /// </summary>
    public class DevicePointData : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable so a row can exist before it has an index; null until PointIndex is set.
        /// </summary>
        private int? m_PointIndex = null;
        private string m_PointName;  //点名
        /// <summary>
        /// Public field behind PointType; writing it directly skips NotifyPropertyChanged, so bound
        /// views only see changes made through the property.
        /// </summary>
        public string m_PointType = null;
        private string m_PointValue;    //点值
        private string m_PointUnits;    //点单位
        private string m_PointArea;     //点区域
        private string m_PointDescript; //点描述
        private string m_LastUpdateTime; //最后更新时间
        /// <summary>
        /// Public field behind PointData; GetAnalogPointValue reads the property to decide whether
        /// and how to format, and setting this field directly raises no notification.
        /// </summary>
        public UiDevicePoint m_PointData = null;
        public Int32? PointIndex
        {
            get { return m_PointIndex; }
            set
            {
                m_PointIndex = value;
                NotifyPropertyChanged("PointIndex");
            }
        }
        public string PointName
        {
            get { return m_PointName; }
            set
            {
                m_PointName = value;
                NotifyPropertyChanged("PointName");
            }
        }
        public string PointType
        {
            get { return m_PointType; }
            set
            {
                m_PointType = value;
                NotifyPropertyChanged("PointType");
            }
        }
        public string PointValue
        {
            get { return m_PointValue; }
            set
            {
                m_PointValue = value;
                NotifyPropertyChanged("PointValue");
            }
        }
        public string PointUnits
        {
            get { return m_PointUnits; }
            set
            {
                m_PointUnits = value;
                NotifyPropertyChanged("PointUnits");
            }
        }
        public string PointArea
        {
            get { return m_PointArea; }
            set
            {
                m_PointArea = value;
                NotifyPropertyChanged("PointArea");
            }
        }
        public string PointDescript
        {
            get { return m_PointDescript; }
            set
            {
                m_PointDescript = value;
                NotifyPropertyChanged("PointDescript");
            }
        }
        public string LastUpdateTime
        {
            get { return m_LastUpdateTime; }
            set
            {
                m_LastUpdateTime = value;
                NotifyPropertyChanged("LastUpdateTime");
            }
        }
        public UiDevicePoint PointData
        {
            get { return m_PointData; }
            set
            {
                m_PointData = value;
                NotifyPropertyChanged("PointData");
            }
        }
        private void NotifyPropertyChanged(String info)
        {
            // No handler is attached until something subscribes, so the event is null before then
            // and must not be invoked.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the input unchanged unless PointData is an analog point and the input parses as
        /// a float with the current culture.
        /// </summary>
        public string GetAnalogPointValue(string desciyeya)
        {
            float fValue;
            if (PointData != null &&
                PointData.ObjectClassId == UiClassID.AnalogPoint && 
                float.TryParse(desciyeya, out fValue))
            {
                #region
                string format = "0";
                int n;
                // A Format that is not an integer falls back to two decimals.
                if (!int.TryParse(((UiAnalogPoint)PointData).Format, out n))
                {
                    n = 2;
                }
                // Builds the pattern from n: the first pass adds ".0" and each later pass adds
                // "0". Format "3" gives "0.000", a fallback of 2 gives "0.00", and n of 0 or less
                // leaves "0", which rounds to a whole number.
                for (int i = 0; i < n; i++)
                {
                    if (i == 0)
                    {
                        format += ".0";
                    }
                    else
                    {
                        format += "0";
                    }
                }

                // Example: input "12.3456" with Format "1" becomes "12.3"; with an unparseable
                // Format it becomes "12.35".
                return fValue.ToString(format);
                #endregion
            }

            // Non-numeric text, a null PointData or a non-analog point reach here and come back as
            // given.
            return desciyeya;
        }
    }
    /// <summary>
    /// Has no access modifier, so it is internal and visible only inside this assembly.
    /// </summary>
    class ChildDeviceInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a bound column shows blank text before it
        /// is set; the same holds for the other string fields.
        /// </summary>
        private string m_Name = "";
        private string m_Model = "";
        private string m_type = "";
        private string m_address = "";
        private string m_version = "";
        private string m_isOnline = "";
        #region "属性"
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// 型号
        /// </summary>
        public string Model
        {
            get { return m_Model; }
            set
            {
                m_Model = value;
                OnPropertyChanged("Model");
            }
        }

        public string Type
        {
            get { return m_type; }
            set
            {
                m_type = value;
                OnPropertyChanged("Type");
            }
        }

        public string Address
        {
            get { return m_address; }
            set
            {
                m_address = value;
                OnPropertyChanged("Address");
            }
        }

        public string Version
        {
            get { return m_version; }
            set
            {
                m_version = value;
                OnPropertyChanged("Version");
            }
        }

        public string IsOnline
        {
            get { return m_isOnline; }
            set
            {
                m_isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Tree node tied to this device row; it stays null until DeviceUiTreeNode is assigned.
        /// </summary>
        private UiTreeNode m_uiTreeNode = null;


        public UiTreeNode DeviceUiTreeNode
        {
            get { return m_uiTreeNode; }
            set
            {
                m_uiTreeNode = value;
                OnPropertyChanged("DeviceUiTreeNode");
            }
        }

        #endregion
        #region "INotifyPropertyChanged 成员"
        /// <summary>
        /// 接口方法
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性值已经被更改
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Same null guard as in DevicePointData: nothing is raised while no view has
            // subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }


}
