/*
 * Value type pairing an integer device number with an integer event number.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiDeviceEventStruct
	{
		public int m_nDevice;
		public int m_nEvent;
	}
}
