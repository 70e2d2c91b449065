/*
 * Exposes the fields of a native serial device and a native SMS device. Each property of
 * UiComDeviceBase reads or writes a 32-bit int at a fixed byte offset from the pointer that
 * SetObject derives, so changes land directly in the native object. Each class's Init_NameObject
 * passes its own CreateCore to UiNameObject.AddTypeCreator under its own ClassId. Because these
 * members are hidden with new, each class has to be registered through its own Init_NameObject.
 */
using System;

namespace WelneTro.UiObject
{
  /// <summary>
  /// A serial (RS-485) device: its COM port and line settings, its bus address and timeouts.
  /// </summary>
  public class UiComDeviceBase : UiDeviceBase
  {
    /// <summary>
    /// Byte pointer taken from IntPtrToObjectPtr; each property adds its offset to it, so Rate at
    /// 0x148 reads the int 328 bytes past it.
    /// </summary>
    protected unsafe byte* m_pComDevice;

    public UiComDeviceBase(IntPtr pObject) : base(pObject)
    {
      // Sets m_pComDevice as well as the base pointers, so the properties work right after
      // construction.
      this.SetObject(pObject);
    }

    public static new UiNameObject CreateCore(IntPtr ptr)
    {
      return new UiComDeviceBase(ptr);
    }

    public new static void Init_NameObject()
    {
      UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiComDeviceBase.CreateCore));
    }

    public override unsafe void SetObject(IntPtr pObject)
    {
      base.SetObject(pObject);
      this.m_pComDevice = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
    }

    public new static UiClassID ClassId
    {
      get { return UiClassID.ComDeviceBase; }
    }

    /// <summary>
    /// The device model id.
    /// </summary>
    public unsafe int ComDeviceType
    {
      // The nine device fields are consecutive 4-byte ints from 0x140 through 0x160, and any
      // change of offset here has to match the native layout.
      get { return *((int*) (this.m_pComDevice + 0x140)); }
      set { *((int*) (this.m_pComDevice + 0x140)) = value; }
    }

    public unsafe int Com
    {
      get { return *((int*) (this.m_pComDevice + 0x144)); }
      set { *((int*) (this.m_pComDevice + 0x144)) = value; }
    }

    public unsafe int Rate
    {
      get { return *((int*) (this.m_pComDevice + 0x148)); }
      set { *((int*) (this.m_pComDevice + 0x148)) = value; }
    }

    public unsafe int Parity
    {
      get { return *((int*) (this.m_pComDevice + 0x14c)); }
      set { *((int*) (this.m_pComDevice + 0x14c)) = value; }
    }

    public unsafe int DataBits
    {
      get { return *((int*) (this.m_pComDevice + 0x150)); }
      set { *((int*) (this.m_pComDevice + 0x150)) = value; }
    }

    public unsafe int StopBit
    {
      get { return *((int*) (this.m_pComDevice + 0x154)); }
      set { *((int*) (this.m_pComDevice + 0x154)) = value; }
    }

    public unsafe int Address
    {
      get { return *((int*) (this.m_pComDevice + 0x158)); }
      set { *((int*) (this.m_pComDevice + 0x158)) = value; }
    }

    /// <summary>
    /// Milliseconds to wait for the first byte of an answer.
    /// </summary>
    public unsafe int HeadTimeOut
    {
      get { return *((int*) (this.m_pComDevice + 0x15c)); }
      set { *((int*) (this.m_pComDevice + 0x15c)) = value; }
    }

    /// <summary>
    /// Milliseconds of silence that end an answer.
    /// </summary>
    public unsafe int IntervalTimeOut
    {
      get { return *((int*) (this.m_pComDevice + 0x160)); }
      set { *((int*) (this.m_pComDevice + 0x160)) = value; }
    }
  }

  /// <summary>
  /// The SMS modem device of an SMS server.
  /// </summary>
  public class UiSMSDevice : UiDeviceBase
  {
    public UiSMSDevice(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiSMSDevice(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiSMSDevice.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.SMSDevice; } }
  }
}
