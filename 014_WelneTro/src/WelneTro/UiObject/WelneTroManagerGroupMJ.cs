/*
 * Wraps a native system manager group as a UiOperatorGroup and keeps a CSysManagerGroupMJ pointer
 * that hides the base m_pObject. Init_NameObject registers CreateCore under ClassId, so a raw
 * pointer of that class id can be wrapped.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class WelneTroManagerGroupMJ : UiOperatorGroup
	{
		protected unsafe CSysManagerGroupMJ* m_pObject;

		public unsafe WelneTroManagerGroupMJ(IntPtr pObject) : base(pObject)
		{
			bool flag = false;
			try
			{
				// Sets the pointer without calling SetObject; the base constructors already ran
				// this class's override, which set it first.
				this.m_pObject = (CSysManagerGroupMJ*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					// Reached only if the assignment above throws; the base Dispose runs and the
					// exception propagates.
					base.Dispose(true);
				}
			}
		}

		public static UiNameObject CreateCore(IntPtr ptr)
		{
			return new WelneTroManagerGroupMJ(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(WelneTroManagerGroupMJ.ClassId, new Func<IntPtr, UiNameObject>(WelneTroManagerGroupMJ.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pObject = (CSysManagerGroupMJ*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjSysManagerGroupMJId();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.CleanUp();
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
