/*
 * Wraps native server objects. UiServer reads four settings at fixed offsets from a byte pointer
 * set in SetObject. It keeps the machine code as a blob under "MachineCode" in NativeData.Blobs
 * and copies the array on each read and write. Its subclasses add no fields except
 * UiModbusCollectServer, which packs a port set into 4-byte ints under "PortList". Every class
 * registers its own CreateCore under its own ClassId through Init_NameObject. Since ClassId and
 * Init_NameObject are hidden with new, registering UiServer does not register its subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelneTro.UiObject
{
  /// <summary>
  /// Wraps a native server object: the platform server and the helper servers under it. The
  /// machine code is the server's hardware key; StringMachineCode is its hex text.
  /// </summary>
  public class UiServer : UiContainer
  {
    protected unsafe byte* m_pServer;

    public UiServer(IntPtr pObject) : base(pObject)
    {
      // Sets m_pServer during construction, so the offset properties work right away.
      this.SetObject(pObject);
    }

    public static UiNameObject CreateCore(IntPtr ptr)
    {
      return new UiServer(ptr);
    }

    public new static void Init_NameObject()
    {
      UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiServer.CreateCore));
    }

    public override unsafe void SetObject(IntPtr pObject)
    {
      base.SetObject(pObject);
      this.m_pServer = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
    }

    public new static UiClassID ClassId
    {
      get { return UiClassID.Server; }
    }

    /// <summary>
    /// Most rows one query of the server's history returns.
    /// </summary>
    public unsafe int RecordMaxCount
    {
      // The four settings are consecutive 4-byte ints from 0x100 to 0x10c; the two flags treat any
      // nonzero value as true and are written as 1 or 0.
      get { return *((int*) (this.m_pServer + 0x100)); }
      set { *((int*) (this.m_pServer + 0x100)) = value; }
    }

    public unsafe bool IsEnableAlarmConfirm
    {
      get { return *((int*) (this.m_pServer + 0x104)) != 0; }
      set { *((int*) (this.m_pServer + 0x104)) = value ? 1 : 0; }
    }

    public unsafe bool IsEnableAlarmConfirmVerify
    {
      get { return *((int*) (this.m_pServer + 0x108)) != 0; }
      set { *((int*) (this.m_pServer + 0x108)) = value ? 1 : 0; }
    }

    public unsafe int AlarmDisplayTime
    {
      get { return *((int*) (this.m_pServer + 0x10c)); }
      set { *((int*) (this.m_pServer + 0x10c)) = value; }
    }

    /// <summary>
    /// Null when the server has none.
    /// </summary>
    public byte[] MachineCode
    {
      get
      {
        byte[] code;
        CNameObjectData data = this.NativeData;
        // Returns a clone, so changing the returned array leaves the stored code alone; with no
        // NativeData the result is null as well.
        return (data != null && data.Blobs.TryGetValue("MachineCode", out code)) ? (byte[]) code.Clone() : null;
      }
      set
      {
        CNameObjectData data = this.NativeData;
        if (data == null)
        {
          // With no NativeData the value is dropped without any error.
          return;
        }
        if (value == null)
        {
          // Assigning null deletes the blob, after which the getter returns null again.
          data.Blobs.Remove("MachineCode");
        }
        else
        {
          // Stores a clone, so later changes to the caller's array do not reach the blob.
          data.Blobs["MachineCode"] = (byte[]) value.Clone();
        }
      }
    }

    public string StringMachineCode
    {
      get
      {
        byte[] code = this.MachineCode;
        // BitConverter gives "0A-FF" for the bytes 0x0A, 0xFF, and removing the dashes leaves
        // "0AFF": uppercase, two digits per byte. A missing code and an empty array both give an
        // empty string rather than null.
        return (code == null) ? string.Empty : BitConverter.ToString(code).Replace("-", string.Empty);
      }
    }
  }

  /// <summary>
  /// The workstation: a server object for each logged-in monitoring station.
  /// </summary>
  public class UiWorkStation : UiServer
  {
    /// <summary>
    /// Like the phone, SMS, email and alarm-notify servers below, this adds only its ClassId and
    /// factory registration; its fields come from UiServer.
    /// </summary>
    public UiWorkStation(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiWorkStation(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiWorkStation.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.WorkStation; } }
  }

  public class UiPhoneServer : UiServer
  {
    public UiPhoneServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiPhoneServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiPhoneServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.PhoneServer; } }
  }

  public class UiSMSServer : UiServer
  {
    public UiSMSServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiSMSServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiSMSServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.SMSServer; } }
  }

  public class UiEmailServer : UiServer
  {
    public UiEmailServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiEmailServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiEmailServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.EmailServer; } }
  }

  public class UiAlarmNotifyServer : UiServer
  {
    public UiAlarmNotifyServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiAlarmNotifyServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiAlarmNotifyServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.AlarmNotifyServer; } }
  }

  /// <summary>
  /// A server that collects data from devices through their drivers.
  /// </summary>
  public class UiDeviceCollectServer : UiServer
  {
    public UiDeviceCollectServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiDeviceCollectServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiDeviceCollectServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.DeviceCollectServer; } }
  }

  /// <summary>
  /// The Modbus collection server; PortList holds the TCP ports it listens on for devices.
  /// </summary>
  public class UiModbusCollectServer : UiDeviceCollectServer
  {
    public UiModbusCollectServer(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiModbusCollectServer(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiModbusCollectServer.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.ModbusCollectServer; } }

    /// <summary>
    /// Null when no port is set; a copy is read and written.
    /// </summary>
    public HashSet<int> PortList
    {
      get
      {
        byte[] bytes;
        CNameObjectData data = this.NativeData;
        // Only a missing NativeData or blob gives null; a stored empty blob reads back as an empty
        // set.
        if (data == null || !data.Blobs.TryGetValue("PortList", out bytes))
        {
          return null;
        }
        HashSet<int> ports = new HashSet<int>();
        // Decodes 4 bytes per port in BitConverter's platform byte order and drops a short tail. A
        // 10-byte blob yields the ports at offsets 0 and 4 and ignores the last 2 bytes. Repeated
        // values collapse into one entry.
        for (int i = 0; i + 4 <= bytes.Length; i += 4)
        {
          ports.Add(BitConverter.ToInt32(bytes, i));
        }
        // A new set is built on each read, so adding a port to it stores nothing until the set is
        // assigned back.
        return ports;
      }
      set
      {
        CNameObjectData data = this.NativeData;
        if (data == null)
        {
          return;
        }
        if (value == null)
        {
          // Null removes the blob, while an empty set stores an empty array.
          data.Blobs.Remove("PortList");
          return;
        }
        MemoryStream stream = new MemoryStream();
        foreach (int port in value)
        {
          // Ports are packed in the set's enumeration order, so the order of ports in the blob is
          // not something callers control.
          stream.Write(BitConverter.GetBytes(port), 0, 4);
        }
        data.Blobs["PortList"] = stream.ToArray();
      }
    }
  }
}
