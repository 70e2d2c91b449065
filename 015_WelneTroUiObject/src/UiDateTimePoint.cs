/*
 * Wraps a native date-time point. The value is a double read and written directly at a fixed
 * offset. The calendar parts come from CDateTimePoint's accessors on the same native object.
 * DateType and Threshold are further fixed-offset fields. SetObject caches the typed pointer after
 * the base class has set its own, and Init_NameObject registers CreateCore under ClassId.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiDateTimePoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer that both the offset-based properties and the Get... accessors use.
        /// </summary>
        protected unsafe CDateTimePoint* m_pDateTimePoint;

        public UiDateTimePoint(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            try
            {
                this.SetObject(pObject);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public static UiNameObject CreateCore(IntPtr ptr)
        {
            return new UiDateTimePoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDateTimePoint.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pDateTimePoint = (CDateTimePoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CDateTimePoint.ClassId();
            }
        }

        public unsafe int GetYear()
        {
            // The year comes back from native code and is widened to int here; the other parts
            // come back as bytes unchanged.
            return (int) CDateTimePoint.GetYear(this.m_pDateTimePoint);
        }

        public unsafe byte GetMonth()
        {
            return CDateTimePoint.GetMonth(this.m_pDateTimePoint);
        }

        public unsafe byte GetDay()
        {
            return CDateTimePoint.GetDay(this.m_pDateTimePoint);
        }

        public unsafe byte GetHour()
        {
            return CDateTimePoint.GetHour(this.m_pDateTimePoint);
        }

        public unsafe byte GetMinute()
        {
            return CDateTimePoint.GetMinute(this.m_pDateTimePoint);
        }

        public unsafe byte GetSecond()
        {
            return CDateTimePoint.GetSecond(this.m_pDateTimePoint);
        }

        public unsafe double Value
        {
            get
            {
                // A double at offset 0x1a0, read and written with no validation.
                return *((double*) (((IntPtr) this.m_pDateTimePoint) + 0x1a0));
            }
            set
            {
                *((double*) (((IntPtr) this.m_pDateTimePoint) + 0x1a0)) = value;
            }
        }

        public unsafe DTStringFormat DateType
        {
            get
            {
                // The int at 0x1a8 is cast to DTStringFormat without a range check, so a number no
                // member names still comes back as that enum type; the setter stores the enum's
                // int value.
                return (DTStringFormat) (*((int*) (((IntPtr) this.m_pDateTimePoint) + 0x1a8)));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pDateTimePoint) + 0x1a8)) = (int) value;
            }
        }

        public unsafe int Threshold
        {
            get
            {
                // A plain int at 0x1b0, read and written with no range check.
                return *((int*) (((IntPtr) this.m_pDateTimePoint) + 0x1b0));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pDateTimePoint) + 0x1b0)) = value;
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes the double itself; no DateTime is built here.
                return this.Value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                // The try is empty, so base.Dispose(true) always runs.
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
