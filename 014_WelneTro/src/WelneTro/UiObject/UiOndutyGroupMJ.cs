/*
 * Wraps a native on-duty group as a UiOperatorGroup and keeps a COndutyGroupMJ pointer that hides
 * the base m_pObject field. CreateObject makes another wrapper from that pointer, and
 * Init_NameObject registers CreateCore under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiOndutyGroupMJ : UiOperatorGroup
	{
		protected unsafe COndutyGroupMJ* m_pObject;

		public unsafe UiOndutyGroupMJ(IntPtr pObject) : base(pObject)
		{
			bool flag = false;
			try
			{
				// Assigns the pointer directly instead of calling SetObject. The base constructors
				// have already run this class's SetObject override, so this sets the same field
				// again.
				this.m_pObject = (COndutyGroupMJ*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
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

		private void CleanUp()
		{
		}

		public unsafe UiOndutyGroupMJ CreateObject()
		{
			UiOndutyGroupMJ result;
			// A null pointer gives null; otherwise a new wrapper is built from the same address.
			if (this.m_pObject == null)
			{
				result = null;
			}
			else
			{
				result = new UiOndutyGroupMJ(UiNameObject.ObjectPtrToIntPtr((void*)this.m_pObject));
			}
			return result;
		}

		public static UiNameObject CreateCore(IntPtr ptr)
		{
			return new UiOndutyGroupMJ(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiOndutyGroupMJ.ClassId, new Func<IntPtr, UiNameObject>(UiOndutyGroupMJ.CreateCore));
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			// Sets the hiding field; the base's m_pObject is set by base.SetObject just above.
			this.m_pObject = (COndutyGroupMJ*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjOndutyGroupMJId();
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
