/*
 * Wraps a native float point whose single value is a float at a fixed offset in the native object.
 * It follows the same order as the other wrappers: base set-up, then the typed pointer in
 * SetObject, registration through Init_NameObject, and Dispose running Destroy before the base
 * release.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiFloatPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer set in SetObject after the base pointers; Value dereferences it.
        /// </summary>
        protected unsafe CFloatPoint* m_pFloatPoint;

        public UiFloatPoint(IntPtr pObject) : base(pObject)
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
            return new UiFloatPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiFloatPoint.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pFloatPoint = (CFloatPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CFloatPoint.ClassId();
            }
        }

        public unsafe float Value
        {
            get
            {
                // A float at 0x19c; writes go straight to native memory with no range check.
                return *((float*) (((IntPtr) this.m_pFloatPoint) + 0x19c));
            }
            set
            {
                *((float*) (((IntPtr) this.m_pFloatPoint) + 0x19c)) = value;
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes the float, so callers must unbox it as float.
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
