/*
 * Wraps a native admin actor as a UiOperator and stores its own typed pointer when SetObject runs.
 * CreateObject builds another wrapper from that pointer, and Init_NameObject registers CreateCore
 * under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiAdminActor : UiOperator
	{
		protected unsafe CAdminActor* m_pObject;

		public unsafe UiAdminActor(IntPtr pObject) : base(pObject)
		{
			// Left false if SetObject throws, so the finally block disposes the base and the
			// exception propagates.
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
					// Calls the base Dispose directly, so this class's Dispose override and
					// CleanUp are skipped.
					base.Dispose(true);
				}
			}
		}

		public static UiNameObject CreateCore(IntPtr ptr)
		{
			return new UiAdminActor(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiAdminActor.ClassId, new Func<IntPtr, UiNameObject>(UiAdminActor.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe UiAdminActor CreateObject()
		{
			UiAdminActor result;
			// A null pointer gives null rather than a wrapper around nothing.
			if (this.m_pObject == null)
			{
				result = null;
			}
			else
			{
				result = new UiAdminActor(UiNameObject.ObjectPtrToIntPtr((void*)this.m_pObject));
			}
			return result;
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pObject = (CAdminActor*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjAdminActorId();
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
