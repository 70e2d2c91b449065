/*
 * Wraps a native area group as a UiContainer. Its SetObject override adds a CAreaGroup pointer
 * after the base chain has set its own pointers. Init_NameObject registers CreateCore under
 * ClassId, so wrappers of this kind can be made from a raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiAreaGroup : UiContainer
	{
		protected unsafe CAreaGroup* m_pAreaGroup;

		public unsafe UiAreaGroup(IntPtr pObject) : base(pObject)
		{
			bool flag = false;
			try
			{
				// Runs the whole override chain again; the base constructors have already run it
				// once each.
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
			return new UiAreaGroup(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiAreaGroup.ClassId, new Func<IntPtr, UiNameObject>(UiAreaGroup.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pAreaGroup = (CAreaGroup*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				// Asks the native side on each read; the value is not cached.
				return (UiClassID)Module1.ObjAreaGroupClassId();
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
