/*
 * Value type pairing an integer device number with an integer point number.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiDevicePointStruct
	{
		public int m_nDevice;
		public int m_nPoint;
	}
}
