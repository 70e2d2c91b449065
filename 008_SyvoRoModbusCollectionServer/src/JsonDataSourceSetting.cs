/*
 * Defines bindable configuration records for door-opening control points. Each OpenDoorPointInfo
 * carries a name, a control type, an open-door point string, and two child collections of
 * StatusPointInfo and LinkageInfo entries. All three classes implement INotifyPropertyChanged the
 * same way: every property setter stores the new value and then raises PropertyChanged with the
 * property's name, even when the value is unchanged. The list of selectable control types is built
 * once, in a static constructor, from an XML file or a two-entry fallback. Every OpenDoorPointInfo
 * instance then points at that one shared collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyvoRo.ModbusCollectionServer
{
    public class OpenDoorPointInfo : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// Shared by all instances and filled only by the static constructor, which the runtime
        /// runs once before the first instance is created or a static member is used.
        /// </summary>
        static ObservableCollection<KeyValuePair<int, string>> s_ControlTypeList = new ObservableCollection<KeyValuePair<int, string>>();
        /// <summary>
        /// 控制类型列表
        /// </summary>
        ObservableCollection<KeyValuePair<int, string>> m_ControlTypeList = new ObservableCollection<KeyValuePair<int, string>>();
        /// <summary>
        /// 名称
        /// </summary>
        string m_Name = "";
        /// <summary>
        /// 控制类型
        /// </summary>
        int m_ControlType;
        /// <summary>
        /// 开门点
        /// </summary>
        string m_OpenDoorPoint = "";
        /// <summary>
        /// 状态点列表
        /// </summary>
        ObservableCollection<StatusPointInfo> m_StatusPointList = new ObservableCollection<StatusPointInfo>();
        /// <summary>
        /// 联动信息列表
        /// </summary>
        ObservableCollection<LinkageInfo> m_LinkageInfoList = new ObservableCollection<LinkageInfo>();
        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public OpenDoorPointInfo()
        {
            // Replaces the per-instance collection from the field initializer with the shared
            // static one, so adding or removing a control type through any instance's
            // ControlTypeList is seen by every instance. No PropertyChanged handler can be
            // attached yet, so this raises no event.
            this.ControlTypeList = s_ControlTypeList;
        }
        /// <summary>
        /// Reads Config/ControlType.xml under the application base directory. Each child "Type"
        /// element becomes one pair of its integer "Key" attribute and its "Name" attribute, in
        /// document order, and duplicate keys are kept as separate entries.
        /// </summary>
        static OpenDoorPointInfo()
        {
            try
            {
                string strFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "ControlType.xml");
                // Only a missing file triggers the built-in fallback; an existing file that is
                // empty or malformed does not.
                if (System.IO.File.Exists(strFilePath))
                {
                    var xEle = System.Xml.Linq.XElement.Load(strFilePath);
                    foreach (var item in xEle.Elements("Type"))
                    {
                        // A non-numeric Key throws FormatException, and a missing Key or Name
                        // attribute makes .Value throw on null. Either case jumps to the catch and
                        // leaves only the pairs added before the bad element. For example, with
                        // three Type elements where the second has Key="x", the list holds just
                        // the first.
                        int intKey = Convert.ToInt32(item.Attribute("Key").Value);
                        string strValue = item.Attribute("Name").Value;
                        s_ControlTypeList.Add(new KeyValuePair<int, string>(intKey, strValue));
                    }
                }
                else
                {
                    // Fallback pairs with keys 0 and 1, used only when the file does not exist.
                    s_ControlTypeList.Add(new KeyValuePair<int, string>(0, "灯光"));
                    s_ControlTypeList.Add(new KeyValuePair<int, string>(1, "锁"));
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so a failed load never stops the type from
                // being used; the shared list may then be empty or partial.
                WelneTro.TestHelper.OutputMsg("加载控制类型出错：" + ex.ToString(), true);
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 控制类型列表
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> ControlTypeList
        {
            get { return m_ControlTypeList; }
            set
            {
                // Assigning a new collection swaps the reference, so anything watching the old
                // collection's CollectionChanged must rebind on this PropertyChanged event to
                // follow the new one. Setting a different collection here also detaches this
                // instance from the shared list.
                m_ControlTypeList = value;
                OnPropertyChanged("ControlTypeList");
            }
        }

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
        /// 控制类型
        /// </summary>
        public int ControlType
        {
            get { return m_ControlType; }
            set
            {
                // ControlType is a plain int and is not checked against the keys in
                // ControlTypeList, so a value with no matching entry is stored unchanged.
                m_ControlType = value;
                OnPropertyChanged("ControlType");
            }
        }
        /// <summary>
        /// 开门点
        /// </summary>
        public string OpenDoorPoint
        {
            get { return m_OpenDoorPoint; }
            set
            {
                m_OpenDoorPoint = value;
                OnPropertyChanged("OpenDoorPoint");
            }
        }
        /// <summary>
        /// 状态点列表
        /// </summary>
        public ObservableCollection<StatusPointInfo> StatusPointList
        {
            get { return m_StatusPointList; }
            set
            {
                // As with ControlTypeList, a new collection replaces the old one rather than
                // merging into it. Bindings follow the replacement only through the
                // PropertyChanged notification.
                m_StatusPointList = value;
                OnPropertyChanged("StatusPointList");
            }
        }
        /// <summary>
        /// 联动信息列表
        /// </summary>
        public ObservableCollection<LinkageInfo> LinkageInfoList
        {
            get { return m_LinkageInfoList; }
            set
            {
                m_LinkageInfoList = value;
                OnPropertyChanged("LinkageInfoList");
            }
        }
        #endregion

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null and the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one status point attached to an open-door point: a display name, the point identifier
    /// string, a unit and a value description. All four default to empty strings rather than null.
    /// </summary>
    public class StatusPointInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 名称
        /// </summary>
        string m_Name = "";
        /// <summary>
        /// 状态点
        /// </summary>
        string m_StatusPoint = "";
        /// <summary>
        /// 单位
        /// </summary>
        string m_Unit = "";
        /// <summary>
        /// 值描述
        /// </summary>
        string m_ValueDesc = "";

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
        /// 状态点
        /// </summary>
        public string StatusPoint
        {
            get { return m_StatusPoint; }
            set
            {
                m_StatusPoint = value;
                OnPropertyChanged("StatusPoint");
            }
        }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit
        {
            get { return m_Unit; }
            set
            {
                m_Unit = value;
                OnPropertyChanged("Unit");
            }
        }
        /// <summary>
        /// 值描述
        /// </summary>
        public string ValueDesc
        {
            get { return m_ValueDesc; }
            set
            {
                m_ValueDesc = value;
                OnPropertyChanged("ValueDesc");
            }
        }
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds one linkage rule's four settings: a trigger value, a delay, a control point string and
    /// the value for that control point. The class only stores them and raises change
    /// notifications; it applies no range checks.
    /// </summary>
    public class LinkageInfo : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// 触发点值
        /// </summary>
        int m_PointValue;
        /// <summary>
        /// 延时时间
        /// </summary>
        int m_DelayTime = 1000;
        /// <summary>
        /// 控制点
        /// </summary>
        string m_ControlPoint = "";
        /// <summary>
        /// 控制点值
        /// </summary>
        int m_ControlPointValue;
        /// <summary>
        /// 触发点值
        /// </summary>
        public int PointValue
        {
            get { return m_PointValue; }
            set
            {
                m_PointValue = value;
                OnPropertyChanged("PointValue");
            }
        }
        /// <summary>
        /// 延时时间
        /// </summary>
        public int DelayTime
        {
            // DelayTime starts at 1000 for a new instance, while PointValue and ControlPointValue
            // start at 0. Negative or zero values are accepted as given.
            get { return m_DelayTime; }
            set
            {
                m_DelayTime = value;
                OnPropertyChanged("DelayTime");
            }
        }
        /// <summary>
        /// 控制点
        /// </summary>
        public string ControlPoint
        {
            get { return m_ControlPoint; }
            set
            {
                m_ControlPoint = value;
                OnPropertyChanged("ControlPoint");
            }
        }
        /// <summary>
        /// 控制点值
        /// </summary>
        public int ControlPointValue
        {
            get { return m_ControlPointValue; }
            set
            {
                m_ControlPointValue = value;
                OnPropertyChanged("ControlPointValue");
            }
        }
        #endregion
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性修改激发事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
