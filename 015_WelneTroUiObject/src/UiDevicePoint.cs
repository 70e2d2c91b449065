namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wraps a native device point: the base of the analog, numeric, digital... points. A point
    /// belongs to a device (ParentDeviceID) at a point index.
    /// </summary>
    public class UiDevicePoint : UiAccessObject
    {
        [Flags]
        public enum IoDirection
        {
            Input = 1,
            Output = 2,
            BI = Input | Output,
            IsOut = 0x100,
        }

        protected unsafe CDevicePoint* m_pDevicePoint;

        public UiDevicePoint(IntPtr pObject) : base(pObject)
        {
            this.SetObject(pObject);
        }

        public static UiNameObject CreateCore(IntPtr ptr)
        {
            return new UiDevicePoint(ptr);
        }

        public new static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDevicePoint.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pDevicePoint = (CDevicePoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public new static UiClassID ClassId
        {
            get
            {
                return UiClassID.DevicePoint;
            }
        }

        public unsafe int ParentDeviceID
        {
            get { return (this.m_pDevicePoint == null) ? -1 : this.m_pDevicePoint->m_nParentDeviceID; }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_nParentDeviceID = value; }
        }

        public unsafe int Index
        {
            get { return (this.m_pDevicePoint == null) ? -1 : this.m_pDevicePoint->m_nIndex; }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_nIndex = value; }
        }

        public unsafe IoDirection Direction
        {
            get { return (this.m_pDevicePoint == null) ? 0 : (IoDirection) this.m_pDevicePoint->m_nDirection; }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_nDirection = (int) value; }
        }

        /// <summary>
        /// The id of the point's UiDevicePointClass.
        /// </summary>
        public unsafe int DevicePointType
        {
            get { return (this.m_pDevicePoint == null) ? -1 : this.m_pDevicePoint->m_nDevicePointType; }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_nDevicePointType = value; }
        }

        /// <summary>
        /// Seconds between two saves of the value to the database.
        /// </summary>
        public unsafe int IntervalTime
        {
            get { return (this.m_pDevicePoint == null) ? 0 : this.m_pDevicePoint->m_nIntervalTime; }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_nIntervalTime = value; }
        }

        /// <summary>
        /// The same interval as IntervalTime, in the unsigned form the point editors write.
        /// </summary>
        public uint PointIntervalTime
        {
            get { return (uint) this.IntervalTime; }
            set { this.IntervalTime = (int) value; }
        }

        /// <summary>
        /// Whether the value is saved to the database (every IntervalTime seconds).
        /// </summary>
        public unsafe bool PointSaveToDB
        {
            get { return (this.m_pDevicePoint != null) && (this.m_pDevicePoint->m_bSaveToDB != 0); }
            set { if (this.m_pDevicePoint != null) this.m_pDevicePoint->m_bSaveToDB = value ? 1 : 0; }
        }

        /// <summary>
        /// The first area the point is placed in; 0 when it is in none.
        /// </summary>
        public int FirstAreaID
        {
            get
            {
                foreach (int areaId in this.AreaIDs)
                {
                    return areaId;
                }
                return 0;
            }
        }

        public unsafe string Format
        {
            get { return (this.m_pDevicePoint == null) ? string.Empty : ATL.CString.Get(&this.m_pDevicePoint->m_strFormat); }
            set { if (this.m_pDevicePoint != null) ATL.CString.Set(&this.m_pDevicePoint->m_strFormat, value); }
        }

        public unsafe string SaveToDBCondition
        {
            get { return (this.m_pDevicePoint == null) ? string.Empty : ATL.CString.Get(&this.m_pDevicePoint->m_strSaveToDBCondition); }
            set { if (this.m_pDevicePoint != null) ATL.CString.Set(&this.m_pDevicePoint->m_strSaveToDBCondition, value); }
        }

        /// <summary>
        /// The alarm conditions bound to the point; a copy is read and written.
        /// </summary>
        public System.Collections.Generic.HashSet<int> DevicePointAlarmCondition
        {
            get
            {
                System.IO.BinaryReader reader = this.ReadBlob("AlarmCondition");
                return (reader == null) ? new System.Collections.Generic.HashSet<int>() : UiParamList.ReadIds(reader);
            }
            set
            {
                this.WriteBlob("AlarmCondition", writer => UiParamList.Write(writer, value));
            }
        }

        public unsafe DateTime GetLastUpdateTime()
        {
            return (this.m_pDevicePoint == null) ? DateTime.MinValue : DateTime.FromBinary(this.m_pDevicePoint->m_tLastUpdateTime);
        }

        /// <summary>
        /// Takes the value bytes of a point value message; false when they do not fit the point.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetValue(byte[] value)
        {
            return this.m_pDevicePoint != null && CDevicePoint.SetValue(this.m_pDevicePoint, value);
        }

        public virtual object PointValue
        {
            get
            {
                return null;
            }
        }

        public virtual string ValueString
        {
            get
            {
                object value = this.PointValue;
                return (value == null) ? string.Empty : value.ToString();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetValueDesc(ref string strValue)
        {
            strValue = this.ValueString;
            return true;
        }
    }
}
