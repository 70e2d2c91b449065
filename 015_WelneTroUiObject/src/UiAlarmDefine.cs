/*
 * nValue and fValue share offset 0, so writing one reinterprets the other's four bytes.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Pack = 8)]
	public struct UiAlarmDefine
	{
		[FieldOffset(0)]
		public int nValue;
		[FieldOffset(0)]
		public float fValue;
	}
}
