/*
 * Wraps a native string point. It caches the typed pointer in SetObject after the base class,
 * registers CreateCore under ClassId through Init_NameObject, and exposes Value as the boxed
 * PointValue. Dispose runs Destroy, which has nothing to release, and then releases the base even
 * if Destroy throws.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class UiStringPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer set in SetObject once the base pointers are in place.
        /// </summary>
        protected unsafe CStringPoint* m_pStringPoint;

        public UiStringPoint(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            try
            {
                // If SetObject throws, flag stays false and the finally disposes the base before
                // the exception propagates.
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
            return new UiStringPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiStringPoint.CreateCore));
        }

        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pStringPoint = (CStringPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CStringPoint.ClassId();
            }
        }

        public override object PointValue
        {
            get
            {
                // Returns Value typed as object for code that handles every point type the same
                // way.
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
                    // Destroy has nothing to release; the base release in the finally still runs.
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
