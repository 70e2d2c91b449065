// Stand-in for the Stimulsoft reporting library: pen styles of chart lines.
namespace Stimulsoft.Base.Drawing
{
    public enum StiPenStyle
    {
        Solid,
        Dash,
        Dot,
        None,
    }
}
