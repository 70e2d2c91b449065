/*
 * Wraps a native virtual device on top of UiDeviceBase, adding only its own typed pointer and
 * factory registration. SetObject sets the base pointers first and then the public typed pointer.
 * Dispose runs the empty Destroy step and always releases the base afterwards.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiVirtualDevice : UiDeviceBase
    {
        /// <summary>
        /// Public typed pointer, set in SetObject and reachable by any code holding this wrapper.
        /// </summary>
        public unsafe CVirtualDevice* m_pVirtualDevice;

        public UiVirtualDevice(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            try
            {
                // If this throws, the finally disposes the base before the exception leaves the
                // constructor.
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
            return new UiVirtualDevice(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiVirtualDevice.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pVirtualDevice = (CVirtualDevice*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                // The native class ID is cast explicitly to UiClassID before it is returned.
                return (UiClassID) CVirtualDevice.ClassId();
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
