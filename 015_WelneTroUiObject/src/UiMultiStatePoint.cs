/*
 * Wraps a native multi-state point whose state is an int at a fixed offset in the native object.
 * The constructor sets only this class's typed pointer and does not call SetObject. SetObject,
 * when called, sets the base pointers first and then the same typed pointer. Init_NameObject
 * registers CreateCore under ClassId.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiMultiStatePoint : UiDevicePoint
    {
        protected unsafe CMultiStatePoint* m_pMultiStatePoint;

        public unsafe UiMultiStatePoint(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            try
            {
                // The same cast SetObject performs, done here without the base SetObject call.
                this.m_pMultiStatePoint = (CMultiStatePoint*) UiNameObject.IntPtrToObjectPtr(pObject);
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
            return new UiMultiStatePoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiMultiStatePoint.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pMultiStatePoint = (CMultiStatePoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CMultiStatePoint.ClassId();
            }
        }

        public unsafe int Value
        {
            get
            {
                // An int at 0x1b8 with no range check, so any int can be stored as the state.
                return *((int*) (((IntPtr) this.m_pMultiStatePoint) + 0x1b8));
            }
            set
            {
                *((int*) (((IntPtr) this.m_pMultiStatePoint) + 0x1b8)) = value;
            }
        }

        public override object PointValue
        {
            get
            {
                // Boxes an int, so callers must unbox it as int.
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
