/*
 * Wraps a native COM channel, a device channel that adds a port number. ComNum converts between
 * the managed int and the native uint through CComChannel's static accessors. Everything else
 * comes from UiDeviceChannel, whose SetObject runs before this class caches its own typed pointer.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiComChannel : UiDeviceChannel
    {
        protected unsafe CComChannel* m_pComChannel;

        public UiComChannel(IntPtr pObject) : base(pObject)
        {
            bool flag = false;
            try
            {
                // On failure here, the finally disposes the base before the exception propagates.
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
            return new UiComChannel(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiComChannel.CreateCore));
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pComChannel = (CComChannel*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CComChannel.ClassId();
            }
        }

        public unsafe int ComNum
        {
            get
            {
                // The native uint is cast to int; in unchecked arithmetic a value above
                // int.MaxValue reads back negative.
                return (int) CComChannel.ComNum(this.m_pComChannel);
            }
            set
            {
                // In unchecked arithmetic a negative value becomes a large uint, e.g. -1 is stored
                // as 4294967295; a build that checks overflow would throw instead.
                CComChannel.SetComNum(this.m_pComChannel, (uint) value);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDispose)
        {
            if (bDispose)
            {
                // The try is empty, so base.Dispose(true) always runs.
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
