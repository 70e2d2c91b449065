/*
 * Wraps a native numeric point: an int value with thresholds, limits, signal type, unit,
 * conversion text and a data type. Most of these are read or written directly at fixed offsets in
 * the native object. DataType chooses how the value is shown: 0 leaves the text to the base class,
 * and any other value passes Value and DataType to DevicePointConverter.GetNumericPointString.
 * GetValueDesc and ValueString both apply that rule, so they agree. SetObject sets the base
 * pointers before the typed pointer that the properties use.
 */
namespace WelneTro.UiObject
{
    using global::SyvoRo.DevicePointConverterLib;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class UiNumericPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer set in SetObject; every offset-based property below dereferences it.
        /// </summary>
        protected unsafe CNumericPoint* m_pNumericPoint;

        public UiNumericPoint(IntPtr pObject) : base(pObject)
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
            return new UiNumericPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiNumericPoint.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pNumericPoint = (CNumericPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CNumericPoint.ClassId();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetValueDesc(ref string strValue)
        {
            // DataType 0 means no conversion: the base description and its success flag are used
            // unchanged.
            if (this.DataType == 0)
            {
                return base.GetValueDesc(ref strValue);
            }
            // For a nonzero data type, the converter's text replaces strValue and the method
            // returns true without any other check.
            strValue = DevicePointConverter.GetNumericPointString(this.Value, this.DataType);
            return true;
        }

        public unsafe int Value
        {
            get
            {
                // The value is an int at 0x1ac, written with no check against MinValue or
                // MaxValue.
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1ac));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1ac)) = value;
            }
        }

        /// <summary>
        /// How an output signals (UiDigitalPoint.SignalTypeDefine), a byte at 0x1b0.
        /// </summary>
        public unsafe byte SignalType
        {
            get { return *(((byte*) this.m_pNumericPoint) + 0x1b0); }
            set { *(((byte*) this.m_pNumericPoint) + 0x1b0) = value; }
        }

        public unsafe int Threshold
        {
            get
            {
                // An int at 0x1b4, kept apart from SaveThreshold at 0x1cc; setting one does not
                // change the other.
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1b4));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1b4)) = value;
            }
        }

        public unsafe int SaveThreshold
        {
            get
            {
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1cc));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1cc)) = value;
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
                // The native CString at 0x1b8 is passed to GetConversion and its characters are
                // copied into a new managed string; the setter writes that CString in place.
                return new string(CNumericPoint.GetConversion((ATL.CString*) (((IntPtr) this.m_pNumericPoint) + 0x1b8)));
            }
            set
            {
                ATL.CString.Set((ATL.CString*) (((IntPtr) this.m_pNumericPoint) + 0x1b8), value);
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes the raw int; DataType does not change it.
                return this.Value;
            }
        }

        public unsafe int MaxValue
        {
            get
            {
                // MaxValue and MinValue are separate ints at 0x1c0 and 0x1c4, and neither setter
                // checks one against the other.
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1c0));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1c0)) = value;
            }
        }

        public unsafe int MinValue
        {
            get
            {
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1c4));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1c4)) = value;
            }
        }

        public unsafe int DataType
        {
            get
            {
                // Stored as given; 0 selects base formatting, and any other number goes unchecked
                // to the converter.
                return *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1d8));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pNumericPoint) + 0x1d8)) = value;
            }
        }

        public override string ValueString
        {
            get
            {
                string str;
                // Same rule as GetValueDesc: a nonzero DataType gives the converter's text, and 0
                // gives the base ValueString.
                if (this.DataType != 0)
                {
                    str = DevicePointConverter.GetNumericPointString(this.Value, this.DataType);
                }
                else
                {
                    str = base.ValueString;
                }
                return str;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                try
                {
                    // The finally makes sure base.Dispose(true) runs even if Destroy throws.
                    this.Destroy();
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
