/*
 * Wraps a native device object so managed code can read and change its settings: the constructor
 * hands the pointer to SetObject, which caches it as m_pDevice, and each property forwards to a
 * matching Module1 getter or setter through that pointer. Init_NameObject registers CreateCore
 * under ClassId with UiNameObject so a device wrapper can be built from a raw pointer. Values
 * cross the boundary as unsigned numbers and are cast to and from int or long. Disposal runs the
 * class's own managed cleanup and then the base class's.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using UiAccess;
using UiTypeDefinition;

using SyvoRo.DevicePointConverterLib;

namespace WelneTro.UiObject
{
    [Serializable]
    public partial class UiDeviceBase : UiContainer
    {
        public static UiClassID ClassId
        {
            get
            {
                return global::Module1.ObjDeviceClassId();
            }
        }

        public unsafe override void SetObject(IntPtr pObject)
        {
            base.SetObject(pObject);
                        // Base state is set first; the typed pointer cached here is what every
                        // property below dereferences, so it has to be set before any property is
                        // read.
                        m_pDevice = (CDevice *)(UiNameObject.IntPtrToObjectPtr(pObject));
        }
        


    public static UiNameObject CreateCore(System.IntPtr ptr)
    {
        return new UiDeviceBase(ptr);
    }

    public static void Init_NameObject()
    {
       // Registers CreateCore so UiNameObject can map ClassId to this wrapper type.
       global::WelneTro.UiObject.UiNameObject.AddTypeCreator(UiDeviceBase.ClassId, new System.Func<System.IntPtr, UiNameObject>(UiDeviceBase.CreateCore));
    }

    private void DisposeManaged()
    {
    }


    public UiDeviceBase(IntPtr pObject) : base(pObject)
    {
        try
        {
            SetObject(pObject);
        }
        catch
        {
          // Disposes the partly built object before rethrowing, because a throwing constructor
          // never returns an instance the caller could dispose.
          Dispose(true);
          throw;
        }
    }
    public UiDevicePointCustomAlarmItem GetDevicePointCustomAlarm(int nAlarmSeq)
        {
            // Convenience overload: the UiDevicePointCustomAlarm passed back through the out
            // parameter of the two-argument overload is discarded and only the item is returned.
            UiDevicePointCustomAlarm keyAlarm = null;
            return GetDevicePointCustomAlarm(nAlarmSeq, out keyAlarm);
        }

     protected unsafe CDevice* m_pDevice;

  
    public unsafe int ResponseTime
        {
            get { return (int)global::Module1.CDevice_GetResponseTime(this.m_pDevice); }
            // A negative value wraps when cast to uint in the default unchecked context, e.g. -5
            // becomes 4294967291; the getter's int cast turns it back into -5.
            set { global::Module1.CDevice_SetResponseTime(this.m_pDevice, (uint)value); }
        }

     public unsafe int DeviceChannelCount
     {
         get
         {
             return (int)global::Module1.CDevice_GetDeviceChannelCount(this.m_pDevice);
         }
     }

  
    public unsafe int Version
    {
        get
        {
            return (int)global::Module1.CDevice_GetVersion(this.m_pDevice);
        }
        set
        {
            global::Module1.CDevice_SetVersion(this.m_pDevice, (uint)value);
        }
    }

    public unsafe long Identifier
    {
        get
        {
            CDevice* device = this.m_pDevice; 
            // With no native device cached, the getter reports 0 instead of calling into Module1
            // and the setter drops the value; the same check is repeated in each later property
            // except BackupDeviceID.
            if (device == null)
            {
                return 0L;
            }
            // The ulong identifier is cast to long, so values above long.MaxValue come back
            // negative.
            return (long)global::Module1.CDevice_GetIdentifier(device);
        }
        set
        {
            CDevice* device = this.m_pDevice; 
            if (device != null)
            {
                global::Module1.CDevice_SetIdentifier(device, (ulong)value);
            }
        }
    }

    public unsafe int ControllerPointUploadInterval
    {
        get
        {
            CDevice* device = this.m_pDevice; 
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetControllerPointUploadInterval(device);
        }
        set
        {
            CDevice* device = this.m_pDevice; 
            if (device != null)
            {
                global::Module1.CDevice_SetControllerPointUploadInterval(device, (uint)value);
            }
        }
    }

    /// <summary>
    /// Read-only and, like ResponseTime, DeviceChannelCount and Version, calls Module1 without the
    /// null check used by the other properties.
    /// </summary>
    public unsafe int BackupDeviceID
    {
        get
        {
            return (int)global::Module1.CDevice_GetBackupDeviceID(this.m_pDevice);
        }
    }

    public unsafe int COVT_ConfigVersion
    {
        get
        {
            CDevice* device = this.m_pDevice; 
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetCOVT_ConfigVersion(device);
        }
        set
        {
            CDevice* device = this.m_pDevice; 
            if (device != null)
            {
                global::Module1.CDevice_SetCOVT_ConfigVersion(device, (uint)value);
            }
        }
    }


    public unsafe int CollectFailCheckTime
    {
        get
        {
            CDevice* device = this.m_pDevice;
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetCollectFailCheckTime(device);
        }
        set
        {
            CDevice* device = this.m_pDevice;
            if (device != null)
            {
                global::Module1.CDevice_SetCollectFailCheckTime(device, (uint)value);
            }
        }
    }

    public unsafe int OfflineAlarmDuration
    {
        get
        {
            CDevice* device = this.m_pDevice;
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetOfflineAlarmDuration(device);
        }
        set
        {
            CDevice* device = this.m_pDevice;
            if (device != null)
            {
                global::Module1.CDevice_SetOfflineAlarmDuration(device, (uint)value);
            }
        }
    }

    public unsafe int OnlinePointIndex
    {
        get
        {
            CDevice* device = this.m_pDevice;
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetOnlinePointIndex(device);
        }
        set
        {
            CDevice* device = this.m_pDevice;
            if (device != null)
            {
                global::Module1.CDevice_SetOnlinePointIndex(device, (uint)value);
            }
        }
    }

    public unsafe int OnlinePointMethod
    {
        get
        {
            CDevice* device = this.m_pDevice;
            if (device == null)
            {
                return 0;
            }
            return (int)global::Module1.CDevice_GetOnlinePointMethod(device);
        }
        set
        {
            CDevice* device = this.m_pDevice;
            if (device != null)
            {
                global::Module1.CDevice_SetOnlinePointMethod(device, (uint)value);
            }
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {

        if (disposing)
        {
            try
            {
                // DisposeManaged is empty; the finally block still runs base.Dispose(true) before
                // the return completes, so base.Dispose(false) below runs only for a non-disposing
                // call.
                DisposeManaged();
                return;
            }
            finally
            {
                base.Dispose(true);
            }
        }
        base.Dispose(false);
    }
      
    }




}
