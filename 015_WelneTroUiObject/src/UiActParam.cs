/*
 * Wraps an array of UiParamInfo entries, which is null when default-constructed.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiActParam
	{
		public UiParamInfo[] ParamList;
	}
}
