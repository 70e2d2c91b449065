/*
 * Wraps a native binary point whose value is a byte sequence of variable length. GetValue copies
 * the native bytes into a new managed array sized by the length stored in the native object.
 * PointValue and ValueString both build on that copy, so callers never hold native memory.
 * SetObject caches the typed pointer after the base class has set its own, and Init_NameObject
 * registers CreateCore under ClassId.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiBinaryPoint : UiDevicePoint
    {
        /// <summary>
        /// Typed pointer set in SetObject; GetValue reads both the length and the bytes through it.
        /// </summary>
        protected unsafe CBinaryPoint* m_pBinaryPoint;

        public UiBinaryPoint(IntPtr pObject) : base(pObject)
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
            return new UiBinaryPoint(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiBinaryPoint.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pBinaryPoint = (CBinaryPoint*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CBinaryPoint.ClassId();
            }
        }

        /// <summary>
        /// The length is an int at 420; the bytes are held by the native point (a pointer read as
        /// an int would cut it in a 64-bit process).
        /// </summary>
        public unsafe byte[] GetValue()
        {
            CBinaryPoint* pBinaryPoint = this.m_pBinaryPoint;
            // Example: a stored length of 3 gives a 3-byte array; a length of 0 gives an empty
            // array.
            byte[] destination = new byte[(int) (*((int*) (((IntPtr) pBinaryPoint) + 420)))];
            if (destination.Length > 0)
            {
                // The native buffer is read only when there is at least one byte to copy.
                Array.Copy(CBinaryPoint.GetValue(pBinaryPoint), destination, destination.Length);
            }
            return destination;
        }

        public override object PointValue
        {
            get
            {
                // Each read returns a fresh array, so changing it does not change the native
                // point.
                return this.GetValue();
            }
        }

        public override string ValueString
        {
            get
            {
                // Builds two lowercase hex digits per byte, e.g. {0x0A, 0xFF} becomes "0aff"; with
                // no bytes the loop is skipped and the result is null, not an empty string.
                int index = 0;
                string str = null;
                byte[] value = this.GetValue();
                int length = value.Length;
                if (0 < length)
                {
                    do
                    {
                        // Concatenation treats the starting null as empty, so the first byte needs
                        // no special case.
                        str = str + $"{value[index]:x2}";
                        index++;
                    }
                    while (index < length);
                }
                return str;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                // The try is empty, so base.Dispose(true) runs unconditionally.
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
