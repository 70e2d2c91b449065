namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Wraps a native alarm condition: when its parameters hold (after DelayTime seconds) it
    /// raises an alarm of class GeneratAlarmClass, which rises a level after UpgradeTime1to2 and
    /// UpgradeTime2to3 seconds, and runs the linkages in LinkageIDs.
    /// </summary>
    public class UiAlarmCondition : UiAccessObject
    {
        protected unsafe byte* m_pAlarmCondition;

        public UiAlarmCondition(IntPtr pObject) : base(pObject)
        {
            this.SetObject(pObject);
        }

        public static new UiNameObject CreateCore(IntPtr ptr)
        {
            return new UiAlarmCondition(ptr);
        }

        public new static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiAlarmCondition.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pAlarmCondition = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public new static UiClassID ClassId
        {
            get { return UiClassID.AlarmCondition; }
        }

        public unsafe int AlarmTemplate
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x100)); }
            set { *((int*) (this.m_pAlarmCondition + 0x100)) = value; }
        }

        public unsafe int DelayTime
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x104)); }
            set { *((int*) (this.m_pAlarmCondition + 0x104)) = value; }
        }

        public unsafe int ClearDelayTime
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x108)); }
            set { *((int*) (this.m_pAlarmCondition + 0x108)) = value; }
        }

        public unsafe bool IsEnable
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x10c)) != 0; }
            set { *((int*) (this.m_pAlarmCondition + 0x10c)) = value ? 1 : 0; }
        }

        public unsafe int GeneratAlarmClass
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x110)); }
            set { *((int*) (this.m_pAlarmCondition + 0x110)) = value; }
        }

        public unsafe int UpgradeTime1to2
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x114)); }
            set { *((int*) (this.m_pAlarmCondition + 0x114)) = value; }
        }

        public unsafe int UpgradeTime2to3
        {
            get { return *((int*) (this.m_pAlarmCondition + 0x118)); }
            set { *((int*) (this.m_pAlarmCondition + 0x118)) = value; }
        }

        public unsafe string AlarmDesc
        {
            get { return ATL.CString.Get((ATL.CString*) (this.m_pAlarmCondition + 0x120)); }
            set { ATL.CString.Set((ATL.CString*) (this.m_pAlarmCondition + 0x120), value); }
        }

        public unsafe string Guid
        {
            get { return ATL.CString.Get((ATL.CString*) (this.m_pAlarmCondition + 0x128)); }
            set { ATL.CString.Set((ATL.CString*) (this.m_pAlarmCondition + 0x128), value); }
        }

        /// <summary>
        /// The linkages the alarm runs; a copy is read and written.
        /// </summary>
        public HashSet<int> LinkageIDs
        {
            get
            {
                System.IO.BinaryReader reader = this.ReadBlob("LinkageIDs");
                return (reader == null) ? new HashSet<int>() : UiParamList.ReadIds(reader);
            }
            set
            {
                this.WriteBlob("LinkageIDs", writer => UiParamList.Write(writer, value));
            }
        }

        public UiParamInfo[] ConditionParamCollection
        {
            get
            {
                System.IO.BinaryReader reader = this.ReadBlob("ConditionParam");
                return (reader == null) ? new UiParamInfo[0] : UiParamList.Read(reader);
            }
            set
            {
                this.WriteBlob("ConditionParam", writer => UiParamList.Write(writer, value));
            }
        }

        public void InsertConditionParam(UiParamInfo param)
        {
            List<UiParamInfo> items = new List<UiParamInfo>(this.ConditionParamCollection);
            items.Add(param);
            this.WriteBlob("ConditionParam", writer => UiParamList.Write(writer, items.ToArray()));
        }

        public void DeleteAllConditionParam()
        {
            this.WriteBlob("ConditionParam", writer => UiParamList.Write(writer, new UiParamInfo[0]));
        }

        /// <summary>
        /// False, leaving param as it was, when there is no parameter at the index.
        /// </summary>
        public bool GetConditionParam(int index, ref UiParamInfo param)
        {
            UiParamInfo[] items = this.ConditionParamCollection;
            if (index < 0 || index >= items.Length)
            {
                return false;
            }
            param = items[index];
            return true;
        }
    }

    /// <summary>
    /// An alarm condition over the value of one device point (its parameters name the device, the
    /// point and the comparison).
    /// </summary>
    public class UiDevicePointAlarmCondition : UiAlarmCondition
    {
        public UiDevicePointAlarmCondition(IntPtr pObject) : base(pObject) { }
        public static new UiNameObject CreateCore(IntPtr ptr) { return new UiDevicePointAlarmCondition(ptr); }
        public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDevicePointAlarmCondition.CreateCore)); }
        public new static UiClassID ClassId { get { return UiClassID.UiDevicePointAlarmCondition; } }
    }

    /// <summary>
    /// A kind of device point (its FullName and Description), which points name by
    /// DevicePointType.
    /// </summary>
    public class UiDevicePointClass : UiNameObject
    {
        public UiDevicePointClass(IntPtr pObject) : base(pObject) { }
        public static new UiNameObject CreateCore(IntPtr ptr) { return new UiDevicePointClass(ptr); }
        public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDevicePointClass.CreateCore)); }
        public new static UiClassID ClassId { get { return UiClassID.DevicePointClass; } }

        /// <summary>
        /// A class the system brings (nonzero int at 0x100), which the user may not edit or delete.
        /// </summary>
        public unsafe bool Inherent
        {
            get { return *((int*) (((byte*) this.m_pObject) + 0x100)) != 0; }
        }
    }

    /// <summary>
    /// An alarm push template: the alarm class the alarms it sends are of.
    /// </summary>
    public class UiAlarmTemplate : UiNameObject
    {
        protected unsafe byte* m_pAlarmTemplate;

        public UiAlarmTemplate(IntPtr pObject) : base(pObject)
        {
            this.SetObject(pObject);
        }

        public static new UiNameObject CreateCore(IntPtr ptr) { return new UiAlarmTemplate(ptr); }
        public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiAlarmTemplate.CreateCore)); }
        public new static UiClassID ClassId { get { return UiClassID.AlarmTemplate; } }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pAlarmTemplate = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public unsafe int AlarmClass
        {
            get { return *((int*) (this.m_pAlarmTemplate + 0x100)); }
            set { *((int*) (this.m_pAlarmTemplate + 0x100)) = value; }
        }

        /// <summary>
        /// The condition expression (a native string at 0x108); its parameters are written {0}, {1}...
        /// </summary>
        public unsafe string GetExpression()
        {
            return ATL.CString.Get((ATL.CString*) (this.m_pAlarmTemplate + 0x108));
        }
    }
}
