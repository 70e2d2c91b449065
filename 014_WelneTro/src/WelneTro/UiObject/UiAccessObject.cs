/*
 * Wraps a native access object for the UI layer and keeps a typed pointer to it beside the
 * UiNameObject state. The constructor calls the virtual SetObject, so the most derived override
 * runs and fills the pointer at every level. If that call throws, the base is disposed before the
 * exception leaves. Init_NameObject registers CreateCore under ClassId.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;
using System.Collections.Generic;
namespace WelneTro.UiObject
{
	[Serializable]
	public class UiAccessObject : UiNameObject
	{
		/// <summary>
		/// A typed view of the native object the base holds; UiOperator reads native fields through
		/// it.
		/// </summary>
		protected unsafe CAccessObject* m_pAccessObject;

		public unsafe UiAccessObject(IntPtr pObject) : base(pObject)
		{
			// Stays false if SetObject throws, so the finally block disposes the base and the
			// exception still propagates.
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
			return new UiAccessObject(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiAccessObject.ClassId, new Func<IntPtr, UiNameObject>(UiAccessObject.CreateCore));
		}

		private void CleanUp()
		{
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pAccessObject = (CAccessObject*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjAccessClassId();
			}
		}

		public int[] ArrayAreaIDs
		{
			get
			{
				int[] array = null;
				// Copies the set into a fresh array in enumeration order, so {4, 9} gives an array
				// of length 2; an empty set gives an empty array.
				HashSet<int> areaIDs = this.AreaIDs;
				array = new int[areaIDs.Count];
				int num = 0;
				foreach (int current in areaIDs)
				{
					array[num] = current;
					num++;
				}
				return array;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// disposing true means an explicit dispose; CleanUp runs first and the base dispose still
			// runs in finally even if CleanUp throws.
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
