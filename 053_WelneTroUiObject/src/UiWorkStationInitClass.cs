/*
 * Tracks a single exit flag that starts false when a subclass is constructed and turns true once
 * the object is disposed, which IsExit reports. The static InitDllAllClass is separate from that
 * flag: it calls Init_NameObject on eleven Ui classes, one after another.
 */
using System;
using System.Runtime.InteropServices;

namespace WelneTro.UiObject
{
  public class UiWorkStationInitClass : IDisposable
  {
    #region MemberVariables
    ///<summary>
    ///是否退出
    ///</summary>
    protected bool m_bExit;
    #endregion
    #region PublicMethods
    #region WelneTro
    /// <summary>
    /// The bool is marshalled as a one-byte value for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsExit()
    {
      return this.m_bExit;
    }
    #endregion
    #endregion

    #region ConstructMethods
    #region Construct
    /// <summary>
    /// Being protected, only derived classes can create instances.
    /// </summary>
    protected UiWorkStationInitClass()
    {
      this.m_bExit = false; //初始化变量              
    }
    #endregion
    #region Destruct

    private void Destruct()
    {
      this.m_bExit = true;
    }
    #endregion
    #endregion

    #region StaticMethods
    #region WelneTro
    /// <summary>
    ///载入所有类的名字对象
    ///</summary>
    static public void InitDllAllClass()
    {
      // Each class is initialised in the order listed; a class left off this list is not set up by
      // this method.
      UiPhoneServer.Init_NameObject();
      UiWorkStation.Init_NameObject();
      UiSMSServer.Init_NameObject();
      UiSMSDevice.Init_NameObject();
      UiServer.Init_NameObject();
      UiAlarmNotifyServer.Init_NameObject();
      UiComDeviceBase.Init_NameObject();
      UiDeviceCollectServer.Init_NameObject();
      UiEmailServer.Init_NameObject();
      UiModbusCollectServer.Init_NameObject();
      UiModbusTcpDeviceBase.Init_NameObject();
    }
    #endregion
    #endregion

    #region DisposeMethods
    #region IDispose
    /// <summary>
    /// Perform user defined closedown tasks
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Passing false leaves the flag unchanged, so an override should call this base method to
      // keep IsExit correct.
      if (disposing)
      {
        this.m_bExit = true;
      }

    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Tells the garbage collector not to run a finalizer for this object, since disposal has
      // already happened.
      GC.SuppressFinalize(this);
    }
    #endregion

    #endregion

  } //end UiWorkStationInitClass
}
