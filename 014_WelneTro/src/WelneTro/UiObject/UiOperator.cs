/*
 * Wraps a native operator and exposes its login, polling and password settings as properties that
 * read and write the native object in place. There are two access paths. InvalidLoginTimes and
 * IdType go through the inherited m_pAccessObject with a kind-of check against the operator id.
 * The rest call native accessors on m_pOperator with only a null check. Each getter returns 0 or
 * false when its check fails, and each setter then does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using UiTypeDefinition;

namespace WelneTro.UiObject
{
	public class UiOperator : UiAccessObject
	{
		/// <summary>
		/// Filled by the SetObject override during the UiAccessObject constructor, even though this
		/// class's own constructor body is empty.
		/// </summary>
		private unsafe COperator* m_pOperator;

		public UiOperator(IntPtr pObject) : base(pObject)
		{
		}

		public static UiNameObject CreateCore(IntPtr ptr)
		{
			return new UiOperator(ptr);
		}

		public new static void Init_NameObject()
		{
			UiNameObject.AddTypeCreator(UiOperator.ClassId, new Func<IntPtr, UiNameObject>(UiOperator.CreateCore));
		}

		private void CleanUp()
		{
		}

		public static UiClassID ClassId
		{
			get
			{
				return (UiClassID)Module1.ObjOperatorClassId();
			}
		}

		public unsafe override void SetObject(IntPtr pObject)
		{
			base.SetObject(pObject);
			this.m_pOperator = (COperator*)((void*)UiNameObject.IntPtrToObjectPtr(pObject));
		}

		public unsafe int InvalidLoginTimes
		{
			get
			{
				int result;
				// Needs a non-null pointer whose native type passes ObjectPtrIsKindOf for the
				// operator id; otherwise the property reads 0.
				if (this.m_pAccessObject != null && Module1.ObjectPtrIsKindOf((CObject*)this.m_pAccessObject, Module1.ObjOperatorId()) != 0)
				{
					COperator* pOperator = (COperator*)this.m_pAccessObject;
					// Read straight from byte offset 216 of the native object, so this depends on
					// that native layout.
					result = *(int*)((byte*)pOperator + 216);
				}
				else
				{
					result = 0;
				}
				return result;
			}
			set
			{
				// The same check guards the write; when it fails, the value is dropped without
				// error.
				if (this.m_pAccessObject != null && Module1.ObjectPtrIsKindOf((CObject*)this.m_pAccessObject, Module1.ObjOperatorId()) != 0)
				{
					COperator* pOperator = (COperator*)this.m_pAccessObject;
					*(int*)((byte*)pOperator + 216) = value;
				}
			}
		}

		public unsafe int IdType
		{
			get
			{
				int result;
				if (this.m_pAccessObject != null && Module1.ObjectPtrIsKindOf((CObject*)this.m_pAccessObject, Module1.ObjOperatorId()) != 0)
				{
					COperator* pOperator = (COperator*)this.m_pAccessObject;
					// The id type lives in a sub-object at byte offset 232 and is read through a
					// native helper rather than directly.
					result = Module1.COperator__GetIdType((CSocialSecurity*)((byte*)pOperator + 232));
				}
				else
				{
					result = 0;
				}
				return result;
			}
			set
			{
				if (this.m_pAccessObject != null && Module1.ObjectPtrIsKindOf((CObject*)this.m_pAccessObject, Module1.ObjOperatorId()) != 0)
				{
					COperator* pOperator = (COperator*)this.m_pAccessObject;
					Module1.COperator__SetIdType((CSocialSecurity*)((byte*)pOperator + 232), value);
				}
			}
		}

		public unsafe uint ShowTime
		{
			get
			{
				uint result;
				// A null pointer reads as 0 and makes the setter a no-op, as in the other
				// m_pOperator properties below.
				if (this.m_pOperator == null)
				{
					result = 0u;
				}
				else
				{
					result = Module1.ObjectTableVector_GetShowTime(this.m_pOperator);
				}
				return result;
			}
			set
			{
				if (this.m_pOperator != null)
				{
					Module1.ObjectTableVector_SetShowTime(this.m_pOperator, value);
				}
			}
		}

		public unsafe uint PollingTimeStart
		{
			get
			{
				uint result;
				if (this.m_pOperator == null)
				{
					result = 0u;
				}
				else
				{
					result = Module1.ObjectTableVector_GetStartTime(this.m_pOperator);
				}
				return result;
			}
			set
			{
				if (this.m_pOperator != null)
				{
					Module1.ObjectTableVector_SetStartTime(this.m_pOperator, value);
				}
			}
		}

		public unsafe uint PollingTimeEnd
		{
			get
			{
				uint result;
				if (this.m_pOperator == null)
				{
					result = 0u;
				}
				else
				{
					result = Module1.ObjectTableVector_GetEndTime(this.m_pOperator);
				}
				return result;
			}
			set
			{
				if (this.m_pOperator != null)
				{
					Module1.ObjectTableVector_SetEndTime(this.m_pOperator, value);
				}
			}
		}

		public unsafe bool UsePolling
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				if (this.m_pOperator == null)
				{
					result = false;
				}
				else
				{
					// Any nonzero native value maps to true.
					if (Module1.ObjectTableVector_GetUsePoll(this.m_pOperator) != 0)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.m_pOperator != null)
				{
					// Written back as 1 or 0.
					Module1.ObjectTableVector_SetUsePoll(this.m_pOperator, (value ? 1 : 0));
				}
			}
		}

		public unsafe bool PasswordExpiration
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				if (this.m_pOperator == null)
				{
					result = false;
				}
				else
				{
					if (Module1.ObjectTableVector_GetPasswordExpirationFlag(this.m_pOperator) != 0)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (this.m_pOperator != null)
				{
					Module1.ObjectTableVector_SetPasswordExpirationFlag(this.m_pOperator, (value ? 1 : 0));
				}
			}
		}

		public unsafe int ExpirationDay
		{
			get
			{
				int result;
				if (this.m_pOperator == null)
				{
					result = 0;
				}
				else
				{
					// The native value is unsigned; in an unchecked context, anything above
					// int.MaxValue comes back negative.
					result = (int)Module1.ObjectTableVector_GetPasswordExpirationDay(this.m_pOperator);
				}
				return result;
			}
			set
			{
				if (this.m_pOperator != null)
				{
					// The reverse cast turns a negative value into a large unsigned one; for
					// example, -1 becomes 4294967295.
					Module1.ObjectTableVector_SetPasswordExpirationDay(this.m_pOperator, (uint)value);
				}
			}
		}

		public unsafe int RemindDay
		{
			get
			{
				int result;
				if (this.m_pOperator == null)
				{
					result = 0;
				}
				else
				{
					// Uses the same unsigned-to-int conversion as ExpirationDay.
					result = (int)Module1.ObjectTableVector_GetPasswordRemindDay(this.m_pOperator);
				}
				return result;
			}
			set
			{
				if (this.m_pOperator != null)
				{
					Module1.ObjectTableVector_SetPasswordRemindDay(this.m_pOperator, (uint)value);
				}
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
