/*
 * Wraps a native device channel, a container whose extra state is the channel number held behind
 * CDeviceChannel's accessors. Construction sets the base up first, then SetObject caches the typed
 * pointer. On dispose, this class's Destroy step runs first and the base release last, even if
 * Destroy throws. Init_NameObject registers CreateCore under ClassId so the wrapper can be built
 * from a native pointer.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class UiDeviceChannel : UiContainer
    {
        /// <summary>
        /// Typed pointer set in SetObject after the base pointers; ChannelNum passes it to native
        /// accessors.
        /// </summary>
        protected unsafe CDeviceChannel* m_pDeviceChannel;

        public UiDeviceChannel(IntPtr pObject) : base(pObject)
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
            return new UiDeviceChannel(ptr);
        }

        public static void Init_NameObject()
        {
            UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDeviceChannel.CreateCore));
        }

        /// <summary>
        /// Has nothing to release; Dispose calls it before the base release.
        /// </summary>
        private void Destroy()
        {
        }

        public override unsafe void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
            this.m_pDeviceChannel = (CDeviceChannel*) UiNameObject.IntPtrToObjectPtr(pObject);
        }

        public static UiClassID ClassId
        {
            get
            {
                return CDeviceChannel.ClassId();
            }
        }

        public unsafe int ChannelNum
        {
            get
            {
                // The native uint is cast to int; values above int.MaxValue read back negative in
                // unchecked arithmetic.
                return (int) CDeviceChannel.ChannelNum(this.m_pDeviceChannel);
            }
            set
            {
                // A negative value becomes a large uint, e.g. -1 is stored as 4294967295 when
                // arithmetic is unchecked.
                CDeviceChannel.SetChannelNum(this.m_pDeviceChannel, (uint) value);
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
