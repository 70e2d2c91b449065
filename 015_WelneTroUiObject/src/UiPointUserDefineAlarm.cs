/*
 * When marshaled, AlarmDefineArray is laid out inline as exactly four UiAlarmDefine entries,
 * followed by two ushort fields.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiPointUserDefineAlarm
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public UiAlarmDefine[] AlarmDefineArray;
		public ushort nDelay;
		public ushort nAlarmMethod;
	}
}
