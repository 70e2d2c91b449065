/*
 * Wraps a native operator group as a UiContainer with a public COperatorGroup pointer. It is the
 * base for the on-duty, service and manager group wrappers, and each of those declares its own
 * m_pObject that hides this one. Init_NameObject registers CreateCore under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiOperatorGroup : UiContainer
	{
		/// <summary>
		/// Subclasses hide this with their own typed field, but base.SetObject in their overrides
		/// still sets this one.
		/// </summary>
		public unsafe COperatorGroup* m_pObject;

		public unsafe UiOperatorGroup(IntPtr pObject) : base(pObject)
		{
			bool flag = false;
			try
			{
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
			return new UiOperatorGroup(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiOperatorGroup.ClassId, new Func<IntPtr, UiNameObject>(UiOperatorGroup.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pObject = (COperatorGroup*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjOperatorGroupClassId();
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
