/*
 * Provides a disposable base class that tracks an exit flag, which Dispose(true) sets and IsExit
 * reports, plus a static entry point that calls Init_NameObject on seven UI classes in a fixed
 * sequence.
 */
using System;
using System.Runtime.InteropServices;


namespace WelneTro.UiObject
{
public class UiMediaObjectInitClass : IDisposable
{
    /// <summary>
    /// Starts false in the constructor and becomes true only through MarkExit or Dispose(true); it
    /// is never reset to false.
    /// </summary>
    protected bool m_bExit;			//结束

    /// <summary>
    /// The result is marshalled as a one-byte value for unmanaged callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsExit()
    {
        return m_bExit;
    }

    //---------------------------------------------------------------------------------

    protected UiMediaObjectInitClass()
    {
        m_bExit = false;
    }

    //-----------------------------------------------------------------------------

    private void MarkExit()
    {
        m_bExit = true;
    }

    //-----------------------------------------------------------------------------

    // 主要初始化
    public static void InitDllAllClass()
    {
        // UiFileObject's setup runs first, and the remaining six calls follow in this order.
        UiFileObject.Init_NameObject();

        UiCertTemplateFileObject.Init_NameObject();
        UiPlanFileObject.Init_NameObject();
        UiPlanManager.Init_NameObject();

        UiCertTemplateGroupFileObject.Init_NameObject();
        UiMapCustomCellFileObject.Init_NameObject();
        UiSimpleMapTemplateFileObject.Init_NameObject();
    }


    //-----------------------------------------------------------------------------
    #region IDisposable 成员

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only an explicit Dispose call (disposing true) marks the object as exited; a false argument
        // leaves m_bExit unchanged.
        if (disposing)
        {
            m_bExit = true;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        // Tells the garbage collector not to finalize this object, since cleanup has already run.
        GC.SuppressFinalize(this);
    }

    //-----------------------------------------------------------------------------
    #endregion

}

}
