/*
 * Wraps a native linkage template, exposing the linkage class number and delay time it holds
 * through CLinkageTemplate's static accessors. Both properties cast between managed int and native
 * uint in each direction. SetObject caches the public typed pointer after the base class sets its
 * own. Dispose runs the empty Destroy step before the base release.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiLinkageTemplate : UiAccessObject
    {
        /// <summary>
        /// Public typed pointer, passed to every CLinkageTemplate accessor this class calls.
        /// </summary>
        public unsafe CLinkageTemplate* m_pObject;

        public UiLinkageTemplate(IntPtr pObject) : base(pObject)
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
            return new UiLinkageTemplate(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiLinkageTemplate.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pObject = (CLinkageTemplate*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CLinkageTemplate.ClassId();
            }
        }

        public unsafe int LinkageClass
        {
            get
            {
                // A native uint cast to int; nothing checks that the number matches an existing
                // linkage class.
                return (int) CLinkageTemplate.LinkageClass(this.m_pObject);
            }
            set
            {
                CLinkageTemplate.SetLinkageClass(this.m_pObject, (uint) value);
            }
        }

        public unsafe int DelayTime
        {
            get
            {
                return (int) CLinkageTemplate.DelayTime(this.m_pObject);
            }
            set
            {
                // In unchecked arithmetic a negative delay is stored as a large uint, e.g. -1
                // becomes 4294967295.
                CLinkageTemplate.SetDelayTime(this.m_pObject, (uint) value);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                try
                {
                    // Destroy has nothing to release; the finally still disposes the base.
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
