/*
 * Wraps a native container as a UiAccessObject and stores a CContainer pointer when SetObject
 * runs. UiAreaGroup and UiOperatorGroup derive from it, and Init_NameObject registers CreateCore
 * under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiContainer : UiAccessObject
	{
		/// <summary>
		/// Public, unlike the sibling pointer fields, so code outside the class can reach the
		/// native container directly.
		/// </summary>
		public unsafe CContainer* m_pContainer;

		public unsafe UiContainer(IntPtr pObject) : base(pObject)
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
			return new UiContainer(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiContainer.ClassId, new Func<IntPtr, UiNameObject>(UiContainer.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			// Also set during the UiAccessObject constructor, because that constructor's virtual
			// call lands here.
			this.m_pContainer = (CContainer*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjContainerClassId();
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
