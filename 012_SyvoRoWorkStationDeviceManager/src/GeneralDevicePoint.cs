/*
 * Holds one device measuring point as a set of bindable properties for an editor UI, raising
 * PropertyChanged on every assignment so bound controls refresh. Most setters store the value and
 * notify with no equality check. The two threshold setters behave differently: they consult
 * EditTextCheckType first, so that property must be set before either threshold. The copy
 * constructor rebuilds a point by pushing each copied value through the public setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VCom.Windows.Controls.Editor;
using System.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Every notifying property raises PropertyChanged with its own name as a literal, so renaming
    /// a property means editing that string as well or bindings stop updating.
    /// </summary>
    public class GeneralDevicePoint:INotifyPropertyChanged
    {
        /// <summary>
        /// 设备类型,就是设备表中的DeviceTypeID
        /// </summary>
        private int m_DeviceClassId;
        /// <summary>
        /// 测点索引
        /// </summary>
        private int m_PointIndex;
        /// <summary>
        /// 点类型名称
        /// </summary>
        private string m_TypeName;
        /// <summary>
        /// 测点类型ID
        /// </summary>
        private int m_PointClassId;
        /// <summary>
        /// 测点名称
        /// </summary>
        private string m_PointName;
        /// <summary>
        /// 点的输入输出类型
        /// </summary>
        private int m_PointInputOutPut;
        /// <summary>
        /// 0值
        /// </summary>
        private int m_OpenAndClose0Value;
        /// <summary>
        /// 0描述
        /// </summary>
        private string m_OpenAndClose0Description;
        /// <summary>
        /// 1值
        /// </summary>
        private int m_OpenAndClose1Value;
        /// <summary>
        /// 1描述
        /// </summary>
        private string m_OpenAndClose1Description;
        /// <summary>
        /// 开关脉冲长度
        /// </summary>
        private int m_OpenAndClosePulseLength;
        /// <summary>
        /// 模拟量单位
        /// </summary>
        private string m_Unit;
        /// <summary>
        /// 公式
        /// </summary>
        private string m_Formula;
        /// <summary>
        /// 动态类型，包括无、动态值、值点
        /// </summary>
        private string m_DynamicPointOrValuePoint;
        /// <summary>
        /// 故障时描述
        /// </summary>
        private string m_MessageError;
        /// <summary>
        /// 是否显示
        /// </summary>
        private int m_IsDisplay;
        /// <summary>
        /// 模拟量精度
        /// </summary>
        private int m_Accuracy;
        /// <summary>
        /// 是否保存
        /// </summary>
        private int m_IsSave;
        /// <summary>
        /// 保存周期
        /// </summary>
        private int m_SaveTime;
        /// <summary>
        /// 是否小于
        /// </summary>
        private int m_Isless;
        /// <summary>
        /// 是否测点保存
        /// </summary>
        private int m_IsPointSave;
        /// <summary>
        /// 测点保存周期
        /// </summary>
        private int m_PointSaveTime;

        /// <summary>
        /// Decides how the SaveThreshold and Threshold setters treat incoming text; when it is
        /// ValueCheckType.String both thresholds are forced to an empty string.
        /// </summary>
        private ValueCheckType m_EditTextCheckType;
        /// <summary>
        /// 动态点值存储阀值
        /// </summary>
        private string m_SaveThreshold;
        /// <summary>
        /// 动态点存储阀值或者表达式
        /// </summary>
        private string m_threshold;
        /// <summary>
        /// Starts as an empty string rather than null, so AlarmConditionsDes reads as "" on a new
        /// point until something assigns it.
        /// </summary>
        private string m_AlarmConditionsDes = "";
        /// <summary>
        /// The setter notifies even when the new value equals the old one, so listeners may see
        /// repeated events for unchanged data.
        /// </summary>
        public int DeviceClassId
        {
            get { return m_DeviceClassId; }
            set
            {
                m_DeviceClassId = value;
                OnPropertyChanged("DeviceClassId");//PropertyChange事件触发
            }
        }
        public int PointIndex
        {
            get { return m_PointIndex; }
            set
            {
                m_PointIndex = value;
                OnPropertyChanged("PointIndex");
            }
        }
        public string TypeName
        {
            get { return m_TypeName; }
            set
            {
                m_TypeName = value;
                OnPropertyChanged("TypeName");
            }
        }
        public int PointClassId
        {
            get { return m_PointClassId; }
            set
            {
                m_PointClassId = value;
                OnPropertyChanged("PointClassId");
            }
        }
        public string PointName
        {
            get { return m_PointName; }
            set
            {
                m_PointName = value;
                OnPropertyChanged("PointName");
            }
        }
        public int PointInputOutPut
        {
            get { return m_PointInputOutPut; }
            set
            {
                m_PointInputOutPut = value;
                OnPropertyChanged("PointInputOutPut");
            }
        }
        public int OpenAndClose0Value
        {
            get { return m_OpenAndClose0Value; }
            set
            {
                m_OpenAndClose0Value = value;
                OnPropertyChanged("OpenAndClose0Value");
            }
        }
        public string OpenAndClose0Description
        {
            get { return m_OpenAndClose0Description; }
            set
            {
                m_OpenAndClose0Description = value;
                OnPropertyChanged("OpenAndClose0Description");
            }
        }
        public int OpenAndClose1Value
        {
            get { return m_OpenAndClose1Value; }
            set
            {
                m_OpenAndClose1Value = value;
                OnPropertyChanged("OpenAndClose1Value");
            }
        }
        public string OpenAndClose1Description
        {
            get { return m_OpenAndClose1Description; }
            set
            {
                m_OpenAndClose1Description = value;
                OnPropertyChanged("OpenAndClose1Description");
            }
        }
        public int OpenAndClosePulseLength
        {
            get { return m_OpenAndClosePulseLength; }
            set
            {
                m_OpenAndClosePulseLength = value;
                OnPropertyChanged("OpenAndClosePulseLength");
            }
        }
        public string Unit
        {
            get { return m_Unit; }
            set
            {
                m_Unit = value;
                OnPropertyChanged("Unit");
            }
        }
        public string Formula
        {
            get { return m_Formula; }
            set
            {
                m_Formula = value;
                OnPropertyChanged("Formula");
            }
        }
        public string DynamicPointOrValuePoint
        {
            get { return m_DynamicPointOrValuePoint; }
            set
            {
                m_DynamicPointOrValuePoint = value;
                OnPropertyChanged("DynamicPointOrValuePoint");
            }
        }
        public string MessageError
        {
            get { return m_MessageError; }
            set
            {
                m_MessageError = value;
                OnPropertyChanged("MessageError");
            }
        }
        public int IsDisplay
        {
            get { return m_IsDisplay; }
            set
            {
                m_IsDisplay = value;
                OnPropertyChanged("IsDisplay");
            }
        }
        public int Accuracy
        {
            get { return m_Accuracy; }
            set
            {
                m_Accuracy = value;
                OnPropertyChanged("Accuracy");
            }
        }
        public int IsSave
        {
            get { return m_IsSave; }
            set
            {
                m_IsSave = value;
                OnPropertyChanged("IsSave");
            }
        }
        public int SaveTime
        {
            get { return m_SaveTime; }
            set
            {
                m_SaveTime = value;
                OnPropertyChanged("SaveTime");
            }
        }
        private WelneTro.UiObject.UiDevicePointClass m_DevicePointType;
        /// <summary>
        /// Plain auto-property with no notification, so bindings to DevicePoint are not refreshed
        /// when it is reassigned.
        /// </summary>
        public WelneTro.UiObject.UiDevicePoint DevicePoint
        {
            get;
            set;
        }
        public int Isless
        {
            get { return m_Isless; }
            set
            {
                m_Isless = value;
                OnPropertyChanged("Isless");
            }
        }
        public int IsPointSave
        {
            get { return m_IsPointSave; }
            set
            {
                m_IsPointSave = value;
                OnPropertyChanged("IsPointSave");
            }
        }
        public int PointSaveTime
        {
            get { return m_PointSaveTime; }
            set
            {
                m_PointSaveTime = value;
                OnPropertyChanged("PointSaveTime");
            }
        }
        public ValueCheckType EditTextCheckType
        {
            get { return m_EditTextCheckType; }
            set
            {
                m_EditTextCheckType = value;
                OnPropertyChanged("EditTextCheckType");
            }
        }
        /// <summary>
        /// Assignment here depends on EditTextCheckType at the moment of the call, so setting the
        /// check type afterwards does not revisit a value already stored.
        /// </summary>
        public string SaveThreshold
        {
            get { return m_SaveThreshold; }
            set
            {
                // String-checked points clear the field and return before OnPropertyChanged, so no
                // event fires; for example, setting "5" leaves SaveThreshold as "" and bound
                // controls are not told.
                if (EditTextCheckType == ValueCheckType.String)
                {
                    m_SaveThreshold = "";
                    return;
                }
                else
                {
                    // A null or empty value is ignored and the previous threshold stays, so this
                    // setter cannot clear a threshold on a non-string point.
                    if (value != null && value != "")
                    {
                        m_SaveThreshold = value;
                    }
                }
                // Reached for every non-string check type, including when the value was ignored,
                // so an empty assignment still raises an event while the stored value is
                // unchanged.
                OnPropertyChanged("SaveThreshold");
            }
        }
        /// <summary>
        /// Same rules as SaveThreshold. With a non-string check type, setting "10" stores "10" and
        /// notifies; setting "" afterwards keeps "10" but still notifies.
        /// </summary>
        public string Threshold
        {
            get { return m_threshold; }
            set
            {
                // Clearing to "" without notifying means a bound editor can keep showing stale
                // text until something else refreshes it.
                if (EditTextCheckType == ValueCheckType.String)
                {
                    m_threshold = "";
                    return;
                }
                else
                { 
                    // Only non-empty text replaces the stored expression or number; null and ""
                    // leave the field as it was.
                    if(value!=null && value!="")
                    {
                        m_threshold = value;
                    }  
                }
                OnPropertyChanged("Threshold");
            }
        }

        private string m_SavePointExpression;
        public string SavePointExpression
        {
            get { return m_SavePointExpression; }
            set
            {
                m_SavePointExpression = value;
                OnPropertyChanged("SavePointExpression");
            }
        }
        public WelneTro.UiObject.UiDevicePointClass DevicePointType
        {
            get { return m_DevicePointType; }
            set
            {
                m_DevicePointType = value;
                OnPropertyChanged("DevicePointType");
            }
        }
        private int m_DevicePointTypeId;
        public int DevicePointTypeId
        {
            get { return m_DevicePointTypeId; }
            set
            {
                m_DevicePointTypeId = value;
                OnPropertyChanged("DevicePointTypeId");
            }
        }
        public int DevicePointDisplayFormat
        {
            get { return m_DevicePointDisplayFormat; }
            set
            {
                m_DevicePointDisplayFormat = value;
                OnPropertyChanged("DevicePointDisplayFormat");
            }
        }
        public string AlarmConditionsDes
        {
            get { return m_AlarmConditionsDes; }
            set
            {
                m_AlarmConditionsDes = value;
                OnPropertyChanged("AlarmConditionsDes");
            }
        }
        /// <summary>
        /// The setter stores the caller's list itself and raises a change only when the whole list
        /// is replaced; adding or removing items in that list raises no event.
        /// </summary>
        public List<int> DevicePointAlarmConditions
        {
            get { return m_DevicePointAlarmConditions; }
            set
            {
                m_DevicePointAlarmConditions = value;
                OnPropertyChanged("DevicePointAlarmConditions");
            }
        }
        private int m_DevicePointDisplayFormat;
        /// <summary>
        /// Starts as an empty list, so DevicePointAlarmConditions is non-null on a new point unless
        /// a caller assigns null.
        /// </summary>
        private List<int> m_DevicePointAlarmConditions = new List<int>();
        /// <summary>
        /// Leaves every field at its default: ints 0, most strings null, with AlarmConditionsDes ""
        /// and an empty alarm-condition list.
        /// </summary>
        public GeneralDevicePoint()
        {
        }
        /// <summary>
        /// Copies values through the public setters rather than the fields; the new object has no
        /// subscribers yet, so OnPropertyChanged finds no handler and raises nothing.
        /// SaveThreshold, Threshold, SavePointExpression and DevicePoint are not assigned here, so
        /// they keep their defaults in the copy. A null item throws NullReferenceException on the
        /// first read.
        /// </summary>
        public GeneralDevicePoint(GeneralDevicePoint item)
        {
            DeviceClassId = item.DeviceClassId;
            PointIndex = item.PointIndex;
            PointClassId = item.PointClassId;
            PointName = item.PointName;
            PointInputOutPut = item.PointInputOutPut;
            OpenAndClose0Value = item.OpenAndClose0Value;
            OpenAndClose0Description = item.OpenAndClose0Description;
            OpenAndClose1Value = item.OpenAndClose1Value;
            OpenAndClose1Description = item.OpenAndClose1Description;
            OpenAndClosePulseLength = item.OpenAndClosePulseLength;
            Unit = item.Unit;
            Formula = item.Formula;
            DynamicPointOrValuePoint = item.DynamicPointOrValuePoint;
            MessageError = item.MessageError;
            IsDisplay = item.IsDisplay;
            Accuracy = item.Accuracy;
            IsSave = item.IsSave;
            SaveTime = item.SaveTime;
            Isless = item.Isless;
            IsPointSave = item.IsPointSave;
            PointSaveTime = item.PointSaveTime;
            // Copied after the fields it does not affect; any threshold assignment added to this
            // constructor must come after this line, because the threshold setters read it.
            EditTextCheckType = item.EditTextCheckType;
            TypeName = item.TypeName;
            // Copies the reference held by the source, so the two points refer to the same
            // point-class object when that type is a class.
            DevicePointType = item.DevicePointType;
            DevicePointTypeId = item.DevicePointTypeId;
            DevicePointDisplayFormat = item.DevicePointDisplayFormat;
            AlarmConditionsDes = item.AlarmConditionsDes;
            // Shares the source's list rather than copying it, so adding or removing conditions
            // through either point changes both.
            DevicePointAlarmConditions = item.DevicePointAlarmConditions;
        }
        /// <summary>
        /// Raised once per setter call by OnPropertyChanged; the copy constructor and DevicePoint's
        /// setter are the only assignments that raise nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
         /// <summary>
         /// Every notifying setter calls this after storing its field, so handlers read the new
         /// value when they run.
         /// </summary>
         private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, and this check skips the call instead
            // of throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
