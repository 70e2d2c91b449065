/*
 * Wraps a native card-number point, exposing its 64-bit value as a read-write Value and as the
 * boxed PointValue. The constructor and SetObject cache a typed pointer after the base class is
 * set up. Init_NameObject registers CreateCore so the wrapper can be built from a native object of
 * this ClassId.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiCardNumberPoint : UiDevicePoint
    {
        protected unsafe CCardNumberPoint* m_pCardNumberPoint;

        public UiCardNumberPoint(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            // If SetObject throws, flag stays false and the finally block disposes the base before
            // the exception propagates.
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
            return new UiCardNumberPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiCardNumberPoint.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            // The base pointers are set first; this typed pointer is what Value dereferences.
            this.m_pCardNumberPoint = (CCardNumberPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CCardNumberPoint.ClassId();
            }
        }

        public unsafe long Value
        {
            get
            {
                // The value is a signed 64-bit integer at offset 0x1a0; writes go straight to
                // native memory with no validation.
                return *((long*) (((IntPtr) this.m_pCardNumberPoint) + 0x1a0));
            }
            set
            {
                *((long*) (((IntPtr) this.m_pCardNumberPoint) + 0x1a0)) = value;
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes a long, so callers must unbox it as long.
                return this.Value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                // The try is empty, so base.Dispose(true) runs with nothing of this class's own to
                // release first.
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
