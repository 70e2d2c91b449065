/*
 * Wraps a native analog point so managed UI code can read and write its float value, limits,
 * thresholds, unit and conversion text. The constructor and SetObject cache a typed pointer to the
 * native object once the base class has set its own pointers. Every property then reads or writes
 * through that pointer, either at a fixed byte offset or through a static accessor on
 * CAnalogPoint. PointValue and ValueString give the current value in the generic and display forms
 * the base type defines. Init_NameObject registers CreateCore under ClassId so UiNameObject can
 * build this wrapper from a native pointer of that class.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiAnalogPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed view of the same native object the base class holds; SetObject sets it, and it is
        /// reassigned whenever SetObject runs again.
        /// </summary>
        protected unsafe CAnalogPoint* m_pAnalogPoint;

        public UiAnalogPoint(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            // flag turns true only after SetObject returns, so if SetObject throws, the finally
            // block disposes the base part before the exception leaves the constructor.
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
            return new UiAnalogPoint(ptr);
        }

        public static void Init_NameObject()
        {
            // Pairs the native class ID with this type's factory, so a native object of that class
            // is wrapped as a UiAnalogPoint.
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiAnalogPoint.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            // The base call comes first so base-level pointers, such as the device point that
            // Units uses, are set before this class's typed pointer.
            base.SetObject(pObject);
            this.m_pAnalogPoint = (CAnalogPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CAnalogPoint.ClassId();
            }
        }

        public unsafe float Value
        {
            get
            {
                // The current value is a float at byte 420 of the native object, the same slot
                // ValueString reads; writes go straight to native memory with no check against
                // MinValue or MaxValue.
                return *((float*) (((IntPtr) this.m_pAnalogPoint) + 420));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pAnalogPoint) + 420)) = value;
            }
        }

        public unsafe float MaxValue
        {
            get
            {
                return *((float*) (((IntPtr) this.m_pAnalogPoint) + 444));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pAnalogPoint) + 444)) = value;
            }
        }

        public unsafe float MinValue
        {
            get
            {
                return *((float*) (((IntPtr) this.m_pAnalogPoint) + 448));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pAnalogPoint) + 448)) = value;
            }
        }

        public unsafe float Threshold
        {
            get
            {
                return *((float*) (((IntPtr) this.m_pAnalogPoint) + 436));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pAnalogPoint) + 436)) = value;
            }
        }

        public unsafe float NormalMinValue
        {
            get
            {
                // Unlike the offset-based properties, the normal range goes through CAnalogPoint's
                // own accessors.
                return CAnalogPoint.NormalMinValue(this.m_pAnalogPoint);
            }
            set
            {
                CAnalogPoint.SetNormalMinValue(this.m_pAnalogPoint, value);
            }
        }

        public unsafe float NormalMaxValue
        {
            get
            {
                return CAnalogPoint.NormalMaxValue(this.m_pAnalogPoint);
            }
            set
            {
                CAnalogPoint.SetNormalMaxValue(this.m_pAnalogPoint, value);
            }
        }

        public unsafe float SaveThreshold
        {
            get
            {
                return *((float*) (((IntPtr) this.m_pAnalogPoint) + 440));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pAnalogPoint) + 440)) = value;
            }
        }

        /// <summary>
        /// The unit shown after the value, kept in the device point's unit string.
        /// </summary>
        public unsafe string Units
        {
            // With no device point attached, the getter yields an empty string and the setter
            // drops the value.
            get { return (this.m_pDevicePoint == null) ? string.Empty : ATL.CString.Get(&this.m_pDevicePoint->m_strUnit); }
            set { if (this.m_pDevicePoint != null) ATL.CString.Set(&this.m_pDevicePoint->m_strUnit, value); }
        }

        public unsafe string Conversion
        {
            get
            {
                // The native CString at offset 0x1c4 is passed to GetConversion, and the returned
                // characters are copied into a new managed string up to the terminating null; the
                // setter writes that same CString in place.
                return new string(CAnalogPoint.GetConversion((ATL.CString*) (((IntPtr) this.m_pAnalogPoint) + 0x1c4)));
            }
            set
            {
                ATL.CString.Set((ATL.CString*) (((IntPtr) this.m_pAnalogPoint) + 0x1c4), value);
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes the float, so callers of PointValue must unbox it as float.
                return this.Value;
            }
        }

        public override unsafe string ValueString
        {
            get
            {
                // Precision is base.Format read as a whole number; an empty, non-numeric or
                // negative Format falls back to 2 decimal places.
                int precision = 2;
                string format = base.Format;
                float pointValue = *((float*) (((IntPtr) this.m_pAnalogPoint) + 420));
                if (string.IsNullOrEmpty(format) || !int.TryParse(format, out precision) || (precision < 0))
                {
                    // TryParse sets precision to 0 when it fails, so this reset is what restores
                    // the default. Example: Format "abc" gives 2, "3" gives 3, "-1" gives 2.
                    precision = 2;
                }
                // Example: precision 3 gives "f3", so 12.3456 becomes "12.346"; precision 0 gives
                // "f0" and "12". The decimal separator follows the current culture.
                string formatString = (precision > 0) ? $"f{precision}" : "f0";
                return pointValue.ToString(formatString);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                // The try is empty, so the finally always runs base.Dispose(true); this class has
                // nothing of its own to release.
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
                // Finalizer path: only the base class cleans up.
                base.Dispose(false);
            }
        }
    }
}
