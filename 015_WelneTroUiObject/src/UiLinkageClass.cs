/*
 * Wraps a native linkage class, exposing its version and whether it is inherent through
 * CLinkageClass's static accessors. Version is a read-only property, and writes go through
 * SetVersion instead. The typed pointer is public and is set in SetObject after the base class
 * sets its own. Init_NameObject registers CreateCore under ClassId.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiLinkageClass : UiAccessObject
    {
        /// <summary>
        /// Public typed pointer, so other code can hand the native object to native calls directly.
        /// </summary>
        public unsafe CLinkageClass* m_pObject;

        public UiLinkageClass(IntPtr pObject) : base(pObject)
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
            return new UiLinkageClass(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiLinkageClass.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pObject = (CLinkageClass*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CLinkageClass.ClassId();
            }
        }

        public unsafe void SetVersion(int nVersion)
        {
            // In unchecked arithmetic a negative version makes a round trip: -1 is stored as
            // 4294967295, and Version casts it back to -1.
            CLinkageClass.SetVersion(this.m_pObject, (uint) nVersion);
        }

        public unsafe int Version
        {
            get
            {
                return (int) CLinkageClass.Version(this.m_pObject);
            }
        }

        public unsafe bool IsInherent
        {
            // The bool is marshalled as a single byte when this getter is called across native
            // interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Any nonzero Attrib counts as inherent, e.g. 1 and 2 both give true; only 0 gives
                // false.
                return (CLinkageClass.Attrib(this.m_pObject) != 0);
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
