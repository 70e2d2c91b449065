/*
 * Wraps a native alarm-class object: the constructor passes the pointer to SetObject, which caches
 * it as m_pAlarmClass, and the Inherent, Level and Version properties forward to Module1 functions
 * through it. Init_NameObject registers CreateCore under ClassId with UiNameObject so a wrapper
 * can be built from a raw pointer.
 */
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace WelneTro.UiObject
{
public class UiAlarmClass : UiAccessObject
    {
        protected unsafe global::CAlarmClass* m_pAlarmClass;

 public static UiClassID ClassId
        {
            get{
                    return  global::Module1.ObjAlarmClassId();
               }
        }

        public UiAlarmClass(System.IntPtr pObject) : base(pObject)
    {
        try
        {
            this.SetObject(pObject);
        }
        catch
        {
           // If SetObject throws, the partly built object is disposed before rethrowing, since the
           // caller never receives it.
           this.Dispose(true);
           throw;
        }
    }


     public unsafe bool Inherent
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                bool flag;
                // Any nonzero result counts as true.
                if (global::Module1.CAlarmClass_GetInherent(this.m_pAlarmClass) == 0)
                {
					flag = false;
				}
				else{
					flag = true;
				}
                return flag;
            }
        }

     public unsafe int Level
        {
            get{return (int)global::Module1.CAlarmClass_GetLevel(m_pAlarmClass);}
            // Negative values wrap in the default unchecked cast, e.g. -1 becomes 4294967295, and
            // the getter's cast turns it back into -1.
            set{ global::Module1.CAlarmClass_SetLevel(m_pAlarmClass, (uint)value);}
        }
     
     public unsafe int Version
        {
            get
            {
                return (int)global::Module1.CAlarmClass_GetVersion(this.m_pAlarmClass);
            }
            set
            {
                global::Module1.CAlarmClass_SetVersion(this.m_pAlarmClass, (uint)value);
            }
        }

     [HandleProcessCorruptedStateExceptions]
     protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
     {
            if (disposing)
            {
                try
                {
                    // The finally block runs base.Dispose(true) before this return completes, so
                    // base.Dispose(false) runs only when disposing is false.
                    return;
                }
                finally
                { 
                  base.Dispose(true);
                }
            }
            base.Dispose(false);
     }
     public static UiNameObject CreateCore(System.IntPtr ptr)
        {
            return new UiAlarmClass(ptr);
        }

     public static void Init_NameObject()
        {
            global::WelneTro.UiObject.UiNameObject.AddTypeCreator(UiAlarmClass.ClassId, new System.Func<System.IntPtr, UiNameObject>(UiAlarmClass.CreateCore));
        }

   
     public unsafe override void SetObject(System.IntPtr pObject)
        {
            base.SetObject(pObject);
            m_pAlarmClass = (global::CAlarmClass*)global::WelneTro.UiObject.UiNameObject.IntPtrToObjectPtr(pObject);
        }
}
}
