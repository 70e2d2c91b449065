/*
 * Key pairing a global UiMJobjectKey device with an integer index.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiDevicePointCompleteKey
	{
		public global::UiMJobjectKey m_Device;
		public int m_nIndex;
	}
}
