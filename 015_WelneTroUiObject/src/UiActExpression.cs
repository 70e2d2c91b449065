/*
 * Plain value holder pairing an expression string with device class and act IDs.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiActExpression
	{
		public string Expression;
		public int DeviceClassID;
		public int ActID;
	}
}
