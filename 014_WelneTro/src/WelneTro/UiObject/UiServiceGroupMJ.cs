/*
 * Wraps a native service group as a UiOperatorGroup with its own CServiceGroupMJ pointer, which
 * hides the base m_pObject. SetObject fills both by calling the base first, and Init_NameObject
 * registers CreateCore under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiServiceGroupMJ : UiOperatorGroup
	{
		protected unsafe CServiceGroupMJ* m_pObject;

		public unsafe UiServiceGroupMJ(IntPtr pObject) : base(pObject)
		{
			bool flag = false;
			try
			{
				// Runs the override chain a fourth time, since the UiAccessObject, UiContainer and
				// UiOperatorGroup constructors have each called it already.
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
			return new UiServiceGroupMJ(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiServiceGroupMJ.ClassId, new Func<IntPtr, UiNameObject>(UiServiceGroupMJ.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			// Cast after base.SetObject, so the base pointers are set first.
			this.m_pObject = (CServiceGroupMJ*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjServiceGroupMJId();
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
