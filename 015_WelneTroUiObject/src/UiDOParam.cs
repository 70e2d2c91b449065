/*
 * Value type holding an int Lasting plus short Interval and SignalType fields.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiDOParam
	{
		public int Lasting;
		public short Interval;
		public short SignalType;
	}
}
