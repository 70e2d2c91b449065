/*
 * Value type grouping two short counts, an integer threshold and a float.
 */
using System.CodeDom.Compiler;
using WelneTro.UiObject;

namespace WelneTro.UiObject
{
	public struct UiAnalogParam
	{
		public short Count;
		public short HoppingCount;
		public int Threshold;
		public float Compention;
	}
}
