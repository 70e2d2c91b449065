/*
 * Value type carrying two short fields, Lasting and Invert, with no behavior.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiDIParam
	{
		public short Lasting;
		public short Invert;
	}
}
