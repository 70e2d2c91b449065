/*
 * Wraps a native digital point: a one-byte value, a signal type and a pulse time, each read or
 * written directly at a fixed offset in the native object. SetObject sets the base pointers first
 * and then the typed pointer that every property dereferences. Init_NameObject registers
 * CreateCore under ClassId. Dispose runs the empty Destroy step before the base release.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class UiDigitalPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer set in SetObject; all three fields are reached through it.
        /// </summary>
        protected unsafe CDigitalPoint* m_pDigitalPoint;

        public UiDigitalPoint(IntPtr pObject) : base(pObject)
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
            return new UiDigitalPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDigitalPoint.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pDigitalPoint = (CDigitalPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CDigitalPoint.ClassId();
            }
        }

        public unsafe byte Value
        {
            get
            {
                // The value is a single byte at 0x19c, so any value from 0 to 255 can be stored,
                // not only 0 and 1.
                return *((byte*) (((IntPtr) this.m_pDigitalPoint) + 0x19c));
            }
            set
            {
                *((byte*) (((IntPtr) this.m_pDigitalPoint) + 0x19c)) = value;
            }
        }

        public unsafe int Signal0Type
        {
            get
            {
                // An int at 0x1a0, read and written with no check on which values are meaningful.
                return *((int*) (((IntPtr) this.m_pDigitalPoint) + 0x1a0));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pDigitalPoint) + 0x1a0)) = value;
            }
        }

        public unsafe int PulseTime
        {
            get
            {
                // An int at 0x1b0, stored as given with no range check.
                return *((int*) (((IntPtr) this.m_pDigitalPoint) + 0x1b0));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pDigitalPoint) + 0x1b0)) = value;
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes a byte, so callers must unbox it as byte, not bool or int.
                return this.Value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                try
                {
                    // Destroy has nothing to release; the finally makes sure the base is disposed
                    // either way.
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
