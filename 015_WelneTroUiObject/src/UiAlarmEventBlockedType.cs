/*
 * Fixed 8-byte layout: AlarmSeq and AlarmEventClassId both sit at offset 4 and share the same
 * storage.
 */
using System.Runtime.InteropServices;

namespace WelneTro.UiObject
{
	[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 8, Pack = 8)]
	public struct UiAlarmEventBlockedType
	{
		[FieldOffset(0)]
		public int AlatmType;
		[FieldOffset(4)]
		public int AlarmSeq;

		[FieldOffset(4)]
		public int AlarmEventClassId;
	}

}
