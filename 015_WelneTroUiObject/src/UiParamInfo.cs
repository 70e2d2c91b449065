using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	/// <summary>
	/// Value type holding two strings, Param and Dec, both null by default.
	/// </summary>
	public struct UiParamInfo
	{
		public string Param;
		public string Dec;
	}
}
