/*
 * Exposes the fields of a native Modbus TCP device through a byte pointer set in SetObject. It
 * reads and writes each value at a fixed offset, so changes go straight into the native object.
 * Numbers are stored as raw integers, the upload flag as an int, and the two strings through the
 * ATL.CString helpers. Init_NameObject passes CreateCore to UiNameObject.AddTypeCreator under this
 * class's ClassId.
 */
using System;

namespace WelneTro.UiObject
{
  /// <summary>
  /// A Modbus TCP device: found on the network by its MAC address, reached at NetAddress:Port.
  /// </summary>
  public class UiModbusTcpDeviceBase : UiDeviceBase
  {
    protected unsafe byte* m_pModbusTcpDevice;

    public UiModbusTcpDeviceBase(IntPtr pObject) : base(pObject)
    {
      // Sets m_pModbusTcpDevice during construction, so the properties work right away.
      this.SetObject(pObject);
    }

    public static new UiNameObject CreateCore(IntPtr ptr)
    {
      return new UiModbusTcpDeviceBase(ptr);
    }

    public new static void Init_NameObject()
    {
      UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiModbusTcpDeviceBase.CreateCore));
    }

    public override unsafe void SetObject(IntPtr pObject)
    {
      base.SetObject(pObject);
      this.m_pModbusTcpDevice = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
    }

    public new static UiClassID ClassId
    {
      get { return UiClassID.ModbusTcpDeviceBase; }
    }

    public unsafe long MACAddress
    {
      // MACAddress is 8 bytes wide, which is why DeviceType starts at 0x148 rather than 0x144.
      get { return *((long*) (this.m_pModbusTcpDevice + 0x140)); }
      set { *((long*) (this.m_pModbusTcpDevice + 0x140)) = value; }
    }

    /// <summary>
    /// The device model id.
    /// </summary>
    public unsafe int DeviceType
    {
      get { return *((int*) (this.m_pModbusTcpDevice + 0x148)); }
      set { *((int*) (this.m_pModbusTcpDevice + 0x148)) = value; }
    }

    public unsafe int Port
    {
      get { return *((int*) (this.m_pModbusTcpDevice + 0x14c)); }
      set { *((int*) (this.m_pModbusTcpDevice + 0x14c)) = value; }
    }

    /// <summary>
    /// The Modbus unit address.
    /// </summary>
    public unsafe int Address
    {
      get { return *((int*) (this.m_pModbusTcpDevice + 0x150)); }
      set { *((int*) (this.m_pModbusTcpDevice + 0x150)) = value; }
    }

    /// <summary>
    /// True when the device sends its data unasked.
    /// </summary>
    public unsafe bool InitiativeUpload
    {
      // Any nonzero stored int reads as true; the setter stores only 1 or 0.
      get { return *((int*) (this.m_pModbusTcpDevice + 0x154)) != 0; }
      set { *((int*) (this.m_pModbusTcpDevice + 0x154)) = value ? 1 : 0; }
    }

    public unsafe int WorkMode
    {
      get { return *((int*) (this.m_pModbusTcpDevice + 0x158)); }
      set { *((int*) (this.m_pModbusTcpDevice + 0x158)) = value; }
    }

    public unsafe int CommunicateType
    {
      get { return *((int*) (this.m_pModbusTcpDevice + 0x15c)); }
      set { *((int*) (this.m_pModbusTcpDevice + 0x15c)) = value; }
    }

    public unsafe string NetAddress
    {
      // The two strings sit 8 bytes apart, at 0x160 and 0x168, directly after CommunicateType,
      // which ends at 0x160.
      get { return ATL.CString.Get((ATL.CString*) (this.m_pModbusTcpDevice + 0x160)); }
      set { ATL.CString.Set((ATL.CString*) (this.m_pModbusTcpDevice + 0x160), value); }
    }

    public unsafe string IDCode
    {
      get { return ATL.CString.Get((ATL.CString*) (this.m_pModbusTcpDevice + 0x168)); }
      set { ATL.CString.Set((ATL.CString*) (this.m_pModbusTcpDevice + 0x168), value); }
    }
  }
}
