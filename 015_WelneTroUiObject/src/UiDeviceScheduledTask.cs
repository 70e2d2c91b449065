/*
 * Wraps a native scheduled task for a device, exposing its action count and scheme table number
 * through CDeviceScheduledTask's static accessors. Unlike the point wrappers, its typed pointer
 * m_pObject is public, so other code can pass it to native calls directly. Construction runs the
 * base constructor, then SetObject, and disposes the base again if SetObject throws.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiDeviceScheduledTask : UiAccessObject
    {
        /// <summary>
        /// Set in SetObject after the base class; being public, anyone holding this wrapper can
        /// reach the native object.
        /// </summary>
        public unsafe CDeviceScheduledTask* m_pObject;

        public UiDeviceScheduledTask(IntPtr pObject) : base(pObject)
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
            return new UiDeviceScheduledTask(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDeviceScheduledTask.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pObject = (CDeviceScheduledTask*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                // The native class ID is cast explicitly to UiClassID before it is returned.
                return (UiClassID) CDeviceScheduledTask.ClassId();
            }
        }

        public unsafe int ActionCount
        {
            get
            {
                // Read-only here; the count is kept by the native task and cast from uint to int.
                return (int) CDeviceScheduledTask.ActionCount(this.m_pObject);
            }
        }

        public unsafe int SchemeTable
        {
            get
            {
                return (int) CDeviceScheduledTask.SchemeTable(this.m_pObject);
            }
            set
            {
                // In unchecked arithmetic a negative value becomes a large uint, e.g. -1 is stored
                // as 4294967295, and the getter's cast gives -1 back.
                CDeviceScheduledTask.SetSchemeTable(this.m_pObject, (uint) value);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                try
                {
                    // Destroy releases nothing; the finally still makes sure the base is disposed
                    // if it throws.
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
